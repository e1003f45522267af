using System;
using System.IO;
using System.Xml.Serialization;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// A target's extended settings and sync statistics, kept as XML in ITargetDevice.ExtendProperty:
    /// one element per property (&lt;TargetExtendInfo&gt;&lt;ModelType&gt;11JJN&lt;/ModelType&gt;...), which is also
    /// how MainFrameForm reads single values from it. Values are stored as given.
    /// </summary>
    public class TargetExtendInfo
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(TargetExtendInfo));

        public string RegisterdProduct { get; set; }
        public string ModelType { get; set; }
        public string ModelName { get; set; }
        public bool EnableAlbumArt { get; set; }
        public bool EnableSabiIntroScan { get; set; }
        public bool EnableNormalize { get; set; }
        public bool EnableUpdateTag { get; set; }
        public bool EnableM3UPlaylist { get; set; }
        public ulong AvailableAreaSize { get; set; }
        public int TotalSongCount { get; set; }
        public ulong TotalSongFileSize { get; set; }
        public int TotalVideoCount { get; set; }
        public ulong TotalVideoFileSize { get; set; }
        public int TotalMBArtCount { get; set; }
        public ulong TotalMBArtFileSize { get; set; }

        /// <summary>
        /// 0 never stored; MainFrameForm stores 1 at registration, 3 when a sync starts, 2 when it ends.
        /// </summary>
        public int Sync_Stat { get; set; }
        /// <summary>Version of the program that stored Sync_Stat.</summary>
        public string Sync_Version { get; set; }
        /// <summary>When Sync_Stat was stored.</summary>
        public DateTime Sync_Date { get; set; }

        public void Sync_Store(Version version, int stat)
        {
            Sync_Stat = stat;
            Sync_Version = version.ToString();
            Sync_Date = DateTime.Now;
        }

        /// <summary>
        /// The device's extended info; a device without any gets a new one with default values.
        /// </summary>
        public static TargetExtendInfo GetTargetExtendInfo(ITargetDevice dev)
        {
            if (string.IsNullOrEmpty(dev.ExtendProperty))
                return new TargetExtendInfo();
            using (StringReader reader = new StringReader(dev.ExtendProperty))
            {
                return (TargetExtendInfo)_serializer.Deserialize(reader);
            }
        }

        public static void SetTargetExtendInfo(ITargetDevice dev, TargetExtendInfo info)
        {
            using (StringWriter writer = new StringWriter())
            {
                _serializer.Serialize(writer, info);
                dev.ExtendProperty = writer.ToString();
            }
        }
    }
}
