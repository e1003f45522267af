/*
 * Wraps SoapFormatter so that SOAP files can be read and written under a different type namespace
 * URI than the one SoapFormatter itself expects or emits. Deserialize loads the stream as XML and
 * moves the first StandardUSBDevice element's namespace to C_VXIV_URI. It then passes the
 * rewritten bytes to SoapFormatter. Serialize runs the other way: SoapFormatter writes to a
 * buffer, and the namespace is rewritten to C_SOLBETOR_URI before the output is saved to the
 * caller's stream. Binder, Context and SurrogateSelector throw NotSupportedException on both get
 * and set.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml;

namespace Zalnodor.Music.File
{
    class ConfigSettingsFormatter : IFormatter
    {
        private const string C_VXIV_URI = "http://schemas.microsoft.com/clr/nsassem/Zalnodor.Music.Types/MusicEditorVx4%2C%20Version%3D4.0.0.0%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3Dnull";
        private const string C_VXIII_URI = "http://schemas.microsoft.com/clr/nsassem/Zalnodor.Music.Types/MusicEditorVxIII%2C%20Version%3D3.0.0.0%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3Dnull";
        private const string C_VXII_URI = "http://schemas.microsoft.com/clr/nsassem/Zalnodor.Music.Types/MusicEditorVxII%2C%20Version%3D2.0.0.0%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3Dnull";
        private const string C_VX_URI = "http://schemas.microsoft.com/clr/nsassem/Zalnodor.Music.Types/MusicEditorVx%2C%20Version%3D1.0.1.0%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3Dnull";
        private const string C_SOLBETOR_URI = "http://schemas.microsoft.com/clr/nsassem/Zalnodor.Music.Types/Zalnodor.Music.Types%2C%20Version%3D1.0.0.0%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3Dnull";

        /// <summary>
        /// Does all the actual object graph work. This class only edits the XML on either side of
        /// it.
        /// </summary>
        private IFormatter _baseFormatter = new SoapFormatter();

        #region IFormatter メンバ

        public SerializationBinder Binder
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public StreamingContext Context
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Scans the elements in document order and stops at the first one whose qualified name
        /// ends with StandardUSBDevice. If that name has no prefix, it stops with no URI and
        /// returns false. Otherwise every occurrence of that URI text in the whole document is
        /// replaced, and the result is reloaded. Callers ignore the return value.
        /// </summary>
        private static bool ReplaceURI(XmlDocument xml, string repURI)
        {
            string oldURI = String.Empty;
            foreach (XmlNode node in xml.DocumentElement.SelectNodes("//*"))
            {
                if (node.Name.EndsWith("StandardUSBDevice"))
                {
                    if (node.Name.Contains(":") == false)
                    {
                        break;
                    }
                    oldURI = node.NamespaceURI;
                    break;
                }
            }

            // An empty value means there was no matching element, or it had no prefix. In that
            // case the document is left unchanged.
            if (string.IsNullOrEmpty(oldURI) == false)
            {
                string outXML = xml.OuterXml;
                // This is a plain text replace over the entire markup, not just the matched
                // element. Any attribute, text or other element containing the same URI string
                // changes too.
                outXML = outXML.Replace(oldURI, repURI);
                xml.LoadXml(outXML.ToString());
                return true;
            }
            return false;
        }

        public object Deserialize(Stream serializationStream)
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities.
            xml.XmlResolver = null;
            xml.Load(serializationStream);
            // Guarantees that ReplaceURI has a root element to call SelectNodes on.
            if (xml.DocumentElement == null)
            {
                throw new XmlException();
            }

            ReplaceURI(xml, C_VXIV_URI);

            // The edited XML is written to a buffer, and SoapFormatter then reads it from a fresh
            // stream positioned at the start.
            MemoryStream st = new MemoryStream();
            xml.Save(st);
            st.Flush();
            st.Close();
            // MemoryStream.ToArray still returns the contents after Close.
            byte[] buf = st.ToArray();

            object ret;
            using (st = new MemoryStream(buf))
            {
                ret = _baseFormatter.Deserialize(st);
            }
            return ret;
        }

        public void Serialize(Stream serializationStream, object graph)
        {
            // Buffering first lets the SOAP output be edited as XML before anything reaches the
            // caller's stream.
            MemoryStream st = new MemoryStream();
            _baseFormatter.Serialize(st, graph);
            st.Flush();
            st.Close();
            byte[] buf = st.ToArray();

            using (st = new MemoryStream(buf))
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(st);
                // If no StandardUSBDevice element carries a prefix, the SoapFormatter output is
                // saved unchanged.
                ReplaceURI(xml, C_SOLBETOR_URI);
                // Writes to the caller's stream without closing or disposing it.
                xml.Save(serializationStream);
            }
        }

        public ISurrogateSelector SurrogateSelector
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
