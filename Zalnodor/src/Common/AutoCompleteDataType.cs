namespace Zalnodor.Common
{
	/// <summary>
	/// Which library values an edit box offers as auto-complete suggestions.
	/// </summary>
	public enum AutoCompleteDataType
	{
		None,
		SongName,
		AritstName,
		AlbumName,
		GenreName,
		TrackNo,
		Year,
		ComposerName,
		Publisher,
		WritterName,
		/// <summary>
		/// Artist and composer names together.
		/// </summary>
		ArtistAndComposer,
	}
}
