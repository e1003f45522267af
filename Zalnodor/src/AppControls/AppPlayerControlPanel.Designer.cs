namespace Zalnodor.AppControls
{
    partial class AppPlayerControlPanel
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppPlayerControlPanel));
            this.ButtonShowSong = new Zalnodor.Controls.IxdavoImageButton();
            this.ButtonZapPlaybackChange = new Zalnodor.Controls.IxdavoImageButton();
            this.Volume = new Zalnodor.Controls.IxdavoVolume();
            this.ButtonBackward = new Zalnodor.Controls.IxdavoImageButton();
            this.ButtonForward = new Zalnodor.Controls.IxdavoImageButton();
            this.ButtonPlayPause = new Zalnodor.Controls.IxdavoImageButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // ButtonShowSong
            // 
            this.ButtonShowSong.AllowClick = true;
            this.ButtonShowSong.AutoCheck = true;
            this.ButtonShowSong.BackColor = System.Drawing.Color.Transparent;
            this.ButtonShowSong.Checked = false;
            this.ButtonShowSong.CheckedHoverImage = null;
            this.ButtonShowSong.CheckedInactiveImage = null;
            this.ButtonShowSong.CheckedNormalImage = null;
            this.ButtonShowSong.CheckedPressImage = null;
            this.ButtonShowSong.IconImage = null;
            resources.ApplyResources(this.ButtonShowSong, "ButtonShowSong");
            this.ButtonShowSong.Name = "ButtonShowSong";
            this.ButtonShowSong.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Circlular;
            this.ButtonShowSong.TabStop = false;
            this.toolTip.SetToolTip(this.ButtonShowSong, resources.GetString("ButtonShowSong.ToolTip"));
            this.ButtonShowSong.TwoState = false;
            this.ButtonShowSong.UncheckedHoverImage = global::Zalnodor.CommonImageResource.listback02;
            this.ButtonShowSong.UncheckedInactiveImage = global::Zalnodor.CommonImageResource.listback04;
            this.ButtonShowSong.UncheckedNormalImage = global::Zalnodor.CommonImageResource.listback01;
            this.ButtonShowSong.UncheckedPressImage = global::Zalnodor.CommonImageResource.listback03;
            // 
            // ButtonZapPlaybackChange
            // 
            this.ButtonZapPlaybackChange.AllowClick = true;
            this.ButtonZapPlaybackChange.AutoCheck = true;
            this.ButtonZapPlaybackChange.BackColor = System.Drawing.Color.Transparent;
            this.ButtonZapPlaybackChange.Checked = false;
            this.ButtonZapPlaybackChange.CheckedHoverImage = global::Zalnodor.CommonImageResource.sabi_02;
            this.ButtonZapPlaybackChange.CheckedInactiveImage = global::Zalnodor.CommonImageResource.sabi_play_04;
            this.ButtonZapPlaybackChange.CheckedNormalImage = global::Zalnodor.CommonImageResource.sabi_01;
            this.ButtonZapPlaybackChange.CheckedPressImage = global::Zalnodor.CommonImageResource.sabi_03;
            this.ButtonZapPlaybackChange.IconImage = null;
            resources.ApplyResources(this.ButtonZapPlaybackChange, "ButtonZapPlaybackChange");
            this.ButtonZapPlaybackChange.Name = "ButtonZapPlaybackChange";
            this.ButtonZapPlaybackChange.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Circlular;
            this.ButtonZapPlaybackChange.TabStop = false;
            this.toolTip.SetToolTip(this.ButtonZapPlaybackChange, resources.GetString("ButtonZapPlaybackChange.ToolTip"));
            this.ButtonZapPlaybackChange.TwoState = true;
            this.ButtonZapPlaybackChange.UncheckedHoverImage = global::Zalnodor.CommonImageResource.sabi_play_02;
            this.ButtonZapPlaybackChange.UncheckedInactiveImage = global::Zalnodor.CommonImageResource.sabi_play_04;
            this.ButtonZapPlaybackChange.UncheckedNormalImage = global::Zalnodor.CommonImageResource.sabi_play_01;
            this.ButtonZapPlaybackChange.UncheckedPressImage = global::Zalnodor.CommonImageResource.sabi_play_03;
            // 
            // Volume
            // 
            this.Volume.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Volume, "Volume");
            this.Volume.HoverVolumeKnobImage = global::Zalnodor.CommonImageResource.volbtn02;
            this.Volume.InactiveVolumeKnobImage = global::Zalnodor.CommonImageResource.volbtn05;
            this.Volume.LeftSpeakerIconWidth = 6;
            this.Volume.MaxVolumeValue = 100;
            this.Volume.MinimumSize = new System.Drawing.Size(134, 0);
            this.Volume.MinVolumeValue = 0;
            this.Volume.Name = "Volume";
            this.Volume.NormalVolumeKnobImage = global::Zalnodor.CommonImageResource.volbtn01;
            this.Volume.NowVolumeValue = 0;
            this.Volume.PressedVolumeKnobImage = global::Zalnodor.CommonImageResource.volbtn03;
            this.Volume.RightSpeakerIconWidth = 15;
            this.Volume.TabStop = false;
            this.Volume.VolumeBarEndX = 143;
            this.Volume.VolumeBarImage = global::Zalnodor.CommonImageResource.volume;
            this.Volume.VolumeBarMuteImage = global::Zalnodor.CommonImageResource.volumeMute;
            this.Volume.VolumeBarStartX = 10;
            this.Volume.VolumeControlToolTipText = null;
            this.Volume.VolumeMute = false;
            // 
            // ButtonBackward
            // 
            this.ButtonBackward.AllowClick = true;
            this.ButtonBackward.AutoCheck = true;
            this.ButtonBackward.BackColor = System.Drawing.Color.Transparent;
            this.ButtonBackward.Checked = false;
            this.ButtonBackward.CheckedHoverImage = null;
            this.ButtonBackward.CheckedInactiveImage = null;
            this.ButtonBackward.CheckedNormalImage = null;
            this.ButtonBackward.CheckedPressImage = null;
            this.ButtonBackward.IconImage = null;
            resources.ApplyResources(this.ButtonBackward, "ButtonBackward");
            this.ButtonBackward.Name = "ButtonBackward";
            this.ButtonBackward.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Circlular;
            this.ButtonBackward.TabStop = false;
            this.toolTip.SetToolTip(this.ButtonBackward, resources.GetString("ButtonBackward.ToolTip"));
            this.ButtonBackward.TwoState = false;
            this.ButtonBackward.UncheckedHoverImage = global::Zalnodor.CommonImageResource.rew_02;
            this.ButtonBackward.UncheckedInactiveImage = global::Zalnodor.CommonImageResource.rew_04;
            this.ButtonBackward.UncheckedNormalImage = global::Zalnodor.CommonImageResource.rew_01;
            this.ButtonBackward.UncheckedPressImage = global::Zalnodor.CommonImageResource.rew_03;
            // 
            // ButtonForward
            // 
            this.ButtonForward.AllowClick = true;
            this.ButtonForward.AutoCheck = true;
            this.ButtonForward.BackColor = System.Drawing.Color.Transparent;
            this.ButtonForward.Checked = false;
            this.ButtonForward.CheckedHoverImage = null;
            this.ButtonForward.CheckedInactiveImage = null;
            this.ButtonForward.CheckedNormalImage = null;
            this.ButtonForward.CheckedPressImage = null;
            this.ButtonForward.IconImage = null;
            resources.ApplyResources(this.ButtonForward, "ButtonForward");
            this.ButtonForward.Name = "ButtonForward";
            this.ButtonForward.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Circlular;
            this.ButtonForward.TabStop = false;
            this.toolTip.SetToolTip(this.ButtonForward, resources.GetString("ButtonForward.ToolTip"));
            this.ButtonForward.TwoState = false;
            this.ButtonForward.UncheckedHoverImage = global::Zalnodor.CommonImageResource.ff_02;
            this.ButtonForward.UncheckedInactiveImage = global::Zalnodor.CommonImageResource.ff_04;
            this.ButtonForward.UncheckedNormalImage = global::Zalnodor.CommonImageResource.ff_01;
            this.ButtonForward.UncheckedPressImage = global::Zalnodor.CommonImageResource.ff_03;
            // 
            // ButtonPlayPause
            // 
            this.ButtonPlayPause.AllowClick = true;
            this.ButtonPlayPause.AutoCheck = false;
            this.ButtonPlayPause.BackColor = System.Drawing.Color.Transparent;
            this.ButtonPlayPause.Checked = false;
            this.ButtonPlayPause.CheckedHoverImage = global::Zalnodor.CommonImageResource.pouse_02;
            this.ButtonPlayPause.CheckedInactiveImage = global::Zalnodor.CommonImageResource.pouse_04;
            this.ButtonPlayPause.CheckedNormalImage = global::Zalnodor.CommonImageResource.pouse_01;
            this.ButtonPlayPause.CheckedPressImage = global::Zalnodor.CommonImageResource.pouse_03;
            this.ButtonPlayPause.IconImage = null;
            resources.ApplyResources(this.ButtonPlayPause, "ButtonPlayPause");
            this.ButtonPlayPause.Name = "ButtonPlayPause";
            this.ButtonPlayPause.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Circlular;
            this.ButtonPlayPause.TabStop = false;
            this.toolTip.SetToolTip(this.ButtonPlayPause, resources.GetString("ButtonPlayPause.ToolTip"));
            this.ButtonPlayPause.TwoState = true;
            this.ButtonPlayPause.UncheckedHoverImage = global::Zalnodor.CommonImageResource.play_02;
            this.ButtonPlayPause.UncheckedInactiveImage = global::Zalnodor.CommonImageResource.play_04;
            this.ButtonPlayPause.UncheckedNormalImage = global::Zalnodor.CommonImageResource.play_01;
            this.ButtonPlayPause.UncheckedPressImage = global::Zalnodor.CommonImageResource.play_03;
            // 
            // AppPlayerControlPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(84)))));
            this.Controls.Add(this.ButtonShowSong);
            this.Controls.Add(this.ButtonZapPlaybackChange);
            this.Controls.Add(this.Volume);
            this.Controls.Add(this.ButtonBackward);
            this.Controls.Add(this.ButtonForward);
            this.Controls.Add(this.ButtonPlayPause);
            this.MinimumSize = new System.Drawing.Size(196, 88);
            this.Name = "AppPlayerControlPanel";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        #endregion

        public Zalnodor.Controls.IxdavoImageButton ButtonShowSong;
        public Zalnodor.Controls.IxdavoImageButton ButtonZapPlaybackChange;
        public Zalnodor.Controls.IxdavoVolume Volume;
        public Zalnodor.Controls.IxdavoImageButton ButtonBackward;
        public Zalnodor.Controls.IxdavoImageButton ButtonForward;
        public Zalnodor.Controls.IxdavoImageButton ButtonPlayPause;
        public System.Windows.Forms.ToolTip toolTip;
    }
}
