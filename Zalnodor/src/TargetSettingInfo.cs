using System.Drawing;
using Zalnodor.Music.Types;

namespace Zalnodor
{
    /// <summary>
    /// What the target registration wizard asks: model, name, icon and the file formats the player
    /// takes.
    /// </summary>
    public class TargetSettingInfo
    {
        public string modelType = string.Empty;
        public string modelName = string.Empty;
        public string targetName = string.Empty;
        public Image targetIcon;
        public FileMask mediaFormatMask = FileMask.All;
    }
}
