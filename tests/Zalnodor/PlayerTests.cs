/*
 * Runs MusicPlayer against real audio files inside a hidden Windows Forms window and checks the
 * events it raises. A class fixture makes a temporary folder of sine tones with sox, flac and lame
 * once for all tests of the class, and deletes it afterwards. Each test builds a Session that
 * hosts a Windows Media Player control and points WMPWrapper's static ControlBuilderInjection
 * field at it by reflection. The Session then constructs the player and records its stop, position
 * and error events. Tests drive the player and poll those records with WaitFor, which pumps window
 * messages between checks. Disposing the session clears the injection again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Music.Player;

namespace Zalnodor.Tests
{
    /// <summary>Short tones made with sox, flac and lame: 2 s and 6 s FLAC, 6 s mp3.</summary>
    public sealed class PlayerFiles : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each fixture instance gets a
        /// fresh folder under the temp path.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "zal-player-" + Guid.NewGuid().ToString("N"));

        public PlayerFiles()
        {
            Directory.CreateDirectory(Dir);
            // Every tool runs with Dir as its working directory, so the relative file names
            // resolve there. The flac and lame steps read these WAV files, so the sox steps must
            // come first.
            Run("sox", "-n -r 44100 -c 2 -b 16 short.wav synth 2 sine 440");
            Run("sox", "-n -r 44100 -c 2 -b 16 long.wav synth 6 sine 330");
            Run("flac", "-s -f -o short.flac short.wav");
            Run("flac", "-s -f -o long.flac long.wav");
            Run("lame", "--quiet long.wav long.mp3");
        }

        public string Get(string name) { return Path.Combine(Dir, name); }

        private void Run(string file, string args)
        {
            // With UseShellExecute false, the tool starts directly with WorkingDirectory as its
            // current folder. Process.Start throws if the executable can't be found.
            Process p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = Dir, UseShellExecute = false });
            p.WaitForExit();
            // A nonzero exit code fails the fixture, and with it every test of the class.
            Assert.Equal(0, p.ExitCode);
        }

        public void Dispose() { Directory.Delete(Dir, true); }
    }

    /// <summary>
    /// MusicPlayer as MainFrameForm.PlayerPanel.cs creates it: the video pane's Windows Media Player control is
    /// handed to the WMP engine, the XAudio2 engine plays FLAC.
    /// </summary>
    public class PlayerTests : IClassFixture<PlayerFiles>
    {
        private readonly PlayerFiles _files;

        public PlayerTests(PlayerFiles files) { _files = files; }

        private sealed class Session : IDisposable
        {
            /// <summary>
            /// This field is static because VideoPane is handed over as a static method and has no
            /// instance to read from. Each new Session overwrites it.
            /// </summary>
            private static AxWMPLib.AxWindowsMediaPlayer _video;
            private readonly Form _form;
            public readonly MusicPlayer Player;
            public readonly List<StopMusicPlaybackEventArgs> Stops = new List<StopMusicPlaybackEventArgs>();
            public readonly List<MusicLibraryType> Errors = new List<MusicLibraryType>();
            /// <summary>
            /// Stays at -1 until the first position event, so waits such as Position &gt;= 1 need a
            /// real event.
            /// </summary>
            public int Position = -1;
            /// <summary>
            /// Holds the highest position seen, even if later events report less. For example,
            /// events 0, 1, 2, 0 leave it at 2.
            /// </summary>
            public int MaxPosition = -1;

            /// <summary>
            /// Ignores its argument and returns the current session's control to whatever wrapper
            /// asks.
            /// </summary>
            private static AxWMPLib.AxWindowsMediaPlayer VideoPane(object wrapper) { return _video; }

            public Session()
            {
                _form = new Form();
                _video = new AxWMPLib.AxWindowsMediaPlayer();
                ((System.ComponentModel.ISupportInitialize)_video).BeginInit();
                _video.Visible = false;
                _form.Controls.Add(_video);
                ((System.ComponentModel.ISupportInitialize)_video).EndInit();
                SetInjection(typeof(Session).GetMethod("VideoPane", BindingFlags.Static | BindingFlags.NonPublic));
                _form.Show();
                Player = new MusicPlayer();
                Player.OnStopMusicPlayback += (s, e) => Stops.Add(e);
                Player.OnCurrentPositionChanged += (s, e) => { Position = e.CurrentPosition; MaxPosition = Math.Max(MaxPosition, Position); };
                Player.OnErrorHappened += (s, type, reason) => Errors.Add(type);
            }

            /// <summary>WMPWrapper.ControlBuilderInjection (internal to the program).</summary>
            private static void SetInjection(MethodInfo builder)
            {
                Type wrapper = typeof(MusicPlayer).Assembly.GetType("Zalnodor.Music.Player.WMPWrapper");
                FieldInfo field = wrapper.GetField("ControlBuilderInjection");
                // CreateDelegate binds the static method to the field's own delegate type and
                // throws if VideoPane's signature doesn't match. Passing null clears the hook. The
                // null target in SetValue presumes a static field.
                field.SetValue(null, builder == null ? null : Delegate.CreateDelegate(field.FieldType, builder));
            }

            public bool WaitFor(Func<bool> condition, int milliseconds)
            {
                Stopwatch clock = Stopwatch.StartNew();
                // The condition is checked before any wait, so a condition that is already true
                // returns at once without pumping.
                while (!condition())
                {
                    // A timeout returns false rather than throwing, so callers assert on the
                    // result with their own message.
                    if (clock.ElapsedMilliseconds > milliseconds) return false;
                    // DoEvents handles pending window messages on this thread, which owns the
                    // form. The 10 ms sleep keeps the loop from spinning.
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                return true;
            }

            /// <summary>
            /// The condition is never true, so this pumps messages for the whole time and lets late
            /// events arrive.
            /// </summary>
            public void Pump(int milliseconds) { WaitFor(() => false, milliseconds); }

            public void Dispose()
            {
                // The player is disposed while the form and its video control still exist. The
                // injection is cleared last, so the next test starts without this session's
                // control.
                Player.Dispose();
                _form.Dispose();
                SetInjection(null);
            }
        }

        /// <summary>
        /// Runs the test body on the test's own thread, which owns the window and pumps its messages. Not on a thread
        /// of its own: under Mono a window made on a thread that then ends breaks the windows of later tests.
        /// </summary>
        private static void Run(Action<Session> body)
        {
            // The using block disposes the session even when an assertion in the body throws.
            using (Session session = new Session())
            {
                body(session);
            }
        }

        [Fact]
        public void FlacPlaysToItsEndThroughXAudio2()
        {
            Run(s =>
            {
                string flac = _files.Get("short.flac");
                Assert.Equal(MusicLibraryType.StreamingPlayer, s.Player.CheckMediaType(flac));
                Assert.True(s.Player.SetPlayFileInfo(flac, 0, 30, 2, 50));
                s.Player.Play();
                // The 15 s limit leaves wide room beyond the 2 s tone before a missing stop fails
                // the test.
                Assert.True(s.WaitFor(() => s.Stops.Count > 0, 15000), "no stop event");
                Assert.Equal(PlaybackStopState.MediaEnded, s.Stops[0].State);
                Assert.Equal(PlayState.Stopped, s.Player.PlayState);
                // At least one position event of 1 or more must have arrived during playback.
                Assert.True(s.MaxPosition >= 1, "position " + s.MaxPosition);
                Assert.Empty(s.Errors);
            });
        }

        [Fact]
        public void PauseHoldsThePositionAndSeekMovesIt()
        {
            Run(s =>
            {
                Assert.True(s.Player.SetPlayFileInfo(_files.Get("long.flac"), 0, 30, 6, 50));
                s.Player.Play();
                Assert.True(s.WaitFor(() => s.Position >= 1, 10000), "not playing");
                s.Player.Pause();
                // The first 500 ms let position events that were already queued before the pause
                // arrive. Only then is the held position taken and checked over 1.5 s more.
                s.Pump(500);
                int paused = s.Position;
                s.Pump(1500);
                Assert.Equal(paused, s.Position);
                Assert.Equal(PlayState.Paused, s.Player.PlayState);

                s.Player.Play();
                Assert.True(s.WaitFor(() => s.Position > paused, 5000), "not resumed");
                // Playback must resume from the pause, not restart or jump. With paused = 1,
                // positions 2 or 3 pass.
                Assert.True(s.Position <= paused + 2, "resumed at " + s.Position + " after " + paused);

                // Seeking to 4 in the 6 s file must move the position there before any MediaEnded
                // stop.
                s.Player.SeekPosition = 4;
                Assert.True(s.WaitFor(() => s.Position >= 4, 5000), "seek not done, at " + s.Position);
                Assert.DoesNotContain(s.Stops, e => e.State == PlaybackStopState.MediaEnded);
            });
        }

        [Fact]
        public void ZapPlayPlaysTheClimaxWindow()
        {
            Run(s =>
            {
                Assert.True(s.Player.SetPlayFileInfo(_files.Get("long.flac"), 2, 2, 6, 50));
                s.Player.ZapPlay(2, 2);
                Assert.Equal(PlayState.ZapPlaying, s.Player.PlayState);
                // The position must reach 2 before the zap play ends with its stop.
                Assert.True(s.WaitFor(() => s.Position >= 2, 10000), "not at the climax");
                Assert.True(s.WaitFor(() => s.Stops.Count > 0, 10000), "zap play did not end");
                Assert.Equal(PlaybackStopState.MediaEnded, s.Stops[0].State);
            });
        }

        [Fact]
        public void ZapPlayOfAnMp3EndsWithOneMediaEnded()
        {
            Run(s =>
            {
                // The WMP engine plays mp3 and cuts the window itself.
                string mp3 = _files.Get("long.mp3");
                Assert.Equal(MusicLibraryType.WindowsMediaPlayer, s.Player.CheckMediaType(mp3));
                Assert.True(s.Player.SetPlayFileInfo(mp3, 2, 2, 6, 50));
                s.Player.ZapPlay(2, 2);
                Assert.True(s.WaitFor(() => s.Stops.Count > 0, 10000), "zap play did not end");
                // Extra pumping after the first stop gives a duplicate stop event time to arrive,
                // so Assert.Single can catch it.
                s.Pump(500);
                Assert.Equal(PlaybackStopState.MediaEnded, Assert.Single(s.Stops).State);
            });
        }

        [Fact]
        public void AMissingFileRaisesTheErrorEvent()
        {
            Run(s =>
            {
                // The return value is ignored here. The error is expected after Play and must be
                // reported as coming from the StreamingPlayer engine.
                s.Player.SetPlayFileInfo(_files.Get("missing.flac"), 0, 30, 10, 50);
                s.Player.Play();
                Assert.True(s.WaitFor(() => s.Errors.Count > 0, 5000), "no error event from XAudio2");
                Assert.Equal(MusicLibraryType.StreamingPlayer, s.Errors[0]);
            });
        }
    }
}
