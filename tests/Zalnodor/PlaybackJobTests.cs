using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Player;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
    /// <summary>
    /// Playback and analysis from the main window: MainFrameForm run as Program.Main runs it, in an
    /// empty home, on songs made with sox, flac and lame and imported through the program's own import.
    /// </summary>
    public class PlaybackJobTests : MainWindowJobs
    {
        private static readonly string Songs = MakeSongs();

        /// <summary>The songs the next start imports, and the answer to its "analyze?" question.</summary>
        private string[] _songs;
        private string _analyze;

        public PlaybackJobTests() : base("play")
        {
        }

        /// <summary>
        /// 1.flac (2 s, XAudio2), 2.mp3 (2 s, WMP), 3.flac (6 s); 4.flac (25 s, loud from 15 s: long enough to analyse)
        /// and 5.flac (25 s, loud from 5 s).
        /// </summary>
        private static string MakeSongs()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zal-play-songs-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            Run(dir, "sox", "-n -r 44100 -c 2 -b 16 s2.wav synth 2 sine 440");
            Run(dir, "sox", "-n -r 44100 -c 2 -b 16 s6.wav synth 6 sine 330");
            Run(dir, "sox", "-n -r 44100 -c 2 -b 16 q.wav synth 15 sine 220 vol 0.05");
            Run(dir, "sox", "-n -r 44100 -c 2 -b 16 l.wav synth 10 sine 220 vol 0.8");
            Run(dir, "sox", "q.wav l.wav s25.wav");
            Run(dir, "sox", "-n -r 44100 -c 2 -b 16 q5.wav synth 5 sine 220 vol 0.05");
            Run(dir, "sox", "q5.wav l.wav q.wav s25b.wav trim 0 25");
            Run(dir, "flac", "-s -f --tag=TITLE=One --tag=ARTIST=Alpha --tag=ALBUM=First --tag=TRACKNUMBER=1 -o 1.flac s2.wav");
            Run(dir, "lame", "--quiet --tt Two --ta Alpha --tl First --tn 2 s2.wav 2.mp3");
            Run(dir, "flac", "-s -f --tag=TITLE=Three --tag=ARTIST=Alpha --tag=ALBUM=First --tag=TRACKNUMBER=3 -o 3.flac s6.wav");
            Run(dir, "flac", "-s -f --tag=TITLE=Four --tag=ARTIST=Beta --tag=ALBUM=Second --tag=TRACKNUMBER=1 -o 4.flac s25.wav");
            Run(dir, "flac", "-s -f --tag=TITLE=Four --tag=ARTIST=Beta --tag=ALBUM=Second --tag=TRACKNUMBER=1 -o 5.flac s25b.wav");
            foreach (string wav in Directory.GetFiles(dir, "*.wav")) File.Delete(wav);
            return dir;
        }

        /// <summary>
        /// Runs the main window (MainWindowJobs.RunMain); with songs given, imports them by a drop on the song grid,
        /// answering "analyze?" with analyze. A new process starts with no song in the player panel (static state).
        /// </summary>
        private void RunMain(string[] songs, string analyze, Action<MainFrameForm> job)
        {
            _songs = songs;
            _analyze = analyze;
            typeof(MainFrameForm).Assembly.GetType("Zalnodor.PlayerPanelInfo").GetProperty("SongID").SetValue(null, null);
            try
            {
                RunMain(job);
            }
            finally
            {
                typeof(MainFrameForm).Assembly.GetType("Zalnodor.PlayerPanelInfo").GetProperty("SongID").SetValue(null, null);
            }
        }

        protected override void Prepare(MainFrameForm main)
        {
            if (_songs != null)
            {
                Answer(_analyze);
                // dropped from the file manager onto the song grid
                var drop = new DataObject(DataFormats.FileDrop, _songs);
                Call(Grid(main), "OnDragDrop", new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            }
        }

        /// <summary>Pumps the message loop until the condition holds or the time is up.</summary>
        private static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > milliseconds) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>A left click on a control, as the mouse gives it (down, then up).</summary>
        private static void Click(Control control, int x, int y)
        {
            var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            Call(control, "OnMouseDown", e);
            Call(control, "OnMouseUp", e);
        }

        private static MusicPlayer Player(MainFrameForm main) { return Get<MusicPlayer>(main, "_musicPlayer"); }
        private static AppPlayerControlPanel Panel(MainFrameForm main) { return Get<AppPlayerControlPanel>(main, "playerPanel"); }
        private static IxdavoDataGridView Grid(MainFrameForm main) { return Get<AppFileListBrowsePanel>(main, "filelist").DataGridView; }

        private static string Playing(MainFrameForm main)
        {
            return (string)typeof(MainFrameForm).Assembly.GetType("Zalnodor.PlayerPanelInfo").GetProperty("FilePath").GetValue(null);
        }

        private static IxdavoPlayTimeBar TimeBar(MainFrameForm main) { return Get<AppPlayerViewPanel>(main, "playerView").TimeBar; }

        private static object Cell(IxdavoDataGridView grid, int row, string column) { return grid.Rows[row].Cells[column].Value; }

        /// <summary>Whether a row's play-state column shows the "playing" icon.</summary>
        private static bool ShowsPlaying(IxdavoDataGridView grid, int row)
        {
            return ReferenceEquals(Get<System.Drawing.Image>(grid, "_playStateIconPlay"), grid.Rows[row].Cells["PLAY_STATUS_IMAGE"].FormattedValue);
        }

        /// <summary>An item of the Play menu, clicked after the menu opened (which enables its items).</summary>
        private static void PlayMenu(MainFrameForm main, string item)
        {
            ToolStripMenuItem menu = Get<ToolStripMenuItem>(main, "mainMenu_PlayMenu");
            menu.ShowDropDown();
            Get<ToolStripMenuItem>(main, item).PerformClick();
            menu.HideDropDown();
        }

        /// <summary>Selects a row of the grid as a click on it does.</summary>
        private static void Select(IxdavoDataGridView grid, int row)
        {
            grid.ClearSelection();
            grid.CurrentCell = grid.Rows[row].Cells["SONG_NAME"];
            grid.Rows[row].Selected = true;
        }

        /// <summary>The point of the time bar at a time, on its bar (x from the progress track, as the control maps it).</summary>
        private static System.Drawing.Point At(IxdavoPlayTimeBar bar, int seconds)
        {
            bar.Refresh();
            var barRect = Get<System.Drawing.Rectangle>(bar, "_drawTimeBarRect");
            var track = (System.Drawing.Rectangle)Call(bar, "GetProgressTimeAllRect", barRect);
            return new System.Drawing.Point(track.X + (int)Math.Ceiling(track.Width * (seconds + 0.5) / bar.TimeEnd), barRect.Y + barRect.Height / 2);
        }

        /// <summary>A left-button drag on a control, as the mouse gives it.</summary>
        private static void Drag(Control control, System.Drawing.Point from, System.Drawing.Point to)
        {
            Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            Call(control, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, (from.X + to.X) / 2, to.Y, 0));
            Call(control, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            Call(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }

        private static string Song(string name) { return Path.Combine(Songs, name); }

        /// <summary>The Play button on the player panel starts the selected song; at its end the next row plays, and the grid marks it.</summary>
        [Fact]
        public void AtTheEndOfASongTheNextOneStarts()
        {
            RunMain(new[] { Song("1.flac"), Song("2.mp3") }, "No", main =>
            {
                IxdavoDataGridView grid = Grid(main);
                MusicPlayer player = Player(main);
                Assert.Equal(2, grid.Rows.Count);
                Select(grid, 0);
                Click(Panel(main).ButtonPlayPause, 5, 5);
                Assert.EndsWith("1.flac", Playing(main));
                Assert.True(WaitFor(() => ShowsPlaying(grid, 0), 2000), "not marked playing");

                Assert.True(WaitFor(() => Playing(main).EndsWith("2.mp3") && player.PlayState == PlayState.Playing, 10000), "the next song did not start");
                Assert.True(WaitFor(() => ShowsPlaying(grid, 1), 2000), "next not marked playing");
                Assert.False(ShowsPlaying(grid, 0));
                // after the last song the player panel is cleared
                Assert.True(WaitFor(() => Playing(main) == null || player.PlayState == PlayState.NotReady, 10000), "playback did not end");
            });
        }

        /// <summary>Dragging the time bar's knob moves playback there.</summary>
        [Fact]
        public void DraggingTheTimeBarSeeks()
        {
            RunMain(new[] { Song("3.flac") }, "No", main =>
            {
                MusicPlayer player = Player(main);
                IxdavoPlayTimeBar bar = TimeBar(main);
                int position = -1;
                player.OnCurrentPositionChanged += (s, e) => position = e.CurrentPosition;
                Select(Grid(main), 0);
                Click(Panel(main).ButtonPlayPause, 5, 5);
                Assert.True(WaitFor(() => position >= 1, 5000), "not playing");
                Assert.Equal(6, bar.TimeEnd);

                Drag(bar, At(bar, position + 1), At(bar, 4));
                Assert.True(WaitFor(() => position >= 4, 1500), "not moved to 4 s, at " + position);
                Assert.Equal(PlayState.Playing, player.PlayState);
            });
        }

        /// <summary>Volume up, down and mute from the Play menu reach the player; the level comes back after a restart.</summary>
        [Fact]
        public void TheVolumeIsKeptAfterARestart()
        {
            int start = 0;
            RunMain(new[] { Song("3.flac") }, "No", main =>
            {
                start = Panel(main).Volume.NowVolumeValue;
                Select(Grid(main), 0);
                PlayMenu(main, "mainMenu_PlayMenu_Play");
                Assert.Equal(start, Player(main).Volume);
                PlayMenu(main, "mainMenu_PlayMenu_VolumeDown");
                PlayMenu(main, "mainMenu_PlayMenu_VolumeDown");
                PlayMenu(main, "mainMenu_PlayMenu_VolumeDown");
                PlayMenu(main, "mainMenu_PlayMenu_VolumeUp");
                Assert.Equal(start - 10, Panel(main).Volume.NowVolumeValue);
                Assert.Equal(start - 10, Player(main).Volume);
                PlayMenu(main, "mainMenu_PlayMenu_VolumeMute");
                Assert.True(Player(main).VolumeMute);
            });
            Settings.Reload();	// as the next start reads them
            RunMain(null, null, main => Assert.Equal(start - 10, Panel(main).Volume.NowVolumeValue));
        }

        /// <summary>The climax mark dragged on the time bar is stored for the song; its context menu's Undo removes it.</summary>
        [Fact]
        public void TheMovedClimaxIsStoredAndUndone()
        {
            RunMain(new[] { Song("3.flac") }, "No", main =>
            {
                IxdavoPlayTimeBar bar = TimeBar(main);
                Select(Grid(main), 0);
                Click(Panel(main).ButtonPlayPause, 5, 5);
                string songId = (string)Cell(Grid(main), 0, "SONG_ID");
                Assert.Equal(0, bar.TimeClimax);

                bar.Refresh();
                var arrow = Get<System.Drawing.Rectangle>(bar, "_drawClimaxPointArrowRect");
                Drag(bar, new System.Drawing.Point(arrow.X + arrow.Width / 2, arrow.Y + arrow.Height / 2), At(bar, 3));
                Assert.Equal(3, bar.TimeClimax);
                var stored = Query("SELECT INT_VALUE3 FROM T_SONGATT WHERE SONG_ID=@p0 AND ATT_ID=1001 AND ATT_SUB_ID=1", songId);
                Assert.Equal(3L, Assert.Single(stored)[0]);
                Assert.True(WaitFor(() => Player(main).PlayState == PlayState.Playing, 2000), "playback did not go on");

                Get<ToolStripMenuItem>(main, "contextMenu_ClimaxTime_Undo").PerformClick();
                Assert.Equal(0, bar.TimeClimax);
                Assert.Empty(Query("SELECT * FROM T_SONGATT WHERE SONG_ID=@p0 AND ATT_ID=1001 AND ATT_SUB_ID=1", songId));
            });
        }

        /// <summary>
        /// Background analysis runs from the start: it stores the category and climax of an imported song and the grid
        /// shows it analysed; the player takes the climax; "analyze again" on a changed file redoes it.
        /// </summary>
        [Fact]
        public void BackgroundAnalysisStoresTheResultAndAnalyzeAgainRedoesIt()
        {
            const string Result = "SELECT INT_VALUE1, INT_VALUE3, INT_VALUE4 FROM T_SONGATT WHERE ATT_ID=1001 AND ATT_SUB_ID=0";
            string song = Path.Combine(_home, "song.flac");
            File.Copy(Song("4.flac"), song);
            RunMain(new[] { song }, "No", main =>
            {
                IxdavoDataGridView grid = Grid(main);
                Assert.True(WaitFor(() => Query(Result).Count == 1 && (long)Query(Result)[0][2] == 2, 20000), "not analysed");
                object[] first = Query(Result)[0];
                Assert.InRange((long)first[0], 1, 13);
                Assert.Equal(15L, first[1]);
                Assert.True(WaitFor(() => AnalzeStatus.Analyzed.Equals(Cell(grid, 0, "ANALYZE_STATUS_IMAGE")), 3000), "grid not updated");

                Select(grid, 0);
                Click(Panel(main).ButtonPlayPause, 5, 5);
                Assert.Equal(15, TimeBar(main).TimeClimax);

                // the file is changed: its loud part now starts at 5 s
                File.Delete(song);
                File.Copy(Song("5.flac"), song);
                Get<ToolStripMenuItem>(main, "fileListContext_AnalyzeRequest").PerformClick();
                Assert.True(WaitFor(() => 5L.Equals(Query(Result)[0][1]), 20000), "not analysed again");
                Assert.True(WaitFor(() => TimeBar(main).TimeClimax == 5, 3000), "the player's climax mark did not move");
            });
        }

        /// <summary>The panel's intro-skip button plays from the analysed climax; the Play menu item turns it back to normal play.</summary>
        [Fact]
        public void IntroSkipModePlaysFromTheClimax()
        {
            RunMain(new[] { Song("4.flac") }, "No", main =>
            {
                MusicPlayer player = Player(main);
                int position = -1;
                player.OnCurrentPositionChanged += (s, e) => position = e.CurrentPosition;
                Assert.True(WaitFor(() => AnalzeStatus.Analyzed.Equals(Cell(Grid(main), 0, "ANALYZE_STATUS_IMAGE")), 20000), "not analysed");
                Select(Grid(main), 0);
                Click(Panel(main).ButtonZapPlaybackChange, 5, 5);
                Assert.True(WaitFor(() => player.PlayState == PlayState.ZapPlaying && position >= 15, 3000), "not playing from the climax, at " + position);

                PlayMenu(main, "mainMenu_PlayMenu_IntroSkipPlay");
                Assert.False(Panel(main).ButtonZapPlaybackChange.Checked);
                Assert.Equal(PlayState.Playing, player.PlayState);
            });
        }

        /// <summary>"Show playing song" brings back the list that holds the playing song and selects its row.</summary>
        [Fact]
        public void ShowPlayingSongSelectsItsRow()
        {
            RunMain(new[] { Song("1.flac"), Song("3.flac") }, "No", main =>
            {
                IxdavoDataGridView grid = Grid(main);
                Select(grid, 1);
                string songId = (string)Cell(grid, 1, "SONG_ID");
                Click(Panel(main).ButtonPlayPause, 5, 5);
                var tree = Get<IxdavoLibraryTargetTreeView>(main, "libraryTargetTreeView");
                tree.SelectedNode = tree.GetLibraryAllVideosNode();
                Assert.True(WaitFor(() => grid.Rows.Count == 0, 3000), "the videos are not shown");

                Click(Panel(main).ButtonShowSong, 5, 5);
                Assert.True(WaitFor(() => grid.SelectedRows.Count == 1 && songId.Equals(grid.SelectedRows[0].Cells["SONG_ID"].Value), 3000), "the playing song is not selected");
            });
        }

        /// <summary>The analysis setting button switches background analysis off, also when it is idle; a restart keeps it off until switched on again.</summary>
        [Fact]
        public void TheAnalysisSettingIsKeptAfterARestart()
        {
            const string Analysed = "SELECT * FROM T_SONGATT WHERE ATT_ID=1001 AND ATT_SUB_ID=0 AND INT_VALUE4=2";
            Func<MainFrameForm, Control> button = main => Get<AppFileListBrowsePanel>(main, "filelist").ButtonBackgroundAnalysisSetting;
            RunMain(null, null, main => Click(button(main), 5, 5));
            Settings.Reload();	// as the next start reads them
            Assert.Equal(0, Settings["BackAnalysisSetting"]);
            RunMain(new[] { Song("4.flac") }, "No", main =>
            {
                Pump(3000);
                Assert.Empty(Query(Analysed));
                Click(button(main), 5, 5);
                Assert.True(WaitFor(() => Query(Analysed).Count == 1, 20000), "not analysed after switching on");
            });
        }
    }
}
