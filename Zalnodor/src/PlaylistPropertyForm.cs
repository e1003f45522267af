/*
 * Dialog for renaming one playlist on a target device. The constructor stores the database and
 * target id and fills the text box with the current name. OK runs SavePlaylistName, which trims
 * the input, rejects an empty name and asks the database to rename the playlist. On any failure
 * the dialog stays open. Callers read PlaylistName and IsNameChaned after it closes.
 */
using System;
using System.Windows.Forms;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.DataManager;
using Zalnodor.Controls;
using Zalnodor.Properties;

namespace Zalnodor
{
    /// <summary>
    /// プレイリストプロパティ編集画面クラス
    /// </summary>
    public partial class PlaylistPropertyForm : IxdavoForm
    {
        #region フィールド
        /// <summary>
        /// MasterDBメンバ変数
        /// </summary>
        private IMasterDatabase2 _dbMaster;

        /// <summary>
        /// ディバイスID
        /// </summary>
        private uint _targetId;

        /// <summary>
        /// Name given at construction. It is compared with the text box to detect edits and written
        /// back when the input is empty.
        /// </summary>
        private string _orgPlaylistName = string.Empty;
        /// <summary>
        /// Not assigned anywhere in the code shown.
        /// </summary>
        private string _playlistId = string.Empty;

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="playlistName">編集中のプレイリスト名</param>
        public PlaylistPropertyForm(IMasterDatabase2 dataBaseMaster,uint targetId,string playlistName)
        {
            InitializeComponent();

            // DBの取得
            _dbMaster = dataBaseMaster;
            _targetId = targetId;

            // プレイリスト名を取得
            this.textBoxPlaylistName.Text = _orgPlaylistName = playlistName;            

            // 管理データを取得
            ITargetDevice device = this._dbMaster.TargetDevices[_targetId];
            TargetExtendInfo.GetTargetExtendInfo(device);
        }

        /// <summary>
        /// Load
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        /// <summary>
        /// プレイリスト名が変更されているか
        /// </summary>
        public bool IsNameChaned
        {
            get
            {
                // Case-sensitive, so a case-only edit such as "Rock" to "rock" returns true here,
                // even though SavePlaylistName skips the database rename for it.
                if (this._orgPlaylistName != this.textBoxPlaylistName.Text)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// プレイリスト名
        /// </summary>
        public string PlaylistName
        {
            get
            {
                return this.textBoxPlaylistName.Text;
            }
        }

        /// <summary>
        /// フォームクローズ時
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);           
        }
        
        /// <summary>
        /// OKボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOk_Click(object sender, EventArgs e)
        {            
            // A false result leaves the dialog open so the user can try again.
            if (!this.SavePlaylistName())
                return;

            // Reached only after a successful save or when no database rename was needed.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// キャンセルボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {            
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// プレイリスト名を保存
        /// </summary>
        /// <returns>名前が変わっているか？</returns>
        private bool SavePlaylistName()
        {
            bool namechaned = true;
            // Trimming first means the empty check and the comparison both see the form that gets
            // stored. For example, "   " becomes empty and is rejected.
            this.textBoxPlaylistName.Text = this.textBoxPlaylistName.Text.Trim();
            if (String.IsNullOrEmpty(textBoxPlaylistName.Text))
            {
                MessageBox.Show(Resources.String_AutoPlaylist_NoPlaylistName,
                    ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Puts the original name back so the box is not left empty.
                this.textBoxPlaylistName.Text = this._orgPlaylistName;                
                return false;
            }

            // Compares lowercased names, so a case-only change such as "Rock" to "ROCK" skips
            // RenamePlaylist and still returns true.
            if (this._orgPlaylistName.ToLower() != this.textBoxPlaylistName.Text.ToLower())
            {
                try
                {
                    this._dbMaster.RenamePlaylist(_targetId, this._orgPlaylistName, 
                        this.textBoxPlaylistName.Text);
                }
                catch (MusicRecordException e)
                {
                    // Only a duplicate-name error shows a message. Any other MusicRecordException
                    // returns false without one, and other exception types propagate to the
                    // caller.
                    if (e.errorType == MusicRecordException.ErrorType.RecordExists)
                    {
                        MessageBox.Show(Resources.String_SamePlaylistNameError,
                            AssemblyInfoAccesser.ProductName, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    namechaned = false;
                }
            }
            // True both after a successful rename and when no rename was needed.
            return namechaned;
        }
    }
}
