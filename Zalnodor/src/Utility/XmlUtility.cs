using System.Xml;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Reads text values out of XML nodes; a missing node reads as "".
	/// </summary>
	public static class XmlUtility
	{
		/// <summary>
		/// Text of an element, or value of an attribute; "" for null.
		/// </summary>
		public static string GetNodeValue(XmlNode node)
		{
			return (node == null) ? string.Empty : node.InnerText;
		}

		/// <summary>
		/// Value of the first node xpath selects from node, e.g. "@name" or "../@path"; "" when none.
		/// </summary>
		public static string GetNodeValueIndirect(XmlNode node, string xpath)
		{
			return GetNodeValue(node.SelectSingleNode(xpath));
		}

		/// <summary>
		/// The selected value as a number; defaultValue when the node is missing or not a number.
		/// </summary>
		public static int GetNodeValueIndirect(XmlNode node, string xpath, int defaultValue)
		{
			int value;
			return int.TryParse(GetNodeValueIndirect(node, xpath), out value) ? value : defaultValue;
		}
	}
}
