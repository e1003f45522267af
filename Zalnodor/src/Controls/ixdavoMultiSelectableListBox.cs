/*
 * An owner-drawn, multi-select list box whose entries are IxdavoMultiSelectableListBoxItemData
 * objects, each holding a text and an integer state. The entry at index 0 is a catch-all entry
 * that ClearItems creates from the string given to Initialize or AllSelectionString.
 * OnSelectedIndexChanged keeps that entry from being selected together with others and keeps at
 * least one entry selected. It raises ValidSelectedIndexChanged unless
 * _preventSelectedIndexChanedEvent or AllowSelectedEventNotify blocks it. The mouse handlers arm a
 * drag point on a left press inside a selected entry and raise ItemDrag once the pointer leaves
 * the system drag rectangle. OnDrawItem paints a gradient highlight that depends on focus, plus an
 * optional icon looked up from each entry's state.
 */
using System;
using System.ComponentModel;

namespace Zalnodor.Controls
{
    /// <summary>
    /// ListBoxの項目選択方法をマルチモードにし、項目のハイライト表示をアレンジしたコントロール
    /// </summary>
    public class IxdavoMultiSelectableListBox : System.Windows.Forms.ListBox
    {
        //ドラッグ状態の変更通知を受け取るイベントハンドラ
        public delegate void IxdavoListBoxItemDrag(object sender, IxdavoListBoxDragEventArgs e);
        /// <summary>
        /// Raised by ItemDragEventNotify when a drag starts, carrying the selected entry's text and
        /// whether index 0 is the selected index.
        /// </summary>
        public event IxdavoListBoxItemDrag ItemDrag;
        
        //有効な選択項目が変化した時の通知イベントハンドラ
        public event System.EventHandler ValidSelectedIndexChanged;
        
        //アイコンを取得するデリゲート
        public delegate System.Drawing.Image GetIconImageDelegate(int iconIndex);
        
        //アイコンを取得するデリゲートの設定用プロパティ
        public GetIconImageDelegate getIconImageMethod = null;

        /// <summary>
        /// Text of the index-0 catch-all entry; ClearItems reads it when it rebuilds the list, and
        /// the AllSelectionString setter also renames the existing entry.
        /// </summary>
        private string _allSelectionString = null;
        /// <summary>
        /// While true, a re-entrant OnSelectedIndexChanged still applies its selection rules but
        /// does not raise ValidSelectedIndexChanged; code that sets it either restores the saved
        /// value or resets it to false afterwards.
        /// </summary>
        private bool _preventSelectedIndexChanedEvent = false;//ドラッグ操作時の自殺防止用フラグ
        /// <summary>
        /// Outside switch exposed through AllowSelectedEventNotify; it blocks only the
        /// ValidSelectedIndexChanged notification, not the selection rules.
        /// </summary>
        private bool _allowSelectedEventNotify = true;//選択変更通知時の自殺防止用フラグ
        /// <summary>
        /// Set on a left press and cleared on every mouse up, so OnMouseUp can tell that a
        /// right-button release happened while a left press was still recorded.
        /// </summary>
        private bool _mouseButtonLeftDown = false;
        /// <summary>
        /// Index of the most recent single selection; when a multi-selection includes index 0, it
        /// decides whether index 0 is dropped or the whole selection collapses to index 0.
        /// </summary>
        private int _lastSelectOne = 0;

        /// <summary>
        /// Point.Empty means no drag is pending; OnMouseMove starts a drag only while this holds a
        /// real press point.
        /// </summary>
        private System.Drawing.Point _mouseDownPoint = System.Drawing.Point.Empty;
        /// <summary>
        /// Left offset of the item text in pixels: 20 leaves room for the icon, 6 is used when
        /// icons are off, as set by DrawItemImage.
        /// </summary>
        private int _drawStartX = 20;//描画開始位置X
        private bool _drawItemImage = true;
        /// <summary>
        /// Value that GetState returns when it does not update a matching entry.
        /// </summary>
        private int _allSelectionState;
        /// <summary>
        /// Highlight colours and directions read by OnDrawItem through the Selection* properties;
        /// the Deactive pair is used when the control does not have focus.
        /// </summary>
        private System.Drawing.Color _selectionDeactiveColorStart = System.Drawing.Color.LightGray;//選択アイテムのグラディエーション表示色（失効時）
        private System.Drawing.Color _selectionDeactiveColorEnd = System.Drawing.Color.WhiteSmoke;//選択アイテムのグラディエーション表示色（失効時）
        private System.Drawing.Color _selectionActiveColorStart = System.Drawing.Color.FromArgb(89,120,150);//選択アイテムのグラディエーション表示色（通常）
        private System.Drawing.Color _selectionActiveColorEnd = System.Drawing.Color.FromArgb(161, 186, 224);//選択アイテムのグラディエーション表示色（通常）
        private System.Drawing.Drawing2D.LinearGradientMode _selectionDeactiveGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;//選択アイテムのグラディエーション方向（失効時）
        private System.Drawing.Drawing2D.LinearGradientMode _selectionActiveGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;//選択アイテムのグラディエーション方向（通常）

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IxdavoMultiSelectableListBox()
        {
            // Sets multi-extended selection, fixed owner drawing, a 16 px item height, a white
            // background and redraw on resize; OnDrawItem depends on the owner-draw mode.
            this.InitializeComponent();
        }

        /// <summary>
        /// Only stores the values and does not touch Items; the catch-all text appears in the list
        /// only after ClearItems runs.
        /// </summary>
        public void Initialize(string allSelection, int allSelectionState, GetIconImageDelegate getIconImageDelegate)
        {
            this._allSelectionString = allSelection;
            this._allSelectionState = allSelectionState;
            this.getIconImageMethod = getIconImageDelegate;
        }

        /// <summary>
        /// When set to false, OnSelectedIndexChanged keeps enforcing its selection rules but raises
        /// no ValidSelectedIndexChanged.
        /// </summary>
        public bool AllowSelectedEventNotify
        {
            get
            {
                return this._allowSelectedEventNotify;
            }
            set
            {
                this._allowSelectedEventNotify = value;
            }
        }

        /// <summary>
        /// アイテムの追加
        /// </summary>
        /// <param name="text"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public int AddItem(string text, int state)
        {
            IxdavoMultiSelectableListBoxItemData tempItem = new IxdavoMultiSelectableListBoxItemData(text, state);
            // Items must hold only IxdavoMultiSelectableListBoxItemData, because GetItemData and
            // OnDrawItem cast every entry.
            int retIndex = Items.Add(tempItem);
            return retIndex;
        }
        
        /// <summary>
        /// アイテムのステータス変更
        /// </summary>
        /// <param name="text"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool SetState(string text, int state)
        {
            // Changes only the first entry whose text matches case-insensitively. It repaints just
            // that entry's rectangle and returns true only when the state actually changes. For
            // example, an entry "Rock" with state 1 and SetState("rock", 2) yields true, while
            // SetState("rock", 1) or an unknown text yields false.
            IxdavoMultiSelectableListBoxItemData itemData = null;
            int itemIndex = GetItemData(text, out itemData);
            
            if ((itemData != null) && (itemData.State!= state))
            {
                itemData.State = state;

                System.Drawing.Rectangle itemRect = GetItemRectangle(itemIndex);
                Invalidate(itemRect);
                return true;//Item一致
            }
            return false;//Item不一致
        }

        /// <summary>
        /// アイテムのステータス取得
        /// </summary>
        /// <param name="text"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public int GetState(string text, int state)
        {
            IxdavoMultiSelectableListBoxItemData itemData = null;
            int index = GetItemData(text, out itemData);

            // An index above -1 guarantees itemData is set. A found entry whose state differs from
            // the argument takes the argument as its new state, and that value is returned. A
            // found entry with an equal state, or no match, returns _allSelectionState.
            if ((index > -1) && (itemData.State != state))
            {
                itemData.State = state;
                return itemData.State;//Item一致
            }
            //Item不一致

            return this._allSelectionState;
        }

        /// <summary>
        /// リスト内にアイテムが含まれているかを検索
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool ContainsText(string text)
        {
            // Uses the same case-insensitive, first-match search as SetState and GetState.
            IxdavoMultiSelectableListBoxItemData item = null;
            GetItemData(text, out item);

            if (item != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 右クリックで使用するコンテクストメニューを表示してもよいかをチェック。
        /// </summary>
        public bool AllowContextMenu
        {
            get
            {
                //一項目選択で防御が存在する時は
                if (SelectedIndices.Count == 1 && SelectedIndices[0] == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Linear, case-insensitive scan that returns the first matching index with its item, or -1
        /// with itemData left null. Both texts go through ToLower, so a null text argument throws
        /// NullReferenceException.
        /// </summary>
        private int GetItemData(string text, out IxdavoMultiSelectableListBoxItemData itemData)
        {
            int count = Items.Count;
            IxdavoMultiSelectableListBoxItemData tempItem = null;
            
            //リスト内のアイテムを検索
            itemData = tempItem;
            for (int i = 0; i < count; i++)
            {
                // Every entry is cast, so an entry of any other type makes this throw
                // InvalidCastException.
                tempItem = (IxdavoMultiSelectableListBoxItemData)Items[i];
                if (tempItem.Text.ToLower() == text.ToLower())
                {
                    itemData = tempItem;
                    return i;
                }
            }

            //見つからなかった
            return -1;//無効な値
        }

        #region 描画に関するメソッド
        protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {
            // DrawItem can be raised with Index -1, for example when the list is empty, so only
            // real entries are painted.
            if ((e.Index >= 0) && (e.Index < this.Items.Count))
            {
                System.Drawing.Brush backgroundBrush;
                System.Drawing.Color foreColor = System.Drawing.Color.Black;
                // Three cases: selected with focus gets the active gradient and white text;
                // selected without focus gets the inactive gradient and black text; unselected
                // gets a plain BackColor fill, with gray text when the control is disabled.
                if ((e.State & System.Windows.Forms.DrawItemState.Selected) == System.Windows.Forms.DrawItemState.Selected)
                {
                    if (this.Focused == true)
                    {
                        //選択項目表示（グラディエーション）
                        backgroundBrush = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, this.SelectionActiveColorStart, this.SelectionActiveColorEnd, this.SelectionActiveGradMode);
                        foreColor = System.Drawing.Color.White;
                    }
                    else
                    {
                        backgroundBrush = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, this.SelectionDeactiveColorStart, this.SelectionDeactiveColorEnd, this.SelectionDeactiveGradMode);
                    }
                }
                else
                {
                    //ベースカラー（グラディエーションを使用せず）
                    backgroundBrush = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, this.BackColor, this.BackColor, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
                    if (this.Enabled.Equals(false))
                    {
                        foreColor = System.Drawing.Color.Gray;
                    }
                }
                e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
                backgroundBrush.Dispose();

                //対象項目を取得
                IxdavoMultiSelectableListBoxItemData itemData = (IxdavoMultiSelectableListBoxItemData)this.Items[e.Index];

                //文字列描画をする（改行除去）
                string drawText = itemData.Text;
                // Carriage returns and line feeds are removed so a multi-line text draws on the
                // single fixed-height row.
                string measureString = drawText.Replace("\r", "").Replace("\n", "");
                System.Drawing.SizeF drawSize = e.Graphics.MeasureString(measureString, this.Font);

                // The width is the measured width plus 100, but never less than the control width.
                // Text measuring 150 px in a 200 px control gives 250; text measuring 50 px gives
                // 150, which is raised to 200.
                int measureWidth = ((int)drawSize.Width) + 100;    //文字の長さから
                if(measureWidth < this.Width)
                {
                    measureWidth = this.Width;//最低でもリスト幅
                }
                System.Drawing.Rectangle drawStrRect = new System.Drawing.Rectangle(this.DrawStartX + e.Bounds.Left, e.Bounds.Top, measureWidth, e.Bounds.Height);
                // NoPrefix draws '&' literally instead of as a mnemonic, PreserveGraphicsClipping
                // keeps the Graphics clip region in force for the wide rectangle, and
                // VerticalCenter centres the text in the row.
                System.Windows.Forms.TextRenderer.DrawText(e.Graphics, measureString, this.Font, drawStrRect, foreColor, System.Windows.Forms.TextFormatFlags.PreserveGraphicsClipping | System.Windows.Forms.TextFormatFlags.NoPrefix | System.Windows.Forms.TextFormatFlags.VerticalCenter);

                //アイコンの描画
                if (this.DrawItemImage && this.getIconImageMethod != null)
                {
                    // The icon is chosen by the entry's state, not by its index, so SetState
                    // changes the icon on the next repaint.
                    System.Drawing.Image iconImage = this.getIconImageMethod(itemData.State);
                    if (iconImage != null)
                    {
                        // The icon is square and 4 px shorter than the row, centred vertically.
                        // With a 16 px row: size 12, modValue 6, half height 8, so the top is
                        // Top+2, leaving 2 px above and below, and the left is Left+1.
                        int drawIconSize = e.Bounds.Height - 4;
                        int modValue = drawIconSize >> 1;
                        int harfHeight = e.Bounds.Height >> 1;
                        System.Drawing.Rectangle drawIconRect = new System.Drawing.Rectangle(e.Bounds.Left + 1, e.Bounds.Top + harfHeight - modValue,
                                                                              drawIconSize, drawIconSize);
                        e.Graphics.DrawImage(iconImage, drawIconRect);
                    }
                }
            }
        }
        #endregion

        #region マウス操作時の処理
        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            // The base call runs first, so ordinary SelectedIndexChanged subscribers see the
            // selection before the rules below adjust it. The caller's suppression flag is saved
            // so that nested calls restore it instead of clearing it.
            base.OnSelectedIndexChanged(e);
            bool buffPrevent = this._preventSelectedIndexChanedEvent;
            try
            {
                // With nothing selected, index 0 is selected. SetSelected re-enters this method
                // with suppression on, so the nested call does not notify, and this outer call
                // continues with one selected entry.
                if (this.SelectedIndices.Count == 0)
                {
                    //空の場合は一つ目を選択
                    this._preventSelectedIndexChanedEvent = true;
                    this.SetSelected(0, true);
                    this._preventSelectedIndexChanedEvent = buffPrevent;
                }

                if (this.SelectedIndices.Count == 1)
                {
                    // Remembers the single selection for the catch-all check below.
                    this._lastSelectOne = this.SelectedIndex;
                }

                // Index 0 plus other entries. If the last single selection was 0, the user
                // extended away from the catch-all: for example, shift-clicking 4 from 0 selects
                // 0–4, then 0 is dropped and 1 becomes _lastSelectOne. Otherwise the catch-all was
                // added to a normal selection, for example ctrl-clicking 0 while 3 is selected.
                // Clear then re-enters, finds nothing selected and selects only index 0.
                if ((this.SelectedIndices.Count > 1) && this.SelectedIndices.Contains(0))
                {
                    this._preventSelectedIndexChanedEvent = true;

                    if (this._lastSelectOne == 0)
                    {
                        //前回まで選択していたものに対する複数選択処理
                        SetSelected(0, false);
                        SetSelected(this.SelectedIndex, true);
                        this._lastSelectOne = this.SelectedIndex;
                    }
                    else
                    {
                        SelectedIndices.Clear();
                    }
                    this._preventSelectedIndexChanedEvent = buffPrevent;
                }

                // Notifies only for the outermost, unsuppressed pass, so one user action yields at
                // most one ValidSelectedIndexChanged.
                if ((this._preventSelectedIndexChanedEvent == false) && (AllowSelectedEventNotify == true) && (ValidSelectedIndexChanged != null))
                {
                    this.ValidSelectedIndexChanged(this, e);
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                //選択されてないのに変更イベントが来た場合は一つ目を選択
                SetSelected(0, true);
            }
        }

        protected override void OnDoubleClick(System.EventArgs e)
        {
            // Double-clicks made while Shift or Ctrl is held are swallowed, so clicking quickly to
            // extend or toggle a selection does not raise DoubleClick.
            if (((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != System.Windows.Forms.Keys.Shift)
                && ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) != System.Windows.Forms.Keys.Control))
            {
                base.OnDoubleClick(e);
            }
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this._mouseButtonLeftDown = true;
                int itemIndex = IndexFromPoint(e.Location);

                // Only a press on an already selected entry can arm a drag; a press elsewhere
                // leaves _mouseDownPoint as it was, and it is cleared on mouse up anyway.
                if (this.SelectedIndices.Contains(itemIndex))
                {//選択中のアイテム上で左クリック

                    //非表示部分の特定は誤認をうむのでちょっと待て
                    if (itemIndex == IndexFromPoint(e.Location.X, e.Location.Y + 3))
                    {//下部にずらしても選択アイテム

                        if (itemIndex == IndexFromPoint(e.Location.X, e.Location.Y - 3))
                        {//上部にずらしても選択アイテム

                            // Ctrl+click toggles the selection in multi-extended mode, so no drag
                            // is armed for it.
                            if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) != System.Windows.Forms.Keys.Control)
                            {
                                //一番上のドラッグ開始予定座標を格納
                                this._mouseDownPoint = e.Location;
                            }

                        }
                    }
                }
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                //右クリックがあった場合は選択アンドロップ
                int tempIndex = IndexFromPoint(e.Location);
                // A right-click on an unselected entry makes it the only selection. Painting is
                // suspended and notifications are suppressed while the selection is rebuilt, and
                // then one explicit OnSelectedIndexChanged call applies the rules and notifies
                // once.
                if (tempIndex > -1)
                {
                    if (!this.Focused)
                    {
                        this.Focus();
                    }
                    if (!SelectedIndices.Contains(tempIndex))
                    {
                        BeginUpdate();
                        _preventSelectedIndexChanedEvent = true;
                        SelectedIndices.Add(tempIndex);
                        // Removing an index shifts the collection, so i is stepped back to avoid
                        // skipping the next one. For example, {1,3} plus a right-click on 5 gives
                        // {1,3,5}; 1 is removed at i=0, then 3 at i=0, and 5 is kept.
                        for (int i = 0; i < SelectedIndices.Count; i++)
                        {
                            int selectIndex = SelectedIndices[i];
                            if (selectIndex != tempIndex)
                            {
                                SelectedIndices.Remove(selectIndex);
                                i--;
                            }
                        }
                        _preventSelectedIndexChanedEvent = false;
                        EndUpdate();
                        OnSelectedIndexChanged(System.EventArgs.Empty);
                    }
                }
                // Right-clicks and other buttons cancel any pending drag.
                this._mouseDownPoint = System.Drawing.Point.Empty;
            }
            else
            {
                this._mouseDownPoint = System.Drawing.Point.Empty;
            }
            // The base handler runs last, so MouseDown subscribers see the updated selection.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// ドラッグ開始範囲かどうかをチェック
        /// </summary>
        /// <param name="mouseDownPoint"></param>
        /// <param name="mouseCurrentPosition"></param>
        /// <returns></returns>
        public bool IsBeginDragRegion(System.Drawing.Point mouseDownPoint, System.Drawing.Point mouseCurrentPosition)
        {
            // Builds a SystemInformation.DragSize rectangle centred on the press point and returns
            // true once the pointer is outside it. If DragSize were 4 by 4 and the press were at
            // (100,50), the rectangle would cover x 98–101 and y 48–51, so (102,50) would start
            // the drag.
            bool retValue = false;
            //マウスのロストを防止するために除外座標を作る
            System.Drawing.Rectangle dragBeginCancelRegion = new System.Drawing.Rectangle(mouseDownPoint.X - (System.Windows.Forms.SystemInformation.DragSize.Width / 2), mouseDownPoint.Y - (System.Windows.Forms.SystemInformation.DragSize.Height / 2),
                                                                                                        System.Windows.Forms.SystemInformation.DragSize.Width, System.Windows.Forms.SystemInformation.DragSize.Height);
            //範囲外だったらドラッグ開始
            if (dragBeginCancelRegion.Contains(mouseCurrentPosition) == false)
            {
                retValue = true;
            }
            return retValue;
        }


        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            // A drag starts only while the left button is held, a press point is armed, and the
            // pointer has left the drag rectangle.
            if ((e.Button == System.Windows.Forms.MouseButtons.Left)
                && (this._mouseDownPoint != System.Drawing.Point.Empty)
                && (IsBeginDragRegion(this._mouseDownPoint, e.Location) == true))
            {
                //いったん選択変更を通知してからドラッグ方向を通知する
                OnSelectedIndexChanged(new System.EventArgs());
                
                //アイテムドラッグイベント発行で上位の判断に任せる
                ItemDragEventNotify();

                // Clearing the point makes ItemDrag fire at most once per press.
                this._mouseDownPoint = System.Drawing.Point.Empty;
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // Every button release cancels a pending drag.
            this._mouseDownPoint = System.Drawing.Point.Empty;

            // A right-button release while a left press is still recorded reruns the selection
            // rules and notification.
            if ((e.Button == System.Windows.Forms.MouseButtons.Right)
                && (this._mouseButtonLeftDown == true))
            {
                OnSelectedIndexChanged(new EventArgs());
            }
            this._mouseButtonLeftDown = false;
            base.OnMouseUp(e);
        }
        #endregion

        protected override void OnGotFocus(System.EventArgs e)
        {
            // The highlight colours depend on Focused, so every entry is repainted when focus
            // arrives or leaves.
            Refresh();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            Refresh();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// リスト項目をドラッグ
        /// </summary>
        private void ItemDragEventNotify()
        {
            if (this.ItemDrag != null)
            {
                // SelectedItem is the entry at the lowest selected index. In OnMouseMove this runs
                // only after a press on a selected entry, so a selection exists.
                IxdavoMultiSelectableListBoxItemData itemData = (IxdavoMultiSelectableListBoxItemData)this.SelectedItem;
                
                //項目名をプロパティにセット
                string allSelectionText = itemData.Text;

                //対象項目を選択中で、かつ一項目選択だった場合のみ上移動
                bool iUp = (this.SelectedIndex != 0 ? false : true);

                IxdavoListBoxDragEventArgs e = new IxdavoListBoxDragEventArgs(allSelectionText, iUp);
                this.ItemDrag(this, e);
            }
        }

        /// <summary>
        /// 追加アイテムを全削除し、「すべて」を追加する。
        /// </summary>
        public void ClearItems()
        {
            // Notifications are suppressed while the list is emptied, the catch-all entry is added
            // with state 0, and index 0 is selected. The result is a one-entry list with that
            // entry selected and no ValidSelectedIndexChanged raised.
            this._preventSelectedIndexChanedEvent = true;
            
            //全項目削除して、allSelectionStringを先頭に追加
            Items.Clear();
            AddItem(this._allSelectionString, 0);
            SelectedIndices.Clear();
            SelectedIndices.Add(0);

            this._preventSelectedIndexChanedEvent = false;
        }

        /// <summary>
        /// 追加アイテムの全選択を実行する。
        /// </summary>
        public void SelectAll()
        {
            // Acts only when the selection is not already the catch-all entry alone. For example,
            // {2,5} or {3} triggers it, and {0} does nothing.
            if ((SelectedIndices.Count > 1) || (SelectedIndex != 0))
            {
                _preventSelectedIndexChanedEvent = true;
                SelectedIndices.Clear();
                _preventSelectedIndexChanedEvent = false;
                // Selects item 0 and notifies even when the silent clear has already reselected it
                // (Mono's SetSelected raises nothing for an item that is already selected).
                OnSelectedIndexChanged(System.EventArgs.Empty);
            }
        }

        #region プロパティ
        /// <summary>
        /// X方向の表示開始位置
        /// </summary>
        [Category("項目表示")]
        [Description("X方向の表示開始位置を取得します。")]
        public int DrawStartX
        {
            // Read-only; only the DrawItemImage setter changes it.
            get
            {
                return this._drawStartX;
            }
        }

        /// <summary>
        /// 各アイテムのイメージを描画する
        /// </summary>
        [Category("項目表示")]
        [Description("各アイテムのイメージを描画します。")]
        public bool DrawItemImage
        {
            get
            {
                return this._drawItemImage;
            }
            set
            {
                // Turning icons off moves the text from 20 px to 6 px, and the whole control is
                // repainted so the change shows at once.
                this._drawItemImage = value;
                if (this._drawItemImage == true)
                {
                    this._drawStartX = 20;
                }
                else
                {
                    this._drawStartX = 6;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// 「すべて」の文言を指定・取得する。
        /// </summary>
        public string AllSelectionString
        {
            get
            {
                return this._allSelectionString;
            }
            set
            {
                this._allSelectionString = value;
                if (0 < Items.Count)
                {
                    // Renames the existing index-0 entry in place when it is an item-data entry;
                    // with an empty list only the stored string changes, and ClearItems uses it
                    // later.
                    IxdavoMultiSelectableListBoxItemData item = Items[0] as IxdavoMultiSelectableListBoxItemData;
                    if (item != null)
                    {
                        item.Text = this._allSelectionString;
                    }
                }
            }
        }
        #endregion

        #region 非表示とするプロパティを隠蔽
        /// <summary>
        /// These four overrides only return the base value. The attributes hide them from the
        /// property grid and IntelliSense, and the values come from InitializeComponent.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override System.Windows.Forms.SelectionMode SelectionMode
        {
            get
            {
                return base.SelectionMode;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override System.Windows.Forms.DrawMode DrawMode
        {
            get
            {
                return base.DrawMode;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override System.Int32 ItemHeight
        {
            get
            {
                return base.ItemHeight;
            }
        }
        #endregion
        #region アクティブ時のグラデーション表示の設定

        /// <summary>
        /// Each gradient setter invalidates the control, so the new colour or direction is used on
        /// the next paint.
        /// </summary>
        [Category("グラデーション表示")]
        [Description("ハイライト表示（非アクティブ）で使用するグラデーションの開始色を指定します。")]
        public System.Drawing.Color SelectionDeactiveColorStart
        {
            get
            {
                return this._selectionDeactiveColorStart;
            }
            set
            {
                this._selectionDeactiveColorStart = value;
                this.Invalidate();
            }
        }

        [Category("グラデーション表示")]
        [Description("ハイライト表示（非アクティブ）で使用するグラデーションの終了色を指定します。")]
        public System.Drawing.Color SelectionDeactiveColorEnd
        {
            get
            {
                return this._selectionDeactiveColorEnd;
            }
            set
            {
                this._selectionDeactiveColorEnd = value;
                this.Invalidate();
            }
        }

        [Category("グラデーション表示")]
        [Description("ハイライト表示（非アクティブ）で使用するグラデーションの方向を指定します。")]
        public System.Drawing.Drawing2D.LinearGradientMode SelectionDeactiveGradMode
        {
            get
            {
                return this._selectionDeactiveGradientMode;
            }
            set
            {
                this._selectionDeactiveGradientMode = value;
                this.Invalidate();
            }
        }

        [Category("グラデーション表示")]
        [Description("ハイライト表示（アクティブ）で使用するグラデーションの開始色を指定します。")]
        public System.Drawing.Color SelectionActiveColorStart
        {
            get
            {
                return this._selectionActiveColorStart;
            }
            set
            {
                this._selectionActiveColorStart = value;
                this.Invalidate();
            }
        }

        [Category("グラデーション表示")]
        [Description("ハイライト表示（アクティブ）で使用するグラデーションの終了色を指定します。")]
        public System.Drawing.Color SelectionActiveColorEnd
        {
            get
            {
                return this._selectionActiveColorEnd;
            }
            set
            {
                this._selectionActiveColorEnd = value;
                this.Invalidate();
            }
        }

        [Category("グラデーション表示")]
        [Description("ハイライト表示（アクティブ）で使用するグラデーションの方向を指定します。")]
        public System.Drawing.Drawing2D.LinearGradientMode SelectionActiveGradMode
        {
            get
            {
                return this._selectionActiveGradientMode;
            }
            set
            {
                this._selectionActiveGradientMode = value;
                this.Invalidate();
            }
        }
        #endregion

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード 

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IxdavoMultiSelectableListBox
            // 
            base.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            base.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            base.ItemHeight = 16;
            base.BackColor = System.Drawing.Color.White;
            this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
