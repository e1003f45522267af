/*
 * An immutable tag for category nodes that keeps node type and user data and passes the icon index
 * to the base tag.
 */
namespace Zalnodor.Controls
{
    /// <summary>
    /// カテゴリノードの Tag。ノード種別、アイコン番号と、カテゴリを表すユーザーデータ（キーワード）を持つ。
    /// </summary>
    public class IxdavoLibraryTargetTreeViewNodeTag : IxdavoBasicTreeViewNodeTag
    {
        private readonly IxdavoLibraryTargetTreeViewNodeType _type;
        private readonly object _userData;

        public IxdavoLibraryTargetTreeViewNodeTag(IxdavoLibraryTargetTreeViewNodeType type,
            IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex, object userData)
        {
            _type = type;
            _userData = userData;
            // Cast to int for the base tag's IconIndex.
            this.IconIndex = (int)iconIndex;
        }

        /// <summary>ノード種別</summary>
        public IxdavoLibraryTargetTreeViewNodeType Type
        {
            get { return _type; }
        }

        /// <summary>ユーザーデータ（カテゴリID）</summary>
        public object UserData
        {
            get { return _userData; }
        }
    }
}
