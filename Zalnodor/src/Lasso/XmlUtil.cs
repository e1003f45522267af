/*
 * Reads string or integer values from XML nodes, falling back to a caller's default when the node
 * is missing, empty or, for integers, unparsable; the XPath overloads all funnel into
 * GetNodeValue.
 */
using System.Xml;

namespace Zalnodor.Lasso
{
    public static class XMLUtil
    {
        public static string GetNodeValue(XmlNode nd, string sDefault)
        {
            if (null == nd) return sDefault;
            // Elements use InnerText, with empty text treated as missing; attributes and other
            // nodes use Value.
            if (nd is XmlElement)
            {
                XmlElement elm = (XmlElement)nd;
                if (string.IsNullOrEmpty(nd.InnerText)) return sDefault;
                return nd.InnerText;
            }
            if (null == nd.Value) return sDefault;
            return nd.Value;
        }
        public static string GetNodeValue(XmlNode nd)
        {
            return GetNodeValue(nd, string.Empty);
        }
        public static string GetNodeValueIndirect(XmlNode ndBase, string sXPath, string sDefault)
        {
            if (null == ndBase) return sDefault;
            return GetNodeValue(ndBase.SelectSingleNode(sXPath), sDefault);
        }
        public static string GetNodeValueIndirect(XmlNode ndBase, string sXPath)
        {
            return GetNodeValueIndirect(ndBase, sXPath, string.Empty);
        }
        public static int GetNodeValueIndirect(XmlNode ndBase, string sXPath, int nDefault)
        {
            // A null default marks a missing or empty node; "42" gives 42, while "abc" gives
            // nDefault.
            string s = GetNodeValueIndirect(ndBase, sXPath, null);
            if (null == s) return nDefault;
            int n;
            if (!int.TryParse(s, out n)) n = nDefault;
            return n;
        }
    }

}
