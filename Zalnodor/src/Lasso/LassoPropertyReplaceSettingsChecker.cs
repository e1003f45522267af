/*
 * Reads the lookup-replace bit mask from the application settings once, when an instance is built,
 * and answers for each song property whether a lookup result may overwrite it. Each property tests
 * that property's flag against the stored mask.
 */
using Zalnodor.Controls;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// Which song properties a lookup result may overwrite, read once from the LookupReplaceData setting
    /// (the option dialog's "replace" check boxes).
    /// </summary>
    public class LassoPropertyReplaceSettingsChecker
    {
        /// <summary>
        /// Read only in the constructor, so a settings change made after construction does not
        /// affect this instance.
        /// </summary>
        private readonly uint _mask;

        public LassoPropertyReplaceSettingsChecker()
        {
            _mask = Properties.Settings.Default.LookupReplaceData;
        }

        public bool IsReplaceSongName { get { return IsReplace(AmgReplaceDataFlags.SongName); } }
        public bool IsReplaceAlbumName { get { return IsReplace(AmgReplaceDataFlags.AlbumName); } }
        public bool IsReplaceArtistName { get { return IsReplace(AmgReplaceDataFlags.ArtistName); } }
        public bool IsReplaceGenreName { get { return IsReplace(AmgReplaceDataFlags.GenreName); } }
        public bool IsReplaceAlbumTrack { get { return IsReplace(AmgReplaceDataFlags.TrackNo); } }
        public bool IsReplaceYear { get { return IsReplace(AmgReplaceDataFlags.Year); } }
        public bool IsReplacePublisher { get { return IsReplace(AmgReplaceDataFlags.Publisher); } }
        public bool IsReplaceComposerName { get { return IsReplace(AmgReplaceDataFlags.Composer); } }

        private bool IsReplace(AmgReplaceDataFlags flag)
        {
            // Every bit of the flag must be set; for example, mask 0b0101 with flag 0b0100 gives
            // 0b0100, which equals the flag, so the answer is true.
            return (_mask & (uint)flag) == (uint)flag;
        }
    }
}
