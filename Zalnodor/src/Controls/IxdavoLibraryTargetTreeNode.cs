/*
 * A tree node that carries a node type, a target ID, an optional drive letter and mutable user
 * data. One constructor shows an icon by index and leaves drive letter and user data null. The
 * other shows an icon image and takes a drive letter and user data. IsFlashUpdateNode and
 * IsSdRippingNode report on the user data by checking its type.
 */
using System.Drawing;

namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoLibraryTargetTreeView のノード。ノード種別、ターゲットID、ドライブレター、ユーザーデータを持つ。
    /// 未登録ターゲットでは TargetID にボリュームシリアルが入る。
    /// </summary>
    public class IxdavoLibraryTargetTreeNode : IxdavoBasicTreeNode
    {
        private readonly IxdavoLibraryTargetTreeViewNodeType _type;
        private readonly uint _targetId;
        private readonly string _driveLetter;
        private object _userData;

        /// <summary>
        /// アイコン番号で表示するノード（ライブラリ、全曲、プレイリスト、カテゴリ等）
        /// </summary>
        public IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType type, string text,
            uint targetId, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            _type = type;
            _targetId = targetId;
            // Index-based nodes start without drive letter or user data, so both Is properties are
            // false until UserData is set.
            _driveLetter = null;
            this.Text = text;
            // Stored as int in the base node; ImageIconIndex casts it back.
            this.IconIndex = (int)iconIndex;
        }

        /// <summary>
        /// アイコン画像で表示するノード（ターゲット、未登録ターゲット）
        /// </summary>
        public IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType type, string text,
            string driveLetter, uint targetId, object userData, Image iconImage)
        {
            _type = type;
            _targetId = targetId;
            _driveLetter = driveLetter;
            _userData = userData;
            this.Text = text;
            this.IconImage = iconImage;
        }

        /// <summary>ノード種別</summary>
        public IxdavoLibraryTargetTreeViewNodeType Type
        {
            get { return _type; }
        }

        /// <summary>ターゲットID（ライブラリは 0、未登録ターゲットはボリュームシリアル）</summary>
        public uint TargetID
        {
            get { return _targetId; }
        }

        /// <summary>ドライブレター（持たないノードは null）</summary>
        public string DriveLetter
        {
            get { return _driveLetter; }
        }

        /// <summary>ユーザーデータ</summary>
        public object UserData
        {
            get { return _userData; }
            // User data is the only mutable state here; replacing it changes what
            // IsFlashUpdateNode and IsSdRippingNode report.
            set { _userData = value; }
        }

        /// <summary>アイコン番号</summary>
        public IxdavoLibraryTargetTreeViewNodeIconIndex ImageIconIndex
        {
            // A plain cast, so an int with no named member, such as 5, comes back as an unnamed
            // enum value.
            get { return (IxdavoLibraryTargetTreeViewNodeIconIndex)this.IconIndex; }
        }

        /// <summary>フラッシュ更新の確認対象のノードか（FlashUpdateTargetUserData を持つ）</summary>
        public bool IsFlashUpdateNode
        {
            get { return _userData is FlashUpdateTargetUserData; }
        }

        /// <summary>SDリッピングのデータベースを持つノードか</summary>
        public bool IsSdRippingNode
        {
            get
            {
                FlashUpdateTargetUserData data = _userData as FlashUpdateTargetUserData;
                // False for any other user data, null included; true only when the
                // FlashUpdateTargetUserData reports UpdateChecker_Sd_Ripping.
                return (data != null) && (data.UpdateChecker == IxdavoLibraryTargetTreeViewUserData.UpdateChecker_Sd_Ripping);
            }
        }
    }
}
