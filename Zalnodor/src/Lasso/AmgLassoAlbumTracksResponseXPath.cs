/*
 * Holds XPath strings for reading an album-from-tracks response. The absolute forms start at
 * /dmrResponse. The short forms are relative and resolve only against the albumsFromTracks node
 * that AlbumBase selects.
 */
namespace Zalnodor.Lasso
{
	public class AmgLassoAlbumTracksResponseXPath
	{
		public const string AlbumBase					= "/dmrResponse/albumsFromTracks";
		public const string TrackID						= "tracks/track/tId/text()";

		public const string FullTrackID						= "/dmrResponse/albumsFromTracks/tracks/track/tId/text()";			
		/// <summary>
		/// Reads newTId next to tId, so one track node can yield both identifiers.
		/// </summary>
		public const string NewTrackID						= "tracks/track/newTId/text()";
		public const string FullNewTrackID						= "/dmrResponse/albumsFromTracks/tracks/track/newTId/text()";
		
		public const string TrackTitle					= "/dmrResponse/albumsFromTracks/tracks/track/title/text()";		
			
		public const string TrackNumber					= "tracks/track/trackNum/text()";
		public const string FullTrackNumber					= "/dmrResponse/albumsFromTracks/tracks/track/trackNum/text()";

		/// <summary>
		/// Performers sit under tracks rather than track, and this path selects element nodes, not
		/// text.
		/// </summary>
		public const string PerformerNode				= "/dmrResponse/albumsFromTracks/tracks/performers/performer";
		public const string AlbumNode					= "album";
		public const string FullAlbumNode					= "/dmrResponse/albumsFromTracks/album";
	}
}
