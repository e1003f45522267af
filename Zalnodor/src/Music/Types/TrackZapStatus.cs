namespace Zalnodor.Music.Types
{
    /// <summary>
    /// ATT_SUB_ID under SongAttribute.Zap_Index; ZAP_OFF is the lookup status row (1004-1).
    /// </summary>
    public enum TrackZapStatus
    {
        ZAP_OFF = 1,
    }
}
