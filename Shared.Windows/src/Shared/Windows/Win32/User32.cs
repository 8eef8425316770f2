/*
 * Win32 declarations for walking monitors and reading their bounds and DPI, and for reading,
 * changing, moving and sizing windows. The structs use sequential layout so their field order
 * matches the native layout.
 */
using System.Runtime.InteropServices;

namespace Shared.Windows.Win32
{
    /// <summary>
    /// user32 / shcore の P/Invoke 宣言
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// This index passed to GetWindowLong or SetWindowLong selects the extended window style.
        /// The two flags below are bits in that style.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_TOOLWINDOW = 0x00000080;
        public const int WS_EX_APPWINDOW = 0x00040000;

        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct MONITORINFOEX
        {
            /// <summary>
            /// Must be set to the struct's marshalled size before GetMonitorInfo is called; the
            /// call fills in the rest.
            /// </summary>
            public uint cbSize;
            public Rect rcMonitor;
            public Rect rcWork;
            public uint dwFlags;
            /// <summary>
            /// A fixed 32-character inline buffer that matches the native device name field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szDevice;
        }

        /// <summary>
        /// Called once per monitor; returning false stops the enumeration.
        /// </summary>
        public delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData);

        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFOEX lpmi);

        /// <summary>
        /// Returns an HRESULT that is 0 on success; a dpiType of 0 asks for the effective DPI.
        /// </summary>
        [DllImport("shcore.dll")]
        public static extern int GetDpiForMonitor(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);

        /// <summary>
        /// Returns false and an empty rectangle when the two rectangles do not overlap.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool IntersectRect(out Rect lprcDst, ref Rect lprcSrc1, ref Rect lprcSrc2);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Takes the new value as uint so style bits pass unchanged. Returns the previous value.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out Rect lpRect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }

    public interface IMonitorInfoWithHandle
    {
        IntPtr MonitorHandle { get; }
        double ScaleX { get; }
        double ScaleY { get; }
        User32.MONITORINFOEX MonitorInfo { get; }
    }

    /// <summary>
    /// WM_NCHITTEST の戻り値
    /// </summary>
    public enum HitTestValues
    {
        /// <summary>
        /// Returning one of these from WM_NCHITTEST marks the point as that resize border or
        /// corner.
        /// </summary>
        HTLEFT = 10,
        HTRIGHT = 11,
        HTTOP = 12,
        HTTOPLEFT = 13,
        HTTOPRIGHT = 14,
        HTBOTTOM = 15,
        HTBOTTOMLEFT = 16,
        HTBOTTOMRIGHT = 17,
    }
}
