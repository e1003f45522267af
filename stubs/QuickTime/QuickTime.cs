// Stands in for QuickTime 7's ActiveX control and type libraries (AxQTOControlLib from QTOControl.dll, QTOControlLib,
// QTOLibrary). QuickTime can't be had here: creating the control fails with "class not registered", as on a machine
// without QuickTime, which the program checks for and then leaves QuickTime unused. The members the project calls
// exist so that it compiles; none of them is reached while QuickTime is unavailable.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QTOControlLib
{
	public enum BorderStylesEnum
	{
		bsNone = 0,
		bsPlain = 1,
		bs3D = 2,
	}

	public enum QTFullScreenSizingModeEnum
	{
		qtFullScreenScaleAspect = 3,
	}

	public enum QTSizingModeEnum
	{
		qtMovieFitsControlMaintainAspectRatio = 3,
	}
}

namespace QTOLibrary
{
	/// <summary>Event classes of QuickTime events (none is named by the project).</summary>
	public enum QTEventClassesEnum
	{
	}

	/// <summary>Event IDs of QuickTime events (none is named by the project).</summary>
	public enum QTEventIDsEnum
	{
	}

	/// <summary>The event listeners of a movie.</summary>
	public class QTEventListeners
	{
		public void Add(QTEventClassesEnum eventClass, QTEventIDsEnum eventID, object flags, object context)
		{
		}
	}

	/// <summary>A movie opened by the control; times are in TimeScale units.</summary>
	public class QTMovie
	{
		public int Time { get; set; }
		public int Duration { get; set; }
		public int TimeScale { get; set; }
		public float AudioVolume { get; set; }
		public bool AudioMute { get; set; }
		public QTEventListeners EventListeners { get; private set; }

		public void Play(object rate)
		{
		}

		public void Pause()
		{
		}

		public void Stop()
		{
		}
	}
}

namespace AxQTOControlLib
{
	public class _IQTControlEvents_QTEventEvent
	{
	}

	public delegate void _IQTControlEvents_QTEventEventHandler(object sender, _IQTControlEvents_QTEventEvent e);

	/// <summary>The QuickTime control. Its creation fails: QuickTime is not installed.</summary>
	public class AxQTControl : Control, ISupportInitialize
	{
		private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

		public event _IQTControlEvents_QTEventEventHandler QTEvent;

		public AxQTControl()
		{
			throw new COMException("QuickTime is not installed (class not registered).", REGDB_E_CLASSNOTREG);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public QTOControlLib.BorderStylesEnum BorderStyle { get; set; }
		public QTOControlLib.QTFullScreenSizingModeEnum FullScreenSizing { get; set; }
		public QTOControlLib.QTSizingModeEnum Sizing { get; set; }
		public bool MovieControllerVisible { get; set; }
		public QTOLibrary.QTMovie Movie { get; private set; }
		public string URL { get; set; }
		public string Version { get { return string.Empty; } }
		public int QuickTimeVersion { get { return 0; } }
	}
}
