/*
 * A modal dialog that edits the ordered list of pictures shown as a slideshow for an album or a
 * playlist. The static ShowDialog overloads load the current slideshow into listSlideShow and
 * registeredPict, load candidate pictures into tblAlbumArt through FillArts, show the form, and on
 * OK write the list back in its on-screen order inside a transaction. registeredPict is the shared
 * state that ties the two lists together: a picture whose UniqueID is in it belongs to the
 * slideshow, and its album-art row is hidden by the "Visible" row filter. Pictures enter through
 * the Add button, the file dialog, files dropped from outside, or rows dragged from the art list;
 * dragging inside the slideshow reorders it. Both lists are owner-drawn with cached thumbnails. A
 * message filter, added in the constructor and removed on FormClosed, sends mouse-wheel messages
 * to the list under the cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Zalnodor.Win32;
using Zalnodor.Properties;

namespace Zalnodor
{
    /// <summary>
    /// Also acts as an application-wide message filter through PreFilterMessage, which is why the
    /// constructor and SlideshowForm_FormClosed must stay paired.
    /// </summary>
    public class SlideshowForm : IxdavoForm, IMessageFilter
    {
        #region Windows フォーム デザイナで生成されたコード
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds IPictureContents objects directly; its order is what gets saved on OK.
        /// </summary>
        private Zalnodor.Controls.IxdavoFullCustomListBox listSlideShow;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnDelete;
        /// <summary>
        /// Bound in the constructor to tblAlbumArt.DefaultView, so its items are DataRowView rows
        /// whose "Object" column carries the picture.
        /// </summary>
        private Zalnodor.Controls.IxdavoFullCustomListBox listAlbumArt;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOpenFile;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textAlbumName;
        private System.Windows.Forms.Label labelAlbumArt;
        private System.Windows.Forms.Label labelSlideShow;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both lists share the DrawItem, ItemDrag and KeyDown handlers. Only listSlideShow has
        /// AllowDrop and drop handlers, so the art list is a drag source only.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlideshowForm));
            this.listSlideShow = new Zalnodor.Controls.IxdavoFullCustomListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.listAlbumArt = new Zalnodor.Controls.IxdavoFullCustomListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOpenFile = new System.Windows.Forms.Button();
            this.labelName = new System.Windows.Forms.Label();
            this.textAlbumName = new System.Windows.Forms.TextBox();
            this.labelAlbumArt = new System.Windows.Forms.Label();
            this.labelSlideShow = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listSlideShow
            // 
            this.listSlideShow.AllowDrop = true;
            this.listSlideShow.BackColor = System.Drawing.Color.White;
            this.listSlideShow.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listSlideShow.DataSource = null;
            this.listSlideShow.ItemHeight = 80;
            resources.ApplyResources(this.listSlideShow, "listSlideShow");
            this.listSlideShow.Name = "listSlideShow";
            this.listSlideShow.SelectedIndex = -1;
            this.listSlideShow.TopIndex = -1;
            this.listSlideShow.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listSlideShow_DrawItem);
            this.listSlideShow.SelectedIndexChanged += new System.EventHandler(this.listSlideShow_SelectedIndexChanged);
            this.listSlideShow.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listSlideShow_ItemDrag);
            this.listSlideShow.DragDrop += new System.Windows.Forms.DragEventHandler(this.listSlideShow_DragDrop);
            this.listSlideShow.DragOver += new System.Windows.Forms.DragEventHandler(this.listSlideShow_DragOver);
            this.listSlideShow.DragLeave += new System.EventHandler(this.listSlideShow_DragLeave);
            this.listSlideShow.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listAlbumArt_KeyDown);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // listAlbumArt
            // 
            this.listAlbumArt.BackColor = System.Drawing.Color.White;
            this.listAlbumArt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listAlbumArt.DataSource = null;
            this.listAlbumArt.ItemHeight = 80;
            resources.ApplyResources(this.listAlbumArt, "listAlbumArt");
            this.listAlbumArt.Name = "listAlbumArt";
            this.listAlbumArt.SelectedIndex = -1;
            this.listAlbumArt.TopIndex = -1;
            this.listAlbumArt.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listSlideShow_DrawItem);
            this.listAlbumArt.SelectedIndexChanged += new System.EventHandler(this.listAlbumArt_SelectedIndexChanged);
            this.listAlbumArt.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listSlideShow_ItemDrag);
            this.listAlbumArt.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listAlbumArt_KeyDown);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOpenFile
            // 
            resources.ApplyResources(this.btnOpenFile, "btnOpenFile");
            this.btnOpenFile.Name = "btnOpenFile";
            this.btnOpenFile.UseVisualStyleBackColor = true;
            this.btnOpenFile.Click += new System.EventHandler(this.btnOpenFile_Click);
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // textAlbumName
            // 
            resources.ApplyResources(this.textAlbumName, "textAlbumName");
            this.textAlbumName.Name = "textAlbumName";
            this.textAlbumName.ReadOnly = true;
            // 
            // labelAlbumArt
            // 
            resources.ApplyResources(this.labelAlbumArt, "labelAlbumArt");
            this.labelAlbumArt.Name = "labelAlbumArt";
            // 
            // labelSlideShow
            // 
            resources.ApplyResources(this.labelSlideShow, "labelSlideShow");
            this.labelSlideShow.Name = "labelSlideShow";
            // 
            // SlideshowForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelSlideShow);
            this.Controls.Add(this.labelAlbumArt);
            this.Controls.Add(this.textAlbumName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnOpenFile);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.listAlbumArt);
            this.Controls.Add(this.listSlideShow);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SlideshowForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SlideshowForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Windows フォーム デザイナで生成されたコード

        #region 参照ポイント
        /// <summary>
        /// Album variant: reads and replaces the picture list with 0 as the ID argument. Returns
        /// the dialog result; nothing is saved unless it is OK.
        /// </summary>
        internal static DialogResult ShowDialog(Form parent, string albumName, MasterDBObject3 db)
        {
            SlideshowForm frm = new SlideshowForm();

            frm.textAlbumName.Text = albumName;
            frm.listSlideShow.Items.Clear();
            foreach (IPictureContents ea in db.ReadPictureList(0, albumName))
            {
                frm.listSlideShow.Items.Add(ea);
                // registeredPict is filled in step with the list, so a duplicate UniqueID from
                // ReadPictureList makes Dictionary.Add throw.
                frm.registeredPict.Add(ea.UniqueID, ea);
            }

            if (0 < frm.listSlideShow.Items.Count)
            {
                frm.listSlideShow.SelectedIndex = 0;
            }

            // Must run after registeredPict is filled, because FillArts marks each art row's
            // Visible flag from it.
            frm.FillArts(db.ReadAlbumPicts(albumName));

            if (0 < frm.listAlbumArt.Items.Count)
            {
                frm.listAlbumArt.SelectedIndex = 0;
            }

            // Blocks until btnOK_Click sets OK or the Cancel button closes the form.
            DialogResult result = frm.ShowDialog(parent);

            if (result == DialogResult.OK)
            {
                List<IPictureContents> newSet = new List<IPictureContents>();

                // The list box order at close becomes the stored order, so drag reordering is
                // saved as shown.
                foreach (IPictureContents ea in frm.listSlideShow.Items)
                {
                    newSet.Add(ea);
                }

                // If ReplacePictureList throws, Commit is skipped and the exception leaves this
                // method.
                using (IDbTransaction trans = db.BeginTrans())
                {
                    db.ReplacePictureList(0, albumName, newSet);
                    trans.Commit();
                }
            }
            return result;
        }

        /// <summary>
        /// Playlist variant: same flow as the album overload, but keyed by targetID and
        /// playlistName for reading, for the art candidates and for saving.
        /// </summary>
        internal static DialogResult ShowDialog(Form parent, uint targetID, string playlistName, MasterDBObject3 db)
        {
            SlideshowForm frm = new SlideshowForm();

            // Relabels the name field for playlists; the album variant keeps the designer text.
            frm.labelName.Text = string.Format("{0}:", Resources.String_PlaylistName);

            frm.textAlbumName.Text = playlistName;
            frm.listSlideShow.Items.Clear();
            foreach (IPictureContents ea in db.ReadPictureList(targetID, playlistName))
            {
                frm.listSlideShow.Items.Add(ea);
                frm.registeredPict.Add(ea.UniqueID, ea);
            }

            if (0 < frm.listSlideShow.Items.Count)
            {
                frm.listSlideShow.SelectedIndex = 0;
            }

            frm.FillArts(db.ReadPlaylistPicts(targetID, playlistName));

            if (0 < frm.listAlbumArt.Items.Count)
            {
                frm.listAlbumArt.SelectedIndex = 0;
            }

            DialogResult result = frm.ShowDialog(parent);

            if (result == DialogResult.OK)
            {
                List<IPictureContents> newSet = new List<IPictureContents>();

                foreach (IPictureContents ea in frm.listSlideShow.Items)
                {
                    newSet.Add(ea);
                }

                using (IDbTransaction trans = db.BeginTrans())
                {
                    db.ReplacePictureList(targetID, playlistName, newSet);
                    trans.Commit();
                }
            }
            return result;
        }
        #endregion 参照ポイント

        /// <summary>
        /// The message filter added here stays registered until SlideshowForm_FormClosed removes
        /// it; a form built but never shown and closed would keep it.
        /// </summary>
        public SlideshowForm()
        {
            InitializeComponent();

            // The filter hides rows whose Visible flag is false (pictures already in the
            // slideshow), and sorting by Order keeps the load order while rows are hidden and
            // shown again.
            this.tblAlbumArt.DefaultView.RowFilter = "Visible";
            this.tblAlbumArt.DefaultView.Sort = "Order";
            this.listAlbumArt.DataSource = tblAlbumArt.DefaultView;

            //##### ユーザ定義の描画が色々と面倒になるため、
            //##### Dispose()では解放しない。
            brsNormal.Setup(Color.White, Color.Black, Color.FromArgb(39, 0, 61), Color.FromArgb(146, 138, 253));

            brsDisable.Setup(Color.White, Color.Black, Color.FromArgb(192, 205, 228), Color.FromArgb(230, 235, 248));

            // The brushes are sized to one item row: the list's client width by ItemHeight.
            Size brushSize = this.listSlideShow.ClientSize;
            brushSize.Height = this.listSlideShow.ItemHeight;

            brsNormal.Refresh(brushSize);
            brsDisable.Refresh(brushSize);
            bmpTmp = new Bitmap(brushSize.Width, brushSize.Height);

            fntPictTitle = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold, GraphicsUnit.Point);

            fntPictSize = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Italic, GraphicsUnit.Point);

            //##### WM_MOUSEWHEEL場合、フォームがアクティブでないと
            //##### マウスフォーカスにあるコントロールにメッセージが
            //##### 飛ばないっぽい。
            Application.AddMessageFilter(this);

            // Each AutoScroller is bound to its list; DragOver drives scrSld to scroll the
            // slideshow while dragging near its edges.
            this.scrArt.Attach(this.listAlbumArt);
            this.scrSld.Attach(this.listSlideShow);
        }

        #region INotifyPropertyChanged メンバ

        public event PropertyChangedEventHandler PropertyChanged = (s, a) => { };
        #endregion

        #region イベントハンドラ
        private void btnOpenFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Title = Resources.String_Property_ImportImageDialogTitle;
            ofd.Filter = Resources.String_Property_ImportImageFilter;
            ofd.Multiselect = true;

            // Cancelling the dialog or picking nothing leaves the list unchanged.
            if (ofd.ShowDialog(this) != DialogResult.OK || ofd.FileNames.Length < 1) return;

            addPictFiles(ofd.FileNames);
        }

        /// <summary>
        /// Adds picture files to the slideshow at the current selection, or at the end when nothing
        /// is selected, selecting each newly added item. Used by the file dialog and, deferred
        /// through BeginInvoke, by file drops.
        /// </summary>
        void addPictFiles(string[] files)
        {
            // Every extension is checked before anything is added, so one unsupported file rejects
            // the whole batch with an error and no change.
            foreach (string ea in files)
            {
                if (!Zalnodor.Controls.IxdavoAlbumArtPictureBox.StaticFunctions.IsAcceptedAlbumArtImageFileExtension(System.IO.Path.GetExtension(ea).ToLower()))
                {
                    MsgBoxUtility.ErrorAlert(string.Format(Resources.String_MsgBox_NotSupportedFile, ea));
                    return;
                }
            }

            // newCols drops repeats within this batch by UniqueID; pictAlready collects skips of
            // pictures already in the slideshow into a single alert after the loop.
            bool pictAlready = false;
            Dictionary<string, string> newCols = new Dictionary<string, string>();
            // The insertion point is read before the selection is cleared, since clearing would
            // lose it.
            int InsertPos = this.listSlideShow.SelectedIndex;
            this.listSlideShow.SelectedIndices.Clear();
            foreach (string ea in files)
            {
                IPictureContents pictFile = PictureContents.FromFile(ea);
                string uniqueId = pictFile.UniqueID;
                if (newCols.ContainsKey(uniqueId)) continue;
                newCols.Add(uniqueId, ea);

                if (registeredPict.ContainsKey(uniqueId))
                {
                    pictAlready = true;
                    continue;
                }
                if (InsertPos < 0)
                {
                    this.listSlideShow.Items.Add(pictFile);
                }
                else
                {
                    this.listSlideShow.Items.Insert(InsertPos, pictFile);
                }
                this.listSlideShow.SelectedIndices.Add(this.listSlideShow.Items.IndexOf(pictFile));
                // Advancing the position keeps the batch in file order: with SelectedIndex 2 and
                // files A, B, A goes to 2, B to 3, and the old item 2 ends at 4.
                if (0 <= InsertPos) InsertPos++;

                registeredPict.Add(uniqueId, pictFile);
            }
            if (pictAlready)
            {
                MsgBoxUtility.Alert(Resources.String_AlreadyRegistered);
            }
        }

        /// <summary>
        /// The static ShowDialog saves the list after this returns OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion イベントハンドラ

        #region リストボックス描画
        Bitmap bmpTmp;
        Font fntPictTitle;
        Font fntPictSize;
        /// <summary>
        /// Background bitmaps for the three drawing states, each created on first use with the
        /// form's client width and one item's height, then reused for every item of both lists.
        /// </summary>
        Bitmap bmpNormalBackground;
        Bitmap bmpFocusSelectBackground;
        Bitmap bmpUnfocusSelectBackground;

        /// <summary>
        /// Returns a new width-by-height bitmap filled with brBack; the caller owns it.
        /// </summary>
        static Bitmap _CreateBackgroundBitmap(
            int width
            , int height
            , Brush brBack
            )
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(brBack, 0, 0, width, height);
            }
            return bmp;
        }

        /// <summary>
        /// Shared by both lists: draws a state background, a centred thumbnail, the one-based item
        /// number, the picture's pixel size and, on the art list, a registered mark.
        /// </summary>
        void listSlideShow_DrawItem(object sender, DrawItemEventArgs e)
        {
            using (DebugUtility.AutoTrace())
            {
                //##### アイテムインデックス範囲チェック
                if (e.Index < 0) return;

                //##### 正規化
                bool isFocused;
                int itemHeight;
                object o;
                // Reduces either list type to item height, focus and the item object so the rest
                // of the method does not care which list called it.
                if (sender is ListBox)
                {
                    ListBox lbx_ = (ListBox)sender;
                    itemHeight = lbx_.ItemHeight;
                    isFocused = lbx_.Focused;
                    o = lbx_.Items[e.Index];
                }
                else if (sender is IxdavoFullCustomListBox)
                {
                    IxdavoFullCustomListBox lbx_ = (IxdavoFullCustomListBox)sender;
                    itemHeight = lbx_.ItemHeight;
                    isFocused = lbx_.Focused;
                    o = lbx_.Items[e.Index];
                }
                else
                {
                    return;
                }

                // Slideshow items are pictures; art-list items are DataRowView rows from
                // tblAlbumArt. Anything else is not drawn.
                IPictureContents pctCon = o as IPictureContents;
                if (pctCon == null)
                {
                    DataRowView row = o as DataRowView;
                    if (row != null)
                        pctCon = (IPictureContents)row["Object"];
                }
                if (pctCon == null)
                {
                    return;
                }

                //##### 選択・フォーカスの判定
                Bitmap bmpBack = null;
                Brush brText;
                // Selected and focused uses the normal select brush, selected but unfocused uses
                // the disabled set, and unselected rows use the normal background.
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    if (isFocused)
                    {
                        if (bmpFocusSelectBackground == null)
                        {
                            bmpFocusSelectBackground = _CreateBackgroundBitmap(this.ClientRectangle.Width, itemHeight, brsNormal.Select);
                        }
                        bmpBack = bmpFocusSelectBackground;
                        brText = brsNormal.Background;
                    }
                    else
                    {
                        if (bmpUnfocusSelectBackground == null)
                        {
                            bmpUnfocusSelectBackground = _CreateBackgroundBitmap(this.ClientRectangle.Width, itemHeight, brsDisable.Select);
                        }
                        bmpBack = bmpUnfocusSelectBackground;
                        brText = brsDisable.Foreground;
                    }
                }
                else
                {
                    if (bmpNormalBackground == null)
                    {
                        bmpNormalBackground = _CreateBackgroundBitmap(this.ClientRectangle.Width, itemHeight, brsNormal.Background);
                    }
                    bmpBack = bmpNormalBackground;
                    brText = brsNormal.Foreground;
                }

                //##### 描画状態を保存
                System.Drawing.Drawing2D.GraphicsState gStat = e.Graphics.Save();
                // Restoring the saved state when the using block ends undoes the
                // TranslateTransform below, so it does not carry over to later drawing with the
                // same Graphics.
                SubDelegate f = new SubDelegate(() => e.Graphics.Restore(gStat));
                using (InstantDisposer dp = new InstantDisposer(f))
                {
                    //##### グラフィックスオブジェクト、オフセットポイントを簡略化
                    Graphics g = e.Graphics;
                    // After this, coordinates are relative to the item's top-left corner.
                    g.TranslateTransform(e.Bounds.Left, e.Bounds.Top);

                    //##### スライド・アルバム
                    g.DrawImage(bmpBack, 0, 0);

                    // サムネイル画像
                    Rectangle rectArea = new Rectangle();
                    // With ItemHeight 80 the area is at (1,1), 78 high and 101 wide (78 × 1.3 =
                    // 101.4, truncated), and szMax is 97 × 74.
                    rectArea.X = 1;
                    rectArea.Y = 1;
                    rectArea.Height = itemHeight - 2;
                    rectArea.Width = (int)(rectArea.Height * 1.3f);

                    Size szMax = rectArea.Size;
                    szMax.Width -= 4;
                    szMax.Height -= 4;

                    //##### キャッシュキー生成
                    string key = pctCon.UniqueID;
                    // Thumbnails are cached by UniqueID and shared by both lists, so each picture
                    // is decoded once even when it appears in both.
                    if (!dictThumbnail.ContainsKey(key))
                    {
                        //##### キャッシュ
                        using (Bitmap org = pctCon.CreateBitmap())
                        {
                            Size calc = SOLRITOSynchronizer.calcPictSize(org.Size, szMax);
                            // The bitmap is 2 pixels larger than the scaled size and the picture
                            // is drawn at (1,1) on a white clear, leaving a 1-pixel white border.
                            dictThumbnail[key] = new Bitmap(calc.Width + 2, calc.Height + 2);
                            dictPictureSize[key] = org.Size;
                            using (Graphics gImg = Graphics.FromImage(dictThumbnail[key]))
                            {
                                gImg.Clear(Color.White);
                                gImg.DrawImage(org, new Rectangle(rectArea.Location, calc));
                            }
                        }
                    }
                    //##### 取り出す
                    Bitmap bmpThum = dictThumbnail[key];
                    // The original pixel size is kept with the thumbnail because the label shows
                    // it after the source bitmap has been disposed.
                    Size pictSize = dictPictureSize[key];

                    //##### 表示位置計算
                    Point ptPict = rectArea.Location;
                    // Centres the thumbnail in rectArea: a 97 × 60 thumbnail in a 101 × 78 area at
                    // (1,1) lands at (2,10).
                    ptPict.X += rectArea.Width / 2;
                    ptPict.Y += rectArea.Height / 2;
                    ptPict.X -= bmpThum.Width / 2;
                    ptPict.Y -= bmpThum.Height / 2;

                    //##### 表示
                    g.DrawImage(bmpThum, ptPict);

                    //# Number
                    g.DrawString(string.Format("{0:000}", e.Index + 1), fntPictTitle, brText, rectArea.Right, rectArea.Top);

                    // Pict size
                    g.DrawString(string.Format("{0} x {1}", pictSize.Width, pictSize.Height), Font, brText, rectArea.Right, rectArea.Top + rectArea.Height / 2);

                    //# Registered
                    if (sender == listAlbumArt && registeredPict.ContainsKey(pctCon.UniqueID))
                    {
                        // Printed 20 pixels below the size line in the text column to the right of
                        // the thumbnail.
                        g.DrawString(string.Format("[{0}]", Resources.String_Registered), Font, brText, rectArea.Right, rectArea.Top + rectArea.Height / 2 + 20);
                    }
                }
            }
        }

        #region drag & drop
        /// <summary>
        /// Index at which the reversible insertion line is currently drawn, or -1 for none. The
        /// line is drawn by XOR, so it must be inverted again at this same index before the value
        /// changes or the drag ends.
        /// </summary>
        int _dropIndex = -1;

        /// <summary>
        /// Add needs a selected art row and Delete a selected slideshow item.
        /// </summary>
        void btnAddDeleteEnableControl()
        {
            this.btnAdd.Enabled = (0 < this.listAlbumArt.SelectedItems.Count);
            this.btnDelete.Enabled = (0 < this.listSlideShow.SelectedItems.Count);
        }

        /// <summary>
        /// Registers each selected art row's picture and inserts it at the slideshow's selection,
        /// or at the end when nothing is selected.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (this.listAlbumArt.SelectedItems.Count < 1) return;

            try
            {
                foreach (DataRowView drv in this.listAlbumArt.SelectedItems)
                {
                    IPictureContents pctCon = (IPictureContents)drv["Object"];
                    string beInserted = pctCon.UniqueID;
                    // Stops at the first picture already registered; those added before it stay,
                    // and the finally block still refreshes.
                    if (registeredPict.ContainsKey(beInserted))
                    {
                        //##### 登録済み
                        MsgBoxUtility.Alert(Resources.String_AlreadyRegistered);
                        return;
                    }
                    registeredPict.Add(beInserted, pctCon);
                    int InsertPos = this.listSlideShow.SelectedIndex;
                    if (InsertPos < 0) InsertPos = this.listSlideShow.Items.Count;

                    this.listSlideShow.Items.Insert(InsertPos, pctCon);
                }
            }
            finally
            {
                // Visibility is refreshed only after the loop, so rows are not filtered out of the
                // view while its selection is being enumerated.
                refreshAlbumArtTableVisible();
                btnAddDeleteEnableControl();
            }
        }

        /// <summary>
        /// Removing a picture unregisters it, so a picture that came from the art list reappears
        /// there after the refresh; one added from a file simply leaves the slideshow.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            IxdavoFullCustomListBox lb = this.listSlideShow as IxdavoFullCustomListBox;
            if (lb == null) return;
            if (lb.SelectedItems.Count < 1) return;

            // The selection is copied first because removing items changes SelectedItems while it
            // would be enumerated.
            List<IPictureContents> selected = new List<IPictureContents>();

            foreach (IPictureContents ea in lb.SelectedItems)
            {
                selected.Add(ea);
            }

            foreach (IPictureContents ea in selected)
            {
                registeredPict.Remove(ea.UniqueID);
                lb.Items.Remove(ea);
            }

            refreshAlbumArtTableVisible();
            btnAddDeleteEnableControl();
        }

        private void listSlideShow_SelectedIndexChanged(object sender, EventArgs e)
        {
            IxdavoFullCustomListBox lb = sender as IxdavoFullCustomListBox;
            if (lb == null) return;

            btnAddDeleteEnableControl();
        }

        private void listAlbumArt_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnAddDeleteEnableControl();
        }

        /// <summary>
        /// Starts a move drag of the selected items as a SetList of pictures, used both to reorder
        /// the slideshow and to carry art rows into it.
        /// </summary>
        private void listSlideShow_ItemDrag(object sender, ItemDragEventArgs e)
        {
            using (DebugUtility.AutoTrace())
            {
                IxdavoFullCustomListBox lb = sender as IxdavoFullCustomListBox;
                if (lb == null) return;

                this._dropIndex = -1;
                SetList<IPictureContents> itemSet = new SetList<IPictureContents>();
                // Slideshow items are pictures; art-list items are DataRowView rows, unwrapped
                // here through their "Object" column.
                foreach (object ea in lb.SelectedItems)
                {
                    IPictureContents pictCon = ea as IPictureContents;
                    if (pictCon == null)
                    {
                        DataRowView drv = (DataRowView)ea;
                        pictCon = (IPictureContents)drv["Object"];
                    }
                    itemSet.Add(pictCon);
                }
                // Blocks until the drop finishes; listSlideShow_DragDrop has already inserted the
                // items by the time this returns.
                DragDropEffects effect = lb.DoDragDrop(itemSet, DragDropEffects.Move);
                // Erases an insertion line left over if the drag ended without DragDrop clearing
                // it.
                if (this._dropIndex != -1)
                {
                    invertLine(lb, this._dropIndex);
                    this._dropIndex = -1;
                }
                //##### レコードの削除
                if ((object)lb == listAlbumArt
                    && effect == DragDropEffects.Move)
                {
                    // Only drags out of the art list register pictures here, after the drop has
                    // placed them; the refresh then hides their rows. Reordering within the
                    // slideshow changes no registration.
                    foreach (IPictureContents pictCon in itemSet)
                    {
                        string eaKey = pictCon.UniqueID;
                        registeredPict.Add(eaKey, pictCon);
                    }
                    this.refreshAlbumArtTableVisible();
                    btnAddDeleteEnableControl();
                }
            }
        }

        /// <summary>
        /// Returns the item a drop should be inserted before, or null to mean the end of the list.
        /// Callers turn the result into an index after any removals, so it stays valid when the
        /// dragged items are taken out first.
        /// </summary>
        IPictureContents getInsetPosition(IxdavoFullCustomListBox list, Point ptCli, SetList<IPictureContents> dragItems)
        {
            int index = list.IndexFromPoint(ptCli);
            // Probing half an item lower picks the next item when the cursor is in an item's lower
            // half: with ItemHeight 80 and no scroll, y = 130 in item 1 probes y = 170 in item 2,
            // so the insert goes before item 2; y = 100 probes 140 and goes before item 1.
            int index2 = list.IndexFromPoint(ptCli.X, ptCli.Y + list.ItemHeight / 2);

            //#### 項目エリア外
            if (index < 0 || index2 < 0)
            {
                return null;
            }

            //##### ドラッグ中のアイテムはスキップ
            if (dragItems != null)
            {
                // Steps past dragged items so the reference item is one that stays in the list
                // after the dragged ones are removed.
                for (; index2 < list.Items.Count && dragItems.Contains((IPictureContents)list.Items[index2]); index2++) ;
            }

            //##### インデックス範囲外チェック
            if (list.Items.Count <= index2)
            {
                // Past the last item, null tells the caller to append.
                return null;
            }

            //##### 基準項目
            return (IPictureContents)list.Items[index2];
        }
        IPictureContents getInsetPosition(IxdavoFullCustomListBox list, Point ptCli)
        {
            return getInsetPosition(list, ptCli, null);
        }

        /// <summary>
        /// Dropped files from outside are copied; a dragged SetList is moved unless the cursor is
        /// over one of the dragged items; any other data is refused.
        /// </summary>
        DragDropEffects canDrop(IxdavoFullCustomListBox list, DragEventArgs e)
        {
            Point ptCli = list.PointToClient(new Point(e.X, e.Y));
            int index = list.IndexFromPoint(ptCli);
            int index2 = list.IndexFromPoint(ptCli.X, ptCli.Y + list.ItemHeight / 2);

            //##### コントロール外からドラッグされたアイテム
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return DragDropEffects.Copy;
            }

            //##### 自身のリストからドラッグされたアイテム
            if (e.Data.GetDataPresent(typeof(SetList<IPictureContents>)))
            {
                SetList<IPictureContents> list1 = e.Data.GetData(typeof(SetList<IPictureContents>)) as SetList<IPictureContents>;
                //##### 規定項目にドラッグ時は不許可
                if (index != -1 && list1.Contains((IPictureContents)list.Items[index]))
                {
                    // Dropping onto one of the items being dragged is refused.
                    return DragDropEffects.None;
                }
                else
                {
                    return DragDropEffects.Move;
                }
            }

            //##### 拒否
            return DragDropEffects.None;
        }

        private void listSlideShow_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            IxdavoFullCustomListBox list = sender as IxdavoFullCustomListBox;
            if (list == null) return;

            e.Effect = this.canDrop(list, e);
        }

        /// <summary>
        /// Toggles a horizontal line at the top of item index in screen XOR mode, so the same call
        /// at the same index erases it. Returns whether the line was inside the client area and
        /// drawn.
        /// </summary>
        bool invertLine(IxdavoFullCustomListBox list, int index)
        {
            bool drawn = false;
            int YOff;

            //##### ライン位置を計算
            if (index <= 0)
            {
                YOff = 0;
            }
            else if (index < list.Items.Count)
            {
                // AutoScrollPosition.Y is zero or negative, so with ItemHeight 80, index 3 and a
                // scroll of -100 the line lands at y = 140.
                YOff = (index * list.ItemHeight) + list.AutoScrollPosition.Y;
            }
            else
            {
                // An index past the last item places the line on the last pixel row of the last
                // item, marking an append.
                YOff = (list.Items.Count * list.ItemHeight) + list.AutoScrollPosition.Y - 1;
            }

            //##### ライン始終点の座標
            Point ptLineStart = new Point(list.ClientRectangle.X, YOff);
            Point ptLineEnd = new Point(list.ClientRectangle.Right - 1, YOff);

            //##### 表示判定
            if (list.ClientRectangle.Contains(ptLineStart) && list.ClientRectangle.Contains(ptLineEnd))
            {
                //##### スクリーン座標に変換
                ptLineStart = list.PointToScreen(ptLineStart);
                ptLineEnd = list.PointToScreen(ptLineEnd);

                //##### ラインを描画
                ControlPaint.DrawReversibleLine(ptLineStart, ptLineEnd, Color.Black);
                // The line is drawn on the screen over the list, not into it, which is why
                // scrolling or repainting must be preceded by erasing it.
                drawn = true;
            }
            DebugUtility.AutoTrace("index={0}, draw={1}", index, drawn);
            return drawn;
        }

        /// <summary>
        /// リストへのドラッグ移動時に呼ばれる。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listSlideShow_DragOver(object sender, DragEventArgs e)
        {
            // Updates the drop effect, auto-scrolls near the top or bottom edge, and otherwise
            // moves the insertion line to newIndex.
            e.Effect = DragDropEffects.None;
            IxdavoFullCustomListBox list = sender as IxdavoFullCustomListBox;
            if (list == null) return;
            Point ptCli = list.PointToClient(new Point(e.X, e.Y));
            e.Effect = this.canDrop(list, e);
            //##### 転送先アイテムのインデックス計算 表示位置
            int newIndex = -1;
            // newIndex is Items.Count for an append and -1 when the drop is refused.
            if (e.Effect != DragDropEffects.None)
            {
                IPictureContents pos = this.getInsetPosition(list, ptCli);
                if (pos == null)
                {
                    newIndex = list.Items.Count;
                }
                else
                {
                    newIndex = list.Items.IndexOf(pos);
                }
            }
            //##### 自動スクロール
            if (ptCli.Y < list.ItemHeight / 2 && 0 < newIndex)
            {
                // The line is erased before scrolling because it is drawn on the screen and would
                // no longer match the scrolled items.
                if (this._dropIndex != -1)
                {
                    invertLine(list, this._dropIndex);
                    this._dropIndex = -1;
                }
                this.scrSld.StartScrollUp();
                return;
            }
            // Scrolls down while the cursor is within half an item of the bottom edge and the
            // insert point is not already at the end.
            if (list.Height - (list.ItemHeight / 2) < ptCli.Y && newIndex < list.Items.Count)
            {
                if (this._dropIndex != -1)
                {
                    invertLine(list, this._dropIndex);
                    this._dropIndex = -1;
                }
                this.scrSld.StartScrollDown();
                return;
            }
            // Redraws only when the target changes: the old line is inverted away, then the new
            // one is drawn.
            if (newIndex != this._dropIndex)
            {
                if (this._dropIndex != -1)
                {
                    invertLine(list, this._dropIndex);
                }
                this._dropIndex = newIndex;
                if (this._dropIndex != -1)
                {
                    invertLine(list, this._dropIndex);
                }
            }
            // Leaving both edge zones stops any scrolling started earlier.
            this.scrSld.StopScroll();
        }
        /// <summary>
        /// Handles both drop kinds: file drops are deferred to addPictFiles, and picture sets are
        /// removed and reinserted as a block at the insertion point, staying selected.
        /// </summary>
        private void listSlideShow_DragDrop(object sender, DragEventArgs e)
        {
            using (DebugUtility.AutoTrace())
            {
                e.Effect = DragDropEffects.None;
                IxdavoFullCustomListBox list = sender as IxdavoFullCustomListBox;
                if (list == null) return;
                this.scrSld.StopScroll();
                // The line is cleared before any change to the items, while _dropIndex still
                // matches what is on screen.
                if (this._dropIndex != -1)
                {
                    invertLine(list, this._dropIndex);
                    this._dropIndex = -1;
                }
                e.Effect = this.canDrop(list, e);
                if (e.Effect == DragDropEffects.None) return;
                Point ptCli = list.PointToClient(new Point(e.X, e.Y));
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                    if (files == null) return;
                    // addPictFiles inserts at SelectedIndex, so the selection made here is the
                    // insertion point; with pos null the selection stays empty and the files are
                    // appended.
                    IPictureContents pos = this.getInsetPosition(list, ptCli);
                    list.SelectedIndices.Clear();
                    if (pos != null)
                    {
                        list.SelectedIndices.Add(list.Items.IndexOf(pos));
                    }
                    e.Effect = DragDropEffects.Copy;
                    //##### addPictFilesはアイテム追加後に
                    //##### SelectedIndexChangedイベントを発生
                    //##### させるので、ここで選択解除してると
                    //##### 以前に選択していたアイテムが選択状態になってしまう。
                    //##### だから見た目にＯＫになるまで遅延し、選択のクリアと
                    //##### 選択項目の指定とをやっているのであります。
                    SubDelegate<string[]> cb = addPictFiles;
                    this.BeginInvoke(cb, new object[] { files });
                }
                else if (e.Data.GetDataPresent(typeof(SetList<IPictureContents>)))
                {
                    e.Effect = DragDropEffects.Move;
                    SetList<IPictureContents> files = 
                        e.Data.GetData(typeof(SetList<IPictureContents>)) as SetList<IPictureContents>;
                    //##### 転送先アイテム適応
                    IPictureContents item = this.getInsetPosition(list, ptCli, files);
                    // getInsetPosition has already skipped dragged items, so a non-null reference
                    // item is normally outside the set.
                    if (item != null && files.Contains(item)) return;
                    // BeginUpdate holds repainting until the remove and reinsert below are done.
                    list.BeginUpdate();
                    //##### アイテムを削除
                    foreach (IPictureContents it in files)
                    {
                        // Items dragged from the art list are not in this list, so only reordered
                        // slideshow items are removed here.
                        if (list.Items.Contains(it))
                        {
                            list.Items.Remove(it);
                        }
                    }
                    //##### インデックス位置
                    int index;
                    // The index is taken after the removal, so it counts only the items that
                    // remain.
                    if (item == null)
                    {
                        index = list.Items.Count;
                    }
                    else
                    {
                        index = list.Items.IndexOf(item);
                    }
                    //##### アイテムを転送
                    list.SelectedIndices.Clear();
                    // Consecutive inserts keep the dragged set in its SetList order starting at
                    // index.
                    foreach (IPictureContents it in files)
                    {
                        list.Items.Insert(index, it);
                        list.SelectedIndices.Add(index);
                        index++;
                    }
                    list.EndUpdate();
                }
            }
        }
        private void listForcusControl(object sender, EventArgs e)
        {
            btnAddDeleteEnableControl();
        }
        /// <summary>
        /// Stops edge scrolling when the drag leaves the list.
        /// </summary>
        private void listSlideShow_DragLeave(object sender, EventArgs e)
        {
            this.scrSld.StopScroll();
        }
        #endregion drag & drop

        #endregion リストボックス描画

        #region WM_MOUSEWHEELをマウスフォーカスに飛ばす
        const int WM_MOUSEWHEEL = 0x020A;

        /// <summary>
        /// Redirects wheel messages to whichever list is under the cursor. Returning true swallows
        /// the original message; returning false lets it go on normally.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (WM_MOUSEWHEEL == m.Msg)
            {
                Form activeForm = Form.ActiveForm;
                // Acts only while this form is the active form.
                if (activeForm != this) return false;

                Control hwndWin = Control.FromHandle(m.HWnd);
                if (hwndWin == null) return false;

                Control parent = this;
                // The wheel message carries the cursor position in screen coordinates in LParam,
                // split here into its low and high words.
                Point clientPoint = new Point(m.LParam.ToInt32());
                Point pt = this.PointToClient(clientPoint);
                Control prev = parent;
                // Walks down the visible, enabled child under the cursor until no deeper child
                // exists, leaving the innermost control in prev.
                while (null != (parent = parent.GetChildAtPoint(pt,
                    GetChildAtPointSkip.Invisible | GetChildAtPointSkip.Disabled)))
                {
                    prev = parent;
                    pt = parent.PointToClient(clientPoint);
                }

                // When the innermost control already received the message, it is passed through
                // unchanged.
                if (prev != null && hwndWin != prev)
                {
                    // The lists are recognised by their Name values, so renaming either control
                    // breaks the redirect.
                    if (prev.Name == "listSlideShow" || prev.Name == "listAlbumArt")
                    {
                        Message redirectMsg = new Message();
                        redirectMsg.Msg = m.Msg;
                        redirectMsg.HWnd = prev.Handle;
                        redirectMsg.WParam = m.WParam;
                        redirectMsg.LParam = m.LParam;
                        // Sent synchronously to the list's handle with the original parameters.
                        Win32API.SendMessage(redirectMsg.HWnd, redirectMsg.Msg, unchecked((int)redirectMsg.WParam.ToInt64()), redirectMsg.LParam.ToInt32());
                        return true;
                    }
                    else
                    {
                        // Wheel input over any other control that did not receive it is dropped.
                        return true;
                    }
                }
                else if (prev == null)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion WM_MOUSEWHEELをマウスフォーカスに飛ばす

        #region バーチャルリストボックス

        /// <summary>
        /// Pairs with AddMessageFilter in the constructor so PreFilterMessage stops running once
        /// the form is closed.
        /// </summary>
        void SlideshowForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.RemoveMessageFilter(this);
        }

        /// <summary>
        /// Brush sets used by DrawItem: brsNormal for focused and unselected rows, brsDisable for
        /// selected rows in an unfocused list.
        /// </summary>
        Zalnodor.Controls.TreeViewDrawExtension.BrushSet brsNormal = new Zalnodor.Controls.TreeViewDrawExtension.BrushSet();
        Zalnodor.Controls.TreeViewDrawExtension.BrushSet brsDisable = new Zalnodor.Controls.TreeViewDrawExtension.BrushSet();

        /// <summary>
        /// UniqueID to picture for every item now in listSlideShow. Each add and delete updates it,
        /// and the art table's Visible flags are derived from it.
        /// </summary>
        IDictionary<string, IPictureContents> registeredPict = new Dictionary<string, IPictureContents>();

        /// <summary>
        /// Candidate pictures for the art list: PICT_ID holds the UniqueID, Visible drives the row
        /// filter, Order keeps the load sequence, and Object carries the picture itself.
        /// </summary>
        InstantDataTable tblAlbumArt = new InstantDataTable("tblArt",
            new StrColumn("PICT_ID", ColumnKindType.PrimaryKey),
            new BoolColumn("Visible", true),
            new IntColumn("Order"),
            new DataColumn("Object", typeof(IPictureContents)));
        /// <summary>
        /// 自動スクロールクラス
        /// </summary>
        AutoScroller scrArt = new AutoScroller();
        AutoScroller scrSld = new AutoScroller();

        /// <summary>
        /// Thumbnail and original-size caches keyed by UniqueID, filled by DrawItem on first draw
        /// of each picture.
        /// </summary>
        Dictionary<string, Bitmap> dictThumbnail = new Dictionary<string, Bitmap>();
        Dictionary<string, Size> dictPictureSize = new Dictionary<string, Size>();

        /// <summary>
        /// Rebuilds the art table from picts. Must run after registeredPict is filled so pictures
        /// already in the slideshow start hidden.
        /// </summary>
        internal void FillArts(IEnumerable<IPictureContents> picts)
        {
            tblAlbumArt.Clear();
            foreach (IPictureContents ea in picts)
            {
                string pict_id = ea.UniqueID;

                DataRow row = this.tblAlbumArt.NewRow();
                row["PICT_ID"] = pict_id;
                row["Visible"] = !registeredPict.ContainsKey(pict_id);
                // Order is the row count before the add, so rows are numbered 0, 1, 2 in input
                // order.
                row["Order"] = tblAlbumArt.Rows.Count;
                row["Object"] = ea;
                this.tblAlbumArt.Rows.Add(row);
            }
            // Marks the loaded rows as unchanged.
            this.tblAlbumArt.AcceptChanges();
        }

        /// <summary>
        /// Resyncs each row's Visible flag with registeredPict after the slideshow changes. Only
        /// rows whose flag differs are edited, so untouched rows stay as they are in the filtered
        /// view.
        /// </summary>
        private void refreshAlbumArtTableVisible()
        {
            foreach (DataRow ea in this.tblAlbumArt.Rows)
            {
                bool cur = (bool)ea["Visible"];
                string pict_id = (string)ea["PICT_ID"];
                bool next = !registeredPict.ContainsKey(pict_id);
                if (cur != next)
                {
                    ea.BeginEdit();
                    ea["Visible"] = next;
                    ea.EndEdit();
                    ea.AcceptChanges();
                }
            }
        }
        #endregion バーチャルリストボックス

        #region preview
        #region キーイベント
        /// <summary>
        /// Shared by both lists; Delete acts only on the slideshow, through the same path as the
        /// Delete button.
        /// </summary>
        private void listAlbumArt_KeyDown(object sender, KeyEventArgs e)
        {
            IxdavoFullCustomListBox lst = sender as IxdavoFullCustomListBox;
            if (lst == null) return;
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    {
                        if (lst == this.listSlideShow)
                        {
                            this.btnDelete_Click(this.btnDelete, EventArgs.Empty);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion キーイベント
        #endregion preview
    }
}
