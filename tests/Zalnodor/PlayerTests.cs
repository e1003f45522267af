using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Music.Player;

namespace Zalnodor.Tests
{
    /// <summary>Short tones made with sox, flac and lame: 2 s and 6 s FLAC, a 1.5 s MP3.</summary>
    public sealed class PlayerFiles : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "zal-player-" + Guid.NewGuid().ToString("N"));

        public PlayerFiles()
        {
            Directory.CreateDirectory(Dir);
            Run("sox", "-n -r 44100 -c 2 -b 16 short.wav synth 2 sine 440");
            Run("sox", "-n -r 44100 -c 2 -b 16 long.wav synth 6 sine 330");
            Run("sox", "-n -r 44100 -c 2 -b 16 song.wav synth 1.5 sine 550");
            Run("flac", "-s -f -o short.flac short.wav");
            Run("flac", "-s -f -o long.flac long.wav");
            Run("lame", "--quiet --add-id3v2 --tt Song song.wav song.mp3");
        }

        public string Get(string name) { return Path.Combine(Dir, name); }

        private void Run(string file, string args)
        {
            Process p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = Dir, UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        public void Dispose() { Directory.Delete(Dir, true); }
    }

    /// <summary>
    /// MusicPlayer as MainFrameForm.6.cs creates it: the video pane's Windows Media Player control is
    /// handed to the WMP engine, the XAudio2 engine plays FLAC. Events come on this thread's message loop.
    /// </summary>
    public class PlayerTests : IClassFixture<PlayerFiles>, IDisposable
    {
        private static AxWMPLib.AxWindowsMediaPlayer _video;
        private readonly PlayerFiles _files;
        private readonly Form _form;
        private readonly MusicPlayer _player;
        private readonly List<StopMusicPlaybackEventArgs> _stops = new List<StopMusicPlaybackEventArgs>();
        private readonly List<MusicLibraryType> _errors = new List<MusicLibraryType>();
        private int _position = -1;
        private int _maxPosition = -1;

        private static AxWMPLib.AxWindowsMediaPlayer VideoPane(object wrapper) { return _video; }

        public PlayerTests(PlayerFiles files)
        {
            // The first control would install a WinForms context on xunit's thread, where xunit's
            // own continuations then never run.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            _files = files;
            _form = new Form();
            _video = new AxWMPLib.AxWindowsMediaPlayer();
            ((System.ComponentModel.ISupportInitialize)_video).BeginInit();
            _video.Visible = false;
            _form.Controls.Add(_video);
            ((System.ComponentModel.ISupportInitialize)_video).EndInit();
            SetInjection(typeof(PlayerTests).GetMethod("VideoPane", BindingFlags.Static | BindingFlags.NonPublic));
            _form.Show();
            _player = new MusicPlayer();
            _player.OnStopMusicPlayback += (s, e) => _stops.Add(e);
            _player.OnCurrentPositionChanged += (s, e) => { _position = e.CurrentPosition; _maxPosition = Math.Max(_maxPosition, _position); };
            _player.OnErrorHappened += (s, type, reason) => _errors.Add(type);
        }

        /// <summary>WMPWrapper.ControlBuilderInjection (internal to the program).</summary>
        private static void SetInjection(MethodInfo builder)
        {
            Type wrapper = typeof(MusicPlayer).Assembly.GetType("Zalnodor.Music.Player.WMPWrapper");
            FieldInfo field = wrapper.GetField("ControlBuilderInjection");
            field.SetValue(null, builder == null ? null : Delegate.CreateDelegate(field.FieldType, builder));
        }

        public void Dispose()
        {
            _player.Dispose();
            _form.Dispose();
            SetInjection(null);
        }

        private static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > milliseconds) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        private static void Pump(int milliseconds) { WaitFor(() => false, milliseconds); }

        [Fact]
        public void FlacPlaysToItsEndThroughXAudio2()
        {
            string flac = _files.Get("short.flac");
            Assert.Equal(MusicLibraryType.StreamingPlayer, _player.CheckMediaType(flac));
            Assert.True(_player.SetPlayFileInfo(flac, 0, 30, 2, 50));
            _player.Play();
            Assert.True(WaitFor(() => _stops.Count > 0, 15000), "no stop event");
            Assert.Equal(PlaybackStopState.MediaEnded, _stops[0].State);
            Assert.Equal(PlayState.Stopped, _player.PlayState);
            Assert.True(_maxPosition >= 1, "position " + _maxPosition);
            Assert.Empty(_errors);
        }

        [Fact]
        public void PauseHoldsThePositionAndSeekMovesIt()
        {
            Assert.True(_player.SetPlayFileInfo(_files.Get("long.flac"), 0, 30, 6, 50));
            _player.Play();
            Assert.True(WaitFor(() => _position >= 1, 10000), "not playing");
            _player.Pause();
            Pump(500);
            int paused = _position;
            Pump(1500);
            Assert.Equal(paused, _position);
            Assert.Equal(PlayState.Paused, _player.PlayState);

            _player.Play();
            Assert.True(WaitFor(() => _position > paused, 5000), "not resumed");
            Assert.True(_position <= paused + 2, "resumed at " + _position + " after " + paused);

            _player.SeekPosition = 4;
            Assert.True(WaitFor(() => _position >= 4, 5000), "seek not done, at " + _position);
            Assert.DoesNotContain(_stops, e => e.State == PlaybackStopState.MediaEnded);
        }

        [Fact]
        public void ZapPlayPlaysTheClimaxWindow()
        {
            Assert.True(_player.SetPlayFileInfo(_files.Get("long.flac"), 2, 2, 6, 50));
            _player.ZapPlay(2, 2);
            Assert.Equal(PlayState.ZapPlaying, _player.PlayState);
            Assert.True(WaitFor(() => _position >= 2, 10000), "not at the climax");
            Assert.True(WaitFor(() => _stops.Count > 0, 10000), "zap play did not end");
            Assert.Equal(PlaybackStopState.MediaEnded, _stops[0].State);
        }

        [Fact]
        public void Mp3GoesToWmpAndEndsAtTheFilesDuration()
        {
            string mp3 = _files.Get("song.mp3");
            Assert.Equal(MusicLibraryType.WindowsMediaPlayer, _player.CheckMediaType(mp3));
            // The duration given is not the file's: the engine plays the file's own 1.5 s.
            Assert.True(_player.SetPlayFileInfo(mp3, 0, 30, 99, 50));
            Stopwatch clock = Stopwatch.StartNew();
            _player.Play();
            Assert.True(WaitFor(() => _stops.Count > 0, 10000), "no stop event");
            Assert.Equal(PlaybackStopState.MediaEnded, _stops[0].State);
            Assert.InRange(clock.ElapsedMilliseconds, 1200, 4000);
            Assert.False(_player.IsQuickTimeUsed);
        }

        [Theory]
        [InlineData("missing.mp3", MusicLibraryType.WindowsMediaPlayer)]
        [InlineData("missing.flac", MusicLibraryType.StreamingPlayer)]
        public void AMissingFileRaisesTheErrorEvent(string name, MusicLibraryType engine)
        {
            _player.SetPlayFileInfo(_files.Get(name), 0, 30, 10, 50);
            _player.Play();
            Assert.True(WaitFor(() => _errors.Count > 0, 5000), "no error event");
            Assert.Equal(engine, _errors[0]);
        }
    }
}
