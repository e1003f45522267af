/*
 * Asks the user for a model name and a serial number, then checks them against allow and deny
 * regular-expression rules downloaded as XML from the address in the setting
 * SerialCertificateSite. CheckSerial is the entry point: it skips the dialog if a stored marker
 * says the check already passed, otherwise it shows the form modally. The OK click starts an
 * asynchronous download and a 30-second timer. The completion handler then either sets
 * DialogResult to OK, which closes the dialog, or reports the failure and keeps the form open for
 * another try. The timer and FormClosing cancel a pending download, recording in cancelReason why
 * it was cancelled so the completion handler knows whether to show a message.
 */
using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Controls;
using Zalnodor.Properties;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// 【仕様】シリアル番号認証フォーム
    /// </summary>
    public class SerialCheckForm : IxdavoForm
    {
        /// <summary>
        /// Timer interval in milliseconds, so 30 seconds. The timer starts only when a request is
        /// sent.
        /// </summary>
        private const int C_TIMEOUT = 30000; // ms
        private System.ComponentModel.IContainer components;
        private Label lblMessage;
        private Label lblSerial;
        private TextBox txtSerial;
        private Button buttonCancel;
        private Button buttonOk;
        private Timer timer;
        private Label lblModel;
        private TextBox txtModel;

        /// <summary>
        /// キャンセルの理由
        /// </summary>
        private enum CancelReason
        {
            /// <summary> None: キャンセルされなかった </summary>
            None = 0,
            /// <summary> Timeout: タイムアウト </summary>
            Timeout,
            /// <summary> WindowClose: ウィンドウのクローズ </summary>
            WindowClose,
        }
        /// <summary>
        /// Set by timer_Tick or SerialCheckForm_FormClosing just before CancelAsync. It is read
        /// only when the completion handler sees e.Cancelled.
        /// </summary>
        private CancelReason cancelReason = CancelReason.None;

        /// <summary>
        /// 使用されているリソースに対してクリーンアップを実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は True。破棄しない場合は false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SerialCheckForm));
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.lblModel = new System.Windows.Forms.Label();
            this.txtModel = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            // 
            // lblSerial
            // 
            resources.ApplyResources(this.lblSerial, "lblSerial");
            this.lblSerial.Name = "lblSerial";
            // 
            // txtSerial
            // 
            resources.ApplyResources(this.txtSerial, "txtSerial");
            this.txtSerial.Name = "txtSerial";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // timer
            // 
            this.timer.Interval = SerialCheckForm.C_TIMEOUT;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // lblModel
            // 
            resources.ApplyResources(this.lblModel, "lblModel");
            this.lblModel.Name = "lblModel";
            // 
            // txtModel
            // 
            resources.ApplyResources(this.txtModel, "txtModel");
            this.txtModel.Name = "txtModel";
            // 
            // SerialCheckForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.txtModel);
            this.Controls.Add(this.lblModel);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.lblSerial);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SerialCheckForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SerialCheckForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
 
        /// <summary>
        /// Webアクセス用クライアント
        /// </summary>
        private WebClient web = new WebClient();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private SerialCheckForm()
        {
            // The constructor is private, so CheckSerial is the only way to create and show the
            // form.
            InitializeComponent();
            // OK closes the form itself once certified; under Mono a DialogResult set by the button would close it at once.
            this.buttonOk.DialogResult = DialogResult.None;

            // ウィンドウのキャプションを変更
            this.Text = Application.ProductName;
            
            // 非同期ダウンロード処理完了イベントハンドラ
            web.DownloadDataCompleted += new DownloadDataCompletedEventHandler(web_DownloadDataCompleted);
            // Matches the interval InitializeComponent already assigned from the same constant.
            timer.Interval = C_TIMEOUT;
        }

        /// <summary>
        /// シリアル番号認証
        /// </summary>
        /// <returns>認証結果。True: 認証成功。False: 認証失敗。</returns>
        public static bool CheckSerial()
        {
            // Skips the network check entirely when the stored marker passes checkDone.
            if (checkDone())
            {
                // 認証実施済
                return true;
            }
            SerialCheckForm o = new SerialCheckForm();
            // Only the completion handler sets DialogResult to OK. The Cancel button has
            // DialogResult.Cancel and so returns false, as does closing the window.
            if (o.ShowDialog() == DialogResult.OK)
            {
                // Persists the marker so later calls return true at the checkDone test without
                // showing the form.
                setDone();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 「OK」ボタンクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> e </param>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Keeps this click from ending the modal dialog. The form stays open until the
            // download result decides.
            this.DialogResult = DialogResult.None;

            // 認証サーバのURI
            string url = Settings.Default.SerialCertificateSite;

            // ダウンロード開始
            web.DownloadDataAsync(new Uri(url));
            // Disables the inputs and OK while the WebClient is busy, so a second request cannot
            // start on top of the first.
            enableForm(false);
            timer.Start();
        }

        /// <summary>
        /// Webページ・ダウンロード完了イベントハンドラ
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> e </param>
        private void web_DownloadDataCompleted(Object sender, DownloadDataCompletedEventArgs e)
        {
            // Runs for every outcome, including cancellation, so the form is always usable again
            // after a response.
            timer.Stop();
            enableForm(true);

            // After a timeout the user gets a server-unavailable message. After a window close the
            // form is going away, so nothing is shown.
            if (e.Cancelled)
            {
                // キャンセルされた場合
                switch (cancelReason)
                {
                    case CancelReason.Timeout:
                        MsgBoxUtility.ErrorAlert(Resources.String_Message_NotAvailableAmgServer);
                        break;
                }
                return;
            }

            if (e.Error != null)
            {
                ExceptionLog.Write(e.Error, "SerialCheck.UploadDataCompleted");
                MsgBoxUtility.ErrorAlert(Resources.String_Message_ErrorHasOccurred);
                return;
            }

            string html = string.Empty;
            try
            {
                // The sender is the web field, whose ResponseHeaders still hold the headers of
                // this response.
                WebClient wc = sender as WebClient;

                // レスポンスヘッダからエンコーディングを取得
                string contentType = wc.ResponseHeaders[HttpResponseHeader.ContentType];
                string charset = "UTF-8";
                // Example: "text/xml; charset=Shift_JIS" splits into "text/xml" and "
                // charset=Shift_JIS", and the regex captures "Shift_JIS". Without a charset
                // parameter, UTF-8 is used.
                string[] properties = contentType.Split(new char[] { ';' });
                Regex reCharset = new Regex(@"\s*charset\s*=\s*(\S+)\s*", RegexOptions.IgnoreCase);
                foreach (string property in properties)
                {
                    Match m = reCharset.Match(property);
                    if (m.Success)
                    {
                        charset = m.Groups[1].Value;
                        break;
                    }
                }

                // バイト列を文字列に変換(実際にはXML)
                Encoding enc = Encoding.GetEncoding(charset);
                // An unknown charset name or a missing Content-Type header throws here, and the
                // catch below reports it as a generic error.
                html = enc.GetString(e.Result);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(html);
                // ルートノード
                if (doc.DocumentElement == null)
                {
                    // Routes a document without a root into the same catch as other parse
                    // failures.
                    throw new XmlException();
                }

                bool authorized = false;
                string model = this.txtModel.Text;
                string serial = this.txtSerial.Text;

                // パターン毎に照合
                foreach (XmlNode ndPattern in doc.DocumentElement.SelectNodes("Pattern"))
                {
                    // A Pattern node applies only if one of its Model regexes matches. A deny
                    // match stops the loop as rejected. An allow match sets authorized but keeps
                    // scanning, so a later Pattern's deny can still override it. Example: Pattern
                    // 1 allows the serial, Pattern 2 denies it, so the result is false.
                    if (patternTest(ndPattern, "Model", model))
                    {
                        // 拒否
                        if (patternTest(ndPattern, "Serial[@type='deny']", serial))
                        {
                            authorized = false;
                            break;
                        }
                        // 許可
                        else if (patternTest(ndPattern, "Serial[@type='allow']", serial))
                        {
                            authorized = true;
                        }
                    }
                }
                // 認証
                if (authorized)
                {
                    // Setting DialogResult to OK on the modal form is what makes ShowDialog in
                    // CheckSerial return OK.
                    MsgBoxUtility.Alert(Resources.String_Message_SerialCertification_OK);
                    this.DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    // Leaves the dialog open so the user can correct the input and retry.
                    this.DialogResult = DialogResult.None;
                    MsgBoxUtility.Alert(Resources.String_Message_SerialCertification_NG);
                    this.txtModel.Focus();
                }
            }
            catch (Exception ex)
            {
                // Logs the decoded response text, which is still empty if the failure happened
                // before decoding.
                ExceptionLog.Write(ex, string.Format("SerialCheck.UploadDataCompleted, Content={0}", html));
                MsgBoxUtility.ErrorAlert(Resources.String_Message_ErrorHasOccurred);
            }
        }

        /// <summary>
        /// XMLノードの情報を用いて、パターンに合致する文字列かどうか判定する。
        /// </summary>
        /// <param name="ndParent">XMLの親ノード</param>
        /// <param name="xpath">XPath</param>
        /// <param name="text">パターンマッチ対象の文字列</param>
        /// <returns>true: Match false: Not match</returns>
        private static bool patternTest(XmlNode ndParent, string xpath, string text)
        {
            // Returns true for the first node whose regex matches, and false if there are no nodes
            // or none match.
            XmlNodeList nodes = ndParent.SelectNodes(xpath);
            foreach (XmlNode nd in nodes)
            {
                try
                {
                    // Empty patterns are skipped, since an empty regex would match any text.
                    string pattern = XmlUtility.GetNodeValue(nd);
                    if (string.IsNullOrEmpty(pattern))
                    {
                        continue;
                    }
                    Regex re = new Regex(pattern);
                    // Regex.Match is unanchored, so the pattern "AB1" matches "XAB12". Rules that
                    // need an exact match must include ^ and $ themselves.
                    Match match = re.Match(text);
                    if (match.Success)
                    {
                        return true;
                    }
                }
                catch (ArgumentException ex)
                {
                    // 正規表現の解析エラー
                    ExceptionLog.Write(ex, "Pattern Error");
                }
            }
            return false;
        }

        /// <summary>
        /// ダウンロードの進行状況に合わせて、フォームを有効・無効化する。
        /// </summary>
        /// <param name="sw">有効・無効のスイッチ</param>
        private void enableForm(bool sw)
        {
            txtModel.Enabled = sw;
            txtSerial.Enabled = sw;
            this.buttonOk.Enabled = sw;
            // The wait cursor is shown only while the inputs are disabled.
            this.UseWaitCursor = !sw;
        }

        /// <summary>
        /// タイマーの時刻到達イベントハンドラ
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> e </param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer is one-shot: each OK click restarts it.
            timer.Stop();
            // If the download already completed, there is nothing to cancel. Otherwise the
            // completion handler runs with e.Cancelled set.
            if (web.IsBusy)
            {
                // 非同期ダウンロード処理中の場合
                cancelReason = CancelReason.Timeout;
                web.CancelAsync();
            }
        }

        /// <summary>
        /// ウィンドウの破棄前イベントハンドラ
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> e </param>
        private void SerialCheckForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            timer.Stop();
            // Covers both the Cancel button and the window's close box while a request is in
            // flight.
            if (web.IsBusy)
            {
                // 非同期ダウンロード処理中の場合
                cancelReason = CancelReason.WindowClose;
                web.CancelAsync();
            }
        }

        /// <summary>
        /// 認証が既に行われているかを判定する。
        /// </summary>
        /// <returns>判定結果</returns>
        private static bool checkDone()
        {
            // Passes only for values whose remainder modulo 13 is 11, which is exactly the form
            // setDone produces.
            return Settings.Default.SerialCertificateDone % 13 == 11;
        }

        /// <summary>
        /// 認証済みとする。
        /// </summary>
        private static void setDone()
        {
            Random r = new Random();
            // Example: r.Next(1000) returns 7, so v = 7 × 13 + 11 = 102, and 102 % 13 = 11, so
            // checkDone then passes. The largest value is 999 × 13 + 11 = 12998, well within int
            // range.
            int v = r.Next(1000) * 13 + 11;
            Settings.Default.SerialCertificateDone = v;
            // Saves immediately, so the marker survives even if the application exits without
            // saving settings elsewhere.
            Settings.Default.Save();
        }
    }
}
