using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Song analysis through the jksne.dll stand-in.
	/// </summary>
	public class AnalysisTests
	{
		// 40 s, 44.1 kHz 16-bit stereo: a level (amplitude) for every second and the sound made of it
		static string Wav(string dir, string name, Func<int, double> level, Func<int, double> wave)
		{
			string path = Path.Combine(dir, name);
			const int rate = 44100, seconds = 40;
			using (var w = new BinaryWriter(File.Create(path)))
			{
				int bytes = rate * seconds * 4;
				w.Write("RIFF".ToCharArray()); w.Write(36 + bytes); w.Write("WAVEfmt ".ToCharArray());
				w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(rate); w.Write(rate * 4); w.Write((short)4); w.Write((short)16);
				w.Write("data".ToCharArray()); w.Write(bytes);
				for (int i = 0; i < rate * seconds; i++)
				{
					short v = (short)(32767 * level(i / rate) * wave(i));
					w.Write(v); w.Write(v);
				}
			}
			return path;
		}

		// A: a quiet low tone, loud from 20 s to 30 s. B: bright noise, loud from 5 s to 15 s.
		static string[] Songs(string dir)
		{
			var random = new Random(7);
			return new[] {
				Wav(dir, "tone.wav", s => s >= 20 && s < 30 ? 0.6 : 0.03, i => Math.Sin(2 * Math.PI * 220 * i / 44100)),
				Wav(dir, "noise.wav", s => s >= 5 && s < 15 ? 0.9 : 0.3, i => random.NextDouble() * 2 - 1) };
		}
		static readonly int[] Climax = { 20, 5 };

		// A song made from a WAV file by ffmpeg, beside it
		static string Encode(string wav, string name, string args)
		{
			string path = Path.Combine(Path.GetDirectoryName(wav), name);
			var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg", "-v error -y -i \"" + wav + "\" " + args + " \"" + path + "\"") { UseShellExecute = false });
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
			return path;
		}

		[Fact]
		public void SongAnalyze_GivesCategoryAndClimaxFromTheSound()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zal-ana-" + Guid.NewGuid().ToString("N"))).FullName;
			try
			{
				string[] songs = Songs(dir);
				var results = new SongAnalyze.AnalyzedData[2];
				for (int n = 0; n < 2; n++)
				{
					Assert.True(new SongAnalyze().AnalyzeOnePath(false, songs[n], 0, 40000, 44100, 2, "", ref results[n], null));
					Assert.InRange(results[n].CategoryID, 1, 13);
					Assert.Equal(Climax[n], results[n].ZapPos);
				}
				Assert.NotEqual(results[0].CategoryID, results[1].CategoryID);
			}
			finally { Directory.Delete(dir, true); }
		}

		[Fact]
		public void SongAnalyze_TakesAnMp3Of22kHz()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zal-ana-" + Guid.NewGuid().ToString("N"))).FullName;
			try
			{
				string mp3 = Encode(Songs(dir)[0], "tone.mp3", "-ar 22050");
				var result = new SongAnalyze.AnalyzedData();
				Assert.True(new SongAnalyze().AnalyzeOnePath(false, mp3, 0, 40000, 22050, 2, "", ref result, null));
				Assert.InRange(result.CategoryID, 1, 13);
				Assert.Equal(Climax[0], result.ZapPos);
			}
			finally { Directory.Delete(dir, true); }
		}

		[Fact]
		public void PcmReaderAt44kHz_SeeksFromWhereItIsAndFromItsEnd_AndEndsAtItsLength()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zal-ana-" + Guid.NewGuid().ToString("N"))).FullName;
			try
			{
				// 44.1 kHz: the data chunk itself, which the reader's range starts after the header
				string tone = Songs(dir)[0];
				using (BinaryReader r = SongFinder.GetSongFile(tone).getPCMReaderEx(44100, 16, 2))
				{
					r.BaseStream.Seek(-4, SeekOrigin.End);
					Assert.Equal(4, r.BaseStream.Read(new byte[8], 0, 8));
				}
				// 48 kHz read at 44.1 kHz through RateChangeStream, skipping as the fingerprint task does
				string wav = Encode(tone, "tone48.wav", "-ar 48000");
				using (BinaryReader r = SongFinder.GetSongFile(wav).getPCMReaderEx(44100, 16, 2))
				{
					Stream s = r.BaseStream;
					Assert.Equal(1000, s.Read(new byte[1000], 0, 1000));
					Assert.Equal(3000, s.Seek(2000, SeekOrigin.Current));
					Assert.Equal(5000, s.Seek(5000, SeekOrigin.Begin));
					long end = 5000;
					for (int n; (n = s.Read(new byte[4096], 0, 4096)) > 0; ) end += n;
					Assert.Equal(s.Length, end);
				}
			}
			finally { Directory.Delete(dir, true); }
		}

		/// <summary>A new library database in that folder, opened as the program opens it.</summary>
		static IMasterDatabase2 OpenLibrary(string dir)
		{
			string dbPath = Path.Combine(dir, "zalnodor.db");
			DatabaseUpdater.CreateDatabase(dbPath);
			var db = DatabaseObjectBuilder.CreateMasterDBObject2();
			db.OpenDatabase(dbPath);
			return db;
		}

		/// <summary>The window the analysis reports to, which keeps the thread the end of a run is reported on.</summary>
		class Window : Form
		{
			public Thread CompletedOn;
			public void Completed(object sender, EventArgs e) { CompletedOn = Thread.CurrentThread; }
		}

		/// <summary>Runs the background analysis of the library, as the main window starts it, until that many songs are analysed
		/// and the end of the run is reported (a minute at most); the end comes on the window's thread, where its handler draws.
		/// Gives the results of the finished songs, in the order they were reported.</summary>
		static List<BackAnalyisResult> AnalyzeInBackground(IMasterDatabase2 db, int songs)
		{
			using (var form = new Window())
			{
				var handle = form.Handle;
				var analyzer = new BackgroundAnalyze(form, db);
				var results = new List<BackAnalyisResult>();
				analyzer.OnAnalizeFinishedFilesNotify += (sender, e) => results.Add(e.Result);
				analyzer.OnAnalyzeCompleted += form.Completed;
				analyzer.Start(true);
				for (DateTime end = DateTime.Now.AddSeconds(60); (results.Count(x => x == BackAnalyisResult.Successed) < songs || form.CompletedOn == null) && DateTime.Now < end; Thread.Sleep(10)) Application.DoEvents();
				analyzer.Stop();
				Assert.Same(Thread.CurrentThread, form.CompletedOn);
				return results;
			}
		}

		[Theory]
		[InlineData("tone.m4a", "-c:a aac")]
		[InlineData("tone48.wav", "-ar 48000 -c:a pcm_s24le")]	// 48 kHz 24-bit, converted by RateChangeStream
		public void BackgroundAnalyze_TakesAnImportedSongByItsPathInTheLibrary(string name, string args)
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zal-ana-" + Guid.NewGuid().ToString("N"))).FullName;
			IMasterDatabase2 db = OpenLibrary(dir);
			try
			{
				// as the import stores a song it does not analyse (MusicFileImportForm)
				ISongInfo s = SongFinder.GetSongFile(Encode(Songs(dir)[0], name, args)).readSongInfo();
				string id = db.AddSong_NoEvent(0, s, (o, x) => true);
				db.SetSongAtt(id, SongAttribute.Category_ID, (int)TrackCategoryData.CategoryClassical, new[] { 0, 0, 0, 0 }, null);
				AnalyzeInBackground(db, 1);

				ISongAttribute att = db.FindSongByID(0, id).SONGATT.Cast<ISongAttribute>().Single(a => a.ATT_ID == 1001 && a.ATT_SUB_ID == 0);
				Assert.InRange(att.INT_VALUE[0], 1, 13);
				Assert.Equal(Climax[0], att.INT_VALUE[2]);
				Assert.Equal(2, att.INT_VALUE[3]);	// analysed
			}
			finally
			{
				db.CloseDatabase();
				((IDisposable)db).Dispose();
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void BackgroundAnalyze_ReportsASongItCannotReadOnlyAsFailed()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zal-ana-" + Guid.NewGuid().ToString("N"))).FullName;
			IMasterDatabase2 db = OpenLibrary(dir);
			try
			{
				// imported as in the case above, then deleted before the analysis
				string song = Songs(dir)[0];
				string id = db.AddSong_NoEvent(0, SongFinder.GetSongFile(song).readSongInfo(), (o, x) => true);
				db.SetSongAtt(id, SongAttribute.Category_ID, (int)TrackCategoryData.CategoryClassical, new[] { 0, 0, 0, 0 }, null);
				File.Delete(song);
				Assert.Equal(BackAnalyisResult.Failed, Assert.Single(AnalyzeInBackground(db, 0)));
			}
			finally
			{
				db.CloseDatabase();
				((IDisposable)db).Dispose();
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void BackgroundAnalyze_StoresResultsForTheSongsOfALibrary()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zal-ana-" + Guid.NewGuid().ToString("N"))).FullName;
			IMasterDatabase2 db = OpenLibrary(dir);
			string cwd = Environment.CurrentDirectory;
			// The library keeps the songs by name in the working folder: it turns '/' into '\', which Mono
			// resolves only with MONO_IOMAP=all.
			Environment.CurrentDirectory = dir;
			try
			{
				string[] songs = Songs(dir);
				var ids = new string[2];
				for (int n = 0; n < 2; n++)
				{
					var s = new SongInfo();
					s.SONG_ID = Guid.NewGuid().ToString(); s.SONG_NAME = Path.GetFileNameWithoutExtension(songs[n]);
					s.FILE_DIR = new ManagedFilePath(""); s.FILE_NAME = Path.GetFileName(songs[n]); s.FILE_EXT = "wav"; s.ENC_TYPE = "WAV";
					s.DURATION = 40; s.SAMPLE_RATE = 44100; s.SAMPLE_BIT = 16; s.SAMPLE_CH = 2; s.FILE_SIZE = (int)new FileInfo(songs[n]).Length;
					var pending = new SongAttribute { ATT_ID = 1001, ATT_SUB_ID = 0 };	// not analysed yet
					foreach (int v in new[] { 0, 0, 0, 0, 0 }) pending.INT_VALUE.Add(v);
					s.SONGATT.Add(pending);
					ids[n] = db.AddSong_NoEvent(0, s, (o, x) => true);
				}
				AnalyzeInBackground(db, 2);

				var categories = new int[2];
				for (int n = 0; n < 2; n++)
				{
					ISongAttribute att = db.FindSongByID(0, ids[n]).SONGATT.Cast<ISongAttribute>().Single(a => a.ATT_ID == 1001 && a.ATT_SUB_ID == 0);
					Assert.InRange(att.INT_VALUE[0], 1, 13);
					Assert.Equal(Climax[n], att.INT_VALUE[2]);
					Assert.Equal(2, att.INT_VALUE[3]);	// analysed
					categories[n] = att.INT_VALUE[0];
				}
				Assert.NotEqual(categories[0], categories[1]);
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
				db.CloseDatabase();
				((IDisposable)db).Dispose();
				Directory.Delete(dir, true);
			}
		}
	}
}
