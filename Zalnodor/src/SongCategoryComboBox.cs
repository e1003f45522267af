/*
  チェックボックス付きComboBoxコントロール
*/

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Zalnodor
{
    /// <summary>
    /// A drop-down-list ComboBox that holds 13 on/off category flags instead of a list of objects.
    /// Opening it shows a ContextMenuStrip of checkable items in place of the native list. The edit
    /// area draws the icons of the checked categories. The flag array is the single state shared by
    /// the popup items, the keyboard handler and the painting code.
    /// </summary>
    public class SongCategoryComboBox : ComboBox
    {
        #region デフォルトプロパティ値

        private const int C_Def_DropDownHeight = 80;

        #endregion

        #region 未持続データ
        /// <summary>
        /// Holds one flag per category. Index i matches _ItemTexts[i] and _ItemIcons[i]:
        /// _createPopupList, showDropDown and OnDrawItem index all three arrays with the same i, so
        /// the lengths must agree.
        /// </summary>
        private readonly bool[] _checkStates = new bool[13];
        /// <summary>
        /// Applied to the popup each time showDropDown opens it.
        /// </summary>
        private int _DropDownHeight = C_Def_DropDownHeight;

        /// <summary>
        /// Created on the first drop-down and reused for every later one. It stays null until then.
        /// </summary>
        private ContextMenuStrip _pop;
        #endregion

        /// <summary>
        /// DropDownList stops free text entry. OwnerDrawFixed routes painting of the edit area to
        /// OnDrawItem. Shrinking the native list to 1x1 keeps it from showing behind the custom
        /// popup.
        /// </summary>
        public SongCategoryComboBox()
        {
            base.DropDownStyle = ComboBoxStyle.DropDownList;
            base.DrawMode = DrawMode.OwnerDrawFixed;
            MinimumSize = new Size(1, 1);
            base.DropDownWidth = 1;
            base.DropDownHeight = 1;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            base.DropDownWidth = 1;
            base.DropDownHeight = 1; //本来の設定値とは違うが、デザイナが設定を反映させない
        }
        #region プロパティ
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new object DataSource
        {
            get { return null; } //常にnullを返して、抑制する
        }

        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool[] Items
        {
            // Returns the live array rather than a copy, so callers can set flags in place. Such
            // writes do not repaint the control. An open popup is also not updated; showDropDown
            // copies the flags into the items only when it opens.
            get { return _checkStates; }
        }

        // hide base members
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        new public ComboBoxStyle DropDownStyle
        {
            // Only a getter is offered here, so this type exposes no way to change the style set
            // in the constructor.
            get { return base.DropDownStyle; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]    
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public DrawMode DrawMode
        {
            get { return base.DrawMode; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]    
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int DropDownWidth
        {
            // Reports the control's width, because showDropDown sizes the popup to that width.
            get { return Width; }
        }

        [DefaultValue(C_Def_DropDownHeight)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public new int DropDownHeight
        {
            get { return _DropDownHeight; }
            set
            {
                _DropDownHeight = value;
                // Before the popup exists, only the field is stored; showDropDown applies it at
                // the next opening.
                if (_pop != null)
                {
                    _pop.Height = value;
                }
            }
        }
        #endregion

        #region ドロップボックス表示

        /// <summary>
        /// Builds one checkable menu item per category, using that category's text and icon and
        /// starting from its current flag. The items are sized to the control width and drawn by
        /// _item_Paint. Each item writes its check state back into _checkStates.
        /// </summary>
        private ContextMenuStrip _createPopupList()
        {
            var c = new ContextMenuStrip();

            #region ドロップダウンリストを作る

            for (int i = 0; i < _ItemTexts.Length; i++)
            {
                var item = new ToolStripMenuItem(_ItemTexts[i], _ItemIcons[i])
                {
                    CheckOnClick = true,
                    Checked = _checkStates[i],
                    AutoSize = false,
                    Width = Width,
                    Margin = Padding.Empty
                };
                item.Paint += _item_Paint;
                item.BackColor = BackColor;
                item.ForeColor = ForeColor;
                item.Font = Font;

                int[] refIdx = {i}; //ループの中でローカル変数をクロージャーに受け渡すため
                item.CheckedChanged += (s, e) =>
                                        {
                                            // Copies item.Checked so the flag always matches the
                                            // tick shown in the list.
                                            _checkStates[refIdx[0]] = ((ToolStripMenuItem)s).Checked;
                                            // Repaints the edit area so its icons follow the new
                                            // flag at once.
                                            Invalidate();
                                        };
                c.Items.Add(item);
            }
            #endregion

            #region ドロップダウンリスト固有イベント
            c.Closing += (s, e) =>
                         {
                             // Keeps the popup open after a click so several categories can be
                             // toggled in one visit. Other close reasons, such as clicking
                             // outside, still close it.
                             e.Cancel = e.CloseReason == ToolStripDropDownCloseReason.ItemClicked;
                         };
            c.KeyDown += _pop_KeyDown;
            #endregion
            return c;
        }

        #region ドロップダウンリスト固有イベント
        /// <summary>
        /// Space flips the highlighted item. That raises CheckedChanged, which updates _checkStates
        /// and repaints the control. The break stops after the first selected item.
        /// </summary>
        private void _pop_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                	case Keys.Space:
                    foreach (ToolStripMenuItem i in _pop.Items)
                    {
                        if (i.Selected)
                        {
                            i.Checked ^= true; //反転
                            break;
                        }
                    }
                    break;                
            }
        }

        private void _pop_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Replaces the default item look. The code fills the background, draws the check image at
        /// the item's left padding, then draws the category icon scaled to 16x16, then the text.
        /// For example, with a left padding of 4 and a check image 13 px wide, the check starts at
        /// x 4, the icon at 19 and the text at 37, all offset from the clip origin.
        /// </summary>
        private void _item_Paint(object sender, PaintEventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item == null) return;

            Color back = item.Selected ? SystemColors.MenuHighlight : item.BackColor;
            Color fore = item.Selected ? Color.White : item.ForeColor;
            Image check = item.Checked ? CommonImageResource._checked : CommonImageResource._unchecked;
            Image image = item.Image;
            Graphics g = e.Graphics;
            // The left padding is used for both the x and the y offset.
            var p = e.ClipRectangle.Location
                     + new Size(item.Padding.Left, item.Padding.Left);

            g.FillRectangle(new SolidBrush(back), e.ClipRectangle);
            g.DrawImage(check, p);
            p.X += check.Width + 2;
            g.DrawImage(image
                     , new Rectangle(p, new Size(16, 16))
                     , new Rectangle(Point.Empty, image.Size)
                     , GraphicsUnit.Pixel);
            // Moves past the 16 px icon plus a 2 px gap.
            p.X += 18;
            g.DrawString(item.Text, item.Font, new SolidBrush(fore), p);
        }
        #endregion
        #endregion

        #region パブリックオーバーライドイベント
        /// <summary>
        /// Only the edit portion, the ComboBoxEdit state, gets content drawn, since the native list
        /// is never meant to be seen. The background is filled in either case.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            var cp = new Point(e.Bounds.X, e.Bounds.Y);
            
            if (Enabled)
            {
                e.DrawBackground();
            }
            else
            {
                using (var back = new SolidBrush(SystemColors.Control))
                    e.Graphics.FillRectangle(back, e.Bounds);
            }
            if ((e.State & DrawItemState.ComboBoxEdit) != 0)
            {
                var checkCount = 0;
                foreach (var b in _checkStates)
                {
                    if (b) checkCount++;
                }
                if (0 < checkCount)
                {
                    var cr = e.Bounds;
                    // Spaces the icons evenly but never more than 16 px apart. With a width of 120
                    // and 3 flags set, 40 is capped to 16. With a width of 60 and 5 flags set, the
                    // step is 12, so the 16 px icons overlap.
                    float w = Math.Min(cr.Width / (float)checkCount, 16);
                    float x = e.Bounds.Left;
                    for (int i = 0; i < _checkStates.Length; i++)
                    {
                        if (_checkStates[i])
                        {
                            cp.X = (int)x;
                            Image image = _ItemIcons[i];
                            e.Graphics.DrawImage(image,
                                             new Rectangle(cp, new Size(16, 16)),
                                             new Rectangle(new Point(0, 0), image.Size),
                                             GraphicsUnit.Pixel);
                            x += w;
                            // With exactly one category chosen, its name follows the icon at x
                            // plus the step.
                            if (checkCount == 1)
                            {
                                using (var fb = new SolidBrush((e.State & DrawItemState.Selected) == DrawItemState.Selected ? Color.White : ForeColor))
                                {
                                    cp.X = (int)x;
                                    e.Graphics.DrawString(_ItemTexts[i], Font, fb, cp);
                                }
                            }
                        }
                    }
                }
                else //選択された項目がない
                {
                    // With no flag set, the not-specified resource text fills the edit area
                    // instead.
                    using (var fb = new SolidBrush((e.State & DrawItemState.Selected) == DrawItemState.Selected ? Color.White : ForeColor))
                    {
                        e.Graphics.DrawString(Zalnodor.Properties.Resources.String_Category_NotSpecified
                            , Font, fb, e.Bounds);
                    }
                }

                if (!Enabled) // unable to Focus but greyishly show text
                    using (var brush = new SolidBrush(Color.FromArgb(0x5a, Color.White)))
                        e.Graphics.FillRectangle(brush, e.Bounds);
            }
        }

        /// <summary>
        /// The base method is not called, so DropDown event handlers are not raised. The custom
        /// popup is shown in place of the native list.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            showDropDown();
        }

        /// <summary>
        /// Only the Down key opens the popup. The base method is not called for any key, so KeyDown
        /// event handlers are not raised from here.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
            	case Keys.Down:
                    showDropDown();
                    break;
                
            }
        }
        #endregion

        #region インスタンスメソッド

        /// <summary>
        /// Creates the popup if needed and returns early when it is already visible. It then sizes
        /// the popup and every item to the control width and the configured height. The flags are
        /// copied into the items so that changes made through Items while closed are shown. The
        /// loop indexes the popup items by the flag index, so both must have 13 entries.
        /// </summary>
        private void showDropDown()
        {
            if (_pop == null) _pop = _createPopupList();
            if (_pop.Visible) return;
            //少なくともコントロールーの幅に納める
            _pop.MinimumSize = new Size(Width, 18);
            _pop.Width = Width;
            _pop.Height = _DropDownHeight;
            for (int i = 0; i < _checkStates.Length; i++)
            {
                ((ToolStripMenuItem)_pop.Items[i]).Checked = _checkStates[i];
            }
            foreach (var item in _pop.Items)
            {
                ((ToolStripItem)item).Width = _pop.Width;
            }
            base.DropDownWidth = _pop.Width;
            // Left and Bottom are in the parent's coordinates, which places the popup directly
            // under the control.
            _pop.Show(Parent, Left, Bottom);
            // Focus lets the popup receive Space from _pop_KeyDown without a click first.
            _pop.Focus();
        }
        #endregion

        private static void kf(object s, ToolStripDropDownClosingEventArgs e)
        {
            e.Cancel = e.CloseReason == ToolStripDropDownCloseReason.ItemClicked;
        }
        #region リソース
        /// <summary>
        /// The position of each text sets its category index. It must match the icon at the same
        /// position in _ItemIcons and the flag in _checkStates.
        /// </summary>
        private static readonly string[]
            _ItemTexts = {
                            Zalnodor.Properties.Resources.String_SN_Silent,
                            Zalnodor.Properties.Resources.String_SN_Simple,
                            Zalnodor.Properties.Resources.String_SN_Velvety,
                            Zalnodor.Properties.Resources.String_SN_Calm,
                            Zalnodor.Properties.Resources.String_SN_Amber,
                            Zalnodor.Properties.Resources.String_SN_Orthodox,
                            Zalnodor.Properties.Resources.String_SN_Upbeat,
                            Zalnodor.Properties.Resources.String_SN_Drift,
                            Zalnodor.Properties.Resources.String_SN_Urban,
                            Zalnodor.Properties.Resources.String_SN_Sync,
                            Zalnodor.Properties.Resources.String_SN_Sledge,
                            Zalnodor.Properties.Resources.String_SN_Powerful,
                            Zalnodor.Properties.Resources.String_SN_Crazy
                        };

        private static readonly Bitmap[]
            _ItemIcons = {
                    CommonImageResource.icon_image_silent,
                    CommonImageResource.icon_image_simple,
                    CommonImageResource.icon_image_gentle,
                    CommonImageResource.icon_image_relax,
                    CommonImageResource.icon_image_dynamic,
                    CommonImageResource.icon_image_orthodox,
                    CommonImageResource.icon_image_vivid,
                    CommonImageResource.icon_image_cool,
                    CommonImageResource.icon_image_urban,
                    CommonImageResource.icon_image_sync,
                    CommonImageResource.icon_image_active,
                    CommonImageResource.icon_image_powerful,
                    CommonImageResource.icon_image_crazy
                };

        #endregion
    }
}
