/*
 * A multi-select, owner-drawn list box that raises ItemDrag when a button is pressed on an already
 * selected item and the pointer then moves beyond the system drag size. Mouse down arms a drag
 * box. Mouse move fires the event once and disarms the box. Mouse up also disarms it.
 * AutoScrollPosition turns TopIndex into a pixel offset.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 全項目をオーナードローで描く複数選択のリストボックス。
    /// 選択項目の上でマウスを押したままドラッグ距離を超えると ItemDrag を発生させる。
    /// </summary>
    public class IxdavoFullCustomListBox : ListBox
    {
        /// <summary>
        /// 項目のドラッグ開始
        /// </summary>
        public event ItemDragEventHandler ItemDrag;

        private Rectangle _dragBox = Rectangle.Empty;
        private MouseButtons _dragButton = MouseButtons.None;

        public IxdavoFullCustomListBox()
        {
            // Item drawing is left to DrawItem handlers; IntegralHeight is off so the control can
            // take any height without being snapped to whole items.
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.SelectionMode = SelectionMode.MultiExtended;
            this.IntegralHeight = false;
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// スクロール位置（縦方向は 0 以下、ScrollableControl と同じ向き）
        /// </summary>
        public Point AutoScrollPosition
        {
            get
            {
                int top = (this.Items.Count > 0) ? this.TopIndex : 0;
                // Negative, as in ScrollableControl: TopIndex 3 with ItemHeight 16 gives (0, -48),
                // and an empty list gives (0, 0).
                return new Point(0, -top * this.ItemHeight);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int index = this.IndexFromPoint(e.Location);
            if (index >= 0 && this.GetSelected(index))
            {
                Size dragSize = SystemInformation.DragSize;
                // The box is centred on the press point and sized by SystemInformation.DragSize,
                // so small pointer jitter does not start a drag.
                _dragBox = new Rectangle(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height);
                _dragButton = e.Button;
            }
            else
            {
                // Pressing on empty space or on an unselected item disarms, so drags start only
                // from selected items.
                _dragBox = Rectangle.Empty;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Fires only while the pressed button is still held and the pointer has left the box;
            // clearing the box first makes the event fire once per press.
            if (_dragBox != Rectangle.Empty && (e.Button & _dragButton) != 0 && !_dragBox.Contains(e.Location))
            {
                _dragBox = Rectangle.Empty;
                int index = this.IndexFromPoint(e.Location);
                // Uses the item now under the pointer, falling back to SelectedItem when the
                // pointer is over no item.
                object item = (index >= 0) ? this.Items[index] : this.SelectedItem;
                OnItemDrag(new ItemDragEventArgs(_dragButton, item));
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _dragBox = Rectangle.Empty;
            base.OnMouseUp(e);
        }

        protected virtual void OnItemDrag(ItemDragEventArgs e)
        {
            if (ItemDrag != null)
            {
                ItemDrag(this, e);
            }
        }
    }
}
