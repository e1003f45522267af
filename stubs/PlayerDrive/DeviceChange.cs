/*
 * Stand-in for Windows' WM_DEVICECHANGE broadcast on volume arrival and removal. From the first use
 * of DriveInfo it looks at the drives folder (DriveInfo.cs) every second; when drives come or go it
 * sends each open window, on the window's thread, WM_DEVICECHANGE with DBT_DEVICEARRIVAL or
 * DBT_DEVICEREMOVECOMPLETE and a DEV_BROADCAST_VOLUME whose unit mask names the drives.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Zalnodor
{
    /// <summary>
    /// Polls the drives once a second and, for the letters that appeared or vanished, calls each
    /// open form's WndProc through BeginInvoke with WM_DEVICECHANGE. Unlike Windows, only this
    /// process's forms get the message, and a drive that comes and goes between two polls is never
    /// reported.
    /// </summary>
    internal static class DeviceChange
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 2;

        private static readonly MethodInfo _wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly object _lock = new object();
        private static System.Threading.Timer _timer;
        private static uint _units;

        public static void Start()
        {
            lock (_lock)
            {
                if (_timer != null)
                    return;
                _units = units();
                _timer = new System.Threading.Timer(tick, null, 1000, 1000);
            }
        }

        private static uint units()
        {
            uint mask = 0;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                    mask |= 1u << (drive.Name[0] - 'A');
            }
            return mask;
        }

        private static void tick(object state)
        {
            if (!Monitor.TryEnter(_lock))
                return;
            try
            {
                uint now = units();
                uint arrived = now & ~_units;
                uint removed = _units & ~now;
                if (arrived == 0 && removed == 0)
                    return;
                Form[] forms = new Form[Application.OpenForms.Count];
                ((ICollection)Application.OpenForms).CopyTo(forms, 0);
                _units = now;
                foreach (Form form in forms)
                {
                    if (arrived != 0)
                        send(form, DBT_DEVICEARRIVAL, arrived);
                    if (removed != 0)
                        send(form, DBT_DEVICEREMOVECOMPLETE, removed);
                }
            }
            catch (Exception exception)
            {
                // The window list changed while it was read, or the drives folder could not be read: next time.
                if (!(exception is InvalidOperationException || exception is ArgumentException || exception is IOException || exception is UnauthorizedAccessException))
                    throw;
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        private static void send(Form form, int wParam, uint unitmask)
        {
            if (form.IsDisposed || !form.IsHandleCreated)
                return;
            form.BeginInvoke((MethodInvoker)delegate
            {
                IntPtr lParam = Marshal.AllocHGlobal(20);
                try
                {
                    Marshal.WriteInt32(lParam, 0, 18);
                    Marshal.WriteInt32(lParam, 4, DBT_DEVTYP_VOLUME);
                    Marshal.WriteInt32(lParam, 8, 0);
                    Marshal.WriteInt32(lParam, 12, (int)unitmask);
                    Marshal.WriteInt16(lParam, 16, 0);
                    if (!form.IsDisposed)
                        _wndProc.Invoke(form, new object[] { Message.Create(form.Handle, WM_DEVICECHANGE, (IntPtr)wParam, lParam) });
                }
                finally
                {
                    Marshal.FreeHGlobal(lParam);
                }
            });
        }
    }
}
