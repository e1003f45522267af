/*
 * Starts the main window the way Program.Main does, in a fresh temporary home, and drives it from
 * a WinForms timer whose ticks run inside the message loop. The timer answers the first-run import
 * prompt with No. It closes other modal dialogs and records the unexpected ones by type name. Once
 * the window is visible and has gone quiet, it checks the window's control names and closes it.
 * After Application.Run returns, the form's private StopWorkerThreads is called by reflection, and
 * the test asserts the prompt, the controls, the absence of stray dialogs, disposal and the new
 * library database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
    /// <summary>
    /// The program's start as Program.Main makes it: MainFrameForm run with an empty home under Xvfb.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Walks the control tree depth first, yielding each control before its children, so the
        /// name check also finds controls nested at any depth inside panels and split containers.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                {
                    yield return child;
                }
            }
        }

        [Fact]
        public void MainWindow_OpensWithItsControls_CreatesTheLibrary_AsksToImport_AndCloses()
        {
            string home = Path.Combine(Path.GetTempPath(), "zalnodor-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            // Points data, config and drive locations into the temporary home, so the program
            // starts with no existing library.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", Path.Combine(home, "drives"));
            // LocalApplicationData is expected to resolve under XDG_DATA_HOME here; the two
            // asserts confirm the database lies inside the temporary home and is absent, so the
            // final File.Exists proves this run created it.
            string dbPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\JVCZALNODOR_Corporation\SOLRITO4\zalnodor.db";
            Assert.StartsWith(home, dbPath);
            Assert.False(File.Exists(dbPath));
            ExceptionLog.FilePath = Path.Combine(home, "solbetor_exception_log.txt");

            MainFrameForm main = null;
            bool prompted = false, shown = false;
            string[] missing = null;
            var others = new List<string>();
            // Ticks arrive on the UI thread during Application.Run, so the handler can touch forms
            // directly, once every 200 ms.
            using (var timer = new Timer { Interval = 200 })
            {
                int quietTicks = 0;
                timer.Tick += delegate
                {
                    bool dialog = false;
                    // OpenForms is copied first because closing a form changes the live collection
                    // being enumerated.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (form is ConfirmStartupFileImportForm)
                        {
                            prompted = dialog = true;
                            // Setting DialogResult on a modal form ends its ShowDialog, so the
                            // caller receives No.
                            form.DialogResult = DialogResult.No;
                        }
                        else if (form.Modal)
                        {
                            // QuickTime is asked for where Environment.OSVersion (here the kernel's) is below 6.1.
                            dialog = true;
                            if (!(form is QuickTimeNotInstalledForm))
                            {
                                others.Add(form.GetType().Name);
                            }
                            form.Close();
                        }
                    }
                    // The window is closed a second after the last dialog, once Shown has run to its end.
                    quietTicks = dialog ? 0 : quietTicks + 1;
                    // quietTicks must exceed 5, that is six ticks of 200 ms with no dialog, about
                    // 1.2 s, before the control check; any dialog resets the count to 0.
                    if (main != null && main.Visible && prompted && !shown && quietTicks > 5)
                    {
                        shown = true;
                        var names = new HashSet<string>(All(main).Select(c => c.Name));
                        missing = new[] { "mainMenu", "toolBar", "splitContainer_MainFrame", "libraryTargetTreeView", "searchPanel",
                            "filelist", "playerPanel", "playerView", "panelTargetInfo" }.Where(n => !names.Contains(n)).ToArray();
                        timer.Stop();
                        main.Close();
                    }
                };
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
                    // Runs even if Run throws, so the form's worker threads are stopped before the
                    // test ends.
                    typeof(MainFrameForm).GetMethod("StopWorkerThreads", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);
                }
            }

            Assert.True(shown, "main window shown");
            Assert.True(prompted, "first-run prompt");
            Assert.Empty(missing);
            Assert.Empty(others);
            // Closing the form passed to Application.Run ends the loop and disposes it, which this
            // confirms.
            Assert.True(main.IsDisposed);
            Assert.True(File.Exists(dbPath), "library database created");
        }
    }
}
