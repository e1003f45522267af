namespace Zalnodor.Music.Types
{
    /// <summary>
    /// ATT_SUB_ID of the zap attribute (SongAttribute.Zap_Index); ZAP_OFF is the analysis row.
    /// </summary>
    public enum TrackZapStatus
    {
        ZAP_OFF = 0,
    }
}
