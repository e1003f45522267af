using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
    /// <summary>
    /// Browse and search the library (issue 18): MainFrameForm run as Program.Main runs it, on a library of songs
    /// imported through the program's own import.
    /// </summary>
    public class BrowseJobTests
    {
        private static readonly string Home = Path.Combine(Path.GetTempPath(), "zalnodor-browse-" + Guid.NewGuid().ToString("N"));
        private static bool _imported;

        private static readonly string[] Artists = { "Alpha Band", "Beta Sisters", "Gamma Ray" };
        private static readonly string[] Genres = { "Rock", "Jazz", "Pop", "Blues" };

        /// <summary>
        /// Twelve short songs, 3 artists x 2 albums x 2 songs, as mp3 (lame) and flac, with title, artist, album, genre and year.
        /// </summary>
        private static string MakeSongs()
        {
            string dir = Path.Combine(Home, "songs");
            if (Directory.Exists(dir))
            {
                return dir;
            }
            Directory.CreateDirectory(dir);
            string wav = Path.Combine(Home, "tone.wav");
            Run("sox", "-n -r 44100 -c 2 \"" + wav + "\" synth 1 sine 440 vol 0.3");
            int n = 0;
            for (int a = 0; a < 3; a++)
            {
                for (int b = 0; b < 2; b++)
                {
                    for (int s = 0; s < 2; s++)
                    {
                        n++;
                        string title = "Song " + n + (n == 5 ? " Moonlight" : "");
                        string album = Artists[a].Split(' ')[0] + (b == 0 ? " First" : " Second");
                        string genre = Genres[n % 4];
                        string year = (2000 + n).ToString();
                        string file = Path.Combine(dir, n.ToString("00") + (n % 3 == 0 ? ".flac" : ".mp3"));
                        if (n % 3 == 0)
                        {
                            Run("flac", string.Format("-s -f --tag=\"TITLE={0}\" --tag=\"ARTIST={1}\" --tag=\"ALBUM={2}\" --tag=\"GENRE={3}\" --tag=\"DATE={4}\" --tag=TRACKNUMBER={5} -o \"{6}\" \"{7}\"",
                                title, Artists[a], album, genre, year, s + 1, file, wav));
                        }
                        else
                        {
                            Run("lame", string.Format("--quiet -b 64 --tt \"{0}\" --ta \"{1}\" --tl \"{2}\" --tg \"{3}\" --ty {4} --tn {5} \"{6}\" \"{7}\"",
                                title, Artists[a], album, genre, year, s + 1, wav, file));
                        }
                    }
                }
            }
            return dir;
        }

        private static void Run(string exe, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardError = true }))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, exe + " " + args);
            }
        }

        private static T Field<T>(MainFrameForm main, string name)
        {
            return (T)typeof(MainFrameForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
        }

        private static object Call(MainFrameForm main, string name, params object[] args)
        {
            MethodInfo method = typeof(MainFrameForm).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length);
            return method.Invoke(main, args);
        }

        /// <summary>
        /// Starts MainFrameForm as Program.Main does on the test library (importing the songs through FileImportExecute, as
        /// a drop on the grid does, the first time), runs the job once the window shows, and closes it. The first-run
        /// prompt and the "analyze now?" question are answered No.
        /// </summary>
        private static void RunMain(Action<MainFrameForm> job)
        {
            string songs = MakeSongs();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
            Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", Path.Combine(Home, "drives"));
            ExceptionLog.FilePath = Path.Combine(Home, "solbetor_exception_log.txt");

            MainFrameForm main = null;
            bool started = false;
            int quiet = 0;
            Exception failure = null;
            // Two timers: a WinForms timer doesn't tick again while its own handler waits in a modal loop.
            using (var answer = new Timer { Interval = 100 })
            using (var timer = new Timer { Interval = 200 })
            {
                answer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (form is ConfirmStartupFileImportForm || form.GetType().Name == "MessageBoxForm")
                        {
                            form.DialogResult = DialogResult.No;
                        }
                    }
                };
                timer.Tick += delegate
                {
                    quiet = (main != null && main.Visible && Application.OpenForms.Count == 1) ? quiet + 1 : 0;
                    if (quiet < 5 || started)
                    {
                        return;
                    }
                    started = true;
                    timer.Stop();
                    try
                    {
                        if (!_imported)
                        {
                            _imported = true;
                            Call(main, "FileImportExecute", new[] { songs }, true, 0u, "");
                        }
                        job(main);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    main.Close();
                };
                answer.Start();
                timer.Start();

                // as Program.Main
                Application.EnableVisualStyles();
                main = new MainFrameForm();
                try
                {
                    Application.Run(main);
                }
                finally
                {
                    typeof(MainFrameForm).GetMethod("StopWorkerThreads", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);
                }
            }
            Assert.True(started, "main window shown");
            if (failure != null)
            {
                throw new Exception("job failed", failure);
            }
        }

        private static IxdavoDataGridView Grid(MainFrameForm main)
        {
            return Field<AppFileListBrowsePanel>(main, "filelist").DataGridView;
        }

        private static List<string> GridColumn(MainFrameForm main, string column)
        {
            IxdavoDataGridView grid = Grid(main);
            var values = new List<string>();
            for (int i = 0; i < grid.RowCount; i++)
            {
                values.Add(Convert.ToString(grid.Rows[i].Cells[column].FormattedValue));
            }
            return values;
        }

        [Fact]
        public void Search_FiltersTheGridAsYouType()
        {
            RunMain(main =>
            {
                Assert.Equal(12, Grid(main).RowCount);
                var seen = new List<string>();
                var g = Grid(main);
                int col = g.Columns["SONG_NAME"].Index;
                g.CellFormatting += (s, e) => { if (e.ColumnIndex == col && seen.Count < 30) seen.Add(e.RowIndex + ":" + e.Value + ":" + e.CellStyle.ForeColor + ":" + e.CellStyle.Font + ":" + e.CellStyle.Alignment + ":" + e.CellStyle.Padding + ":" + g.Columns[col].GetType().Name + g.Columns[col].CellType.Name); };
                g.Invalidate(); Application.DoEvents(); g.Refresh(); Application.DoEvents();
                seen.Add(g.Rows.SharedRow(3).Cells[col].RowIndex + " " + g.Rows.SharedRow(3).Index);
                Assert.True(false, string.Join("\n", seen));
            });
        }
    }
}
