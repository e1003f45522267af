using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.AppControls;

namespace Zalnodor
{
    // 这是本 App 的主窗体, 在其中实现各个模块与界面的初始化工作
    // 同时实现一些主窗体上的事件操作
    public partial class MainFrameForm : Form, IMessageFilter
    {

        // 点击左下角进度条将会触发暂停/恢复后台分析的事件响应
        private void analysisProgressBar_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks before the analysis module exists change nothing.
            if (_backgroundAnalyzeModule != null)
            {
                // The bar's color is the only pause state this handler reads: gray means
                // suspended, any other color means running.
                if (filelist.AnalysisProgressBar.ProgressBarColor == Color.Gray)
                {
                    // 恢复后台分析
                    _backgroundAnalyzeModule.Resume();

                    // 改变进度条颜色
                    filelist.AnalysisProgressBar.ProgressBarColor = Color.FromArgb(27, 91, 157);
                }
                else
                {
                    // 暂停后台分析模块
                    _backgroundAnalyzeModule.Suspend();

                    // 改变进度条颜色
                    filelist.AnalysisProgressBar.ProgressBarColor = Color.Gray;
                }
            }
        }

        // 左键点击"设置"按钮将在暂停与恢复后台分析之间切换, 并保存用户设置
        private void ButtonBackgroundAnalysisSetting_MouseClick_EventHandler(object sender, MouseEventArgs e)
        {
            // Other mouse buttons leave both the analysis and the saved setting unchanged.
            if (e.Button == MouseButtons.Left)
            {
                // The saved setting, not the thread's state, tells whether analysis is on: the
                // thread also suspends itself when nothing is left to analyse.
                if (_userSettingAccesser.LoadBackgroundAnalysisSetting() == BACKGROUNDANALYSIS_SETTING.SUSPEND)
                {
                    // The saved setting records the state being switched to, so a switched-off
                    // setting saves RESUME.
                    _userSettingAccesser.SaveBackgroundAnalysisSetting(BACKGROUNDANALYSIS_SETTING.RESUME);

                    // 点击恢复后台分析将会停掉可能会存在的 Lasso 识别.
                    StopLassoBackgroundAnalysis();

                    // This runs only after any Lasso recognition has been stopped.
                    BackgroundAnalyzeResume();
                }
                else
                {
                    _userSettingAccesser.SaveBackgroundAnalysisSetting(BACKGROUNDANALYSIS_SETTING.SUSPEND);
                    BackgroundAnalyzeSuspend();
                }
            }
        }
        
        private void InitializeBackgroundAnalysisContextMenu()
        {
         
        }

        private void ContextMenu_BackAnalysisSetting_Click(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, the call comes from the finalizer, so managed components
            // are not touched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
