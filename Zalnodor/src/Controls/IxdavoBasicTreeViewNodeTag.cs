/*
 * Carries the same two icon fields as IxdavoBasicTreeNode, an image or an index into an image
 * list, for use as a node's Tag object. IxdavoBasicTreeView draws icons only from
 * IxdavoBasicTreeNode, never from this tag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zalnodor.Controls
{
        /// <summary>
        /// Tag object with the same icon choice as IxdavoBasicTreeNode; CreateNewNode requires
        /// one.
        /// </summary>
        public class IxdavoBasicTreeViewNodeTag
        {
            #region field
            #region デザイナから変更が可能なメンバー変数

            /// <summary>
            /// -1 marks no index. Each constructor sets the choice it is given and clears the
            /// other, so at most one is set when the tag is created.
            /// </summary>
            private int _iconIndex;
            private Image _iconImage;
            #endregion
            #endregion

            #region constructor
            public IxdavoBasicTreeViewNodeTag()
            {
                _iconImage = null;
                _iconIndex = -1;
            }

            /// <summary>
            /// Rejects negative indexes, since the other constructors use -1 for no index; the
            /// IconIndex setter does no such check.
            /// </summary>
            public IxdavoBasicTreeViewNodeTag(int iconIndex)
            {
                if (iconIndex < 0)
                {
                    throw new ArgumentOutOfRangeException("iconIndex");
                }
                _iconIndex = iconIndex;
                _iconImage = null;
            }

            public IxdavoBasicTreeViewNodeTag(Image iconImage)
            {
                if (iconImage == null)
                {
                    throw new ArgumentNullException("iconImage");
                }
                _iconImage = iconImage;
                _iconIndex = -1;
            }
            #endregion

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
