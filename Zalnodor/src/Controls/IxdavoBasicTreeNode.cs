/*
 * Holds a tree node's icon choice for IxdavoBasicTreeView, which draws IconImage when it is set
 * and otherwise looks IconIndex up in its IconImageList. -1 in IconIndex means no index. Each
 * constructor sets at most one choice and refuses a bad value for it, while the properties accept
 * any value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zalnodor.Controls
{
        public class IxdavoBasicTreeNode : TreeNode
        {
            #region field
            #region デザイナから変更が可能なメンバー変数
            private Image _iconImage;

            private int _iconIndex;
            #endregion
            #endregion

            #region constructor
            public IxdavoBasicTreeNode()
            {
                _iconImage = null;
                _iconIndex = -1;
            }

            /// <summary>
            /// A negative index is refused with an exception here, but the IconIndex setter stores
            /// negative values unchecked. GetIconImage treats any out-of-range value as no icon.
            /// </summary>
            public IxdavoBasicTreeNode(int iconIndex)
            {
                if(iconIndex < 0)
                {
                    throw new ArgumentNullException("iconIndex");
                }
                _iconIndex = iconIndex;
                _iconImage = null;
            }

            public IxdavoBasicTreeNode(Image iconImage)
            {
                if(iconImage == null)
                {
                    throw new ArgumentNullException("iconImage");
                }
                _iconImage = iconImage;
                _iconIndex = -1;
            }
            #endregion constructor

            #region property
            public int IconIndex
            {
                set
                {
                    _iconIndex = value;
                }
                get
                {
                    return _iconIndex;
                }
            }

            public System.Drawing.Image IconImage
            {
                set
                {
                    _iconImage = value;
                }
                get
                {
                    return _iconImage;
                }
            }
            #endregion
        }
}
