/*
 * Shows a startup confirmation dialog with eight per-format checkboxes, five audio and three
 * video. The constructor fills the checkboxes from the saved user settings, shows up to two
 * scan-folder names from GetScanPath, and sets whether [Yes] is enabled. Each checkbox change
 * re-runs OkButtonEnabled, so [Yes] is usable only while at least one format is ticked. Clicking
 * [Yes] writes the checkbox states back through the shared UserSettingAccesser before the dialog
 * closes with DialogResult.Yes. GetScanPath builds its folder list on the first call and caches it
 * in a static field shared by every instance.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Security;
using System.Text;
using System.Collections.Generic;

using Zalnodor.Utility;
using Zalnodor.Controls;
using Zalnodor.DataManager;

/// <summary>
/// 名前空間Zalnodorを宣言します。
/// </summary>
namespace Zalnodor {
	/// <summary>
	/// ConfirmStartupFileImportFormクラスは、起動時にファイルを取り込むかを確認するフォームクラスです。
	/// </summary>
	public class ConfirmStartupFileImportForm : IxdavoForm {

		#region フィールド
		// フォーム構成物の指定
		private System.ComponentModel.IContainer components;
		// システムアイコンイメージ
		private System.Windows.Forms.PictureBox pictureBoxSysIcon;
		// メッセージ
		private System.Windows.Forms.Label labelMessage;
		// 取り込むファイルの種類
		private System.Windows.Forms.GroupBox groupBoxImportFileType;
		// チェックボックス
		private System.Windows.Forms.CheckBox checkBoxFileTypeMP3;
		/// <summary>
		/// Each checkbox maps one-to-one to a flag of UserSettingEnableFileType, both when loading
		/// in the constructor and when saving in buttonYes_Click.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxFileTypeM4A;
		private System.Windows.Forms.CheckBox checkBoxFileTypeWMA;
		private System.Windows.Forms.CheckBox checkBoxFileTypeFLAC;
		private System.Windows.Forms.CheckBox checkBoxVideoFileTypeAVI;
		private System.Windows.Forms.CheckBox checkBoxVideoFileTypeMP4;
		private System.Windows.Forms.CheckBox checkBoxVideoFileTypeWMV;
		private System.Windows.Forms.CheckBox checkBoxFileTypeWAV;
		// Okボタン
		private System.Windows.Forms.Button buttonYes;
		// Cancelボタン
		private System.Windows.Forms.Button buttonNo;
		// 説明文
		private System.Windows.Forms.Label labelFileTypeWMADescription;
		private System.Windows.Forms.Label labelFileTypeM4ADescription;
		private System.Windows.Forms.Label labelFileTypeMP3Description;
		private System.Windows.Forms.Label labelFileTypeFLACDescription;
		private System.Windows.Forms.Label labelFileTypeAVIDescription;
		private System.Windows.Forms.Label labelFileTypeMP4Description;
		private System.Windows.Forms.Label labelFileTypeWMVDescription;
		/// <summary>
		/// Given the display names of the first and second scan paths and made visible by the
		/// constructor only when GetScanPath returns that many entries.
		/// </summary>
		private System.Windows.Forms.Label labelFolder1;
		private System.Windows.Forms.Label labelFolder2;
		private System.Windows.Forms.Label labelFileTypeWAVDescription;
		// UserSetting Data Accesser
		private UserSettingAccesser _userSetting = null;

		#endregion

		#region メソッド

		/// <summary>
		/// フォームのリソースを破棄します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose call, not during
			// finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// Runs in both cases so the base form always frees its own resources.
			base.Dispose( disposing );
		}

		/// <summary>
		/// フォームの初期化. フォームを呼び出したソースによって作成されます。コード エディタを使用しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmStartupFileImportForm));
			this.buttonYes = new System.Windows.Forms.Button();
			this.buttonNo = new System.Windows.Forms.Button();
			this.pictureBoxSysIcon = new System.Windows.Forms.PictureBox();
			this.labelMessage = new System.Windows.Forms.Label();
			this.groupBoxImportFileType = new System.Windows.Forms.GroupBox();
			this.checkBoxVideoFileTypeAVI = new System.Windows.Forms.CheckBox();
			this.labelFileTypeAVIDescription = new System.Windows.Forms.Label();
			this.labelFileTypeWMVDescription = new System.Windows.Forms.Label();
			this.labelFileTypeMP4Description = new System.Windows.Forms.Label();
			this.checkBoxVideoFileTypeMP4 = new System.Windows.Forms.CheckBox();
			this.checkBoxVideoFileTypeWMV = new System.Windows.Forms.CheckBox();
			this.checkBoxFileTypeM4A = new System.Windows.Forms.CheckBox();
			this.labelFileTypeWAVDescription = new System.Windows.Forms.Label();
			this.labelFileTypeFLACDescription = new System.Windows.Forms.Label();
			this.checkBoxFileTypeWAV = new System.Windows.Forms.CheckBox();
			this.labelFileTypeM4ADescription = new System.Windows.Forms.Label();
			this.checkBoxFileTypeFLAC = new System.Windows.Forms.CheckBox();
			this.labelFileTypeWMADescription = new System.Windows.Forms.Label();
			this.labelFileTypeMP3Description = new System.Windows.Forms.Label();
			this.checkBoxFileTypeMP3 = new System.Windows.Forms.CheckBox();
			this.checkBoxFileTypeWMA = new System.Windows.Forms.CheckBox();
			this.labelFolder1 = new System.Windows.Forms.Label();
			this.labelFolder2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).BeginInit();
			this.groupBoxImportFileType.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonYes
			// 
			resources.ApplyResources(this.buttonYes, "buttonYes");
			this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.buttonYes.Name = "buttonYes";
			this.buttonYes.UseVisualStyleBackColor = true;
			this.buttonYes.Click += new System.EventHandler(this.buttonYes_Click);
			// 
			// buttonNo
			// 
			resources.ApplyResources(this.buttonNo, "buttonNo");
			this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.buttonNo.Name = "buttonNo";
			this.buttonNo.UseVisualStyleBackColor = true;
			// 
			// pictureBoxSysIcon
			// 
			resources.ApplyResources(this.pictureBoxSysIcon, "pictureBoxSysIcon");
			this.pictureBoxSysIcon.Name = "pictureBoxSysIcon";
			this.pictureBoxSysIcon.TabStop = false;
			// 
			// labelMessage
			// 
			resources.ApplyResources(this.labelMessage, "labelMessage");
			this.labelMessage.Name = "labelMessage";
			// 
			// groupBoxImportFileType
			// 
			this.groupBoxImportFileType.Controls.Add(this.checkBoxVideoFileTypeAVI);
			this.groupBoxImportFileType.Controls.Add(this.labelFileTypeAVIDescription);
			this.groupBoxImportFileType.Controls.Add(this.labelFileTypeWMVDescription);
			this.groupBoxImportFileType.Controls.Add(this.labelFileTypeMP4Description);
			this.groupBoxImportFileType.Controls.Add(this.checkBoxVideoFileTypeMP4);
			this.groupBoxImportFileType.Controls.Add(this.checkBoxVideoFileTypeWMV);
			this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeM4A);
			this.groupBoxImportFileType.Controls.Add(this.labelFileTypeWAVDescription);
			this.groupBoxImportFileType.Controls.Add(this.labelFileTypeFLACDescription);
			this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeWAV);
			this.groupBoxImportFileType.Controls.Add(this.labelFileTypeM4ADescription);
			this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeFLAC);
			this.groupBoxImportFileType.Controls.Add(this.labelFileTypeWMADescription);
			this.groupBoxImportFileType.Controls.Add(this.labelFileTypeMP3Description);
			this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeMP3);
			this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeWMA);
			resources.ApplyResources(this.groupBoxImportFileType, "groupBoxImportFileType");
			this.groupBoxImportFileType.Name = "groupBoxImportFileType";
			this.groupBoxImportFileType.TabStop = false;
			// 
			// checkBoxVideoFileTypeAVI
			// 
			resources.ApplyResources(this.checkBoxVideoFileTypeAVI, "checkBoxVideoFileTypeAVI");
			this.checkBoxVideoFileTypeAVI.Name = "checkBoxVideoFileTypeAVI";
			this.checkBoxVideoFileTypeAVI.UseVisualStyleBackColor = true;
			this.checkBoxVideoFileTypeAVI.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
			// 
			// labelFileTypeAVIDescription
			// 
			resources.ApplyResources(this.labelFileTypeAVIDescription, "labelFileTypeAVIDescription");
			this.labelFileTypeAVIDescription.Name = "labelFileTypeAVIDescription";
			// 
			// labelFileTypeWMVDescription
			// 
			resources.ApplyResources(this.labelFileTypeWMVDescription, "labelFileTypeWMVDescription");
			this.labelFileTypeWMVDescription.Name = "labelFileTypeWMVDescription";
			// 
			// labelFileTypeMP4Description
			// 
			resources.ApplyResources(this.labelFileTypeMP4Description, "labelFileTypeMP4Description");
			this.labelFileTypeMP4Description.Name = "labelFileTypeMP4Description";
			// 
			// checkBoxVideoFileTypeMP4
			// 
			resources.ApplyResources(this.checkBoxVideoFileTypeMP4, "checkBoxVideoFileTypeMP4");
			this.checkBoxVideoFileTypeMP4.Name = "checkBoxVideoFileTypeMP4";
			this.checkBoxVideoFileTypeMP4.UseVisualStyleBackColor = true;
			this.checkBoxVideoFileTypeMP4.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
			// 
			// checkBoxVideoFileTypeWMV
			// 
			resources.ApplyResources(this.checkBoxVideoFileTypeWMV, "checkBoxVideoFileTypeWMV");
			this.checkBoxVideoFileTypeWMV.Name = "checkBoxVideoFileTypeWMV";
			this.checkBoxVideoFileTypeWMV.UseVisualStyleBackColor = true;
			this.checkBoxVideoFileTypeWMV.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
			// 
			// checkBoxFileTypeM4A
			// 
			resources.ApplyResources(this.checkBoxFileTypeM4A, "checkBoxFileTypeM4A");
			this.checkBoxFileTypeM4A.Name = "checkBoxFileTypeM4A";
			this.checkBoxFileTypeM4A.UseVisualStyleBackColor = true;
			this.checkBoxFileTypeM4A.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
			// 
			// labelFileTypeWAVDescription
			// 
			resources.ApplyResources(this.labelFileTypeWAVDescription, "labelFileTypeWAVDescription");
			this.labelFileTypeWAVDescription.Name = "labelFileTypeWAVDescription";
			// 
			// labelFileTypeFLACDescription
			// 
			resources.ApplyResources(this.labelFileTypeFLACDescription, "labelFileTypeFLACDescription");
			this.labelFileTypeFLACDescription.Name = "labelFileTypeFLACDescription";
			// 
			// checkBoxFileTypeWAV
			// 
			resources.ApplyResources(this.checkBoxFileTypeWAV, "checkBoxFileTypeWAV");
			this.checkBoxFileTypeWAV.Name = "checkBoxFileTypeWAV";
			this.checkBoxFileTypeWAV.UseVisualStyleBackColor = true;
			this.checkBoxFileTypeWAV.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
			// 
			// labelFileTypeM4ADescription
			// 
			resources.ApplyResources(this.labelFileTypeM4ADescription, "labelFileTypeM4ADescription");
			this.labelFileTypeM4ADescription.Name = "labelFileTypeM4ADescription";
			// 
			// checkBoxFileTypeFLAC
			// 
			resources.ApplyResources(this.checkBoxFileTypeFLAC, "checkBoxFileTypeFLAC");
			this.checkBoxFileTypeFLAC.Name = "checkBoxFileTypeFLAC";
			this.checkBoxFileTypeFLAC.UseVisualStyleBackColor = true;
			this.checkBoxFileTypeFLAC.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
			// 
			// labelFileTypeWMADescription
			// 
			resources.ApplyResources(this.labelFileTypeWMADescription, "labelFileTypeWMADescription");
			this.labelFileTypeWMADescription.Name = "labelFileTypeWMADescription";
			// 
			// labelFileTypeMP3Description
			// 
			resources.ApplyResources(this.labelFileTypeMP3Description, "labelFileTypeMP3Description");
			this.labelFileTypeMP3Description.Name = "labelFileTypeMP3Description";
			// 
			// checkBoxFileTypeMP3
			// 
			resources.ApplyResources(this.checkBoxFileTypeMP3, "checkBoxFileTypeMP3");
			this.checkBoxFileTypeMP3.Name = "checkBoxFileTypeMP3";
			this.checkBoxFileTypeMP3.UseVisualStyleBackColor = true;
			this.checkBoxFileTypeMP3.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
			// 
			// checkBoxFileTypeWMA
			// 
			resources.ApplyResources(this.checkBoxFileTypeWMA, "checkBoxFileTypeWMA");
			this.checkBoxFileTypeWMA.Name = "checkBoxFileTypeWMA";
			this.checkBoxFileTypeWMA.UseVisualStyleBackColor = true;
			this.checkBoxFileTypeWMA.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
			// 
			// labelFolder1
			// 
			resources.ApplyResources(this.labelFolder1, "labelFolder1");
			this.labelFolder1.Name = "labelFolder1";
			// 
			// labelFolder2
			// 
			resources.ApplyResources(this.labelFolder2, "labelFolder2");
			this.labelFolder2.Name = "labelFolder2";
			// 
			// ConfirmStartupFileImportForm
			// 
			this.AcceptButton = this.buttonYes;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.buttonNo;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.labelFolder2);
			this.Controls.Add(this.labelFolder1);
			this.Controls.Add(this.groupBoxImportFileType);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.pictureBoxSysIcon);
			this.Controls.Add(this.buttonNo);
			this.Controls.Add(this.buttonYes);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfirmStartupFileImportForm";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).EndInit();
			this.groupBoxImportFileType.ResumeLayout(false);
			this.groupBoxImportFileType.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Constructor
		/// <summary>
		/// ConfirmStartupFileImportForm クラスのインスタンスを初期化します。
		/// </summary>
		public ConfirmStartupFileImportForm(UserSettingAccesser userSetting) {
			// フォームの初期化
			InitializeComponent();
			// デザイン時にコンポーネント上にないフォームで作成する必要のあるコンストラクタコード
			// Dataaccesserを取得
			_userSetting = userSetting;
			// フォーム
			this.Text = this.ProductName;
			// アイコン イメージを PictureBox に設定 
			Icon ico = SystemIcons.Question;
			// The icon is converted to a bitmap because the PictureBox displays an Image.
			pictureBoxSysIcon.Image = ico.ToBitmap();
			// 前回の「すべてのファイルを取り込む」にチェックを入れた場合の取り込むファイル形式を読み出す
			UserSettingEnableFileType EnableFileInfo;
			// The CheckedChanged handlers are already wired by InitializeComponent, so each
			// assignment below that changes a checkbox also triggers OkButtonEnabled.
			EnableFileInfo = userSetting.LoadFileSettingInfo();
			checkBoxFileTypeMP3.Checked = EnableFileInfo.EnableMP3;
			checkBoxFileTypeWMA.Checked = EnableFileInfo.EnableWMA;
			checkBoxFileTypeWAV.Checked = EnableFileInfo.EnableWAV;
			checkBoxFileTypeM4A.Checked = EnableFileInfo.EnabelM4A;
			checkBoxFileTypeFLAC.Checked = EnableFileInfo.EnableFLAC;
			checkBoxVideoFileTypeMP4.Checked = EnableFileInfo.EnableMP4;
			checkBoxVideoFileTypeWMV.Checked = EnableFileInfo.EnableWMV;
			checkBoxVideoFileTypeAVI.Checked = EnableFileInfo.EnableAVI;
			// マイドキュメント、マイミュージック、マイビデオ
			IList<ScanPathInfo> debug = GetScanPath();
			// GetScanPath returns one or two entries. For example, when the music or video folder
			// name is empty it returns only the Personal entry, so only labelFolder1 is filled.
			if (0 < debug.Count) {
				labelFolder1.Text = debug[0].DisplayName;
				labelFolder1.Visible = true;
			}
			if (1 < debug.Count) {
				labelFolder2.Text = debug[1].DisplayName;
				labelFolder2.Visible = true;
			}
			// [はい]ボタンの初期状態
			this.OkButtonEnabled();
		}
		#endregion

		#region Events
		/// <summary>
		/// [はい]ボタン押下時のイベントハンドラ
		/// </summary>
		/// <param name="sender">発生元のオブジェクト</param>
		/// <param name="e">イベント データを格納しているクラス</param>
		private void buttonYes_Click(object sender, System.EventArgs e) {
			// [はい]ボタン押下
			// すべてのファイルを取り込むにチェックを入れた場合の取り込むファイル形式を更新
			UserSettingEnableFileType EnableFileInfo =new UserSettingEnableFileType(_userSetting.LoadFileSettingFileMask());
			// The object starts from the mask returned by LoadFileSettingFileMask, and these eight
			// assignments overwrite the per-format flags before saving.
			EnableFileInfo.EnableMP3 = this.checkBoxFileTypeMP3.Checked;
			EnableFileInfo.EnableWMA = this.checkBoxFileTypeWMA.Checked;
			EnableFileInfo.EnableWAV = this.checkBoxFileTypeWAV.Checked;
			EnableFileInfo.EnabelM4A = this.checkBoxFileTypeM4A.Checked;
			EnableFileInfo.EnableFLAC = this.checkBoxFileTypeFLAC.Checked;
			EnableFileInfo.EnableMP4 = this.checkBoxVideoFileTypeMP4.Checked;
			EnableFileInfo.EnableWMV = this.checkBoxVideoFileTypeWMV.Checked;
			EnableFileInfo.EnableAVI = this.checkBoxVideoFileTypeAVI.Checked;
			// Saving happens only on [Yes]. [No], the Cancel key and closing the window leave the
			// stored settings unchanged.
			_userSetting.SaveFileSettingInfo(EnableFileInfo);
		}

		/// <summary>
		/// チェックボックス変更時のイベントハンドラ
		/// </summary>
		/// <param name="sender">発生元のオブジェクト</param>
		/// <param name="e">イベント データを格納しているクラス</param>
		private void checkBoxFileType_CheckedChanged(object sender, System.EventArgs e) {
			// Keeps [Yes] in step with the current selection after every toggle.
			OkButtonEnabled();
		}


		/// <summary>
		/// [はい]ボタンの使用可否更新
		/// </summary>
		private void OkButtonEnabled() {
			// For example, if all eight boxes are cleared, isChecked stays false and [Yes] is
			// disabled, so an empty selection can't be saved.
			bool isChecked = false;
			// 音楽関連
			if(checkBoxFileTypeMP3.Checked) {
				isChecked = true;
			}
			if(checkBoxFileTypeWMA.Checked) {
				isChecked = true;
			}
			if(checkBoxFileTypeWAV.Checked) {
				isChecked = true;
			}
			if(checkBoxFileTypeM4A.Checked) {
				isChecked = true;
			}
			if(checkBoxFileTypeFLAC.Checked) {
				isChecked = true;
			}
			// 映像関連
			if((checkBoxVideoFileTypeAVI.Checked) ||
			   (checkBoxVideoFileTypeMP4.Checked) ||
			   (checkBoxVideoFileTypeWMV.Checked)) {
				isChecked = true;
			}
			// Because [Yes] is the AcceptButton, disabling it also stops Enter from confirming.
			buttonYes.Enabled = isChecked;
		}

		#endregion
		#region Scan Folder Path
		/// <summary>
		/// スキャン対象のパス(GUI向け情報)
		/// </summary>
		public class ScanPathInfo {
			/// <summary>
			/// Folder to scan, its shell display name for the GUI, and which media kinds to look
			/// for there.
			/// </summary>
			public readonly string FolderPath;
			public readonly string DisplayName;
			public readonly FileTypeMask FileTypeMask;

			public ScanPathInfo(string path, string name, FileTypeMask mask) {
				FolderPath = path;
				DisplayName = name;
				FileTypeMask = mask;
			}
		}

		/// <summary>
		/// スキャン方法を指定するマスク
		/// </summary>
		[Flags]
		public enum FileTypeMask {
			/// <summary>
			/// Bit flags that can be combined: Music is 1 and Video is 2, so the Personal fallback
			/// uses Music | Video, which is 3.
			/// </summary>
			None = 0,
			Music = 1,
			Video = Music << 1,
		}

		/// <summary>
		/// スキャンするパスを格納
		/// </summary>
		private static List<ScanPathInfo> ScanPath;

		/// <summary>
		/// パス設定を取得する
		/// </summary>
		/// <returns>スキャン対象のパス</returns>
		public static System.Collections.Generic.IList<ScanPathInfo> GetScanPath() {
			// Once built, the list is returned for all later calls, so folder names are read from
			// the shell only once per process.
			if(ScanPath != null) {
				return ScanPath;
			}

			// Display names are used both as label text and to test whether the music and video
			// special folders are available.
			string myMusicTitle = ShellFolderUtility.GetDisplayNameOfSpecialFolder(ShellFolderUtility.SpecialFolderType.MyMusic);
			string myVideoTitle = ShellFolderUtility.GetDisplayNameOfSpecialFolder(ShellFolderUtility.SpecialFolderType.MyVideo);
			string myDocmentTitle = ShellFolderUtility.GetDisplayNameOfSpecialFolder(ShellFolderUtility.SpecialFolderType.MyDocument);

			// The field is assigned before entries are added, so later calls reuse this same list.
			ScanPath = new List<ScanPathInfo>();

			// フォルダが存在しなければ、Personalで補う
			if(string.IsNullOrEmpty(myMusicTitle) || string.IsNullOrEmpty(myVideoTitle)) {
				// If either the music or the video name is empty, one entry for the Personal
				// folder covers both kinds, labelled with the document folder's name.
				ScanPath.Add(new ScanPathInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal), myDocmentTitle, FileTypeMask.Music | FileTypeMask.Video));
			} else {
				ScanPath.Add(new ScanPathInfo(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), myMusicTitle, FileTypeMask.Music));
				string myVideo = string.Empty;
				try {
					// Buffer that receives the path written by SHGetSpecialFolderPath.
					StringBuilder sb = new StringBuilder(262);
					if(ShellApi.SHGetSpecialFolderPath(IntPtr.Zero, sb, ShellApi.CSIDL.CSIDL_MYVIDEO, false)) {
						myVideo = sb.ToString();
					}
				} catch(NotSupportedException) { }
				// The video entry is added only when a path was obtained, so this branch can still
				// yield a single music entry.
				if(!string.IsNullOrEmpty(myVideo)) {
					ScanPath.Add(new ScanPathInfo(myVideo, myVideoTitle, FileTypeMask.Video));
				}
			}
			return ScanPath;
		}
		#endregion
	}
}
