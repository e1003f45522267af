/*
 * Shows a fixed-size warning dialog with two message labels, a checkbox and a single button. The
 * Load handler puts the system warning icon in the PictureBox. The dialog's result tells the
 * caller whether the checkbox was ticked: OK when it was, Cancel when it wasn't.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Zalnodor.Controls;

namespace Zalnodor {
	/// <summary>
	/// QuickTimeNotInstalledForm の概要の説明です。
	/// </summary>
	public class QuickTimeNotInstalledForm : Zalnodor.Controls.IxdavoForm {
		#region Fields
		private  System.ComponentModel.IContainer components;
		#endregion

		#region Constructor & Destructor
		public QuickTimeNotInstalledForm(){
			// Windows フォーム デザイナ サポートに必要です。
			InitializeComponent();
		}
		#endregion

		#region Events
		private void QuickTimeNotInstalledForm_Load(object sender, System.EventArgs e){
			// アイコンイメージを PictureBox に設定 
			Icon ico = SystemIcons.Warning;
			// Set on Load, so the icon is in place before the dialog is first shown.
			this.systemIcon.Image = ico.ToBitmap();
		}

		private void buttonOk_Click(object sender, System.EventArgs e) {
			// The result reports the checkbox state instead of which button was pressed, since the
			// single button is also the CancelButton.
			if(true == this.checkBox_NotDisplayAfterChecked.Checked) {
				DialogResult = DialogResult.OK;
			} else {
				DialogResult = DialogResult.Cancel;
			}
			this.Close();
		}
		#endregion

		#region Destructor
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Owned components are released only on an explicit Dispose call.
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード
		private System.Windows.Forms.PictureBox systemIcon;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.CheckBox checkBox_NotDisplayAfterChecked;

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickTimeNotInstalledForm));
			this.systemIcon = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			this.checkBox_NotDisplayAfterChecked = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.systemIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// systemIcon
			// 
			resources.ApplyResources(this.systemIcon, "systemIcon");
			this.systemIcon.Name = "systemIcon";
			this.systemIcon.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// checkBox_NotDisplayAfterChecked
			// 
			resources.ApplyResources(this.checkBox_NotDisplayAfterChecked, "checkBox_NotDisplayAfterChecked");
			this.checkBox_NotDisplayAfterChecked.Name = "checkBox_NotDisplayAfterChecked";
			this.checkBox_NotDisplayAfterChecked.UseVisualStyleBackColor = true;
			// 
			// QuickTimeNotInstalledForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.checkBox_NotDisplayAfterChecked);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.systemIcon);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "QuickTimeNotInstalledForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.QuickTimeNotInstalledForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.systemIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
