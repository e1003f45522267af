/*
 * Tests the Zalnodor.Utility helpers: date text round-tripping, file-name sanitising, the
 * thread-shared value and bounded queue with their signalling events, progress reporting to a
 * disposed window, and exception-log appending. Threaded tests wait with timeouts, so a missing
 * signal fails the test instead of hanging it.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	public class UtilityTests
	{
		[Fact]
		public void SOLBETORDateTime_RoundTripsAndRefusesBadText()
		{
			// Kind is Utc so the test can check that parsing restores the Kind as well as the
			// value.
			DateTime dt = new DateTime(2007, 8, 9, 16, 57, 32, DateTimeKind.Utc);
			string s = dt.FormatSOLBETORDateTime();
			Assert.Equal("2007-08-09 16:57:32", s);
			DateTime back = s.ParseSOLBETORDateTime();
			Assert.Equal(dt, back);
			Assert.Equal(DateTimeKind.Utc, back.Kind);
			Assert.Throws<FormatException>(() => "2007/13/45 xx".ParseSOLBETORDateTime());
			Assert.Throws<FormatException>(() => "".ParseSOLBETORDateTime());
		}

		[Fact]
		public void SafeFileName_ReplacesCharactersAFileNameCannotHold()
		{
			// Each of / : ? \ * " < > becomes an underscore, while spaces and parentheses are
			// kept, as the third case shows.
			Assert.Equal("AC_DC_ Live_ _a_b_c_d_", "AC/DC: Live? \\a*b\"c<d>".SafeFileName());
			Assert.Equal("x_y", StringFunctions.SafeFileName("x|y"));
			Assert.Equal("Abbey Road (1969)", "Abbey Road (1969)".SafeFileName());
		}

		[Fact]
		public void ThreadSharedData_SetOnOneThreadIsSeenAndSignalledOnAnother()
		{
			using (AutoResetEvent ev = new AutoResetEvent(false))
			{
				ThreadSharedData<int> shared = new ThreadSharedData<int>(0, ev);
				SharedData<int> seen = new SharedData<int>();
				// Get reports false before any Set, true once after a Set, and false again until
				// the next Set.
				Assert.False(shared.Get(ref seen));

				Thread writer = new Thread(() => shared.Set(42));
				writer.Start();
				// Set signals the event given to the constructor, so waiting on it orders the Get
				// after the writer's Set.
				Assert.True(ev.WaitOne(5000));
				Assert.True(shared.Get(ref seen));
				Assert.Equal(42, seen.data);
				Assert.False(shared.Get(ref seen));
				writer.Join();
			}
		}

		/// <summary>
		/// A form with a matching handler, so ProgressChanged can point at a window that is then
		/// disposed.
		/// </summary>
		class Window : System.Windows.Forms.Form
		{
			public void Progress(object sender, System.ComponentModel.ProgressChangedEventArgs e) { }
		}

		[Fact]
		public void STABackgroundWorker_ReportsNothingToAWindowThatIsGone()
		{
			var window = new Window();
			// Reading Handle creates the native window before it is disposed.
			IntPtr handle = window.Handle;
			var worker = new STABackgroundWorker();
			worker.ProgressChanged += window.Progress;
			window.Dispose();
			Exception error = null;
			// The exception is caught inside the thread, because one thrown on a plain thread
			// would never reach the assert.
			var thread = new Thread(() => { try { worker.ReportProgress(50); } catch (Exception ex) { error = ex; } });
			thread.Start();
			thread.Join();
			Assert.Null(error);
		}

		[Fact]
		public void ThreadSharedQueue_BlocksWhenFullAndHandsItemsOverInOrder()
		{
			using (AutoResetEvent dequeued = new AutoResetEvent(false))
			using (AutoResetEvent enqueued = new AutoResetEvent(false))
			{
				// Capacity is 2; the first event is signalled by Dequeue and the second by
				// Enqueue, as the zero-timeout waits below check.
				ThreadSharedQueue<int> q = new ThreadSharedQueue<int>(2, dequeued, enqueued);
				q.Enqueue(1);
				Assert.True(enqueued.WaitOne(0));
				q.Enqueue(2);
				Assert.True(q.isFull());

				// With the queue full, this Enqueue must block; not finishing within 300 ms is
				// taken as blocked.
				Task third = Task.Run(() => q.Enqueue(3));
				Assert.False(third.Wait(300));

				int item = 0;
				Assert.True(q.Dequeue(ref item));
				Assert.Equal(1, item);
				Assert.True(dequeued.WaitOne(0));
				// Removing item 1 frees a slot, so the blocked Enqueue of 3 completes.
				Assert.True(third.Wait(5000));

				Assert.True(q.Dequeue(ref item));
				Assert.Equal(2, item);
				Assert.True(q.Dequeue(ref item));
				Assert.Equal(3, item);
				Assert.False(q.isStored());
				// Dequeue on an empty queue returns false instead of blocking.
				Assert.False(q.Dequeue(ref item));
			}
		}

		[Fact]
		public void ExceptionLog_Write_AppendsToItsFile()
		{
			string path = Path.Combine(Path.GetTempPath(), "zal-exlog-" + Guid.NewGuid().ToString("N") + ".txt");
			// FilePath is static and shared across tests, so it is restored in finally.
			string saved = ExceptionLog.FilePath;
			try
			{
				File.WriteAllText(path, "earlier entry\n");
				ExceptionLog.FilePath = path;
				ExceptionLog.Write("first {0}", 1);
				ExceptionLog.Write(new InvalidOperationException("boom"), "second {0}", "call");

				string text = File.ReadAllText(path);
				// The earlier text still comes first, so Write appends rather than overwrites.
				Assert.StartsWith("earlier entry", text);
				int first = text.IndexOf("first 1");
				int second = text.IndexOf("second call");
				Assert.True(0 < first && first < second);
				Assert.Contains("InvalidOperationException: boom", text);
			}
			finally
			{
				ExceptionLog.FilePath = saved;
				File.Delete(path);
			}
		}
	}
}
