/*
 * Lets a Windows Forms control accept dropped files. Attach turns on AllowDrop and hooks DragEnter
 * and DragDrop. On enter, the paths go to CheckFiles, or are all accepted if it is unset, to
 * decide on a Copy effect. On drop, the paths reach DropFiles later on the control's thread
 * through BeginInvoke. FileExtensionChecker builds a CheckFiles filter from an extension list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace Zalnodor.Utility {
    public class FileDropHelper {

        public delegate bool CheckFilesDelegate(string[] files);
        public delegate void DropFilesDelegate(string[] files);

        private Control target;

        public event DropFilesDelegate DropFiles;
        public event CheckFilesDelegate CheckFiles;

        public FileDropHelper() { }

        public FileDropHelper(Control target) {
            Attach(target);
        }

        public FileDropHelper(Control target, DropFilesDelegate handlerDrop, params string[] extensions)
            :this (target) {
            DropFiles += handlerDrop;
            // An empty extension list adds no checker, so every file list is accepted.
            if (0 < extensions.Length) {
                CheckFiles += FileExtensionChecker(extensions);
            }
        }

        public FileDropHelper(Control target, DropFilesDelegate handlerDrop, CheckFilesDelegate handlerCheck)
            : this(target, handlerDrop, new string[0]) {
            CheckFiles += handlerCheck;
        }

        /// <summary>
        /// Extensions are stored with a leading dot and compared without case, so "mp3" accepts
        /// "A.MP3", while a file with no extension never matches. Every file must match for the
        /// list to pass; listing both "mp3" and ".mp3" throws ArgumentException from
        /// Dictionary.Add.
        /// </summary>
        static public CheckFilesDelegate FileExtensionChecker(string[] extensions) {
            var dict = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var ext in extensions) {
                if (!ext.StartsWith(".")) {
                    dict.Add("."+ext, null);
                } else {
                    dict.Add(ext, null);
                }
            }
            return delegate(string[] files) { 
                foreach (var file in files) {
                    var extname = Path.GetExtension(file).ToLower();
                    if (!dict.ContainsKey(extname)) {
                        return false;
                    }
                }
                return true;
            };
        }

        /// <summary>
        /// ドラッグアンドドロップを受け入れるコントロールをアタッチする
        /// </summary>
        public void Attach(Control target) {
            // A control already attached is released first; target itself must not be null.
            if (target != null) { Detach(); }
            target.AllowDrop = true;
            target.DragEnter += new DragEventHandler(target_DragEnter);
            target.DragDrop += new DragEventHandler(target_DragDrop);
            this.target = target;
        }

        /// <summary>
        /// D&Dを受け入れるコントロールのアタッチを解除する
        /// </summary>
        /// <returns>アタッチされていたコントロールを返す。</returns>
        public Control Detach() {
            var tmp = target;
            target = null;
            if (tmp != null) {
                // A new delegate for the same method and instance compares equal, so -= removes
                // the one added in Attach.
                tmp.DragEnter -= new DragEventHandler(target_DragEnter);
                tmp.DragDrop -= new DragEventHandler(target_DragDrop);
            }
            return tmp;
        }

        private void target_DragDrop(object sender, DragEventArgs e) {
            if (DropFiles != null) {
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // BeginInvoke returns at once, so the handler runs after the drop event has
                // finished.
                target.BeginInvoke(DropFiles, new object[] { files });
            }
        }

        private void target_DragEnter(object sender, DragEventArgs e) {
            // Acts only while the effect is still None, a DropFiles handler exists and the data
            // holds file paths; otherwise the effect is left unchanged.
            if (e.Effect != DragDropEffects.None || DropFiles == null || !e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            var checker = CheckFiles;
            if (checker == null) {
                checker = delegate(string[] l) { return true; };
            }
            var files = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (checker(files)) {
                e.Effect = DragDropEffects.Copy;
            }
        }
    }
}
