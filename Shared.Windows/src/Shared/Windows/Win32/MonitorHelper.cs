using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Shared.Windows.Win32
{
    /// <summary>
    /// Shares one static monitor list across all instances, filled anew by the first live instance;
    /// each instance subscribes to display changes for its own event and drops that when disposed.
    /// </summary>
    public class MonitorHelper:IDisposable
    {
        static System.Collections.Generic.List<MonitorInfoWithHandle>? monitorInfos = null;
        static object monitorLock = new object();
        static int objectCount=0;

        public event EventHandler<List<MonitorInfoWithHandle>>? MonitorChangeEvent;

        public MonitorHelper()
        {
            lock (monitorLock)
            {
                // Only the first live instance enumerates monitors and subscribes, so later
                // instances reuse the list already filled.
                if (objectCount == 0)
                {
                    if (monitorInfos == null)
                        monitorInfos = new List<MonitorInfoWithHandle>();
                    // MonitorEnum appends to the static list, so it must exist, and be emptied of
                    // an earlier generation's monitors, before enumeration starts.
                    monitorInfos.Clear();
                    User32.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, MonitorEnum, IntPtr.Zero);
                }
                SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
                Interlocked.Increment(ref objectCount);
            }
        }

        
        public void Dispose()
        {
            // Each instance drops its own subscription.
            Interlocked.Decrement(ref objectCount);
            lock (monitorLock)
            {
                SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            }
        }
        /// <summary>
        /// Monitors whose DPI query fails are left out of the list, so indexes here need not match
        /// the system's monitor order.
        /// </summary>
        static bool MonitorEnum(IntPtr hMonitor, IntPtr hdcMonitor, ref User32.Rect lprcMonitor, IntPtr dwData)
        {

            User32.MONITORINFOEX monitorInfo = new User32.MONITORINFOEX();
            monitorInfo.cbSize = (uint)Marshal.SizeOf(monitorInfo);
            User32.GetMonitorInfo(hMonitor, ref monitorInfo);

            uint dpiX=0, dpiY=0;
            // Get the DPI for the monitor
            if (User32.GetDpiForMonitor(hMonitor, 0, out dpiX, out dpiY) == 0) // 0 = MDT_EFFECTIVE_DPI
            {
                // 96 DPI is 100% scaling; 144 DPI gives a factor of 1.5.
                double scaleFactorx = (float)dpiX / 96f;
                double scaleFactory = (float)dpiY / 96f;

                monitorInfos.Add(new MonitorInfoWithHandle(hMonitor, scaleFactorx, scaleFactory, monitorInfo));
            }
            // Returning true keeps the enumeration going over every monitor.
            return true;
        }

        public List<MonitorInfoWithHandle> Monitors => monitorInfos;

        void SystemEvents_DisplaySettingsChanged(object? sender, EventArgs e)
        {
            lock (monitorLock)
            {
                // Rebuilt from scratch under the lock so monitors that were removed do not linger.
                monitorInfos.Clear();
                User32.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, MonitorEnum, IntPtr.Zero);
            }
            // Raised outside the lock; handlers receive the shared list itself, not a copy.
            MonitorChangeEvent?.Invoke(this, Monitors);
        }
    }

    public class MonitorInfoWithHandle:IMonitorInfoWithHandle
    {

        public IntPtr MonitorHandle { get; private set; }
        public double ScaleX { get; private set; }
        public double ScaleY { get; private set; }
        public User32.MONITORINFOEX MonitorInfo { get; private set; }

        public MonitorInfoWithHandle(IntPtr monitorHandle, double sx, double sy, User32.MONITORINFOEX monitorInfo)
        {
            this.MonitorHandle = monitorHandle;
            this.MonitorInfo = monitorInfo;
            ScaleX = sx;
            ScaleY = sy;
        }

    }
}
