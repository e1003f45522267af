/*
 * A node class that adds nothing to the icon-index tree node and only passes its arguments on, so
 * type checks can tell these nodes apart.
 */
namespace Zalnodor.Controls
{
    /// <summary>
    /// ターゲットの全ビデオノードの下に置く動画プレイリストのノード
    /// </summary>
    public class IxdavoLibraryTargetVideoPlaylistNode : IxdavoLibraryTargetTreeNode
    {
        public IxdavoLibraryTargetVideoPlaylistNode(IxdavoLibraryTargetTreeViewNodeType type, string text,
            uint targetId, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
            : base(type, text, targetId, iconIndex)
        {
        }
    }
}
