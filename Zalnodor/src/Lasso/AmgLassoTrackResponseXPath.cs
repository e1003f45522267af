/*
 * Defines absolute XPath strings for a single-track response, each made by joining trackBase with
 * a child path that ends in text(), so a lookup yields the element's text.
 */
namespace Zalnodor.Lasso
{
	public class AmgLassoTrackResponseXPath
	{
		private const string trackBase = "/dmrResponse/track/";			

		public const string TrackID						= trackBase + "trackID/text()";		
		public const string TrackName					= trackBase + "title/text()";		
		/// <summary>
		/// ArtistID and ComposerID read ID from the short performer and composer entries.
		/// </summary>
		public const string ArtistID					= trackBase + "performers/shortPerformer/ID/text()";		
		public const string GenreCode					= trackBase + "/genreCode/text()";		
		public const string Confidence					= trackBase + "confidence/text()";		
		public const string ComposerID					= trackBase + "composers/shortComposer/ID/text()";		
		public const string TrackKeyName				= trackBase + "keyTitle/text()";		
	}
}
