using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Zalnodor.Controls
{
	public partial class IxdavoBasicDataGridView : DataGridView
	{
		private IContainer components = null;

		//
		// 使用されているリソースに後処理をクリーンアップします。
		// 
		// Parameters:
		//   disposing: マネージ リソースが破棄される場合 true、破棄されない場合は false です。
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();

			// 
			// IxdavoBasicDataGridView
			// 
			this.AllowDrop = true;
			this.AllowUserToAddRows = false;
			this.AllowUserToDeleteRows = false;
			this.AllowUserToResizeRows = false;
			this.AlternatingRowsDefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle()
			{
				BackColor = Color.FromArgb(222, 225, 235)
			};
			this.BackgroundColor = System.Drawing.Color.White;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.EnableHeadersVisualStyles = false;
			this.GridColor = Color.FromArgb(224, 231, 238);
			this.MultiSelect = false;
			this.ReadOnly = false;
			this.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.RowHeadersDefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle()
			{
				Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft,
				BackColor = System.Drawing.SystemColors.Control,
				Font = new System.Drawing.Font("MS UI Gothic", 8F),
				ForeColor = System.Drawing.SystemColors.WindowText,
				SelectionBackColor = System.Drawing.SystemColors.Highlight,
				SelectionForeColor = System.Drawing.SystemColors.HighlightText,
				WrapMode = System.Windows.Forms.DataGridViewTriState.True
			};
			this.RowHeadersVisible = false;
			this.RowTemplate.Height = 21;
			this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.ShowCellToolTips = false;
			this.StandardTab = true;
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
