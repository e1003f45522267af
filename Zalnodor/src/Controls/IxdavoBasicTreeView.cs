/*
 * Draws every visible row of a Windows Forms tree itself, with gradient fills for selected and
 * drag-hover rows, custom expand/collapse images, and icons taken either from IxdavoBasicTreeNode
 * or from the standard ImageList. OnPaint walks the rows from TopNode in display order and paints
 * each through DrawOneNode, which places the icon and the plus/minus image to the left of the
 * label bounds laid out by the native control. Drag and drop and label editing are gated by public
 * delegate fields that default to overridable On... methods. The drag handlers share _dragEnter
 * and _dragPosNode with the painter, which shows the hovered row as hot. BeginUpdateTreeView and
 * EndUpdateTreeView must be paired, and AfterSelect is not raised between them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Zalnodor.Utility;
using Zalnodor.Win32;

namespace Zalnodor.Controls
{
    public class IxdavoBasicTreeView : System.Windows.Forms.TreeView
    {
        #region WM_VALUE
        private const int WM_HSCROLL = 0x0114;
        #endregion WM_VALUE

        #region event
        /// <summary>
        /// Optional hooks set by the host: CreateDragDataMethod supplies the drag payload,
        /// IsAllowedDropMethod decides drop permission through OnIsAllowedDrop, and the two image
        /// hooks bracket DoDragDrop when UseDragImage is true.
        /// </summary>
        public CreateDragDataDelegate CreateDragDataMethod = null;
        public IsAllowedDropDelegete IsAllowedDropMethod = null;
        public BeginDragImageDelegate BeginDragImageMethod = null;
        public EndDragImageDelegate EndDragImageMethod = null;
        #endregion event

        #region field
        /// <summary>
        /// True while a drag is started from this control or is over it; the painter marks
        /// _dragPosNode as hot only while this is set.
        /// </summary>
        private bool _dragEnter = false;

        private TreeNode _dragPosNode = null;

        /// <summary>
        /// Hovered node from the previous DragOver, compared with _dragPosNode so the tree is
        /// repainted only when the hover moves to another row.
        /// </summary>
        private TreeNode _dragPosNodeOld = null;

        /// <summary>
        /// Single-image list holding a blank 16x16 bitmap, assigned as ImageList so the native
        /// control leaves an icon slot before each label; DrawOneNode paints the real icon into
        /// that slot.
        /// </summary>
        private ImageList _dummyImageList = null;

        /// <summary>
        /// Backs UseDragImage.
        /// </summary>
        public bool _useDragImage = false;

        /// <summary>
        /// Set when a left click moves the selection to a different node, so that the label edit
        /// this click would otherwise start is cancelled once in OnBeforeLabelEdit.
        /// </summary>
        private bool _selectForce = false;

        private Size _iconImageSize = new Size(16, 16);

        private Color _selectionDeactiveColorStart = System.Drawing.Color.LightGray;
        private Color _selectionDeactiveColorEnd = System.Drawing.Color.WhiteSmoke;
        private LinearGradientMode _selectionDeactiveGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
        private Color _selectionActiveColorStart = System.Drawing.Color.FromArgb(89, 120, 150);
        private Color _selectionActiveColorEnd = System.Drawing.Color.FromArgb(161, 186, 224);
        private LinearGradientMode _selectionActiveGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
        private Color _hotColorStart = System.Drawing.Color.FromArgb(224, 231, 238);
        private Color _hotColorEnd = System.Drawing.Color.FromArgb(224, 231, 238);
        private LinearGradientMode _hotGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
        private Image _imagePlus = null;
        private Image _imageMinus = null;
        private IxdavoImgaeList _iconImageList = null;
        /// <summary>
        /// Shared blank bitmap, created lazily by GetIconImage for nodes with no usable icon and
        /// disposed with the control.
        /// </summary>
        private Image _blankIconImage = null;
        /// <summary>
        /// True between BeginUpdateTreeView and EndUpdateTreeView; OnAfterSelect drops the event
        /// while it is set.
        /// </summary>
        private bool _updating;

        #endregion field

        #region delegate
        /// <summary>
        /// These are public so callers can swap the decision logic; the constructor points each one
        /// at the matching virtual On... method.
        /// </summary>
        public FunctionDelegate<bool, TreeNode> IsAvailableLabelEditNode = null;
        public FunctionDelegate<bool, TreeNode> IsAvailableDragNode = null;
        public FunctionDelegate<bool, DragEventArgs, TreeNode> IsAllowedDrop = null;
        public FunctionDelegate<bool, TreeNode> IsAvailableDropNode = null;
        #endregion delegate

        #region constructor
        public IxdavoBasicTreeView()
        {
            InitializeComponent();

            // UserPaint together with AllPaintingInWmPaint hands all drawing to OnPaint, and
            // double buffering keeps the full repaint of every visible row from flickering.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            _dummyImageList = new ImageList();
            _dummyImageList.ColorDepth = ColorDepth.Depth32Bit;
            _dummyImageList.Images.Add("DummuImage", new Bitmap(16, 16));
            this.ImageList = _dummyImageList;

            this.IsAvailableLabelEditNode = new FunctionDelegate<bool, TreeNode>(this.OnIsAvailableLabelEditNode);
            this.IsAvailableDragNode = new FunctionDelegate<bool, TreeNode>(this.OnIsAvailableDragNode);
            this.IsAllowedDrop = new FunctionDelegate<bool, DragEventArgs, TreeNode>(this.OnIsAllowedDrop);
            this.IsAvailableDropNode = new FunctionDelegate<bool, TreeNode>(this.OnIsAvailableDropNode);
        }
        #endregion constructor

        #region event handler

        /// <summary>
        /// Paints from scratch without calling base.OnPaint, so the Paint event is not raised for
        /// this control.
        /// </summary>
        protected override void  OnPaint(PaintEventArgs pe)
        {
            DrawDisplayedItem(pe.Graphics);
	    }

        protected override void  WndProc(ref Message m)
        {
            // Horizontal scrolling shifts every node's Bounds, so the whole client area is
            // invalidated and the custom-painted rows are redrawn at their new positions.
            if(m.Msg == WM_HSCROLL)
            {
                Invalidate();
            }
            base.WndProc(ref m);
        }

        #endregion event handler

        #region implementation
        /// <summary>
        /// Walks the rows from TopNode in display order and draws each one with a state built from
        /// focus, drag hover and selection. It stops once drawY passes one row beyond the client
        /// height. With Height 100 and ItemHeight 16, drawY is 112 after seven rows, still within
        /// 116, and 128 after the eighth, so eight rows are drawn.
        /// </summary>
        private void DrawDisplayedItem(Graphics g)
        {
            int drawY = 0;
            TreeNode node = TopNode;

            if(node == null)return;

            do
            {
                Rectangle rc = new Rectangle(0, drawY, this.ClientSize.Width, this.ItemHeight);
                
                TreeNodeStates state = TreeNodeStates.Default;
                if (this.Focused)
                    state |= TreeNodeStates.Focused;
                // Hot marks only a drag hover; ordinary mouse hovering is not tracked here.
                if (node == this._dragPosNode && this._dragEnter)
                    state |= TreeNodeStates.Hot;
                if (node.IsSelected)
                    state |= TreeNodeStates.Selected;

                DrawOneNode(g, node, state);

                drawY += this.ItemHeight;
                if (drawY > this.ClientSize.Height + this.ItemHeight)
                    break;

                node = GetNextNode (node);
            }
            while (node != null);
            return;
        }

        /// <summary>
        /// Returns the node on the row below: the first child if the node is expanded, else the
        /// next sibling, else the next sibling of the nearest ancestor that has one. After the last
        /// row it returns null.
        /// </summary>
        private TreeNode GetNextNode(TreeNode node)
        {
            TreeNode retNode = null;
            if(node.IsExpanded && node.Nodes.Count > 0)
            {
                retNode = node.Nodes[0];           
            }
            if(retNode == null)
            {
                retNode = node.NextNode;
                if(retNode == null)
                {
                    retNode = GetParentNextNode(node);
                }
            }
            return retNode;
        }

        /// <summary>
        /// Climbs the ancestors until one has a next sibling; for a root node, or a chain of last
        /// children up to the root, it returns null.
        /// </summary>
        private TreeNode GetParentNextNode(TreeNode node)
        {
            TreeNode retNode = null;
            if(node.Parent != null)
            {
                if(node.Parent.NextNode != null)
                {
                    retNode = node.Parent.NextNode;
                }
                else
                {
                    retNode = GetParentNextNode(node.Parent);
                }
            }
            return retNode;
        }

        #region draw
        /// <summary>
        /// Paints one row: the background across the full client width, then the icon, then the
        /// plus/minus image, then the label text.
        /// </summary>
        private void DrawOneNode(Graphics g, TreeNode drawNode, TreeNodeStates state)
        {
            IxdavoBasicTreeNode node = drawNode as IxdavoBasicTreeNode;
            // A IxdavoBasicTreeNode is skipped entirely when no IconImageList is set, since
            // GetIconImage indexes into it.
            if (node != null)
            {
                if (this.ImageList == null || this._iconImageList == null)
                    return;
            }

            Color textColor = this.ForeColor;
            Color labelColor = Color.Transparent;
            if (!this.Enabled)
                textColor = Color.Gray;

            TextFormatFlags flags = TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter;
            // Y comes from drawNode.Bounds, so the row lands where the native control placed the
            // node, not at the caller's drawY.
            Rectangle rc = new Rectangle(0, drawNode.Bounds.Y, this.ClientSize.Width, this.ItemHeight);

            // createNodeBrush may switch textColor to white for a focused selection, so it must
            // run before the text is drawn.
            using (Brush brush = createNodeBrush(drawNode, state, rc, ref textColor))
            {
                g.FillRectangle(brush, rc);
            }

            float halfItemHeight = ItemHeight / 2f;

            Image image = null;
            if (node != null)
            {
                image = GetIconImage(node);
            }
            else if (this.ImageList != null)
            {
                // For plain TreeNodes, ImageKey wins over ImageIndex, and each is used only if it
                // names an image that is actually in the list.
                if (!string.IsNullOrEmpty(drawNode.ImageKey) && this.ImageList.Images.ContainsKey(drawNode.ImageKey))
                {
                    image = this.ImageList.Images[drawNode.ImageKey];
                }
                else if(0 <= drawNode.ImageIndex && drawNode.ImageIndex < this.ImageList.Images.Count)
                {
                    image = this.ImageList.Images[drawNode.ImageIndex];
                }
            }
            

            // The icon square is ItemHeight-1 on each side and is moved left by ItemHeight+2 from
            // the label's X. With ItemHeight 16 and a label at X 40, it spans X 22 to 36.
            Rectangle iconRectangle = new Rectangle(drawNode.Bounds.X, drawNode.Bounds.Y, this.ItemHeight - 1, this.ItemHeight - 1);
            iconRectangle.Offset(-this.ItemHeight - 2, 0);
            if (image != null)
            {
                Rectangle drawArea = GetDrawCenteringImageRect(image, iconRectangle);
                g.DrawImage(image, drawArea);
            }

            // The expand-state image appears only with ShowRootLines on a node that has children.
            // It sits left of the icon with a 5-pixel gap, and nothing is drawn while ImagePlus or
            // ImageMinus is null.
            if (this.ShowRootLines && drawNode.Nodes.Count > 0)
            {
                Image rootLineImage = null;
                if (drawNode.IsExpanded)
                {
                    rootLineImage = this.ImageMinus;
                }
                else
                {
                    rootLineImage = this.ImagePlus;
                }
                if (rootLineImage != null)
                {
                    Rectangle rootLineRectangle = new Rectangle(iconRectangle.X, (int)(drawNode.Bounds.Y + halfItemHeight - rootLineImage.Width / 2f), rootLineImage.Width, rootLineImage.Height);
                    rootLineRectangle.Offset(-rootLineImage.Width - 5, 0);
                    g.DrawImage(rootLineImage, rootLineRectangle);
                }
            }

            // While the label is being edited, the edit box covers it, so the text is left
            // undrawn.
            if (!drawNode.IsEditing)
            {
                TextRenderer.DrawText(g, drawNode.Text, this.Font, drawNode.Bounds, textColor, labelColor, flags);
            }
        }

        /// <summary>
        /// Chooses the row fill by priority: drag hover first, then focused selection (which also
        /// sets the text to white), then unfocused selection, then a solid BackColor. The caller
        /// owns the brush and disposes it.
        /// </summary>
        private Brush createNodeBrush(TreeNode node, TreeNodeStates state, Rectangle rect, ref Color text)
        {
            if ((state & TreeNodeStates.Hot) == TreeNodeStates.Hot)
            {
                return new LinearGradientBrush(rect, this.HotColorStart, this.HotColorEnd, this.HotGradMode);
            }
            if (node.IsSelected)
            {
                if ((state & TreeNodeStates.Focused) == TreeNodeStates.Focused)
                {
                    text = Color.White;
                    return new LinearGradientBrush(rect, this.SelectionActiveColorStart, this.SelectionActiveColorEnd, this.SelectionActiveGradMode);
                }
                return new LinearGradientBrush(rect, this.SelectionDeactiveColorStart, this.SelectionDeactiveColorEnd, this.SelectionDeactiveGradMode);
            }
            return new SolidBrush(this.BackColor);
        }
        #endregion draw
        #endregion implementation

        #region drag & drop
        /// <summary>
        /// drgevent holds screen coordinates, hence PointToClient. _dragEnter is set before
        /// IsAllowedDrop runs, so the painter treats the drag as active, and the effect becomes
        /// Copy only when the hit position is allowed.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            TreeViewHitTestInfo ht = this.HitTest(this.PointToClient(new Point(drgevent.X, drgevent.Y)));
            _dragEnter = true;
            if(IsAllowedDrop(drgevent, ht.Node))
            {
                drgevent.Effect = DragDropEffects.Copy;
                this.Invalidate();
            }
            base.OnDragEnter(drgevent);
        }

        /// <summary>
        /// Clears the hover and repaints only if a node was marked, so a drag leaving over empty
        /// rows triggers no redraw.
        /// </summary>
        protected override void OnDragLeave(System.EventArgs e)
	    {
            _dragEnter = false;
            if(_dragPosNode != null)
            {
                _dragPosNode = null;
                _dragPosNodeOld = null;
                this.Invalidate();
            }
            base.OnDragLeave (e);
        }

        /// <summary>
        /// Ignored unless DragEnter or ItemDrag has set _dragEnter. Each call hit-tests again and
        /// updates the effect. When the hovered node changes, that node is scrolled into view and
        /// the tree repaints synchronously.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            if(_dragEnter == true)
            {
                TreeViewHitTestInfo ht = this.HitTest(this.PointToClient(new Point(drgevent.X, drgevent.Y)));
                _dragPosNodeOld = _dragPosNode;
                if(ht.Node != null)
                {
                    _dragPosNode = ht.Node;
				    if(IsAllowedDrop(drgevent, ht.Node))
				    {
				        drgevent.Effect = DragDropEffects.Copy;
				    }
				    else
				    {
				        drgevent.Effect = DragDropEffects.None;
				    }
                }
                else
                {
                    _dragPosNode = null;
                    drgevent.Effect = DragDropEffects.None;
                }
                
                if (_dragPosNode != _dragPosNodeOld)
                {
                    // The drag image is hidden around Refresh and shown again afterwards, so the
                    // repaint does not draw over it.
                    Win32API.DragHelper.ImageList_DragShowNolock(false);
                    if (ht.Node != null)
                    {
                        ht.Node.EnsureVisible();
                    }
                    this.Refresh();
                    Win32API.DragHelper.ImageList_DragShowNolock(true);
                }
            }
            base.OnDragOver (drgevent);
        }

        /// <summary>
        /// base runs first and raises DragDrop to handlers; after that, the hover state is cleared
        /// and the tree repaints.
        /// </summary>
        protected override void  OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            if(_dragEnter == true)
            {
                _dragPosNode = null;
                _dragPosNodeOld = null;
                _dragEnter = false;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Starts a drag only for nodes that IsAvailableDragNode allows. base.OnItemDrag is not
        /// called, so the ItemDrag event is not raised. DoDragDrop blocks until the drop or cancel;
        /// after that the hover state is reset and the end-image hook runs.
        /// </summary>
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            
            TreeNode node = (TreeNode)e.Item;
            if(IsAvailableDragNode(node))
            {
                _dragEnter = true;

                if(this.BeginDragImageMethod != null && _useDragImage)
                {
                    this.BeginDragImageMethod(this, node.Bounds);
                }

                DataObject data;
                if(this.CreateDragDataMethod != null)
                {
                    data = this.CreateDragDataMethod(e);
                }
                else
                {
                    // Without CreateDragDataMethod the payload is the TreeNode itself, which a
                    // drop target can read back as that type.
                    data = new DataObject(node);
                }
                this.DoDragDrop(data, DragDropEffects.Copy);

                _dragPosNode = null;
                _dragPosNodeOld = null;
                _dragEnter = false;

                if(this.EndDragImageMethod != null && _useDragImage)
                {
                    this.EndDragImageMethod();
                }
                this.Refresh();
            }
            
        }

        /// <summary>
        /// Selects the clicked node before base handles the click, so the new selection takes
        /// effect immediately. A left click on a different node sets _selectForce. A click on the
        /// node that is already selected clears it, which lets the next edit proceed.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeViewHitTestInfo ht = HitTest(e.Location);
            if (ht.Node != null)
            {
                if (this.SelectedNode != ht.Node)
                {
                    this.SelectedNode = ht.Node;
                    if (e.Button == MouseButtons.Left)
                    {
                        _selectForce = true;
                    }
                }
                else
                {
                    _selectForce = false;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }
        #endregion drag & drop

        #region element's event handler
        
        /// <summary>
        /// Either check can cancel the edit: the delegate's veto, or the one-shot _selectForce,
        /// which is used up here. For example, left-click a new node and press F2: the edit is
        /// cancelled once and the flag cleared, and a second F2 starts editing.
        /// </summary>
        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            if (!this.IsAvailableLabelEditNode(e.Node))
            {
                e.CancelEdit = true;
            }
            if (_selectForce)
            {
                _selectForce = false;
                e.CancelEdit = true;
            }
            base.OnBeforeLabelEdit(e);
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            Keys keys = e.KeyCode;
            // F2 starts editing the selected node and skips base, so KeyUp handlers never see that
            // key.
            if((keys == Keys.F2) && (SelectedNode != null))
            {
                SelectedNode.BeginEdit();
            }
            else
            {
                base.OnKeyUp(e);
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // Suppressed between BeginUpdateTreeView and EndUpdateTreeView, so programmatic
            // selection changes, such as those in RemoveSelectedNode, raise no AfterSelect.
            if (_updating == false)
                base.OnAfterSelect(e);
        }


        #endregion element's event handler

        #region property

        /// <summary>
        /// Each appearance setter invalidates the control, so a new colour, gradient mode or image
        /// shows on the next paint.
        /// </summary>
        [Category("グラデーション表示")]
        [Description("ハイライト表示（非アクティブ）で使用するグラデーションの開始色を指定します。")]
        public System.Drawing.Color SelectionDeactiveColorStart
        {
            set
            {
                _selectionDeactiveColorStart = value;
                this.Invalidate();
            }
            get
            {
                return _selectionDeactiveColorStart;
            }
        }
        
        [Category("グラデーション表示")]
        [Description("ハイライト表示（非アクティブ）で使用するグラデーションの終了色を指定します。")]
        public System.Drawing.Color SelectionDeactiveColorEnd
        {
            set
            {
                _selectionDeactiveColorEnd = value;
                this.Invalidate();
            }
            get
            {
                return _selectionDeactiveColorEnd;
            }
        }

        [Category("グラデーション表示")]
        [Description("ハイライト表示（非アクティブ）で使用するグラデーションの方向を指定します。")]
        public LinearGradientMode SelectionDeactiveGradMode
        {
            set
            {
                _selectionDeactiveGradientMode = value;
                this.Invalidate();
            }
            get
            {
                return _selectionDeactiveGradientMode;
            }
        }

        [Category("グラデーション表示")]
        [Description("ハイライト表示（アクティブ）で使用するグラデーションの開始色を指定します。")]
        public System.Drawing.Color SelectionActiveColorStart
        {
            set
            {
                _selectionActiveColorStart = value;
                this.Invalidate();
            }
            get
            {
                return _selectionActiveColorStart;
            }
        }

        [Category("グラデーション表示")]
        [Description("ハイライト表示（アクティブ）で使用するグラデーションの終了色を指定します。")]
        public System.Drawing.Color SelectionActiveColorEnd
        {
            set
            {
                _selectionActiveColorEnd = value;
                this.Invalidate();
            }
            get
            {
                return _selectionActiveColorEnd;
            }
        }

        [Category("グラデーション表示")]
        [Description("ハイライト表示（アクティブ）で使用するグラデーションの方向を指定します。")]
        public LinearGradientMode SelectionActiveGradMode
        {
            set
            {
                _selectionActiveGradientMode = value;
                this.Invalidate();
            }
            get
            {
                return _selectionActiveGradientMode;
            }
        }

        [Category("グラデーション表示")]
        [Description("アイテム上にマウスカーソルがあるときに使用するグラデーションの開始色を指定します。")]
        public System.Drawing.Color HotColorStart
        {
            set
            {
                _hotColorStart = value;
                this.Invalidate();
            }
            get
            {
                return _hotColorStart;
            }
        }

        [Category("グラデーション表示")]
        [Description("アイテム上にマウスカーソルがあるときに使用するグラデーションの終了色を指定します。")]
        public System.Drawing.Color HotColorEnd
        {
            set
            {
                _hotColorEnd = value;
                this.Invalidate();
            }
            get
            {
                return _hotColorEnd;
            }
        }

        [Category("グラデーション表示")]
        [Description("アイテム上にマウスカーソルがあるときに使用するグラデーションの方向を指定します。")]
        public LinearGradientMode HotGradMode
        {
            set
            {
                _hotGradientMode = value;
                this.Invalidate();
            }
            get
            {
                return _hotGradientMode;
            }
        }

        /// <summary>
        /// Drawn beside collapsed nodes that have children; ImageMinus takes its place once the
        /// node is expanded.
        /// </summary>
        public Image ImagePlus
        {
            set
            {
                _imagePlus = value;
                this.Invalidate();
            }
            get
            {
                return _imagePlus;
            }
        }
        public Image ImageMinus
        {
            set
            {
                _imageMinus = value;
                this.Invalidate();
            }
            get
            {
                return _imageMinus;
            }
        }
        /// <summary>
        /// IxdavoBasicTreeNode.IconIndex values index into this list's Items.
        /// </summary>
        public IxdavoImgaeList IconImageList
        {
            set
            {
                _iconImageList = value;
                this.Invalidate();
            }
            get
            {
                return _iconImageList;
            }
        }
        /// <summary>
        /// Only decides whether OnItemDrag calls the begin and end drag-image hooks; the hide and
        /// show calls in OnDragOver run regardless.
        /// </summary>
        public bool UseDragImage
        {
            get
            {
                return _useDragImage;
            }
            set
            {
                _useDragImage = value;
            }
        }
        #endregion property

        #region public method
        /// <summary>
        /// Pairs BeginUpdate with the _updating flag. Each call needs a matching EndUpdateTreeView,
        /// which clears the flag before EndUpdate.
        /// </summary>
        public void BeginUpdateTreeView()
        {
            this.BeginUpdate();
            _updating = true;
        }
        public void EndUpdateTreeView()
        {
            _updating = false;
            this.EndUpdate();
        }
        /// <summary>
        /// Requires a selected node. Its children are cleared first. If the node is the last
        /// sibling, its previous sibling is remembered, and after removal that sibling's first
        /// child, or else the sibling itself, is selected. For example, removing C from A, B, C
        /// selects B's first child if B has children, else B. A node that has a following sibling
        /// gets no explicit new selection here.
        /// </summary>
        public void RemoveSelectedNode()
        {
            TreeNode node = this.SelectedNode;
            BeginUpdateTreeView();

            TreeNode newNode = null;
            if (node.Nodes.Count > 0)
            {
                node.Nodes.Clear();
            }
            if (node.NextNode == null)
            {
                newNode = node.PrevNode;
            }
            this.Nodes.Remove(node);
            if (newNode != null)
            {
                TreeNode selectNode = null;
                if (newNode.Nodes.Count > 0)
                {
                    selectNode = newNode.Nodes[0];
                }
                else
                {
                    selectNode = newNode;
                }
                this.SelectedNode = selectNode;
            }
            EndUpdateTreeView();
        }

        /// <summary>
        /// Renders the whole control to a bitmap, then crops a strip one ItemHeight tall and the
        /// full control width at the selected node's Y. Returns null when nothing is selected;
        /// otherwise the caller owns the returned bitmap and must dispose it.
        /// </summary>
        public Image GetDragImage()
        {
            TreeNode node = this.SelectedNode;
            Bitmap ret = null;
            if(node != null)
            {
                using(Bitmap src = new Bitmap(this.Width, this.Height))
                {
                    this.DrawToBitmap(src, new Rectangle(0, 0, this.Width, this.Height));
                    Bitmap dest = new Bitmap(this.Width, this.ItemHeight);
                    using(Graphics g = Graphics.FromImage(dest))
                    {
                        g.DrawImage(src, 
                            new Rectangle(0, 0, dest.Width, dest.Height), 
                            new Rectangle(0, node.Bounds.Y, dest.Width, dest.Height), 
                            GraphicsUnit.Pixel);
                        
                    }
                    ret = dest;
                }
            }
            return ret;
        }

        /// <summary>
        /// Default gates: label editing follows LabelEdit and dragging follows AllowDrop.
        /// Subclasses can override these, or callers can replace the delegate fields.
        /// </summary>
        public virtual bool OnIsAvailableLabelEditNode(TreeNode node)
        {
            return this.LabelEdit;
        }

        public virtual bool OnIsAvailableDragNode(TreeNode node)
        {
            return this.AllowDrop;
        }

        /// <summary>
        /// Defers to IsAllowedDropMethod when it is set; without it every position is allowed,
        /// including a null hitNode, which OnDragEnter can pass.
        /// </summary>
        public virtual bool OnIsAllowedDrop(DragEventArgs drgevent, TreeNode hitNode)
        {
            if(this.IsAllowedDropMethod != null)
            {
                if(this.IsAllowedDropMethod(drgevent, hitNode))
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        public virtual bool OnIsAvailableDropNode(TreeNode node)
        {
            return this.AllowDrop;
        }

        /// <summary>
        /// Returns null rather than throwing when name or text is null or empty, or when the tag is
        /// null. The result is a plain TreeNode, so DrawOneNode takes its icon from ImageList by
        /// ImageKey or ImageIndex, not from the tag.
        /// </summary>
        protected TreeNode CreateNewNode(string name, string text, IxdavoBasicTreeViewNodeTag tag)
        {
            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(text) || tag == null)
            {
                return null;
            }
            TreeNode node = new TreeNode();
            node.Name = name;
            node.Text = text;
            node.Tag = tag;
            return node;
        }
        #endregion public method

        #region private method
        /// <summary>
        /// IconImage wins. Otherwise IconIndex is used only within 0 to Items.Count-1, and anything
        /// else falls back to the shared blank bitmap, so every row gets an image. The caller must
        /// already have checked that _iconImageList is not null.
        /// </summary>
        private Image GetIconImage(IxdavoBasicTreeNode node)
        {
            Image iconImage = null;
            if(node.IconImage != null)
            {
                iconImage = node.IconImage;
            }
            else
            {
                int iconIndex = node.IconIndex;
                if(0 <= iconIndex && iconIndex < this._iconImageList.Items.Count)
                {
                    iconImage = this._iconImageList.Items[iconIndex].IconImage;
                }
            }

            if(iconImage == null)
            {
                if(_blankIconImage == null)
                {
                    _blankIconImage = new Bitmap(16,16);
                }
                iconImage = _blankIconImage;
            }

            return iconImage;
        }

        /// <summary>
        /// Centres the image in drawArea and scales it down only when it is larger than the area;
        /// images that fit keep their size. The longer side is fitted to the area: a 32x16 image in
        /// a 15x15 area is scaled by 15/32 to 15x7.5, drawn at 15x7 and placed 3.75 down, which
        /// truncates to 3.
        /// </summary>
        private Rectangle GetDrawCenteringImageRect(Image drawImage, Rectangle drawArea)
        {
            if(drawImage == null || drawArea == Rectangle.Empty)
            {
                return Rectangle.Empty;
            }

            float iw,ih;
            float iconWidth;
            float iconHeight;
            if(drawImage.Width > drawArea.Width || drawImage.Height > drawArea.Height)
            {
                iconWidth = drawArea.Width;
                iconHeight = drawArea.Height;
                if(drawImage.Width > drawImage.Height)
                {
                    iw = (float)drawArea.Width / (float)drawImage.Width;
                    iconHeight = drawImage.Height * iw;
                }
                else
                {
                    ih = (float)drawArea.Height / (float)drawImage.Height;
                    iconWidth = drawImage.Width * ih;
                }
            }
            else
            {
                iconWidth = drawImage.Width;
                iconHeight = drawImage.Height;
            }

            float cx = drawArea.Width / 2f;
            float cy = drawArea.Height / 2f;
            float hw = (float)iconWidth / 2;
            float hh = (float)iconHeight / 2;

            Rectangle rc = new Rectangle((int)(drawArea.X + cx - hw),(int)(drawArea.Y + cy - hh), (int)iconWidth, (int)iconHeight);

            return rc;
        }
        #endregion private method

        #region 表示項目描画用のデリゲート宣言

        //D&D時の外部ドラッグイメージ制御デリゲート
        public delegate bool BeginDragImageDelegate(Control ctl, Rectangle itemRect);
        /// <summary>
        /// Signatures for the public hook fields. CreateDragDataDelegate receives the ItemDrag
        /// arguments and returns the object passed to DoDragDrop.
        /// </summary>
        public delegate DataObject CreateDragDataDelegate(ItemDragEventArgs dragData);
        public delegate void EndDragImageDelegate();
        public delegate bool IsAllowedDropDelegete(DragEventArgs drgevent, TreeNode hitNode);
        #endregion

        #region Dispose
        
        /// <summary>
        /// Also releases the lazily created blank icon, alongside the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            if (disposing && _blankIconImage != null)
            {
                _blankIconImage.Dispose();
                _blankIconImage = null;
            }
            base.Dispose(disposing);
        }
    

        #endregion

        #region 初期化など
        private System.ComponentModel.IContainer components = null;

        #region 独自コンポーネント初期化
        /// <summary>
        /// デザイナサポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.LineColor = System.Drawing.Color.Black;
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
