using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// 汎用進捗ダイアログ
    /// Runs the work given to Setup on a BackgroundWorker once the dialog is shown, moves the bar
    /// with the worker's ReportProgress percentages and closes when the work ends. The dialog
    /// returns the DialogResult the work left in e.Result (OK when it left none), or Abort when
    /// the work threw.
    /// </summary>
    public partial class GeneralProgressForm : IxdavoForm
    {
        private object _argument;

        public GeneralProgressForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description
        {
            get { return this.labelDescription.Text; }
            set { this.labelDescription.Text = value; }
        }

        /// <summary>
        /// 実行する処理を設定する
        /// </summary>
        /// <param name="work">バックグラウンドで実行する処理</param>
        /// <param name="argument">処理に渡す引数 (DoWorkEventArgs.Argument)</param>
        public void Setup(DoWorkEventHandler work, object argument)
        {
            this.backgroundWorker.DoWork += work;
            this._argument = argument;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.backgroundWorker.RunWorkerAsync(this._argument);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The work cannot be stopped, so the dialog stays until it has ended.
            if (this.backgroundWorker.IsBusy)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.progressBar.Value = Math.Max(this.progressBar.Minimum, Math.Min(this.progressBar.Maximum, e.ProgressPercentage));
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ExceptionLog.Write(e.Error, "GeneralProgressForm");
                this.DialogResult = DialogResult.Abort;
            }
            else if (e.Result is DialogResult)
            {
                this.DialogResult = (DialogResult)e.Result;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
            this.Close();
        }
    }
}
