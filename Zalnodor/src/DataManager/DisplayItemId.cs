namespace Zalnodor.DataManager
{
	/// <summary>
	/// The file list columns the user can show or hide.
	/// </summary>
	public enum DisplayItemId
	{
		Title,
		ArtistName,
		AlbumName,
		GenreName,
		TrackNumber,
		Duration,
		Year,
		Publisher,
		Comment,
		Rating,
		Composer,
		SongWriter,
		EncodeType,
		Bitrate,
		SamplingRate,
		RegisterdDay,
		CreatedDay,
		FileSize,
		FilePath,
		FileName,
		AnalyzeStatus,
		AlbumArt,
		LastSyncDate,
		TrackLooupStatus,
	}
}
