// Stands in for the XAudio2 engine (XAudio2_7.dll, COM class 5a508685-a254-4fba-9b82-9a24b00306af) and the
// audio device behind it. `new XAudio2Importer()` yields a COM object (through COM interop, so the wrapper's
// Marshal.ReleaseComObject works) whose IXAudio2 creates the mastering and source voices the wrapper asks for,
// as objects whose first slot points at the function tables the wrapper reads. Submitted buffers are consumed at
// the real-time rate of the voice's format by an engine thread, which calls the buffer-end and engine callbacks
// like the real engine; no sound reaches a speaker. Only the members the project calls do anything.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zalnodor.Music.Player.XAudio2
{
	/// <summary>The XAudio2 COM class.</summary>
	[ComImport, Guid("5a508685-a254-4fba-9b82-9a24b00306af")]
	internal class XAudio2CoClass
	{
	}

	/// <summary>Creates the XAudio2 engine: the stand-in engine object is handed to COM interop on creation.</summary>
	internal class XAudio2Importer : XAudio2CoClass
	{
		static XAudio2Importer()
		{
			ExtensibleClassFactory.RegisterObjectCreationCallback(XAudio2StandInEngine.Create);
		}
	}

	/// <summary>The engine object: an IUnknown/IXAudio2 function table over managed handlers.</summary>
	internal sealed class XAudio2StandInEngine
	{
		private const int S_OK = 0;
		private const int E_NOTIMPL = unchecked((int)0x80004001);
		private const int E_NOINTERFACE = unchecked((int)0x80004002);
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		private static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
		private static readonly Guid IID_IXAudio2 = typeof(IXAudio2).GUID;

		#region function table of the engine object
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int QueryInterfaceFn(IntPtr self, ref Guid riid, out IntPtr ppv);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate uint RefFn(IntPtr self);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int GetDeviceCountFn(IntPtr self, out uint count);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int GetDeviceDetailsFn(IntPtr self, uint index, IntPtr details);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int InitializeFn(IntPtr self, uint flags, uint processor);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int RegisterFn(IntPtr self, IntPtr callback);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void UnregisterFn(IntPtr self, IntPtr callback);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int CreateSourceVoiceFn(IntPtr self, out IntPtr voice, IntPtr format, uint flags, float maxFrequencyRatio, IntPtr callback, IntPtr sendList, IntPtr effectChain);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int CreateSubmixVoiceFn(IntPtr self, IntPtr voice, uint channels, uint rate, uint flags, uint stage, IntPtr sendList, IntPtr effectChain);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int CreateMasteringVoiceFn(IntPtr self, out IntPtr voice, uint channels, uint rate, uint flags, uint device, IntPtr effectChain);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int StartEngineFn(IntPtr self);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void StopEngineFn(IntPtr self);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int CommitChangesFn(IntPtr self, uint operationSet);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void PointerFn(IntPtr self, IntPtr data);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void DebugFn(IntPtr self, IntPtr config, IntPtr reserved);

		/// <summary>
		/// Every engine reports exactly one device. GetDeviceDetails and CreateSubmixVoice fail
		/// with E_NOTIMPL, whereas XAudio2 fills in the details and creates the voice.
		/// CommitChanges, GetPerformanceData and SetDebugConfiguration do nothing here;
		/// GetPerformanceData leaves the caller's structure untouched.
		/// </summary>
		private static readonly Delegate[] _methods =
		{
			new QueryInterfaceFn(QueryInterface),
			new RefFn(self => (uint)Interlocked.Increment(ref Of(self)._refs)),
			new RefFn(Release),
			new GetDeviceCountFn((IntPtr self, out uint count) => { count = 1; return S_OK; }),
			new GetDeviceDetailsFn((self, index, details) => E_NOTIMPL),
			new InitializeFn((self, flags, processor) => Of(self).StartEngine()),
			new RegisterFn((self, cb) => Of(self).Register(cb)),
			new UnregisterFn((self, cb) => Of(self).Unregister(cb)),
			new CreateSourceVoiceFn(CreateSourceVoice),
			new CreateSubmixVoiceFn((self, voice, ch, rate, flags, stage, sends, effects) => E_NOTIMPL),
			new CreateMasteringVoiceFn(CreateMasteringVoice),
			new StartEngineFn(self => Of(self).StartEngine()),
			new StopEngineFn(self => Of(self).StopEngine()),
			new CommitChangesFn((self, set) => S_OK),
			new PointerFn((self, data) => { }),
			new DebugFn((self, config, reserved) => { }),
		};
		private static readonly IntPtr _vtable = buildVtable();
		private static readonly Dictionary<IntPtr, XAudio2StandInEngine> _engines = new Dictionary<IntPtr, XAudio2StandInEngine>();

		private static IntPtr buildVtable()
		{
			IntPtr vtable = Marshal.AllocHGlobal(IntPtr.Size * _methods.Length);
			for (int i = 0; i < _methods.Length; i++)
			{
				Marshal.WriteIntPtr(vtable, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(_methods[i]));
			}
			return vtable;
		}
		#endregion

		private IntPtr _self;
		private int _refs = 1;
		private readonly object _lock = new object();
		// Taken while callbacks run, so none is still running once a voice is destroyed or the engine stopped.
		private readonly object _callbackLock = new object();
		private readonly List<IXAudio2EngineCallback> _engineCallbacks = new List<IXAudio2EngineCallback>();
		private readonly Dictionary<IntPtr, IntPtr> _engineCallbackKeys = new Dictionary<IntPtr, IntPtr>();
		private readonly Dictionary<IntPtr, Voice> _voices = new Dictionary<IntPtr, Voice>();
		private Thread _thread;
		private volatile bool _running;

		/// <summary>Creation callback for COM interop: returns the IUnknown of a new engine.</summary>
		public static IntPtr Create(IntPtr aggregator)
		{
			XAudio2StandInEngine engine = new XAudio2StandInEngine();
			engine._self = Marshal.AllocHGlobal(IntPtr.Size);
			Marshal.WriteIntPtr(engine._self, _vtable);
			lock (_engines)
			{
				_engines[engine._self] = engine;
			}
			return engine._self;
		}

		private static XAudio2StandInEngine Of(IntPtr self)
		{
			lock (_engines)
			{
				return _engines[self];
			}
		}

		private static int QueryInterface(IntPtr self, ref Guid riid, out IntPtr ppv)
		{
			if (riid == IID_IUnknown || riid == IID_IXAudio2)
			{
				Interlocked.Increment(ref Of(self)._refs);
				ppv = self;
				return S_OK;
			}
			ppv = IntPtr.Zero;
			return E_NOINTERFACE;
		}

		private static uint Release(IntPtr self)
		{
			XAudio2StandInEngine engine = Of(self);
			int refs = Interlocked.Decrement(ref engine._refs);
			if (refs == 0)
			{
				// The object's memory is kept (a late Release finds it), only its work ends.
				engine.StopEngine();
				lock (engine._lock)
				{
					foreach (Voice v in engine._voices.Values)
					{
						v.Free();
					}
					engine._voices.Clear();
				}
			}
			return (uint)Math.Max(refs, 0);
		}

		private int Register(IntPtr callback)
		{
			if (callback == IntPtr.Zero)
			{
				return E_INVALIDARG;
			}
			IXAudio2EngineCallback cb = (IXAudio2EngineCallback)Marshal.PtrToStructure(Marshal.ReadIntPtr(callback), typeof(IXAudio2EngineCallback));
			lock (_lock)
			{
				_engineCallbacks.Add(cb);
				_engineCallbackKeys[callback] = callback;
			}
			return S_OK;
		}

		private void Unregister(IntPtr callback)
		{
			lock (_callbackLock)
			{
				lock (_lock)
				{
					if (_engineCallbackKeys.Remove(callback))
					{
						_engineCallbacks.Clear();
						foreach (IntPtr p in _engineCallbackKeys.Keys)
						{
							_engineCallbacks.Add((IXAudio2EngineCallback)Marshal.PtrToStructure(Marshal.ReadIntPtr(p), typeof(IXAudio2EngineCallback)));
						}
					}
				}
			}
		}

		private static int CreateMasteringVoice(IntPtr self, out IntPtr voice, uint channels, uint rate, uint flags, uint device, IntPtr effectChain)
		{
			XAudio2StandInEngine engine = Of(self);
			Voice v = new Voice(engine, false);
			// The channels, rate, flags, device and effect chain given are ignored, unlike
			// XAudio2. This mastering voice has no format of its own, and nothing reaches an
			// output device.
			IXAudio2MasteringVoice table = new IXAudio2MasteringVoice();
			table.SetVolume = (me, volume, set) => { v.Volume = volume; return S_OK; };
			table.GetVolume = (IntPtr me, ref float volume) => { volume = v.Volume; };
			table.DestroyVoice = me => engine.destroy(me);
			v.SetTable(table);
			lock (engine._lock)
			{
				engine._voices[v.Self] = v;
			}
			voice = v.Self;
			return S_OK;
		}

		private static int CreateSourceVoice(IntPtr self, out IntPtr voice, IntPtr format, uint flags, float maxFrequencyRatio, IntPtr callback, IntPtr sendList, IntPtr effectChain)
		{
			voice = IntPtr.Zero;
			XAudio2StandInEngine engine = Of(self);
			WAVEFORMATEX fmt = (WAVEFORMATEX)Marshal.PtrToStructure(format, typeof(WAVEFORMATEX));
			if (fmt.nSamplesPerSec == 0 || fmt.nBlockAlign == 0)
			{
				return E_INVALIDARG;
			}
			Voice v = new Voice(engine, true);
			v.Rate = fmt.nSamplesPerSec;
			v.BlockAlign = fmt.nBlockAlign;
			if (callback != IntPtr.Zero)
			{
				v.Callback = callback;
				v.CallbackTable = (IXAudio2VoiceCallback)Marshal.PtrToStructure(Marshal.ReadIntPtr(callback), typeof(IXAudio2VoiceCallback));
			}
			// The flags, maxFrequencyRatio, send list and effect chain given to CreateSourceVoice
			// are not used. XAudio2 would apply them to the voice.
			IXAudio2SourceVoice table = new IXAudio2SourceVoice();
			table.SetVolume = (me, volume, set) => { v.Volume = volume; return S_OK; };
			table.GetVolume = (IntPtr me, ref float volume) => { volume = v.Volume; };
			table.DestroyVoice = me => engine.destroy(me);
			table.Start = (me, f, set) => { lock (engine._lock) { v.Started = true; } return S_OK; };
			table.Stop = (me, f, set) => { lock (engine._lock) { v.Started = false; } return S_OK; };
			// Only AudioBytes, Flags and pContext are read from the buffer. Any play or loop range
			// in it is ignored, so the whole buffer is timed once, whereas XAudio2 plays just that
			// range and loops it as asked.
			table.SubmitSourceBuffer = (IntPtr me, ref XAUDIO2_BUFFER buffer, IntPtr wma) =>
			{
				uint frames = buffer.AudioBytes / v.BlockAlign;
				lock (engine._lock)
				{
					v.Queue.Enqueue(new QueuedBuffer { Frames = frames, Flags = buffer.Flags, Context = buffer.pContext });
				}
				return S_OK;
			};
			table.FlushSourceBuffers = me =>
			{
				lock (engine._lock)
				{
					// A started voice keeps the buffer it is playing; the rest end at once.
					QueuedBuffer[] queued = v.Queue.ToArray();
					v.Queue.Clear();
					int keep = (v.Started && queued.Length > 0) ? 1 : 0;
					if (keep == 1)
					{
						v.Queue.Enqueue(queued[0]);
					}
					else
					{
						v.HeadPosition = 0;
					}
					for (int i = keep; i < queued.Length; i++)
					{
						v.Ended.Add(queued[i].Context);
					}
				}
				return S_OK;
			};
			table.GetState = (IntPtr me, ref XAUDIO2_VOICE_STATE state) =>
			{
				lock (engine._lock)
				{
					state.BuffersQueued = (uint)v.Queue.Count;
					state.pCurrentBufferContext = (v.Queue.Count > 0) ? v.Queue.Peek().Context : IntPtr.Zero;
					state.SamplesPlayed = (ulong)v.SamplesPlayed;
				}
			};
			v.SetTable(table);
			lock (engine._lock)
			{
				engine._voices[v.Self] = v;
			}
			voice = v.Self;
			return S_OK;
		}

		private void destroy(IntPtr me)
		{
			lock (_callbackLock)
			{
				lock (_lock)
				{
					Voice v;
					if (_voices.TryGetValue(me, out v))
					{
						_voices.Remove(me);
						v.Free();
					}
				}
			}
		}

		private int StartEngine()
		{
			lock (_lock)
			{
				if (_running)
				{
					return S_OK;
				}
				_running = true;
				_thread = new Thread(run);
				_thread.Name = "XAudio2 stand-in engine";
				_thread.IsBackground = true;
				_thread.Start();
			}
			return S_OK;
		}

		private void StopEngine()
		{
			Thread thread;
			lock (_lock)
			{
				_running = false;
				thread = _thread;
				_thread = null;
			}
			if (thread != null && thread != Thread.CurrentThread)
			{
				thread.Join();
			}
		}

		/// <summary>
		/// Engine thread: every pass moves each started source voice on by the frames of the elapsed time,
		/// ends the buffers it finishes and calls back.
		/// </summary>
		private void run()
		{
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			List<KeyValuePair<Voice, IntPtr>> ended = new List<KeyValuePair<Voice, IntPtr>>();
			while (_running)
			{
				Thread.Sleep(10);
				double now = clock.Elapsed.TotalSeconds;
				double elapsed = now - last;
				last = now;
				IXAudio2EngineCallback[] engineCallbacks;
				lock (_lock)
				{
					engineCallbacks = _engineCallbacks.ToArray();
					foreach (Voice v in _voices.Values)
					{
						if (v.IsSource)
						{
							v.Advance(elapsed);
							foreach (IntPtr context in v.Ended)
							{
								ended.Add(new KeyValuePair<Voice, IntPtr>(v, context));
							}
							v.Ended.Clear();
						}
					}
				}
				lock (_callbackLock)
				{
					foreach (IXAudio2EngineCallback cb in engineCallbacks)
					{
						if (cb.OnProcessingPassStart != null) cb.OnProcessingPassStart(IntPtr.Zero);
					}
					// For a voice, only OnBufferEnd is called. XAudio2 also calls
					// OnVoiceProcessingPassStart and End, OnBufferStart, OnStreamEnd, OnLoopEnd
					// and OnVoiceError on the voice callback, so code waiting on those never hears
					// from this engine.
					foreach (KeyValuePair<Voice, IntPtr> e in ended)
					{
						if (e.Key.Self != IntPtr.Zero && e.Key.CallbackTable.OnBufferEnd != null)
						{
							e.Key.CallbackTable.OnBufferEnd(e.Key.Callback, e.Value);
						}
					}
					foreach (IXAudio2EngineCallback cb in engineCallbacks)
					{
						if (cb.OnProcessingPassEnd != null) cb.OnProcessingPassEnd(IntPtr.Zero);
					}
				}
				ended.Clear();
			}
		}

		private struct QueuedBuffer
		{
			public uint Frames;
			public uint Flags;
			public IntPtr Context;
		}

		/// <summary>A voice object: its first slot points at its function table.</summary>
		private sealed class Voice
		{
			public IntPtr Self;
			private IntPtr _table;
			private object _keep;
			public readonly bool IsSource;
			public bool Started;
			public float Volume = 1.0f;
			public uint Rate;
			public uint BlockAlign;
			public IntPtr Callback;
			public IXAudio2VoiceCallback CallbackTable;
			public readonly Queue<QueuedBuffer> Queue = new Queue<QueuedBuffer>();
			public readonly List<IntPtr> Ended = new List<IntPtr>();
			/// <summary>Frames played of the buffer at the head of the queue.</summary>
			public double HeadPosition;
			/// <summary>Frames played since the voice was created or a buffer marked end of stream ended.</summary>
			public double SamplesPlayed;

			public Voice(XAudio2StandInEngine engine, bool isSource)
			{
				IsSource = isSource;
				Self = Marshal.AllocHGlobal(IntPtr.Size);
			}

			public void SetTable(object table)
			{
				_keep = table;
				_table = Marshal.AllocHGlobal(Marshal.SizeOf(table.GetType()));
				Marshal.StructureToPtr(table, _table, false);
				Marshal.WriteIntPtr(Self, _table);
			}

			public void Advance(double seconds)
			{
				if (!Started)
				{
					return;
				}
				double frames = seconds * Rate;
				while (frames > 0 && Queue.Count > 0)
				{
					QueuedBuffer head = Queue.Peek();
					double rest = head.Frames - HeadPosition;
					if (frames < rest)
					{
						HeadPosition += frames;
						SamplesPlayed += frames;
						break;
					}
					frames -= rest;
					SamplesPlayed += rest;
					HeadPosition = 0;
					Queue.Dequeue();
					if ((head.Flags & XAudio2Constants.XAUDIO2_END_OF_STREAM) != 0)
					{
						SamplesPlayed = 0;
					}
					Ended.Add(head.Context);
				}
			}

			public void Free()
			{
				if (Self != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(Self);
					Marshal.FreeHGlobal(_table);
					Self = IntPtr.Zero;
					_table = IntPtr.Zero;
				}
			}
		}
	}
}
