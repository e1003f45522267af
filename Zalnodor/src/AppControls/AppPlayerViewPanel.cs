/*
 * Hosts the player view for the APP tab: a time bar, a track name label, an album/artist label and
 * an album art box, all created in InitializeComponent and drawn over a bevelled background in
 * OnPaint. The two context-menu properties keep no state of their own. They pass reads and writes
 * straight through to TimeBar, so they only work after the constructor has created it.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Zalnodor.Controls;
using Zalnodor.Properties;


namespace Zalnodor.AppControls
{
    /// <summary>
    /// APPタブ用プレイヤービューコントロールクラス。
    /// </summary>
    public partial class AppPlayerViewPanel : AppControlBase
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public AppPlayerViewPanel()
        {
            // Creates TimeBar and the labels, which the pass-through properties below depend on.
            InitializeComponent();            
        }

        /// <summary>
        /// 描画処理。<para></para>
        /// ビューコントロールの下地を描画する。
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            //ビューコントロールの下地を描画
            ControlPaintFunctions.PaintBevelPanel(this.ClientRectangle, e.Graphics,
                1, // ベベルの太さ
                1 // ベベルの長さ
                );
        }

        #region サビ位置変更用コンテキストメニュー プロパティ
        /// <summary>
        /// サビ位置変更用コンテキストメニュー プロパティ
        /// </summary>
        [Category("サビ位置変更用コンテキストメニュー")]
        [Description("サビ位置変更用コンテキストメニューの取得/設定をします。")]
        public ContextMenuStrip ContextMenuClimax
        {
            // Returns null until a menu is assigned, because the designer sets
            // TimeBar.ContextMenuClimax to null.
            get { return TimeBar.ContextMenuClimax; }
            set { TimeBar.ContextMenuClimax = value; }
        }
        #endregion

        #region サビ再生時間変更用コンテキストメニュー プロパティ
        /// <summary>
        /// サビ再生時間変更用コンテキストメニュー プロパティ
        /// </summary>
        [Category("サビ再生時間変更用コンテキストメニュー")]
        [Description("サビ再生時間変更用コンテキストメニューの取得/設定をします。")]
        public ContextMenuStrip ContextMenuIntroSkipTime
        {
            // Also null until a menu is assigned, because the designer sets
            // TimeBar.ContextMenuIntroSkipTime to null.
            get { return TimeBar.ContextMenuIntroSkipTime; }
            set { TimeBar.ContextMenuIntroSkipTime = value; }
        }
        #endregion
    }
}
