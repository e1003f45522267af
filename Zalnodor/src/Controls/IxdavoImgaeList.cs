/*
 * A designer component holding a list of name and image pairs for other controls to draw from;
 * Items never returns null, because assigning null replaces the list with an empty one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 名前付きアイコン画像のリストを持つコンポーネント。
    /// ツリービュー、アニメーションボタン、リストボックス等がインデックスまたは名前で画像を取り出す。
    /// </summary>
    public class IxdavoImgaeList : Component
    {
        /// <summary>
        /// 名前とアイコン画像の組
        /// </summary>
        public class IxdavoImageItem
        {
            /// <summary>
            /// Both fields are readonly, so a pair never changes after construction.
            /// </summary>
            private readonly string _name;
            private readonly Image _iconImage;

            public IxdavoImageItem(string name, Image iconImage)
            {
                _name = name;
                _iconImage = iconImage;
            }

            /// <summary>検索用の名前</summary>
            public string Name
            {
                get { return _name; }
            }

            /// <summary>アイコン画像</summary>
            public Image IconImage
            {
                get { return _iconImage; }
            }
        }

        private List<IxdavoImageItem> _items = new List<IxdavoImageItem>();

        public IxdavoImgaeList()
        {
        }

        public IxdavoImgaeList(IContainer container)
        {
            // Adding itself to the container lets the owner's components collection dispose it
            // together with the form.
            if (container != null)
            {
                container.Add(this);
            }
        }

        /// <summary>
        /// 画像の一覧。null を設定すると空の一覧になる。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<IxdavoImageItem> Items
        {
            get { return _items; }
            // Hidden from the property grid and designer serialization, so the list is filled in
            // code; a non-null list is kept by reference, so later changes to it show here.
            set { _items = (value != null) ? value : new List<IxdavoImageItem>(); }
        }
    }
}
