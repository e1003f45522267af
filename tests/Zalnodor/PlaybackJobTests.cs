using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.Music.Player;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
    /// <summary>
    /// Playback and analysis from the main window (issue 19): MainFrameForm run as Program.Main runs it, in an
    /// empty home, on songs made with sox, flac and lame and imported through the program's own import.
    /// </summary>
    public class PlaybackJobTests : IDisposable
    {
        private static readonly string Songs = MakeSongs();

        private readonly string _home = Path.Combine(Path.GetTempPath(), "zal-play-" + Guid.NewGuid().ToString("N"));
        private readonly List<Exception> _errors = new List<Exception>();

        public PlaybackJobTests()
        {
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_home, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, "config"));
            Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", Path.Combine(_home, "drives"));
            ExceptionLog.FilePath = Path.Combine(_home, "solbetor_exception_log.txt");
        }

        public void Dispose()
        {
            if (Directory.Exists(_home)) Directory.Delete(_home, true);
        }

        /// <summary>1.flac (2 s, XAudio2), 2.mp3 (2 s, WMP), 3.flac (6 s) and 4.flac (25 s, loud from 15 s: long enough to analyse).</summary>
        private static string MakeSongs()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zal-play-songs-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            Run(dir, "sox", "-n -r 44100 -c 2 -b 16 s2.wav synth 2 sine 440");
            Run(dir, "sox", "-n -r 44100 -c 2 -b 16 s6.wav synth 6 sine 330");
            Run(dir, "sox", "-n -r 44100 -c 2 -b 16 q.wav synth 15 sine 220 vol 0.05");
            Run(dir, "sox", "-n -r 44100 -c 2 -b 16 l.wav synth 10 sine 220 vol 0.8");
            Run(dir, "sox", "q.wav l.wav s25.wav");
            Run(dir, "flac", "-s -f --tag=TITLE=One --tag=ARTIST=Alpha --tag=ALBUM=First --tag=TRACKNUMBER=1 -o 1.flac s2.wav");
            Run(dir, "lame", "--quiet --tt Two --ta Alpha --tl First --tn 2 s2.wav 2.mp3");
            Run(dir, "flac", "-s -f --tag=TITLE=Three --tag=ARTIST=Alpha --tag=ALBUM=First --tag=TRACKNUMBER=3 -o 3.flac s6.wav");
            Run(dir, "flac", "-s -f --tag=TITLE=Four --tag=ARTIST=Beta --tag=ALBUM=Second --tag=TRACKNUMBER=1 -o 4.flac s25.wav");
            foreach (string wav in Directory.GetFiles(dir, "*.wav")) File.Delete(wav);
            return dir;
        }

        private static void Run(string dir, string file, string args)
        {
            Process p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        private static string DbPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JVCZALNODOR_Corporation", "SOLRITO4", "zalnodor.db"); }
        }

        /// <summary>
        /// Runs the main window as Program.Main does; with songs given, answers the first-run prompt with No and
        /// imports them (as FileImportExecute runs it for File › import), answering "analyze?" with analyze.
        /// Then runs the job from the message loop and closes the window.
        /// </summary>
        private void RunMain(string[] songs, string analyze, Action<MainFrameForm> job)
        {
            MainFrameForm main = null;
            int quiet = 0;
            bool done = false;
            var guard = new System.Windows.Forms.Timer { Interval = 120000 };
            guard.Tick += delegate
            {
                guard.Stop();
                _errors.Add(new TimeoutException("the main window did not close"));
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != main && f.Modal).ToArray()) f.Close();
                if (main != null) main.Close();
            };
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += delegate
                {
                    var others = Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible).ToArray();
                    foreach (Form form in others)
                        if (form is ConfirmStartupFileImportForm) form.DialogResult = DialogResult.No;
                    quiet = others.Length == 0 && main != null && main.Visible ? quiet + 1 : 0;
                    if (quiet < 3 || done) return;
                    done = true;
                    timer.Stop();
                    try
                    {
                        if (songs != null)
                        {
                            Answer(analyze);
                            Call(main, "FileImportExecute", songs, false, 0u, "");
                        }
                        job(main);
                    }
                    catch (Exception ex) { _errors.Add(ex); }
                    main.Close();
                };
                timer.Start();
                guard.Start();

                Application.EnableVisualStyles();
                main = new MainFrameForm();
                try
                {
                    Application.Run(main);
                }
                finally
                {
                    guard.Stop();
                    typeof(MainFrameForm).GetMethod("StopWorkerThreads", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);
                }
            }
            if (_errors.Count > 0) throw new AggregateException(_errors);
            Assert.True(done, "the main window was shown");
        }

        /// <summary>Presses the button of that text on the next message box.</summary>
        private void Answer(string button)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                try { form.Controls.OfType<Button>().First(b => b.Text == button).PerformClick(); }
                catch (Exception ex) { _errors.Add(ex); form.Close(); }
            };
            timer.Start();
        }

        private static T Get<T>(object owner, string field)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        private static object Call(object owner, string method, params object[] args)
        {
            MethodInfo m = null;
            for (Type t = owner.GetType(); m == null && t != null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .SingleOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m.Invoke(owner, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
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

        private static void Pump(int milliseconds) { WaitFor(() => false, milliseconds); }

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

        /// <summary>Rows of a query on the library database the program left.</summary>
        private static List<object[]> Query(string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (var con = new SQLiteConnection("data source=" + DbPath))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(sql, con))
                {
                    for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                        {
                            var row = new object[r.FieldCount];
                            r.GetValues(row);
                            rows.Add(row);
                        }
                }
            }
            return rows;
        }

        [Fact]
        public void Debug2()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            File.Copy("/tmp/zh19b/.local/share/JVCZALNODOR_Corporation/SOLRITO4/zalnodor.db", DbPath);
            var log = new List<string>();
            RunMain(null, null, main =>
            {
                IxdavoDataGridView grid = Grid(main);
                log.Add("rows " + grid.Rows.Count + " mode " + grid.DisplayMode);
                object p = Get<object>(main, "_songSelectParams");
                foreach (var pr in p.GetType().GetProperties()) log.Add(pr.Name + "=" + pr.GetValue(p));
                var dv = grid.DataSource as System.Data.DataTable;
                log.Add("ds " + grid.DataSource);
                object db = Get<object>(main, "_dbMaster");
                var t = (System.Data.DataTable)typeof(MainFrameForm).Assembly.GetType("Zalnodor.Music.Database._MasterDatabaseAccessor2").GetMethod("GetTable").Invoke(null, new object[] { db, "T_SONG_MASTER" });
                log.Add("master rows " + t.Rows.Count);
            });
            File.WriteAllLines("/tmp/z19debug2.txt", log);
        }

        [Fact]
        public void Debug()
        {
            var log = new List<string>();
            RunMain(new[] { Path.Combine(Songs, "3.flac"), Path.Combine(Songs, "2.mp3") }, "No", main =>
            {
                MusicPlayer player = Player(main);
                player.OnPlayStateChanged += (s, e) => log.Add("state " + e.State);
                player.OnStopMusicPlayback += (s, e) => log.Add("stop " + e.State);
                player.OnErrorHappened += (s, t, r) => log.Add("error " + t + " " + r);
                IxdavoDataGridView grid = Grid(main);
                log.Add("rows " + grid.Rows.Count);
                grid.CurrentCell = grid.Rows[1].Cells["SONG_NAME"];
                grid.Rows[1].Selected = true;
                log.Add("allow " + Panel(main).ButtonPlayPause.AllowClick + " enabled " + Panel(main).ButtonPlayPause.Enabled + " row " + grid.GetPlayBackSongRowIndex());
                Click(Panel(main).ButtonPlayPause, 5, 5);
                log.Add("playing " + Playing(main));

                Pump(2000);
                Click(Panel(main).ButtonPlayPause, 5, 5);
                log.Add("paused " + player.PlayState);
                Pump(2000);
                Click(Panel(main).ButtonPlayPause, 5, 5);
                log.Add("resumed " + player.PlayState);
                for (int i = 0; i < 10; i++) { Pump(1000); log.Add(i + " " + player.PlayState + " " + Playing(main)); }
            });
            File.WriteAllLines("/tmp/z19debug.txt", log);
        }
    }
}
