using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Playlists, smart playlists, M3U import, copy and paste, delete, rename and slide shows, each run from
	/// the program's start as Program.Main makes it (MainFrameForm under Xvfb, in an empty home) on a library
	/// of songs made with sox, lame and flac and a player's drive (the stand-in folder E:) registered through
	/// the program's own registration. What is stored is read back from the library database.
	/// </summary>
	public class PlaylistJobTests : IDisposable
	{
		static readonly string Songs = MakeSongs();

		readonly string _home = Path.Combine(Path.GetTempPath(), "zal-pl-" + Guid.NewGuid().ToString("N"));
		readonly List<Exception> _errors = new List<Exception>();
		uint _target;

		public PlaylistJobTests()
		{
			Directory.CreateDirectory(Path.Combine(_home, "drives", "E:"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_home, "data"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, "config"));
			Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", Path.Combine(_home, "drives"));
			ExceptionLog.FilePath = Path.Combine(_home, "solbetor_exception_log.txt");
		}

		public void Dispose()
		{
			if (Directory.Exists(_home)) Directory.Delete(_home, true);
		}

		/// <summary>Five songs: a1-a3 (Alpha, MP3), b1 (Beta, MP3, 1999), c1 (Gamma, FLAC).</summary>
		static string MakeSongs()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zal-pl-songs-" + Process.GetCurrentProcess().Id);
			Directory.CreateDirectory(dir);
			Run(dir, "sox", "-n -r 44100 -c 2 -b 16 tone.wav synth 2 sine 440");
			foreach (var s in new[] { "a1 Alpha First Morning 1 2001", "a2 Alpha First Noon 2 2001", "a3 Alpha Second Evening 1 2005", "b1 Beta Blue Ocean 1 1999" })
			{
				string[] t = s.Split(' ');
				Run(dir, "lame", string.Format("--quiet --add-id3v2 --tt {3} --ta {1} --tl {2} --tn {4} --ty {5} --tg Rock tone.wav {0}.mp3", t));
			}
			Run(dir, "flac", "-s -f --tag=ARTIST=Gamma --tag=ALBUM=Green --tag=TITLE=Leaf --tag=TRACKNUMBER=1 --tag=DATE=2010 tone.wav -o c1.flac");
			File.Delete(Path.Combine(dir, "tone.wav"));
			return dir;
		}

		static void Run(string dir, string file, string args)
		{
			var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false });
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
		}

		static string Song(string name)
		{
			return Path.Combine(Songs, name);
		}

		static string DbPath
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\JVCZALNODOR_Corporation\SOLRITO4\zalnodor.db"; }
		}

		/// <summary>
		/// Runs the main window as Program.Main does, answers the first-run prompt with No, imports the songs
		/// (File › import, as FileImportExecute runs it) and registers the player's drive E: through its
		/// registration wizard; then runs the job from the message loop and closes the window.
		/// </summary>
		void RunMain(Action<MainFrameForm> job)
		{
			MainFrameForm main = null;
			int quiet = 0;
			bool done = false;
			var guard = new Timer { Interval = 60000 };
			guard.Tick += delegate
			{
				guard.Interval = 2000;
				if (!_errors.OfType<TimeoutException>().Any()) _errors.Add(new TimeoutException("the main window did not close"));
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible).ToArray()) f.Close();
				if (main != null) main.Close();
			};
			using (var timer = new Timer { Interval = 200 })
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
						Prepare(main);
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

		void Prepare(MainFrameForm main)
		{
			Answer("No");	// "analyze the imported songs now?"
			Call(main, "FileImportExecute", Directory.GetFiles(Songs), false, 0u, "");
			IxdavoLibraryTargetTreeNode drive = Tree(main).FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget && n.DriveLetter == "E:");
			Assert.NotNull(drive);
			WhenOpened(f => f is TargetInitWizardForm, f =>
			{
				Get<TextBox>(f, "textBoxTargetName").Text = "Player";
				Get<Button>(f, "buttonOk").PerformClick();
			});
			Call(main, "execTargetRegistWidzerd_USB", "E:", drive.TargetID.ToString(), "E:", ConfirmNewTargetOperationMode.ResisterTarget);
			_target = Tree(main).FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.Target && n.Text == "Player").TargetID;
		}

		/// <summary>Answers the next visible form that the predicate picks, from a timer; a failure is kept and closes it.</summary>
		void WhenOpened(Func<Form, bool> pick, Action<Form> answer)
		{
			var timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && pick(f));
				if (form == null) return;
				timer.Stop();
				timer.Dispose();
				try { answer(form); }
				catch (Exception ex) { _errors.Add(ex); form.Close(); }
			};
			timer.Start();
		}

		/// <summary>Presses the button of that text on the next message box.</summary>
		void Answer(string button)
		{
			WhenOpened(f => f.GetType().Name == "MessageBoxForm", f => f.Controls.OfType<Button>().First(b => b.Text == button).PerformClick());
		}

		static T Get<T>(object owner, string field)
		{
			for (Type t = owner.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) return (T)f.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, field);
		}

		static object Call(object owner, string method, params object[] args)
		{
			MethodInfo m = owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Single(x => x.Name == method && x.GetParameters().Length == args.Length);
			try { return m.Invoke(owner, args); }
			catch (TargetInvocationException ex) { throw ex.InnerException; }
		}

		static IxdavoLibraryTargetTreeView Tree(MainFrameForm main)
		{
			return Get<IxdavoLibraryTargetTreeView>(main, "libraryTargetTreeView");
		}

		/// <summary>Rows of a query on the library database the program left.</summary>
		List<object[]> Query(string sql)
		{
			var rows = new List<object[]>();
			using (var con = new SQLiteConnection("data source=" + DbPath))
			{
				con.Open();
				using (var cmd = new SQLiteCommand(sql, con))
				{
					cmd.Parameters.AddWithValue("@t", (long)_target);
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

		List<string> Playlists()
		{
			return Query("SELECT PLAYLIST_NAME FROM T_PLAYLIST WHERE TARGET_ID=@t ORDER BY PLAYLIST_NAME").Select(r => (string)r[0]).ToList();
		}

		[Fact]
		public void Smoke()
		{
			RunMain(main => { });
			Assert.Equal(5L, Query("SELECT COUNT(*) FROM T_SONG_MASTER")[0][0]);
			Assert.NotEqual(0u, _target);
			Assert.Equal(new[] { "x" }, Playlists());
		}
	}
}
