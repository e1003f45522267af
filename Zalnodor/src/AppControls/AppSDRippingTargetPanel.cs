/*
 * Builds a fixed, white panel that shows a description label above two stacked buttons for
 * creating and deleting a music database on a card. It also holds a drive letter in TargetDrive.
 * The class only lays out the controls and never responds to clicks itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.AppControls
{
    /// <summary>
    /// SDリッピングされたメディアを選んだ時に表示するパネル。
    /// 楽曲管理データベースの作成／削除ボタンを持ち、対象のドライブを TargetDrive に持つ。
    /// </summary>
    public class AppSDRippingTargetPanel : AppControlBase
    {
        /// <summary>
        /// No Click handler is attached in this class, so these buttons do nothing until code
        /// holding the panel subscribes through these public fields.
        /// </summary>
        public Button ButtonCreateDatabase;
        public Button ButtonDeleteDatabase;
        public Label DescriptionLabel;

        public AppSDRippingTargetPanel()
        {
            this.DescriptionLabel = new Label();
            this.ButtonCreateDatabase = new Button();
            this.ButtonDeleteDatabase = new Button();
            // Layout stays suspended while sizes and children are set, so adding the three
            // controls does not trigger a layout pass for each one.
            this.SuspendLayout();

            this.DescriptionLabel.Location = new Point(16, 16);
            this.DescriptionLabel.Size = new Size(420, 48);
            this.DescriptionLabel.Name = "DescriptionLabel";
            this.DescriptionLabel.Text = "This card holds songs ripped on an SD player. Create a music database on it to manage its songs, or delete the database.";

            // The rows leave an 8-pixel gap: the label ends at 16+48=64 and this button starts at
            // 72, and that button ends at 98 with the next starting at 106.
            this.ButtonCreateDatabase.Location = new Point(16, 72);
            this.ButtonCreateDatabase.Size = new Size(200, 26);
            this.ButtonCreateDatabase.Name = "ButtonCreateDatabase";
            this.ButtonCreateDatabase.Text = "Create music database";
            this.ButtonCreateDatabase.UseVisualStyleBackColor = true;

            this.ButtonDeleteDatabase.Location = new Point(16, 106);
            this.ButtonDeleteDatabase.Size = new Size(200, 26);
            this.ButtonDeleteDatabase.Name = "ButtonDeleteDatabase";
            this.ButtonDeleteDatabase.Text = "Delete music database";
            this.ButtonDeleteDatabase.UseVisualStyleBackColor = true;

            this.BackColor = Color.White;
            this.Controls.Add(this.DescriptionLabel);
            this.Controls.Add(this.ButtonCreateDatabase);
            this.Controls.Add(this.ButtonDeleteDatabase);
            this.Name = "AppSDRippingTargetPanel";
            // Passing false resumes layout without forcing an immediate layout pass, since every
            // child already has a fixed location.
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 対象のメディアのドライブレター
        /// </summary>
        public char TargetDrive { get; set; }
    }
}
