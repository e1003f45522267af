// Stand-in for AMG.Lasso.Engine and XmlResponse of the AMG Lasso SDK (AMG.Lasso.dll): posts a request to the
// service address it is given and returns the XML answer. When nothing answers it throws CommunicationException,
// TimeoutException when the time runs out, LassoServerException for an error status, UnexpectedErrorException
// for an answer that is not a Lasso response.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace AMG.Lasso
{
	public class XmlResponse
	{
		public string Xml { get; internal set; }
	}

	public class Engine
	{
		public Uri ServerUri { get; set; }
		public string ServiceAccessKey { get; set; }
		/// <summary>Milliseconds.</summary>
		public int Timeout { get; set; }
		public string DeviceId { get; set; }
		public string UserId { get; set; }

		public Engine() { Timeout = 60 * 1000; }

		public XmlResponse LookupXml(Request request, int maxResponses)
		{
			if (ServerUri == null) throw new InvalidOperationException("ServerUri is not set");
			byte[] body;
			using (var ms = new MemoryStream())
			{
				using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
				{
					w.WriteStartElement("dmrRequest");
					w.WriteAttributeString("type", request.Kind);
					w.WriteAttributeString("maxResponses", maxResponses.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("language", (request.Language ?? CultureInfo.InvariantCulture).Name);
					w.WriteAttributeString("sak", ServiceAccessKey ?? string.Empty);
					w.WriteAttributeString("deviceID", DeviceId ?? string.Empty);
					w.WriteAttributeString("userID", UserId ?? string.Empty);
					request.WriteBody(w);
					w.WriteEndElement();
				}
				body = ms.ToArray();
			}

			string text;
			try
			{
				var http = (HttpWebRequest)WebRequest.Create(ServerUri);
				http.Method = "POST";
				http.ContentType = "text/xml; charset=utf-8";
				http.Timeout = http.ReadWriteTimeout = Timeout;
				http.ContentLength = body.Length;
				using (Stream s = http.GetRequestStream()) s.Write(body, 0, body.Length);
				using (var res = (HttpWebResponse)http.GetResponse())
				using (var reader = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
					text = reader.ReadToEnd();
			}
			catch (WebException e)
			{
				if (e.Status == WebExceptionStatus.Timeout) throw new TimeoutException("Lasso service did not answer in time", e);
				if (e.Status == WebExceptionStatus.ProtocolError) throw new LassoServerException("Lasso service error: " + e.Message, e);
				throw new CommunicationException("Lasso service not reachable: " + e.Message, e);
			}
			catch (IOException e)
			{
				throw new CommunicationException("Lasso service not reachable: " + e.Message, e);
			}

			try
			{
				var doc = new XmlDocument();
				doc.LoadXml(text);
				if (doc.DocumentElement.Name != "dmrResponse") throw new XmlException("root is " + doc.DocumentElement.Name);
			}
			catch (XmlException e)
			{
				throw new UnexpectedErrorException("Not a Lasso response", e);
			}
			return new XmlResponse { Xml = text };
		}
	}
}
