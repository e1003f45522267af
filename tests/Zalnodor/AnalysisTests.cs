using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using Zalnodor.Lasso;
using Zalnodor.Utility;
using ZalnodorStubs;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Song analysis through the jksne.dll stand-in, and the licence check in front of the lookup against the
	/// refusing serial-pattern server stand-in (the config points SerialCertificateSite at this machine).
	/// </summary>
	public class AnalysisTests
	{
		static ApplicationSettingsBase Settings
		{
			get { return (ApplicationSettingsBase)typeof(SerialCheckForm).Assembly.GetType("Zalnodor.Properties.Settings").GetProperty("Default").GetValue(null); }
		}

		[Fact]
		public void CheckSerial_IsRefusedByTheStandIn_AndTheLookupDoesNotStart()
		{
			// the setting as the program's config (MusicEditorVx4.exe.config) gives it: the stand-in on this machine
			var config = new XmlDocument();
			config.Load(typeof(SerialCheckForm).Assembly.Location + ".config");
			var site = new Uri(config.SelectSingleNode("//setting[@name='SerialCertificateSite']/value").InnerText);
			Assert.True(site.IsLoopback);
			Settings["SerialCertificateSite"] = site.ToString();
			Settings["SerialCertificateDone"] = 0;
			string log = Path.GetTempFileName(), oldLog = ExceptionLog.FilePath;
			ExceptionLog.FilePath = log;	// an answer that fails to parse would be logged there

			// a lookup that would start: one song not looked up yet
			var songs = new DataTable();
			songs.Columns.Add("SONG_ID", typeof(string));
			songs.Columns.Add("_AMG_TRK_STS", typeof(int));
			songs.Columns.Add("ENC_TYPE", typeof(string));
			songs.Rows.Add("song-1", 0, "wav");
			var lookup = new BackgroundFingerPrintAnalyzer();
			lookup.SetupForFingerPrint("http://127.0.0.1:1", "", null, null, null, songs, null);

			using (var server = new SerialPatternServer(site.GetLeftPart(UriPartial.Authority) + "/"))
			using (var timer = new Timer { Interval = 100 })
			{
				bool clicked = false, answered = false;
				timer.Tick += delegate
				{
					Form[] open = Application.OpenForms.Cast<Form>().ToArray();
					Form box = open.FirstOrDefault(f => !(f is SerialCheckForm) && f.Modal);
					Form dialog = open.FirstOrDefault(f => f is SerialCheckForm);
					if (box != null) { answered = true; box.Close(); }
					else if (dialog != null && !clicked)
					{
						dialog.Controls["txtModel"].Text = "SOLBETOR-VX4";
						dialog.Controls["txtSerial"].Text = "1234-5678-9012";
						clicked = true;
						((Button)dialog.Controls["buttonOk"]).PerformClick();
					}
					else if (dialog != null && answered) { timer.Stop(); ((Button)dialog.Controls["buttonCancel"]).PerformClick(); }
				};
				timer.Start();

				// as at the call sites (MainFrameForm.MediaScanList.cs ButtonLassoBackAnalysis_Click_EventHandler)
				bool passed = SerialCheckForm.CheckSerial();
				if (passed) lookup.Start(CultureInfo.CurrentUICulture);

				Assert.False(passed);
				Assert.True(answered, "no answer shown");
				Assert.Equal(1, server.RequestCount);
			}
			ExceptionLog.FilePath = oldLog;
			Assert.Equal("", File.ReadAllText(log));
			File.Delete(log);
			Assert.NotEqual(11, (int)Settings["SerialCertificateDone"] % 13);
			Assert.True(lookup.IsStopped);
		}

		[Fact]
		public void Lookup_FailsAsCommunicationException_WhenNothingAnswers()
		{
			var engine = new AMG.Lasso.Engine { ServerUri = new Uri("http://127.0.0.1:1/"), Timeout = 5000 };
			Assert.Throws<AMG.Lasso.CommunicationException>(() => engine.LookupXml(new AMG.Lasso.AlbumRequest(new AMG.Lasso.Album("R 1")), 1));
		}
	}
}
