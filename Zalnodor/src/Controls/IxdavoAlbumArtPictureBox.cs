/*
 * Shows a song's album art and lets the user replace it through a file dialog or by dropping a
 * single file. Both paths go through LoadAlbumArtFile, which checks the extension, reads the whole
 * file into memory, copies it into a new Bitmap and then calls SetAlbumArt. SetAlbumArt sets
 * IsAlbumArtChanged and raises AlbumArtChange. Assigning AlbumArt directly only swaps the shown
 * image, so loading a song's stored art does not mark it as changed. The tooltip text follows
 * Caption, and the tooltip is disposed with the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// アルバムアートを表示する PictureBox。ファイル選択やドラッグ＆ドロップで画像を差し替えると
    /// IsAlbumArtChanged が立ち、AlbumArtChange が発生する。アルバムアートがない時は背景画像を表示する。
    /// </summary>
    public class IxdavoAlbumArtPictureBox : PictureBox
    {
        /// <summary>
        /// アルバムアートがユーザー操作で変更された
        /// </summary>
        public delegate void AlbumArtChangeEventHandler(object sender, EventArgs e);

        /// <summary>
        /// アルバムアートの画像ファイルに関する関数群
        /// </summary>
        public static class StaticFunctions
        {
            /// <summary>
            /// Lower-case, dot-prefixed entries. The lookup compares exactly, so callers must lower
            /// the extension first, as both callers in this class do with ToLower.
            /// </summary>
            private static readonly string[] AcceptedExtensions = { ".jpg", ".jpeg", ".jpe", ".png", ".bmp", ".gif" };

            /// <summary>
            /// アルバムアートとして読み込める画像ファイルの拡張子（小文字、ドット付き）か
            /// </summary>
            public static bool IsAcceptedAlbumArtImageFileExtension(string extension)
            {
                // ".JPG" is rejected unless it is lowered first. An empty or null extension
                // matches no entry, so it gives false.
                return Array.IndexOf(AcceptedExtensions, extension) >= 0;
            }
        }

        public event AlbumArtChangeEventHandler AlbumArtChange;

        private readonly ToolTip _toolTip = new ToolTip();
        private string _caption = null;
        private bool _isAlbumArtChanged = false;

        public IxdavoAlbumArtPictureBox()
        {
            // Zoom fits the art inside the box and keeps its aspect ratio. Center keeps the
            // BackgroundImage placeholder at its own size in the middle when no art is set.
            this.SizeMode = PictureBoxSizeMode.Zoom;
            this.BackgroundImageLayout = ImageLayout.Center;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The tooltip is created without a container, so this control is the only owner
                // that releases it.
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// アルバムアート（null でなし）。設定しても IsAlbumArtChanged は変わらない。
        /// </summary>
        [Category("Appearance"), DefaultValue(null)]
        public Image AlbumArt
        {
            get { return this.Image; }
            set { this.Image = value; }
        }

        /// <summary>
        /// ツールチップに出す見出し（曲名等）
        /// </summary>
        [Category("Appearance"), DefaultValue(null)]
        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                // Passing null or an empty string removes the tooltip text from the control.
                _toolTip.SetToolTip(this, value);
            }
        }

        /// <summary>
        /// ユーザー操作でアルバムアートが変更されたか
        /// </summary>
        [Category("動作"), DefaultValue(false)]
        public bool IsAlbumArtChanged
        {
            get { return _isAlbumArtChanged; }
            set { _isAlbumArtChanged = value; }
        }

        /// <summary>
        /// アルバムアートを変更し、AlbumArtChange を発生させる（null で削除）
        /// </summary>
        public void SetAlbumArt(Image image)
        {
            // Goes through the AlbumArt setter, so the box already shows the new image when
            // handlers run. Null clears the image and still counts as a change.
            this.AlbumArt = image;
            _isAlbumArtChanged = true;
            if (AlbumArtChange != null)
            {
                AlbumArtChange(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 画像ファイルを選ぶダイアログを開き、選んだ画像をアルバムアートにする
        /// </summary>
        /// <param name="title">ダイアログのタイトル</param>
        /// <param name="filter">ファイルの種類のフィルタ</param>
        /// <param name="errorMessage">読み込めない時に表示するメッセージ</param>
        public void OpenAlbumArtFileDialog(string title, string filter, string errorMessage)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = title;
                dialog.Filter = filter;
                dialog.Multiselect = false;
                // The form that contains the control owns the dialog. Cancel or closing the dialog
                // leaves the art untouched.
                if (dialog.ShowDialog(this.FindForm()) == DialogResult.OK)
                {
                    LoadAlbumArtFile(dialog.FileName, errorMessage);
                }
            }
        }

        /// <summary>
        /// ドラッグされたデータがアルバムアートにできる画像ファイル1つなら Copy、それ以外は None を返す
        /// </summary>
        public DragDropEffects AlbumArtDragEnter(DragEventArgs e)
        {
            string file = GetDroppedFile(e);
            // A drop of "cover.PNG" is lowered to ".png" and gives Copy. Two files, non-file data
            // or a ".tif" file give None.
            if (file != null && StaticFunctions.IsAcceptedAlbumArtImageFileExtension(Path.GetExtension(file).ToLower()))
            {
                return DragDropEffects.Copy;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// ドロップされた画像ファイルをアルバムアートにする
        /// </summary>
        /// <param name="e">ドロップのイベントデータ</param>
        /// <param name="errorMessage">読み込めない時に表示するメッセージ</param>
        public void AlbumArtDragDrop(DragEventArgs e, string errorMessage)
        {
            string file = GetDroppedFile(e);
            // The extension is not checked here. LoadAlbumArtFile checks it and shows errorMessage
            // for a wrong type.
            if (file != null)
            {
                LoadAlbumArtFile(file, errorMessage);
            }
        }

        private static string GetDroppedFile(DragEventArgs e)
        {
            // Only FileDrop data, the list of paths from a file drag, is considered. Anything else
            // gives null.
            if (e == null || e.Data == null || !e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return null;
            }
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            // Exactly one path is required. Dropping two images gives null, so nothing is loaded
            // instead of one being picked.
            if (files == null || files.Length != 1)
            {
                return null;
            }
            return files[0];
        }

        private void LoadAlbumArtFile(string fileName, string errorMessage)
        {
            // image stays null both for a wrong extension and for an unreadable file, and both
            // cases end in the same error box.
            Image image = null;
            if (StaticFunctions.IsAcceptedAlbumArtImageFileExtension(Path.GetExtension(fileName).ToLower()))
            {
                try
                {
                    // ファイルをロックしないよう、メモリに読み込んでから複製する
                    using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(fileName)))
                    using (Image loaded = Image.FromStream(stream))
                    {
                        // Image.FromStream needs its stream to stay open for the image's lifetime.
                        // Copying into a new Bitmap separates the result from the stream, which is
                        // disposed at the end of the using block.
                        image = new Bitmap(loaded);
                    }
                }
                catch (Exception)
                {
                    // Any read or decode failure, such as a missing file, denied access or data
                    // that is not an image, turns into the error message below.
                    image = null;
                }
            }
            if (image == null)
            {
                // errorMessage is a format string, and its {0} receives the file path.
                MessageBox.Show(this.FindForm(), string.Format(errorMessage, fileName), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Reached only with a decoded image, so the change flag and event are raised only on
            // success.
            SetAlbumArt(image);
        }
    }
}
