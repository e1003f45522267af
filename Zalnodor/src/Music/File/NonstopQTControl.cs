/*
 * Wraps the single shared QuickTime ActiveX control owned by a QTThread so that URL, version,
 * playback and movie properties can be used from any thread. Every access takes a lock on the
 * shared control and builds a delegate with DelegateUtil. It hands that delegate to
 * _QTThread.invokeObjectMethod, and getters use the value that call returns. The movie object is
 * fetched lazily and cached until URL is set again, and TimeScale is cached on the same cycle.
 * QuickTime events come in through one internal handler on the control and are posted again to
 * this control's own thread, which needs the window handle that BeginInit creates.
 */
#region Using ディレクティブ
using System;
using AxQTOControlLib;
using QTOLibrary;
using Zalnodor.Utility;
#endregion

namespace Zalnodor.Music.File
{
	/// <summary>
	/// AxQTControl をマルチスレッドセーフにラップし、
	/// インターフェース IQTControl を実装したクラス
	/// </summary>
	public class NonstopQTControl
		: System.Windows.Forms.Control, IQTControlProxy, IQTMovieProxy, IQTEventListenersProxy
	{
		/// <summary>
		/// These fields are static and read once when the type is initialized. Every instance
		/// therefore drives the same thread and control and locks on the same object, and the
		/// constructor's null check sees the value captured at that moment.
		/// </summary>
		private static readonly QTThread _QTThread = QTThread._threads[0];
		private static readonly AxQTControl _Qt = _QTThread._qt.ctlQT;

		/// <summary>
		/// Holds the outside subscribers. The underlying control has the internal handler attached
		/// only while this list is non-null.
		/// </summary>
		private AxQTOControlLib._IQTControlEvents_QTEventEventHandler _events;
		/// <summary>
		/// Becomes true once getMovie has asked the control for its movie, even if the answer was
		/// null, so a null movie is not requested again until URL is set.
		/// </summary>
		private bool _bGetMovie;
		private QTMovie _tmpMovie;
		private Object _eventLock = new Object();
		/// <summary>
		/// Cached TimeScale. Null means it must be read from the movie on the next access.
		/// </summary>
		private int? _timeScale = null;

		public NonstopQTControl()
		{
            // 最初は設定できていない状態で、
            // _QTThread._qt.ctlQT は設定済みの状態になることもあるので、
            // NonstopQTControl の生成（＝フォームの生成）に関わらず、
            // 設定が完了してから、
            // NonstopQTControl を利用したクラスは利用する形とした。
			if (_Qt == null)
                throw new InvalidOperationException();
		}

		/// <summary>
		/// Creates the window handle that BeginInvoke in asyncEventHandler needs as a thread to
		/// post to. Call it before subscribing to QTEvent.
		/// </summary>
		public void BeginInit()
		{
			if (!IsHandleCreated)
				CreateHandle();
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// Receives events from the QuickTime control and posts them, without waiting, to the
		/// thread that owns this control, so subscribers run there instead of on the QuickTime
		/// thread.
		/// </summary>
		private void asyncEventHandler(object sender, _IQTControlEvents_QTEventEvent e)
		{
			_IQTControlEvents_QTEventEventHandler eventHandler = syncEventHandler;
			this.BeginInvoke(eventHandler, new object[] { sender, e });
		}

		/// <summary>
		/// Runs on this control's thread and raises QTEvent with this wrapper as the sender in
		/// place of the QuickTime control.
		/// </summary>
		private void syncEventHandler(object sender, _IQTControlEvents_QTEventEvent e)
		{
			if (_events != null)
				_events(this, e);
		}

		#region IQTControlProxy implementation

		public event _IQTControlEvents_QTEventEventHandler QTEvent
		{
			add
			{
				// Compares the null state before and after the change. asyncEventHandler is
				// attached to the shared control only on the step from no subscribers to one, so
				// adding a second handler makes no cross-thread call.
				bool bFirstOne = _events == null;

				lock (_eventLock)
					_events += value;

				bool bFristTwo = _events == null;

				if (bFirstOne != bFristTwo)
				{
					SubDelegate<_IQTControlEvents_QTEventEventHandler> eventAdd =
						DelegateUtil.GetEventAddDelegate<_IQTControlEvents_QTEventEventHandler>(_Qt, "QTEvent");
					_QTThread.invokeObjectMethod(eventAdd,
						new object[] { new _IQTControlEvents_QTEventEventHandler(asyncEventHandler) });
				}
			}
			remove
			{
				// Works like add in reverse: asyncEventHandler is detached only when the last
				// subscriber leaves and the list becomes null.
				bool bFirstOne = _events == null;

				lock (_eventLock)
					_events -= value;

				bool bFristTwo = _events == null;

				if (bFirstOne != bFristTwo)
				{
					SubDelegate<_IQTControlEvents_QTEventEventHandler> eventRemove =
						DelegateUtil.GetEventRemoveDelegate<_IQTControlEvents_QTEventEventHandler>(_Qt, "QTEvent");
					_QTThread.invokeObjectMethod(eventRemove,
						new object[] { new _IQTControlEvents_QTEventEventHandler(asyncEventHandler) });
				}
			}
		}

		public IQTMovieProxy Movie
		{
			get
			{
				// Returns this wrapper as the movie proxy only when the control currently has a
				// movie, and null otherwise.
				if (this.getMovie() == null)
					return null;

				return this;
			}
		}

		public string URL
		{
			get
			{
				using (QTTrace.AutoTrace())
				{
					lock (_Qt)
					{
						FunctionDelegate<string> getURL =
							DelegateUtil.GetPropertyGetDelegate<string>(_Qt, "URL");
						return (string)_QTThread.invokeObjectMethod(getURL, new object[] { });
					}
				}
			}
			set
			{
				using (QTTrace.AutoTrace())
				{
					lock (_Qt)
					{
						// Releasing the cached movie and clearing the flags makes the next movie
						// access fetch the movie for the new URL and read its TimeScale again.
						if (_tmpMovie != null)
						{
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(_tmpMovie);
							_tmpMovie = null;
							_bGetMovie = false;
						}
						_bGetMovie = false;
                        _timeScale = null;
						SubDelegate<string> setURL =
							DelegateUtil.GetPropertySetDelegate<string>(_Qt, "URL");
						_QTThread.invokeObjectMethod(setURL, new object[] { value });
					}
				}
			}
		}

		public string Version
		{
			get
			{
				using (QTTrace.AutoTrace())
				{
					lock (_Qt)
					{
						FunctionDelegate<string> getVersion =
							DelegateUtil.GetPropertyGetDelegate<string>(_Qt, "Version");
						return (string)_QTThread.invokeObjectMethod(getVersion, new object[] { });
					}
				}
			}
		}

		public int QuickTimeVersion
		{
			get
			{
				using (QTTrace.AutoTrace())
				{
					lock (_Qt)
					{
						FunctionDelegate<int> getQuickTimeVersion =
							DelegateUtil.GetPropertyGetDelegate<int>(_Qt, "QuickTimeVersion");
						return (int)_QTThread.invokeObjectMethod(getQuickTimeVersion, new object[] { });
					}
				}
			}
		}

		#endregion

		#region IQTMovieProxy implementation

		private QTMovie getMovie()
		{
			// Fetches the movie at most once per URL. Later calls return the cached COM object
			// without crossing threads.
			if (!_bGetMovie)
			{
				using(QTTrace.AutoTrace())
				{
					lock (_Qt)
					{
						// Releases the previous movie object before replacing it, so its COM
						// reference is not kept.
						if (_tmpMovie != null)
						{
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(_tmpMovie);
							_tmpMovie = null;
						}
						FunctionDelegate<QTMovie> getMovie =
							DelegateUtil.GetPropertyGetDelegate<QTMovie>(_Qt, "Movie");
						_tmpMovie = (QTMovie)_QTThread.invokeObjectMethod(getMovie, new object[] { });
						_bGetMovie = true;
					}
				}
			}

			return _tmpMovie;
		}

        private T getMovieProperty<T>(string propName)
        {
			using (QTTrace.AutoTrace())
			{
				lock (_Qt)
				{
					QTMovie movie = this.getMovie();
					FunctionDelegate<T> getMovieProperty = DelegateUtil.GetPropertyGetDelegate<T>(movie, propName);
					return (T)_QTThread.invokeObjectMethod(getMovieProperty, new object[] { });
				}
			}
        }

        private void setMovieProperty<T>(string propName, T value)
        {
			using (QTTrace.AutoTrace())
			{
				lock (_Qt)
				{
					QTMovie movie = this.getMovie();
					SubDelegate<T> getMovieProperty = DelegateUtil.GetPropertySetDelegate<T>(movie, propName);
					_QTThread.invokeObjectMethod(getMovieProperty, new object[] { value });
				}
			}
        }

        public int Time
		{
			get
			{
                // Movie オブジェクトではなく、
                // QTThread 側で保持している再生時間を取得する形とした。
				int iTime = _QTThread.MovieTime;
				// A negative value from the thread means no movie is loaded, and it becomes an
				// exception instead of being returned.
				if (iTime < 0)
					throw new InvalidOperationException("No Movie.");
				return iTime;
			}
			set
			{
				// Writes go to the movie object itself, unlike reads, which use the time tracked
				// by the thread.
				this.setMovieProperty<int>("Time", value);
			}
		}

		public int Duration
		{
			get
			{
				return this.getMovieProperty<int>("Duration");
			}
		}

        /// <summary>
        /// ムービーのタイムスケール（URL 設定後の初回取得値をキャッシュする）
        /// </summary>
        public int TimeScale
        {
            get
            {
                // The first read after a URL change costs one cross-thread call. Later reads
                // return the cached value until URL is set again.
                if (!_timeScale.HasValue)
                {
                    _timeScale = this.getMovieProperty<int>("TimeScale");
                }
                return _timeScale.Value;
            }
        }

		public float AudioVolume
		{
			get
			{
				return this.getMovieProperty<float>("AudioVolume");
			}
			set
			{
				this.setMovieProperty<float>("AudioVolume", value);
			}
		}

		public void Play(object movieRate)
		{
			using (QTTrace.AutoTrace())
			{
				lock (_Qt)
				{
					// Each playback call gets the movie through the cache, so it acts on the movie
					// of the current URL.
					QTMovie movie = this.getMovie();
					SubDelegate<object> movieStop =
						new SubDelegate<object>(movie.Play);
					_QTThread.invokeObjectMethod(movieStop, new object[] { movieRate });
				}
			}
		}

		public void Stop()
		{
			using (QTTrace.AutoTrace())
			{
				lock (_Qt)
				{
					QTMovie movie = this.getMovie();
					SubDelegate movieStop =
						new SubDelegate(movie.Stop);
					_QTThread.invokeObjectMethod(movieStop, new object[] { });
				}
			}
		}

		public void Pause()
		{
			using (QTTrace.AutoTrace())
			{
				lock (_Qt)
				{
					QTMovie movie = this.getMovie();
					SubDelegate moviePause =
						new SubDelegate(movie.Pause);
					_QTThread.invokeObjectMethod(moviePause, new object[] { });
				}
			}
		}

		public bool AudioMute
		{
			get
			{
				return this.getMovieProperty<bool>("AudioMute");
			}
			set
			{
				this.setMovieProperty<bool>("AudioMute", value);
			}
		}

		public IQTEventListenersProxy EventListeners
		{
			get
			{
				// Returns this same wrapper, which implements the listeners proxy itself.
				return this;
			}
		}

		#endregion

		#region IQTEventListenersProxy

		public void Add(QTEventClassesEnum eventClass,
			QTEventIDsEnum eventID, Object flags, Object context)
		{
			using (QTTrace.AutoTrace())
			{
				lock (_Qt)
				{
					QTEventListeners eventListeners = null;

					try
					{
						// The listeners collection is a separate COM object, fetched on each call
						// and released in finally so no reference outlives the call.
						eventListeners = this.getMovieProperty<QTEventListeners>("EventListeners");
						SubDelegate<QTEventClassesEnum, QTEventIDsEnum, object, object> eventAdd =
							new SubDelegate<QTEventClassesEnum, QTEventIDsEnum, object, object>(eventListeners.Add);
						_QTThread.invokeObjectMethod(eventAdd, new object[] { eventClass, eventID, flags, context });
					}
					finally
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(eventListeners);
						eventListeners = null;
					}
				}
			}
		}

		#endregion
	}
}
