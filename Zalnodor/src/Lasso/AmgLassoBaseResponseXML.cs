using System.Xml;

namespace Zalnodor.Lasso
{
	/// <summary>
	/// Summary description for AmgLassoBaseResponseXML.
	/// </summary>
	public class AmgLassoBaseResponseXML
	{
		/// <summary>
		/// Validates if the response is a "not found" response
		/// </summary>
		/// <param name="xml">XML payload</param>
		/// <returns>true if notFound exist in response</returns>
		public static bool IsNotFound( XmlDocument xml )
		{
			// A missing payload is treated the same as a reply that says nothing was found.
			if( xml == null )
				return true;

			// If this node exist then the object could not be found, and must return null.
			XmlNode nNotFound = xml.SelectSingleNode("/dmrResponse/notFound"); 
			// Only the presence of the notFound element matters; its content is never read.
			if( nNotFound != null )
				return true;
		
			return false;
		}
	}
}
