/*
 * Wraps a hidden Windows Media Player ActiveX control in a Windows Forms control so a sound file
 * can be previewed. The constructor tries to create and host the player; if that fails the inner
 * player stays null, IsAvailable turns false and FileName, Play and Stop do nothing. Play-state
 * events from the player are reduced to Ready, Playing and Stop, stored in _playState and raised
 * again through PlayStateChanged, and IsPlaying reads that stored state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace Zalnodor.Music.Player
{
    public class SoundPreviewPlayer : Control
    {
        public delegate void PlayStateChangedEventHandler(Object sender, SoundPreviewPlayStateChangedEventArgs e);

        public event PlayStateChangedEventHandler PlayStateChanged;

        private AxWMPLib.AxWindowsMediaPlayer _axWindowsMediaPlayer;
        /// <summary>
        /// Last mapped state from the player's events; it holds the enum's default until the first
        /// Ready, Playing or Stopped notification arrives.
        /// </summary>
        private SoundPreviewPlayState _playState;

        #region Construct/Destruct

        public SoundPreviewPlayer()
        {
            try
            {
                _axWindowsMediaPlayer = new AxWMPLib.AxWindowsMediaPlayer() ;
                // BeginInit and EndInit bracket adding the ActiveX host to Controls, the usual
                // sequence for initialising a hosted ActiveX control.
                _axWindowsMediaPlayer.BeginInit();
                this.Controls.Add(_axWindowsMediaPlayer);
                _axWindowsMediaPlayer.EndInit();
            }
            catch ( COMException )
            {
                // A COM failure is handled without a message: the player is dropped and the
                // control carries on as unavailable.
                if (_axWindowsMediaPlayer != null)
                {
                    this.Controls.Remove(_axWindowsMediaPlayer);
                    _axWindowsMediaPlayer = null;
                }
            }
            catch ( Exception ex )
            {
                // Any other failure also drops the player, and its error text is shown in a dialog
                // titled with the product name.
                if (_axWindowsMediaPlayer != null)
                {
                    this.Controls.Remove(_axWindowsMediaPlayer);
                    _axWindowsMediaPlayer = null;
                }

                MessageBox.Show(ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs after success or either failure path, and only a created player gets its
                // settings and event handler. With autoStart false, assigning FileName loads the
                // file without playing it, so Play must be called.
                if (IsAvailable)
                {
                    _axWindowsMediaPlayer.settings.autoStart = false;
                    _axWindowsMediaPlayer.Visible = false;
                    _axWindowsMediaPlayer.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(axWindowsMediaPlayer_PlayStateChange);
                }
            }
        }

        #region Destructor / Dispose Pattern
        protected override void Dispose(bool disposing)
        {
            // Removes the player from Controls before disposing it, and clears the field so
            // IsAvailable reports false afterwards.
            if (disposing)
            {
                if (_axWindowsMediaPlayer != null)
                {
                    this.Controls.Remove(_axWindowsMediaPlayer);
                    _axWindowsMediaPlayer.Dispose();
                    _axWindowsMediaPlayer = null;
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #endregion

        #region Property

        public bool IsAvailable
        {
            get
            {
                if (_axWindowsMediaPlayer != null) 
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Reflects only the last mapped event rather than querying the player, so after a pause,
        /// which is not mapped, it still reports true.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                if ( _playState == SoundPreviewPlayState.Playing ) 
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Reads and writes the player's URL; returns null and ignores assignments when the player
        /// is unavailable.
        /// </summary>
        public string FileName
        {
            get
            {
                if (IsAvailable)
                    return _axWindowsMediaPlayer.URL;
                else
                    return null;
                
            }

            set
            {
                if (IsAvailable)
                    _axWindowsMediaPlayer.URL = value;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Returns true once the play command is issued, not when playback has started, since the
        /// Playing state arrives later through PlayStateChanged; returns false when unavailable or
        /// when no file is set.
        /// </summary>
        public bool Play()
        {
            bool bRet = false;
            if (IsAvailable && _axWindowsMediaPlayer.URL != string.Empty)
            {
                _axWindowsMediaPlayer.Ctlcontrols.play();
                bRet = true;
            }

            return bRet;
        }

        public bool Stop()
        {
            bool bRet = false;
            if (IsAvailable && _axWindowsMediaPlayer.URL != string.Empty)
            {
                _axWindowsMediaPlayer.Ctlcontrols.stop();
                bRet = true;
            }

            return bRet;
        }

        #endregion

        #region Private Method
        private void axWindowsMediaPlayer_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            WMPLib.WMPPlayState eWMPPlayState = (WMPLib.WMPPlayState)e.newState;
            switch(eWMPPlayState)
            {
                case WMPLib.WMPPlayState.wmppsReady :
                    _playState = SoundPreviewPlayState.Ready;
                    PlayStateChangedEventNotify();
                    break;
                case WMPLib.WMPPlayState.wmppsPlaying :
                    _playState = SoundPreviewPlayState.Playing;
                    PlayStateChangedEventNotify();
                    break;
                case WMPLib.WMPPlayState.wmppsStopped :
                    _playState = SoundPreviewPlayState.Stop;
                    PlayStateChangedEventNotify();
                    break;
                // Any other player state, such as paused or buffering, leaves _playState unchanged
                // and raises no event.
                default:
                    break;
            }
            return;
        }

        private void PlayStateChangedEventNotify()
        {
            if (PlayStateChanged != null)
            {
                SoundPreviewPlayStateChangedEventArgs e = new SoundPreviewPlayStateChangedEventArgs(_playState);
                PlayStateChanged(this, e);
            }
        }

        #endregion
    }

    public class SoundPreviewPlayStateChangedEventArgs : EventArgs
    {
        public readonly SoundPreviewPlayState NewPlayState;

        public SoundPreviewPlayStateChangedEventArgs(SoundPreviewPlayState newState)
            : base()
        {
            this.NewPlayState = newState;
        }
    }
}
