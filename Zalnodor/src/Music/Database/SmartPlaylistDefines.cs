/*
 * Holds shared limits for smart playlist rules: the no-data marker and the caps on day, week and
 * month counts.
 */
using System.Xml.Serialization;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database{
  public class SmartPlaylistDefines {
    public const string NoDataValue = "-";      // データ無しを表す文字列
    public const int MaxDaysCount = 99999;
    public const int MaxWeeksCount = 99999;
    public const int MaxMonthsCount = 9999;

  }
}
