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
	/// What the job tests of the main window share: an empty home of their own (user data, settings, the player
	/// drives of stubs/PlayerDrive, the desktop), the main window run as Program.Main runs it with the first-run prompt
	/// answered No, dialogs answered from timers, and what a test changes for the whole process put back afterwards.
	/// </summary>
	public abstract class MainWindowJobs : IDisposable
	{
		protected readonly string _home;
		protected readonly List<Exception> _errors = new List<Exception>();
		protected readonly Dictionary<Timer, string> _waiting = new Dictionary<Timer, string>();
		/// <summary>The texts of the message boxes answered, in turn.</summary>
		protected readonly List<string> _messages = new List<string>();

		/// <summary>The program's Properties.Settings.Default (internal to it).</summary>
		protected static readonly System.Configuration.ApplicationSettingsBase Settings = (System.Configuration.ApplicationSettingsBase)typeof(MainFrameForm).Assembly
			.GetType("Zalnodor.Properties.Settings").GetProperty("Default").GetValue(null, null);

		/// <summary>
		/// What a test changes for the whole process, as it was before: the settings (Prepare switches background
		/// analysis off, the window saves its layout), the environment, the exception log and the current directory.
		/// </summary>
		readonly Dictionary<string, object> _settings;
		readonly Dictionary<string, string> _env = new Dictionary<string, string> { { "XDG_DATA_HOME", null }, { "XDG_CONFIG_HOME", null }, { "ZALNODOR_DRIVES", null } };
		readonly string _log = ExceptionLog.FilePath;
		readonly string _cwd = Environment.CurrentDirectory;

		protected MainWindowJobs(string name)
		{
			_home = Path.Combine(Path.GetTempPath(), "zal-" + name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(_home, "drives"));
			foreach (string variable in _env.Keys.ToArray()) _env[variable] = Environment.GetEnvironmentVariable(variable);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_home, "data"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, "config"));
			// The desktop (where Mono's file dialog opens when it has no last folder, or only one that is gone) in
			// the home: a machine without ~/Desktop would greet each dialog with a "does not exist" message box.
			Directory.CreateDirectory(Path.Combine(_home, "config"));
			File.WriteAllText(Path.Combine(_home, "config", "user-dirs.dirs"), "XDG_DESKTOP_DIR=\"" + _home + "\"\n");
			Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", Path.Combine(_home, "drives"));
			ExceptionLog.FilePath = Path.Combine(_home, "solbetor_exception_log.txt");
			_settings = Settings.Properties.Cast<System.Configuration.SettingsProperty>().ToDictionary(p => p.Name, p => Settings[p.Name]);
		}

		public virtual void Dispose()
		{
			foreach (var setting in _settings) Settings[setting.Key] = setting.Value;
			Settings.Save();
			foreach (var variable in _env) Environment.SetEnvironmentVariable(variable.Key, variable.Value);
			ExceptionLog.FilePath = _log;
			Environment.CurrentDirectory = _cwd;
			if (Directory.Exists(_home)) Directory.Delete(_home, true);
		}

		/// <summary>What each test of the class does first, once the window shows.</summary>
		protected virtual void Prepare(MainFrameForm main)
		{
		}

		/// <summary>Answers the first-run prompt (the folder scan offered at the first start): No.</summary>
		protected virtual void FirstRun(ConfirmStartupFileImportForm prompt)
		{
			prompt.DialogResult = DialogResult.No;
		}

		/// <summary>
		/// Runs the main window as Program.Main does, answers the first-run prompt (FirstRun), runs Prepare and the job from
		/// the message loop and closes the window; fails with what went wrong in the loop and the dialogs not seen.
		/// </summary>
		protected void RunMain(Action<MainFrameForm> job)
		{
			MainFrameForm main = null;
			int quiet = 0, closed = 0;
			bool done = false;
			var prompted = new HashSet<Form>();
			// Application.Run(main) as a context of its own: Mono posts the loop's quit to the context's main window,
			// so once that window is gone, a quit taken by another loop is asked again with no main window in it.
			var context = new ApplicationContext();
			Action quit = () => { context.MainForm = null; Application.ExitThread(); };
			var guard = new Timer { Interval = 90000 };
			guard.Tick += delegate
			{
				guard.Interval = 2000;
				if (!_errors.OfType<TimeoutException>().Any()) _errors.Add(new TimeoutException("the main window did not close"));
				var open = Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible).ToArray();
				foreach (Form f in open) f.Close();
				// The main window only once no dialog's loop is left, which would take the loop's end in its place.
				if (main == null || open.Length > 0) return;
				typeof(MainFrameForm).GetField("_synchronousProcessing", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, false);
				if (main.IsDisposed) quit(); else main.Close();
			};
			using (var timer = new Timer { Interval = 200 })
			{
				timer.Tick += delegate
				{
					var others = Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible).ToArray();
					foreach (Form form in others)
						if (form is ConfirmStartupFileImportForm && prompted.Add(form)) FirstRun((ConfirmStartupFileImportForm)form);
					quiet = others.Length == 0 && main != null && main.Visible ? quiet + 1 : 0;
					// A loop of the program's own (Application.DoEvents) that ran the job takes the quit message of the
					// closed window with it: asked again (each second) until the window's loop ends.
					if (done && main.IsDisposed && ++closed % 5 == 0) quit();
					if (quiet < 5 || done) return;
					done = true;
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

				System.Threading.ThreadExceptionEventHandler failed = (sender, e) => _errors.Add(e.Exception);
				Application.ThreadException += failed;
				Application.EnableVisualStyles();
				main = new MainFrameForm();
				try
				{
					context.MainForm = main;
					Application.Run(context);
				}
				finally
				{
					Application.ThreadException -= failed;
					guard.Dispose();
					typeof(MainFrameForm).GetMethod("StopWorkerThreads", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);
					// The song list's refresh timer outlives the window (the process ends there); it must not tick into the next test.
					var refresh = Get<Timer>(main, "_tmRefreshBGAnalyze");
					if (refresh != null) refresh.Dispose();
				}
			}
			foreach (var w in _waiting)
			{
				w.Key.Dispose();
				_errors.Add(new Exception("not opened: " + w.Value));
			}
			_waiting.Clear();
			if (_errors.Count > 0) throw new AggregateException(_errors);
			Assert.True(done, "the main window was shown");
		}

		/// <summary>Answers the next visible form that the predicate picks, from a timer; a failure is kept and closes it.</summary>
		protected void WhenOpened(Func<Form, bool> pick, Action<Form> answer, string what = "a dialog")
		{
			var timer = new Timer { Interval = 50 };
			_waiting.Add(timer, what);
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && pick(f));
				if (form == null) return;
				_waiting.Remove(timer);
				timer.Stop();
				timer.Dispose();
				Opened(form);
				if (form.GetType().Name == "MessageBoxForm") _messages.Add(Get<string>(form, "msgbox_text"));
				try { answer(form); }
				catch (Exception ex) { _errors.Add(ex); form.Close(); }
			};
			timer.Start();
		}

		/// <summary>Told of each form that WhenOpened answers, before it answers it.</summary>
		protected virtual void Opened(Form form)
		{
		}

		/// <summary>Presses the button of that text on the next message box.</summary>
		protected void Answer(string button)
		{
			WhenOpened(f => f.GetType().Name == "MessageBoxForm", f =>
			{
				Button b = f.Controls.OfType<Button>().FirstOrDefault(x => x.Text == button);
				if (b == null) throw new Exception("no " + button + " in the message box: " + Get<string>(f, "msgbox_text"));
				b.PerformClick();
			}, "a message box: " + button);
		}

		protected static T Get<T>(object owner, string field)
		{
			for (Type t = owner.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) return (T)f.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, field);
		}

		/// <summary>Calls a method of the object (or of a class it comes from) with that many arguments, as its own code would.</summary>
		protected static object Call(object owner, string method, params object[] args)
		{
			MethodInfo m = null;
			for (Type t = owner.GetType(); m == null && t != null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
					.SingleOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
			try { return m.Invoke(owner, args); }
			catch (TargetInvocationException ex) { throw ex.InnerException; }
		}

		/// <summary>A text of the program's resources.</summary>
		protected static string Text(string resource)
		{
			return (string)typeof(MainFrameForm).Assembly.GetType("Zalnodor.Properties.Resources")
				.GetProperty(resource, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null, null);
		}

		protected static IxdavoLibraryTargetTreeView Tree(MainFrameForm main)
		{
			return Get<IxdavoLibraryTargetTreeView>(main, "libraryTargetTreeView");
		}

		/// <summary>Raises a control's Click, as a click on it does.</summary>
		protected static void Click(Control control)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
		}

		/// <summary>A click of that mouse button (left or right) at that point of a control, as its window receives one
		/// (button down, button up).</summary>
		protected static void MouseClick(Control control, System.Drawing.Point p, MouseButtons button)
		{
			int down = button == MouseButtons.Right ? 0x0204 : 0x0201;	// WM_RBUTTONDOWN or WM_LBUTTONDOWN; the button up is next
			foreach (int msg in new[] { down, down + 1 })
				Call(control, "WndProc", Message.Create(control.Handle, msg, (IntPtr)(msg == down ? (button == MouseButtons.Right ? 2 : 1) : 0), (IntPtr)(p.X | p.Y << 16)));
			Pump(200);
		}

		/// <summary>Runs the message loop for a while, with the idle time that Mono's DoEvents leaves out.</summary>
		protected static void Pump(int ms)
		{
			var end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				RaiseIdle.Invoke(null, new object[] { EventArgs.Empty });
				System.Threading.Thread.Sleep(20);
			}
		}

		static readonly MethodInfo RaiseIdle = typeof(Application).GetMethod("RaiseIdle", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

		/// <summary>The library database of the program, where it keeps it for this user.</summary>
		protected static string DbPath
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\JVCZALNODOR_Corporation\SOLRITO4\zalnodor.db"; }
		}

		/// <summary>Rows of a query on the library database the program left; the values are its parameters @p0, @p1, ...</summary>
		protected static List<object[]> Query(string sql, params object[] values)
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

		/// <summary>Switches background analysis off by its button (it would change the songs at random moments).</summary>
		protected static void AnalysisOff(MainFrameForm main)
		{
			var analysis = Get<Zalnodor.AppControls.AppFileListBrowsePanel>(main, "filelist").ButtonBackgroundAnalysisSetting;
			if (!Get<Zalnodor.Music.Analyze.BackgroundAnalyze>(main, "_backgroundAnalyzeModule").IsSusspend)
				typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(analysis, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
		}

		/// <summary>The licence check's site as the program's config (MusicEditorVx4.exe.config) gives it: this machine.</summary>
		protected static readonly Uri LicenceSite = ReadLicenceSite();

		static Uri ReadLicenceSite()
		{
			var config = new System.Xml.XmlDocument();
			config.Load(typeof(MainFrameForm).Assembly.Location + ".config");
			return new Uri(config.SelectSingleNode("//setting[@name='SerialCertificateSite']/value").InnerText);
		}

		/// <summary>Points the running program's licence check at LicenceSite, not yet passed (once its start has read its settings).</summary>
		protected static void CheckLicenceAtSite()
		{
			Settings["SerialCertificateSite"] = LicenceSite.ToString();
			Settings["SerialCertificateDone"] = 0;
		}

		/// <summary>Answers the licence check with a model and serial, then its refusal, then cancels it.</summary>
		protected void AnswerLicenceCheck()
		{
			WhenOpened(f => f is SerialCheckForm, f =>
			{
				f.Controls["txtModel"].Text = "SOLBETOR-VX4";
				f.Controls["txtSerial"].Text = "1234-5678-9012";
				WhenOpened(b => b.GetType().Name == "MessageBoxForm", b =>
				{
					b.Controls.OfType<Button>().First().PerformClick();
					((Button)f.Controls["buttonCancel"]).PerformClick();
				}, "the refusal");
				((Button)f.Controls["buttonOk"]).PerformClick();
			}, "the licence check");
		}

		/// <summary>Runs a tool that makes the test songs, in that folder.</summary>
		protected static void Run(string dir, string file, string args)
		{
			var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false });
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
		}
	}
}
