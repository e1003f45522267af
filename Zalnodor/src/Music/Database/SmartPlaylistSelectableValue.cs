namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Values offered in a list for a rule: encoding types, the four SOLBETOR keywords and the
    /// thirteen analysis categories. A rule stores the name.
    /// </summary>
    public enum SmartPlaylistSelectableValue
    {
        None,
        MP3,
        WMA,
        M4A,
        WAV,
        FLAC,
        SOLBETOR_Soft,
        SOLBETOR_Standard,
        SOLBETOR_Urban,
        SOLBETOR_Powerful,
        Silent,
        Simple,
        Velvety,
        Calm,
        Amber,
        Orthodox,
        Upbeat,
        Drift,
        Urban,
        Sync,
        Sledge,
        Powerful,
        Crazy,
    }
}
