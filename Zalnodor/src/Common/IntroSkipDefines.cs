/*
 * Holds intro-skip time constants in seconds: a fallback for invalid stored settings, the app
 * default, and the allowed range.
 */
namespace Zalnodor.Common
{
    /// <summary>
    /// Holds only constants, so callers read them through the type name; the empty public
    /// constructor adds nothing.
    /// </summary>
    public class IntroSkipDefines
    {
        public IntroSkipDefines()
        { 
        }

        /// <summary>
        /// SystemSettingからデータを読み込んだ結果が不正だった時に使用するイントロスキップ時間(秒)
        /// </summary>
        public const int DefaultIntroSkipPlaybackTimeDataBaseValue = 0;

        /// <summary>
        /// アプリ側で使用するイントロスキップのデフォルト値(秒)
        /// </summary>
        public const int DefaultIntroSkipPlaybackTime = 30;

        /// <summary>
        /// 最小値
        /// </summary>
        public const int MinimumIntroSkipPlaybackTime = 5;

        /// <summary>
        /// 最大値
        /// </summary>
        public const int MaximumIntroSkipPlaybackTime = 60;
    }
}
