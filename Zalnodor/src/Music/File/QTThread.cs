using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using Zalnodor.Music.File.QTML;

namespace Zalnodor.Music.File
{
	/// <summary> Runs a QTContext on its own STA message loop thread and dispatches calls onto that thread. </summary>
	/// <see cref="QTContext"/>
	public class QTThread : IQTContext, IDisposable
	{


		/// <summary> A delegate for an operation that retrieves annotation information. </summary>
		/// <param name="url"> The URL of the movie in which you want to retrieve annotation information. </param>
		/// <returns>
		/// A dictionary of annotations.
		/// </returns>
		public delegate IAnnotationDictionary AnnotationFunc( string url );


		/// <summary> A delegate for an operation that retrieves PCM audio data. </summary>
		/// <param name="url"> The URL of the QuickTime file in which to retrieve the PCM data. </param>
		/// <param name="start"> The start position of the audio file. </param>
		/// <param name="duration"> The duration of the Sound object. </param>
		/// <returns>
		/// Returns an array of bytes representing the PCM data.
		/// </returns>
		public delegate byte[] PCMFunc( string url, int start, int duration );
		/// <summary>
		/// -1 means no movie or no control; the value is written by the idle handler on the player
		/// thread and read from other threads under the lock.
		/// </summary>
		int _movie_time = -1;
		object _movie_time_lock = new object();



		static object _classLock = new object();
		internal static QTThread[] _threads;
		bool _bBusy = false;
		string _url = "";
		internal QTContext _qt;
		Thread _aThread;
		ApplicationContext _appCtx;
		AsyncOperation _asyncOp;
		readonly object _instanceLock;
		EventWaitHandle _hWaitInvoke = new EventWaitHandle( false, EventResetMode.AutoReset );
		ManualResetEvent _hReady = new ManualResetEvent( false );

		/// <summary> Gets and sets the current time value of the QuickTime movie. </summary>
		/// <value>
		/// The current time of the movie, or -1 if no movie is loaded.
		/// </value>
		public int MovieTime {
			get {
				int movieTime;
				lock (_movie_time_lock)
					movieTime = this._movie_time;
				return movieTime;
			}
			set {
				lock (_movie_time_lock)
					this._movie_time = value;
			}
		}


		/// <summary> The static initializer. </summary>
		/// <remarks> Throws if QTML is not initialized, then creates the player thread. </remarks>
		public static void Initialize() {
			if ( ! QTMLWrapper.Initialized ) {
				throw new InvalidOperationException( "QTML not initialized." );
			}
			_threads = new QTThread[] { new QTThread( true ) };
		}


		internal static QTThread ReadyThread {
			get {
				foreach ( QTThread t in _threads ) {
					if ( !t.IsBusy )
						return t;
				}
				// When every thread is busy, the first one is returned anyway.
				return _threads[0];
			}
		}


		/// <summary> Terminates the operation of all QTThread instances. </summary>
		public static void Terminate() {
			if ( _threads != null ) {
				foreach ( QTThread t in _threads )
					t.ExitThread();
			}
		}

		bool _bPlayer;

		internal QTThread()
			: this( false )
		{}


		internal QTThread( bool bPlayer ) {
			_appCtx = new ApplicationContext();
			// Starting the thread before the name is set is legal; the name only labels it for
			// tracing. The thread is foreground, so the process stays alive until ExitThread ends
			// its message loop.
			_aThread = new Thread( new ParameterizedThreadStart( ThreadFunc ) );
			_instanceLock = _aThread;
			_aThread.SetApartmentState( ApartmentState.STA );
			_aThread.IsBackground = false;
			_bPlayer = bPlayer;
			_aThread.Start( this );
			_aThread.Name = String.Format( "QTThread(bPlayer={0})", bPlayer );
		}

		internal void ExitThread() {
			if ( _aThread.IsAlive )
				_appCtx.ExitThread();
		}

		static void ThreadFunc( object o ) {
			QTThread me = (QTThread)o;
			if ( me._bPlayer ) {
				int lastTick = 0;
				// Idle fires whenever the message queue empties, so the 10 ms tick check keeps the
				// movie time polling from running on every idle pass.
				Application.Idle += ( object sender, EventArgs args ) =>
				{
					if ( lastTick + 10 <= Environment.TickCount ) {
						if ( me._qt != null && me._qt.ctlQT != null ) {
							QTOLibrary.QTMovie m = null;
							try {
								m = me._qt.ctlQT.Movie;
								if ( m != null ) {
									me.MovieTime = m.Time;
								}
								else {
									me.MovieTime = -1;
								}
							}
							finally {
								if ( m != null ) {
									// Each read of the Movie property yields a COM wrapper, so it
									// is released at once rather than left for finalization on
									// this STA thread.
									System.Runtime.InteropServices.Marshal.ReleaseComObject( m );
									m = null;
								}

							}
						}
						else {
							me.MovieTime = -1;
						}

						lastTick = Environment.TickCount;
					}
				};
			}
			bool bLoop = true;
			// An exception other than abort or interrupt escapes Application.Run, is traced, and
			// the loop starts over with a fresh QTContext and AsyncOperation; only a normal exit
			// of the message loop or an abort or interrupt ends the thread.
			while ( bLoop ) {
				using ( me._qt = new QTContext() ) {
					// Created on this thread after Application.Run's context is in place, so posts
					// from other threads are marshalled onto this message loop.
					me._asyncOp = AsyncOperationManager.CreateOperation( null );
					me._hReady.Set();
					try {
						Application.Run( me._appCtx );
						bLoop = false;
					}
					catch ( ThreadAbortException ) {
						bLoop = false;
					}
					catch ( ThreadInterruptedException ) {
						bLoop = false;
					}
					catch ( Exception ex ) {
						System.Diagnostics.Trace.WriteLine( ex.GetType().Name );
						System.Diagnostics.Trace.WriteLine( ex.Message );
						System.Diagnostics.Trace.WriteLine( ex.StackTrace );
					}
				}
			}
		}
		#region IQTContext メンバ

		/// <summary> Returns whether the thread is currently busy. </summary>
		/// <returns> This property returns true if the thread is busy. </returns>
		public bool IsBusy {
			get { return _bBusy; }
		}

		internal object invokeObjectMethod( Delegate d, params object[] prms ) {
			Exception eRC = null;
			object oRC = null;
			// The callback runs on the player thread; any exception it raises is carried back and
			// rethrown on the calling thread after the wait.
			lock ( _instanceLock ) {
				_hReady.WaitOne();
				_asyncOp.Post( new SendOrPostCallback( o =>
				{
					try {
						oRC = _qt.invokeObjectMethod_core( d, prms );
					}
					catch ( Exception e ) {
						eRC = e;
					}
					finally {
						_hWaitInvoke.Set();
					}
				} ),
				null );
				// Blocks until the posted call finishes. Calling this from the player thread itself
				// would wait forever, since the callback cannot run while the loop is blocked.
				_hWaitInvoke.WaitOne();
				if ( eRC != null )
					throw eRC;
				return oRC;
			}
		}

		/// <summary> Gets or sets the URL of the movie. </summary>
		/// <value>Returns the URL of the current movie</value>
		public string URL {
			get { return _url; }
			set { _url = value; }
		}

		#endregion

		public void Dispose() {
		}
	}
}
