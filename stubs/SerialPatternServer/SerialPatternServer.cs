// Stand-in for the serial-pattern server that SerialCheckForm asks (Settings SerialCertificateSite). It always
// refuses: the pattern list it serves denies every serial of every model and allows none.
// Run: mono SerialPatternServer.exe [prefix]   (default prefix http://127.0.0.1:18731/)
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace ZalnodorStubs
{
	public sealed class SerialPatternServer : IDisposable
	{
		public const string DefaultPrefix = "http://127.0.0.1:18731/";

		/// <summary>Every model matches, every serial is denied, none is allowed.</summary>
		public const string Patterns =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
			"<SerialPatterns>\n" +
			"  <Pattern>\n" +
			"    <Model>.*</Model>\n" +
			"    <Serial type=\"deny\">.*</Serial>\n" +
			"  </Pattern>\n" +
			"</SerialPatterns>\n";

		readonly HttpListener listener = new HttpListener();
		int requests;

		/// <summary>Number of requests answered so far.</summary>
		public int RequestCount { get { return requests; } }

		/// <summary>Starts answering at prefix (e.g. http://127.0.0.1:18731/) on a background thread.</summary>
		public SerialPatternServer(string prefix)
		{
			listener.Prefixes.Add(prefix);
			listener.Start();
			var t = new Thread(Serve) { IsBackground = true, Name = "SerialPatternServer" };
			t.Start();
		}

		void Serve()
		{
			byte[] body = Encoding.UTF8.GetBytes(Patterns);
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				Interlocked.Increment(ref requests);
				try
				{
					ctx.Response.ContentType = "text/xml; charset=utf-8";
					ctx.Response.ContentLength64 = body.Length;
					ctx.Response.OutputStream.Write(body, 0, body.Length);
					ctx.Response.Close();
				}
				catch (Exception) { }
			}
		}

		public void Dispose()
		{
			listener.Close();
		}

		public static void Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : DefaultPrefix;
			using (new SerialPatternServer(prefix))
			{
				Console.WriteLine("Serving a refusing serial pattern list at {0}", prefix);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
