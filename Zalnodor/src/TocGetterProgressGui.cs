using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Lasso;
using Zalnodor.Properties;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// CD-TOC からアルバム情報を取得する進捗表示クラス
    /// Looks up the albums of CD TOCs on the AMG Lasso server, one TOC after another on a worker
    /// thread, while a ProgressForm counts them. Run returns OK when every TOC was looked up
    /// (foundTocs then holds one answer per TOC), Cancel when the user stopped it, and Abort when
    /// a lookup failed (OccuredException tells why).
    /// </summary>
    public class TocGetterProgressGui
    {
        private readonly CultureInfo _culture;

        /// <summary>
        /// TOC ごとの検索結果（dmrResponse の XML）
        /// </summary>
        public readonly Dictionary<string, XmlDocument> foundTocs = new Dictionary<string, XmlDocument>();

        /// <summary>
        /// 検索を中止させた例外（Abort のとき）
        /// </summary>
        public Exception OccuredException { get; private set; }

        /// <param name="culture">検索結果の言語</param>
        public TocGetterProgressGui(CultureInfo culture)
        {
            _culture = culture;
        }

        /// <summary>
        /// AMG の TOC 文字列（トラック開始位置とリードアウトを空白区切り）から曲数を返す。
        /// 読めない文字列は 0。
        /// </summary>
        public static int GetSongCountFromAMGTocString(string toc)
        {
            if (string.IsNullOrEmpty(toc))
            {
                return 0;
            }
            int count = 0;
            foreach (string offset in toc.Split(new char[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int frame;
                if (!int.TryParse(offset, NumberStyles.Integer, CultureInfo.InvariantCulture, out frame) || frame < 0)
                {
                    return 0;
                }
                count++;
            }
            // The last offset is the lead-out.
            return Math.Max(0, count - 1);
        }

        /// <summary>
        /// 進捗ダイアログを表示して TOC を検索する
        /// </summary>
        /// <param name="tocs">検索する TOC</param>
        /// <returns>OK: 完了 / Cancel: ユーザー中断 / Abort: 検索失敗</returns>
        public DialogResult Run(IEnumerable<string> tocs)
        {
            List<string> list = new List<string>(tocs);
            OccuredException = null;
            foundTocs.Clear();
            bool canceled = false;

            using (ProgressForm form = new ProgressForm())
            {
                form.Text = Application.ProductName;
                form.filePathLabel.Text = Resources.String_Progress_CDInformation;
                form.fileImportProgressBar.Style = ProgressBarStyle.Blocks;
                form.fileImportProgressBar.Minimum = 0;
                form.fileImportProgressBar.Maximum = Math.Max(1, list.Count);
                form.fileNumberLabel.Text = string.Format("0 / {0}", list.Count);
                // The dialog closes itself with Cancel; the worker stops after its current lookup.
                form.cancelClick += delegate { canceled = true; };

                SubDelegate<int> fgProgress = delegate(int done)
                {
                    form.fileImportProgressBar.Value = Math.Min(done, form.fileImportProgressBar.Maximum);
                    form.fileNumberLabel.Text = string.Format("{0} / {1}", done, list.Count);
                };
                SubDelegate<DialogResult> fgClose = delegate(DialogResult result)
                {
                    if (!canceled && !form.IsDisposed && form.Visible)
                    {
                        form.DialogResult = result;
                        form.Close();
                    }
                };

                form.Shown += delegate
                {
                    Thread worker = new Thread(delegate()
                    {
                        DialogResult result = DialogResult.OK;
                        for (int i = 0; i < list.Count && !canceled; i++)
                        {
                            try
                            {
                                TaskTocGet task = new TaskTocGet(MainFrameForm.LassoConst.Server, MainFrameForm.LassoConst.SAK, _culture, list[i]);
                                task.Exec(0, null);
                                lock (foundTocs)
                                {
                                    foundTocs[list[i]] = task.GetResult();
                                }
                            }
                            catch (Exception ex)
                            {
                                OccuredException = ex;
                                result = DialogResult.Abort;
                                break;
                            }
                            Post(form, fgProgress, i + 1);
                        }
                        Post(form, fgClose, result);
                    });
                    worker.IsBackground = true;
                    worker.Start();
                };

                DialogResult dialogResult = form.ShowDialog();
                return canceled ? DialogResult.Cancel : dialogResult;
            }
        }

        private static void Post<T>(Form form, SubDelegate<T> method, T value)
        {
            try
            {
                if (!form.IsDisposed && form.IsHandleCreated)
                {
                    form.BeginInvoke(method, value);
                }
            }
            catch (InvalidOperationException)
            {
                // The dialog was closed by Cancel meanwhile.
            }
        }
    }
}
