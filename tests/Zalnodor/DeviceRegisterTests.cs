using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	/// <summary>
	/// A player's drive (the stand-in folder E: of stubs/PlayerDrive) attached, removed, registered, written
	/// without registering and removed from the library, each from the program's start as Program.Main makes it
	/// (MainFrameForm under Xvfb, in an empty home), through the controls the program joins to these jobs. What
	/// is stored is read back from the drive and from the library database.
	/// </summary>
	public class DeviceRegisterTests : MainWindowJobs
	{
		public DeviceRegisterTests() : base("reg")
		{
		}

		string Drive { get { return Path.Combine(_home, "drives", "E:"); } }

		static IxdavoLibraryTargetTreeNode Node(MainFrameForm main, IxdavoLibraryTargetTreeViewNodeType type)
		{
			return Tree(main).FindNode(n => n.Type == type);
		}

		/// <summary>Runs the message loop, with the idle time Mono's DoEvents leaves out, until the condition holds.</summary>
		static bool PumpUntil(Func<bool> done, int ms = 5000)
		{
			var end = DateTime.Now.AddMilliseconds(ms);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				RaiseIdle.Invoke(null, new object[] { EventArgs.Empty });
				System.Threading.Thread.Sleep(20);
			}
			return done();
		}

		static readonly MethodInfo RaiseIdle = typeof(Application).GetMethod("RaiseIdle", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

		/// <summary>
		/// The drives the stand-in's drive watcher (stubs/PlayerDrive/DeviceChange.cs) saw at its last look; it looks once a
		/// second and tells the windows only of drives that came or went since.
		/// </summary>
		static readonly FieldInfo SeenDrives = typeof(MainFrameForm).Assembly.GetType("Zalnodor.DeviceChange").GetField("_units", BindingFlags.Static | BindingFlags.NonPublic);

		static bool DriveSeen()
		{
			return ((uint)SeenDrives.GetValue(null) & 1u << ('E' - 'A')) != 0;
		}

		/// <summary>
		/// Waits until the drive watcher has seen no drive E:. The E: of the test before, deleted less than a second before
		/// this test attaches its own, is otherwise never seen to go, and this one never seen to come.
		/// </summary>
		static void UntilNoDriveSeen()
		{
			Assert.True(PumpUntil(() => !DriveSeen()), "the drive watcher has seen the earlier drive E: go");
		}

		/// <summary>
		/// Waits until the drive watcher has seen the drive E: come and the window shows it as an unregistered player (the
		/// window may show it sooner, on news of the earlier drive's going; its removal is seen only once its coming was).
		/// </summary>
		static void UntilDriveShown(MainFrameForm main)
		{
			Assert.True(PumpUntil(() => DriveSeen() && Node(main, IxdavoLibraryTargetTreeViewNodeType.UnresistTarget) != null, 10000), "unregistered player shown");
		}

		/// <summary>Attaches the drive E: and waits until the window is told of it and shows it as an unregistered player.</summary>
		IxdavoLibraryTargetTreeNode Attach(MainFrameForm main)
		{
			UntilNoDriveSeen();
			Directory.CreateDirectory(Drive);
			UntilDriveShown(main);
			var node = Node(main, IxdavoLibraryTargetTreeViewNodeType.UnresistTarget);
			Assert.Equal("E:", node.DriveLetter);
			return node;
		}

		/// <summary>Selects the unregistered player and presses a button of the panel that shows it.</summary>
		static void Press(MainFrameForm main, IxdavoLibraryTargetTreeNode node, Func<Zalnodor.AppControls.AppUnregistTargetPanel, Button> button)
		{
			Tree(main).SelectedNode = node;
			var panel = Get<Zalnodor.AppControls.AppUnregistTargetPanel>(main, "unregist");
			Assert.True(PumpUntil(() => panel.Visible), "the unregistered player's panel shown");
			button(panel).PerformClick();
		}

		/// <summary>Registers the attached player from its panel through the registration wizard.</summary>
		uint Register(MainFrameForm main, string name)
		{
			var node = Attach(main);
			WhenOpened(f => f is TargetInitWizardForm, f =>
			{
				Get<TextBox>(f, "textBoxTargetName").Text = name;
				Get<Button>(f, "buttonOk").PerformClick();
			}, "the registration wizard");
			Press(main, node, p => p.ButtonRegist);
			var target = Tree(main).FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.Target && n.Text == name);
			Assert.NotNull(target);
			return target.TargetID;
		}

		ITargetDevice ReadSettings()
		{
			var formatter = (IFormatter)Activator.CreateInstance(typeof(MainFrameForm).Assembly.GetType("Zalnodor.Music.File.ConfigSettingsFormatter"));
			using (Stream fs = File.OpenRead(Path.Combine(Drive, "zalnodor.dap", "config.settings")))
				return (ITargetDevice)formatter.Deserialize(fs);
		}

		[Fact]
		public void PlayerAttachedWhileRunning_IsShownUnregistered_AndLeavesTheTreeWhenRemoved()
		{
			RunMain(main =>
			{
				Assert.Null(Node(main, IxdavoLibraryTargetTreeViewNodeType.UnresistTarget));
				Attach(main);
				Directory.Delete(Drive);
				Assert.True(PumpUntil(() => Node(main, IxdavoLibraryTargetTreeViewNodeType.UnresistTarget) == null), "removed player leaves the tree");
			});
			Assert.Empty(Query("SELECT * FROM T_TARGET"));
		}

		[Fact]
		public void RegisterButton_WritesTheSettingsToTheDrive_AddsThePlayer_AndMakesItsDefaultPlaylists()
		{
			uint target = 0;
			string freeSpace = null;
			File.WriteAllText(Drive + ".size", (100 << 20).ToString());	// a drive of 100 MB
			RunMain(main =>
			{
				target = Register(main, "Player");
				var label = Get<ToolStripItem>(main, "statusStrip_Target_Label");
				PumpUntil(() => label.Text.Contains("MB"), 2000);
				freeSpace = label.Text;
			});
			// The drive's free space, 100 MB less the few KB of the settings, counted in whole MB.
			Assert.Equal("Free space : 99.0 MB", freeSpace);
			var settings = ReadSettings();
			Assert.Equal(target, settings.TargetID);
			Assert.Equal("Player", settings.TargetName);
			Assert.Equal("SOLBETOR-VX4", TargetExtendInfo.GetTargetExtendInfo(settings).RegisterdProduct);
			Assert.True(new FileInfo(Path.Combine(Drive, "zalnodor.dap", "icon.png")).Length > 0, "icon written");
			Assert.Equal(new object[] { "Player" }, Query("SELECT TARGET_NAME FROM T_TARGET WHERE TARGET_ID=@p0", (long)target).Single());
			Assert.Equal(new[] { "Favorite songs", "Latest registered songs", "Latest released songs" },
				Query("SELECT PLAYLIST_NAME FROM T_PLAYLIST WHERE TARGET_ID=@p0 ORDER BY 1", (long)target).Select(r => (string)r[0]));
		}

		[Fact]
		public void CreateDatabaseButton_ListsTheSongsOnThePlayerInItsDatabase_WithoutRegisteringIt()
		{
			Directory.CreateDirectory(Path.Combine(_home, "tone"));
			Run(Path.Combine(_home, "tone"), "sox", "-n -r 44100 -c 2 -b 16 tone.wav synth 1 sine 440");
			Run(Path.Combine(_home, "tone"), "lame", "--quiet --tt Tone --ta Tester --tl Tests tone.wav tone.mp3");
			RunMain(main =>
			{
				var node = Attach(main);
				Directory.CreateDirectory(Path.Combine(Drive, "Music"));
				File.Copy(Path.Combine(_home, "tone", "tone.mp3"), Path.Combine(Drive, "Music", "tone.mp3"));
				Press(main, node, p => p.ButtonCreateDatabase);
				Assert.Null(Node(main, IxdavoLibraryTargetTreeViewNodeType.UnresistTarget));
			});
			string dap = System.Text.Encoding.Unicode.GetString(File.ReadAllBytes(Path.Combine(Drive, "zalnodor.dap", "music.dap")));
			Assert.Contains("Tone", dap);
			Assert.Contains("tone.mp3", dap);
			Assert.False(File.Exists(Path.Combine(Drive, "zalnodor.dap", "config.settings")));
			Assert.Empty(Query("SELECT * FROM T_TARGET"));
		}

		[Fact]
		public void RemovingAPlayerFromTheLibrary_DeletesItsRowItsPlaylistsAndItsSettings()
		{
			uint target = 0;
			RunMain(main =>
			{
				target = Register(main, "Player");
				Tree(main).Focus();
				Tree(main).SelectedNode = Tree(main).GetTargetNode(target);
				Assert.True(PumpUntil(() => Tree(main).GetSelectedNode() == Tree(main).GetTargetNode(target), 1000), "player selected");
				Answer("Yes");
				Get<ToolStripItem>(main, "libraryTargetContextMenu_Delete").PerformClick();
				Assert.Null(Tree(main).GetTargetNode(target));
			});
			Assert.Single(_messages);
			Assert.Empty(Query("SELECT * FROM T_TARGET"));
			Assert.Empty(Query("SELECT * FROM T_PLAYLIST WHERE TARGET_ID=@p0", (long)target));
			Assert.False(File.Exists(Path.Combine(Drive, "zalnodor.dap", "config.settings")));
		}

		[DllImport("libc")]
		static extern int symlink(string target, string link);
		[DllImport("libc")]
		static extern int unlink(string path);

		[Fact]
		public void WriteProtectedPlayer_IsRefusedWithAMessage_BeforeTheWizard()
		{
			try
			{
				RunMain(main =>
				{
					// A folder no one may create files in, root included.
					UntilNoDriveSeen();
					Assert.Equal(0, symlink("/sys/kernel", Drive));
					UntilDriveShown(main);
					Answer("OK");
					Press(main, Node(main, IxdavoLibraryTargetTreeViewNodeType.UnresistTarget), p => p.ButtonRegist);
					Assert.Empty(Application.OpenForms.OfType<TargetInitWizardForm>());
					Assert.NotNull(Node(main, IxdavoLibraryTargetTreeViewNodeType.UnresistTarget));
				});
			}
			finally
			{
				unlink(Drive);
			}
			Assert.Contains("zalnodor_writetest_", Assert.Single(_messages));
			Assert.Empty(Query("SELECT * FROM T_TARGET"));
		}

		[Fact]
		public void PlayerOfAnotherProduct_IsShownUnregistered()
		{
			// The settings another product left on the drive, as its registration writes them.
			Directory.CreateDirectory(Path.Combine(Drive, "zalnodor.dap"));
			var ctx = ManagedPathContext.Create();
			ctx.Refresh();
			var dev = StandardTargetDevice.CreateUSBDevice("Other", ctx.GetManagedPathForRemovableTarget(new DriveInfo("E").RootDirectory.FullName),
				1024, PictureContents.FromImage(new System.Drawing.Bitmap(16, 16)), FileMask.All);
			TargetExtendInfo.SetTargetExtendInfo(dev, new TargetExtendInfo { RegisterdProduct = "SOLBETOR3", ModelType = "12XYZ" });
			var formatter = (IFormatter)Activator.CreateInstance(typeof(MainFrameForm).Assembly.GetType("Zalnodor.Music.File.ConfigSettingsFormatter"));
			using (Stream fs = File.Create(Path.Combine(Drive, "zalnodor.dap", "config.settings")))
				formatter.Serialize(fs, dev);
			RunMain(main =>
			{
				var node = Node(main, IxdavoLibraryTargetTreeViewNodeType.UnresistTarget);
				Assert.NotNull(node);
				Assert.NotEqual(dev.TargetID, node.TargetID);
				Assert.Null(Node(main, IxdavoLibraryTargetTreeViewNodeType.Target));
			});
			Assert.Empty(Query("SELECT * FROM T_TARGET"));
		}
	}
}
