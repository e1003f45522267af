using System;
using System.Runtime.InteropServices;
using AxQTOControlLib;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// QuickTimeコントロールを持つ実行コンテキスト。
	/// Created on the QuickTime thread, which runs the calls other threads post to it. Without
	/// QuickTime the control can't be created and ctlQT stays null.
	/// </summary>
	public class QTContext : IQTContext, IDisposable
	{
		/// <summary>QuickTimeコントロール（QuickTimeがなければnull）</summary>
		public AxQTControl ctlQT { get; private set; }

		public QTContext()
		{
			try
			{
				AxQTControl ctl = new AxQTControl();
				ctl.BeginInit();
				ctl.CreateControl();
				ctl.EndInit();
				ctlQT = ctl;
			}
			catch (COMException)
			{
				ctlQT = null;
			}
		}

		/// <summary>
		/// このコンテキストのスレッドでメソッドを呼ぶ
		/// </summary>
		/// <param name="d">呼ぶメソッド</param>
		/// <param name="prms">引数</param>
		/// <returns>戻り値</returns>
		internal object invokeObjectMethod_core(Delegate d, object[] prms)
		{
			try
			{
				return d.DynamicInvoke(prms);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		public bool IsBusy
		{
			get { return false; }
		}

		public string URL
		{
			get { return ctlQT != null ? ctlQT.URL : string.Empty; }
			set
			{
				if (ctlQT != null)
				{
					ctlQT.URL = value;
				}
			}
		}

		public void Dispose()
		{
			if (ctlQT != null)
			{
				ctlQT.Dispose();
				ctlQT = null;
			}
		}
	}
}
