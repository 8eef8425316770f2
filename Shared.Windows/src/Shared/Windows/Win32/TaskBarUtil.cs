/*
 * Docks a WPF window as a shell application bar on the left or right edge of the monitor it
 * overlaps most, and lets its borders be dragged to resize it. The constructor hooks window
 * events: Loaded fetches the real HWND and installs the hit-test hook, and it re-docks if
 * DockAppBar ran earlier. DockAppBar registers the bar, and SetPosition then negotiates its
 * rectangle with the shell and moves the window. SizeChanged repeats that negotiation, Closing
 * unregisters the bar, and Closed releases the monitor list. The static members list pinned
 * shortcuts whose targets have no running window, read .lnk target paths, return system brushes
 * and measure the taskbar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using Shared.Core;

namespace Shared.Windows.Win32
{
    /// <summary>
    /// Plain data holder; in this file only GetPinnedAppsNotRunning fills it, setting LinkPath,
    /// Path and ApplicationIcon, and Title and ProductName when the target has version info.
    /// </summary>
    public class VisibleWindow : BindableObject
    {
        public string? ClassName { get; set; }
        public IntPtr ParentHandle { get; set; }
        public IntPtr Handle { get; set; }
        public BitmapSource? ApplicationIcon { get; set; }

        public BitmapSource? WindowIcon { get; set; }
        public string? Title { get; set; }
        public string? Path { get; set; }
        public string? LinkPath { get; set; }
        public string? ProductName { get; set; }
        public IntPtr ProcessId { get; set; }
        public AutomationElement? Tab { get; set; }
    }
    public class TaskBarUtil
    {

        /// <summary>
        /// Compared with PointFromScreen results, so it is measured in WPF device-independent units
        /// and not in pixels.
        /// </summary>
        private const int ResizeBorderThickness = 9;

        Window window=null;
        IntPtr hWnd;
        /// <summary>
        /// Set only at the end of SetPosition and cleared by RemoveAppBar; it gates the Activated,
        /// SizeChanged and Remove handling.
        /// </summary>
        bool fDocked = false;
        /// <summary>
        /// Keeps SizeChanged from repositioning during the window's first layout, before Loaded has
        /// installed the hook and the real handle.
        /// </summary>
        bool fLoaded = false;
        /// <summary>
        /// The last edge passed to SetPosition; RemoveAppBar does not clear it.
        /// </summary>
        uint? dockPosition = null;
        int uCallBack;
        MonitorHelper monitorHelper;
        
        

        [DllImport("dwmapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int DwmGetColorizationColor(out uint colorizationColor, out bool opaqueBlend);

        private const int DWMWA_CLOAKED = 14;

        [DllImport("dwmapi.dll")]
        private static extern int DwmGetWindowAttribute(IntPtr hwnd, int dwAttribute, out int pvAttribute, int cbAttribute);

        /// <summary>
        /// Represents a utility class for managing a docked application bar (AppBar) behavior in a WPF window.
        /// </summary>
        /// <remarks>Use TaskBarUtil to manage window docking and position of an application bar similar to
        /// the Windows taskbar or toolbars. This utility interacts with the Windows API to reserve screen space
        /// and handle window messages, enabling seamless integration with the desktop environment. Create an
        /// instance with a reference to a WPF Window, and use its methods and properties to control the docking
        /// state. The class handles window initialization and cleanup, but callers are responsible for
        /// implementing application-specific message handling or UI updates as needed.</remarks>
        /// <param name="window">The window to dock.</param>
        public TaskBarUtil( Window window)
        {
            this.window = window;
            // The first live MonitorHelper fills the shared monitor list; this instance keeps its
            // display-change subscription until Window_Closed disposes it.
            monitorHelper = new MonitorHelper();
            WindowInteropHelper interopHelper = new WindowInteropHelper(window);
            // Zero if the window has no HWND yet; Window_Loaded replaces it with the source's
            // handle.
            hWnd = interopHelper.Handle;
            window.Loaded += Window_Loaded;
            window.Closing += Window_Closing;
            window.Activated += Window_Activated;
            window.SizeChanged += Window_SizeChanged;
            window.Closed += Window_Closed;
        }

        /// <summary>
        /// Closed fires after Closing, so the bar has already been removed by the time the monitor
        /// subscription is dropped.
        /// </summary>
        private void Window_Closed(object? sender, EventArgs e)
        {
            monitorHelper.Dispose();
        }

        /// <summary>
        /// Re-runs SetPosition so the reserved strip follows the new ActualWidth or ActualHeight
        /// after a drag on the hit-test borders.
        /// </summary>
        private void Window_SizeChanged(object? sender, SizeChangedEventArgs e)
        {
            
            if (fDocked && fLoaded)
            {
                Shell32.APPBARDATA data = new Shell32.APPBARDATA();
                data.cbSize = Marshal.SizeOf(typeof(Shell32.APPBARDATA));
                data.hWnd = hWnd;
                Shell32.SHAppBarMessage(Shell32.ABM_ACTIVATE, ref data);
                if (dockPosition != null)
                    SetPosition((uint)dockPosition);
            }
        }

        /// <summary>
        /// ABM_ACTIVATE needs only cbSize and hWnd, and tells the shell that this bar was
        /// activated.
        /// </summary>
        private void Window_Activated(object? sender, EventArgs e)
        {
            if (fDocked)
            {
                Shell32.APPBARDATA data = new Shell32.APPBARDATA();
                data.cbSize = Marshal.SizeOf(typeof(Shell32.APPBARDATA));
                data.hWnd = hWnd;
                Shell32.SHAppBarMessage(Shell32.ABM_ACTIVATE, ref data);
            }
        }
        /// <summary>
        /// Null until the first successful SetPosition, and it keeps the old edge after
        /// RemoveAppBar.
        /// </summary>
        public uint? DockPosition => dockPosition;

        private void Window_Loaded(object? sender, RoutedEventArgs e)
        {
            HwndSource source = (HwndSource)PresentationSource.FromVisual(window);
            hWnd = source.Handle;
            // The hook sees messages before WPF does, which lets WndProc answer WM_NCHITTEST
            // first.
            source.AddHook(WndProc);
            if (dockPosition!=null)
                DockAppBar((uint)dockPosition);
            fLoaded = true;
        }

        private void Window_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            RemoveAppBar();
        }

        /// <summary>
        /// Does nothing when the bar is not docked, so repeated calls are harmless; DockAppBar
        /// calls it first so that re-docking never registers the same window twice.
        /// </summary>
        public void RemoveAppBar()
        {
            if (fDocked)
            {
                Shell32.APPBARDATA data = new Shell32.APPBARDATA();
                data.cbSize = Marshal.SizeOf(typeof(Shell32.APPBARDATA));
                data.hWnd = hWnd;
                fDocked = false;
                Shell32.SHAppBarMessage(Shell32.ABM_REMOVE, ref data);
            }
        }

        /// <summary>
        /// Answers only WM_NCHITTEST. Corner tests run before edge tests, so a corner wins. With
        /// ActualWidth 300, the local point (295, 4) has Y &lt; 9 and X &gt; 291, which gives
        /// HTTOPRIGHT. Points outside every band fall through with handled left false, so WPF does
        /// its own hit test.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_NCHITTEST = 0x0084;

            if (msg == WM_NCHITTEST)
            {
                Point point = GetMousePosition(lParam);
                Point localPoint = window.PointFromScreen(point);

                // Get window dimensions
                double width = window.ActualWidth;
                double height = window.ActualHeight;

                // Check if mouse is near borders
                if (localPoint.Y < ResizeBorderThickness && localPoint.X < ResizeBorderThickness)
                {
                    // Top-left corner
                    handled = true;
                    return (IntPtr)HitTestValues.HTTOPLEFT;
                }
                else if (localPoint.Y < ResizeBorderThickness && localPoint.X > width - ResizeBorderThickness)
                {
                    // Top-right corner
                    handled = true;
                    return (IntPtr)HitTestValues.HTTOPRIGHT;
                }
                else if (localPoint.X < ResizeBorderThickness && localPoint.Y > height - ResizeBorderThickness)
                {
                    // Bottom-left corner
                    handled = true;
                    return (IntPtr)HitTestValues.HTBOTTOMLEFT;
                }
                else if (localPoint.X > width - ResizeBorderThickness && localPoint.Y > height - ResizeBorderThickness)
                {
                    // Bottom-right corner
                    handled = true;
                    return (IntPtr)HitTestValues.HTBOTTOMRIGHT;
                }
                else if (localPoint.X < ResizeBorderThickness)
                {
                    // Left edge
                    handled = true;
                    return (IntPtr)HitTestValues.HTLEFT;
                }
                else if (localPoint.X > width - ResizeBorderThickness)
                {
                    // Right edge
                    handled = true;
                    return (IntPtr)HitTestValues.HTRIGHT;
                }
                else if (localPoint.Y < ResizeBorderThickness)
                {
                    // Top edge
                    handled = true;
                    return (IntPtr)HitTestValues.HTTOP;
                }
                else if (localPoint.Y > height - ResizeBorderThickness)
                {
                    // Bottom edge
                    handled = true;
                    return (IntPtr)HitTestValues.HTBOTTOM;
                }
            }

            return IntPtr.Zero;
        }




        /// <summary>
        /// For example, lParam 0x0014FFF6 gives x = (short)0xFFF6 = -10 and y = 0x14 = 20.
        /// </summary>
        private Point GetMousePosition(IntPtr lParam)
        {
            // Casting to short keeps the sign, so coordinates on monitors left of or above the
            // primary come out negative.
            // Read as 64 bits, since a negative coordinate can put lParam past the int range.
            short x = (short)(lParam.ToInt64() & 0xFFFF);  // Horizontal position (low-order word)
            int y = ((short)((lParam.ToInt64() >> 16) & 0xFFFF));   // Vertical position (high-order word)

            return new Point(x, y);
        }

        /// <summary>
        /// The window counts as cloaked only when the DWM call succeeds and reports a nonzero
        /// value; a failed call counts as not cloaked.
        /// </summary>
        private static bool IsWindowCloaked(IntPtr hWnd)
        {
            int isCloaked;
            int result = DwmGetWindowAttribute(hWnd, DWMWA_CLOAKED, out isCloaked, sizeof(int));
            return result == 0 && isCloaked != 0; // If result == 0 and isCloaked != 0, window is cloaked
        }




        /// <summary>
        /// The per-user roaming application data folder joined with a fixed relative path;
        /// GetPinnedAppsNotRunning treats every .lnk file in it as a pinned item.
        /// </summary>
        static readonly string TaskbarPinsPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        @"Microsoft\Internet Explorer\Quick Launch\User Pinned\TaskBar");


        /// <summary>
        /// Builds a set of lowercased full executable paths and tests each shortcut's target
        /// against it, so the match ignores case. A shortcut whose target cannot be read is
        /// skipped, and a missing folder gives an empty list.
        /// </summary>
        public static List<VisibleWindow> GetPinnedAppsNotRunning()
        {
            List<VisibleWindow> ret = new List<VisibleWindow>();
            if (!Directory.Exists(TaskbarPinsPath)) return ret;
            var shortcutFiles = Directory.GetFiles(TaskbarPinsPath, "*.lnk");

            var runningFullPaths = System.Diagnostics.Process.GetProcesses()
        .Select(p =>
        {
            try
            {
                // Processes without a main window are left out, so a target that runs only in the
                // background still counts as not running.
                if (p.MainWindowHandle == 0) return null;
                // MainModule throws for processes that cannot be inspected; the catch turns these
                // into null, and the Where drops them.
                return Path.GetFullPath(p.MainModule.FileName).ToLowerInvariant();
            }
            catch { return null; }
        })
        .Where(f => !string.IsNullOrEmpty(f))
        .ToHashSet();


            foreach (var lnk in shortcutFiles)
            {
                var target = TryResolveShortcutTarget(lnk);
                if (string.IsNullOrEmpty(target)) continue;

                var targetPath = Path.GetFullPath(target).ToLowerInvariant();
                if (!runningFullPaths.Contains(targetPath))
                {
                    // Path comes from ShortCut.ResolveShortcutTarget, which is a different
                    // resolver from the TryResolveShortcutTarget used for the running check.
                    VisibleWindow vis = new VisibleWindow() { LinkPath= lnk, Path = ShortCut.ResolveShortcutTarget(lnk), ApplicationIcon=ShortCut.GetIconFromShortcut(lnk) };
                    // Falls back to the target's own icon when the shortcut gives none.
                    if (!string.IsNullOrEmpty(vis.Path) && vis.ApplicationIcon == null)
                    {
                        vis.ApplicationIcon = ShortCut.GetIconFromShortcut(vis.Path);
                    }
                    // Version info is read only for existing paths that contain ".exe" anywhere;
                    // otherwise Title and ProductName stay null.
                    if (File.Exists(vis.Path) && vis.Path.ToLower().Contains(".exe"))
                    {
                        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(vis.Path);
                        if (!string.IsNullOrEmpty(fileVersionInfo.ProductName))
                        {

                            vis.Title = fileVersionInfo.ProductName;
                            vis.ProductName = fileVersionInfo.ProductName;
                        }
                    }
                    ret.Add(vis);


                }

            }
            return ret;

        }
        /// <summary>
        /// Reads the local base path from the .lnk file's LinkInfo, found after the header and the
        /// optional ID list; a file without LinkInfo, or any read error, gives null.
        /// </summary>
        internal static string? TryResolveShortcutTarget(string shortcutPath)
        {
            try
            {
                // Open the .lnk file in read-only mode
                using (FileStream fs = new FileStream(shortcutPath, FileMode.Open, FileAccess.Read))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    // LinkFlags sit at 0x14 in the 0x4C-byte header
                    fs.Seek(0x14, SeekOrigin.Begin);
                    uint flags = reader.ReadUInt32();

                    // HasLinkTargetIDList (1): a size-prefixed ID list follows the header
                    fs.Seek(0x4C, SeekOrigin.Begin);
                    // The ID list size is a 2-byte value at 0x4C, and the seek skips that many
                    // bytes after it; for example, a size of 0x14 puts LinkInfo at 0x4C + 2 + 0x14
                    // = 0x62.
                    if ((flags & 1) != 0)
                        fs.Seek(reader.ReadUInt16(), SeekOrigin.Current);

                    // HasLinkInfo (2): LocalBasePathOffset is the fifth field of LinkInfo
                    if ((flags & 2) == 0)
                        return null;
                    long linkInfo = fs.Position;
                    // LinkInfo starts with four 4-byte fields, so its fifth field sits at offset
                    // 16; the offset read there counts from the start of LinkInfo and not from the
                    // start of the file.
                    fs.Seek(linkInfo + 16, SeekOrigin.Begin);
                    fs.Seek(linkInfo + reader.ReadUInt32(), SeekOrigin.Begin);

                    // Initialize a StringBuilder to construct the path
                    StringBuilder sb = new StringBuilder();

                    // Read the path bytes until the null terminator (0x00)
                    while (true)
                    {
                        // ReadChar decodes with the reader's default UTF-8 encoding; hitting the
                        // end of the stream before a zero throws, and the catch turns that into
                        // null.
                        char c = reader.ReadChar();
                        if (c == 0x00)
                            break;
                        sb.Append(c);
                    }

                    // Return the path as a string
                    return sb.ToString();
                }
            }
            catch
            {
                // If something goes wrong, return null
                return null;
            }
        }

        public static SolidColorBrush GetTaskbarBackgroundColor()
        {
            return SystemColors.InactiveBorderBrush;


        }

        public static SolidColorBrush GetTaskbarBackgroundColor2()
        {
            return SystemColors.ActiveBorderBrush;


        }
        public static SolidColorBrush GetTaskbarForegroundColor()
        {
            return SystemColors.WindowTextBrush;


        }

        /// <summary>
        /// Throws InvalidOperationException when ABM_GETTASKBARPOS returns 0. Otherwise it gives
        /// the height for a top or bottom taskbar and the width for a left or right one; for
        /// example, a bottom taskbar with Top 1032 and Bottom 1080 gives 48. An unknown edge gives
        /// 0.
        /// </summary>
        public static int GetTaskbarHeight()
        {
            Shell32.APPBARDATA abd = new Shell32.APPBARDATA();
            abd.cbSize = Marshal.SizeOf(abd);

            uint result = Shell32.SHAppBarMessage(Shell32.ABM_GETTASKBARPOS, ref abd);
            if (result == 0)
            {
                throw new InvalidOperationException("Failed to get taskbar position.");
            }

            User32.Rect taskbarRect = abd.rc;
            uint edge = abd.uEdge;

            // Determine the thickness of the taskbar
            int taskbarThickness = edge switch
            {
                Shell32.ABE_TOP or Shell32.ABE_BOTTOM => taskbarRect.Bottom - taskbarRect.Top,
                Shell32.ABE_LEFT or Shell32.ABE_RIGHT => taskbarRect.Right - taskbarRect.Left,
                _ => 0
            };

            return taskbarThickness;
        }
        /// <summary>
        /// Returns the overlap area in pixels, or 0 when the rectangles do not meet; for example,
        /// (0,0,100,100) and (50,50,200,200) overlap in a 50 by 50 square, which gives 2500.
        /// </summary>
        int GetIntersectSize(User32.Rect rc1, User32.Rect rc2)
        {
            User32.Rect rcIntersect;
            if (User32.IntersectRect(out rcIntersect, ref rc1, ref rc2))
            {
                int width = rcIntersect.Right - rcIntersect.Left;
                int height = rcIntersect.Bottom - rcIntersect.Top;
                return width * height; // Return the area of the intersection
            }
            return 0; // No intersection
        }

        /// <summary>
        /// Scores rc against each monitor's work area. MaxBy keeps the first highest score, so a
        /// rectangle that touches no monitor gets index 0, and an empty monitor list makes MaxBy
        /// throw.
        /// </summary>
        public int GetIntersectMonitorIndex(User32.Rect rc)
        {

            int index = 0;

            //  Determine which monitor the area belongs to

            List<RectIntersect> intersects = new List<RectIntersect>();

            while (index < monitorHelper.Monitors.Count)
            {
                intersects.Add(new RectIntersect()
                {
                    Index = index,
                    Space = GetIntersectSize(rc, monitorHelper.Monitors[index].MonitorInfo.rcWork)
                }
                );
                index++;
            }
            return intersects.MaxBy(k => k.Space).Index;

        }

        struct RectIntersect
        {
            public int Index;
            public int Space;
        }
        /// <summary>
        /// Accepts only ABE_LEFT and ABE_RIGHT; any other edge returns false and leaves state
        /// unchanged. The order matters: the old registration is dropped, the tool-window style is
        /// set, ABM_NEW registers the bar, and only then does SetPosition reserve its space.
        /// </summary>
        public bool DockAppBar(uint dockPos)
        {
            Shell32.APPBARDATA data = new Shell32.APPBARDATA();
            switch (dockPos)
            {

                case Shell32.ABE_LEFT:
                case Shell32.ABE_RIGHT:
                    RemoveAppBar();
                    // Enable WS_EX_TOOLWINDOW to exclude from taskbar and task switcher
                    long exStyle = User32.GetWindowLong(hWnd, User32.GWL_EXSTYLE);
                    exStyle &= ~User32.WS_EX_APPWINDOW; // Clear WS_EX_APPWINDOW
                    exStyle |= User32.WS_EX_TOOLWINDOW; // Set WS_EX_TOOLWINDOW
                    User32.SetWindowLong(hWnd, User32.GWL_EXSTYLE, (uint)exStyle);
                    // Registering the same string again returns the same message id, so re-docking
                    // passes ABM_NEW an unchanged callback message.
                    uCallBack = User32.RegisterWindowMessage("AppBarMessage");
                    // New Application activation
                    data.hWnd = hWnd;
                    data.cbSize = Marshal.SizeOf(typeof(Shell32.APPBARDATA));
                    data.uCallbackMessage = (uint)uCallBack;
                    Shell32.SHAppBarMessage(Shell32.ABM_NEW, ref data);
                    SetPosition(dockPos);
                    return true;


            }
            return false;
        }

        /// <summary>
        /// Proposes a strip on the monitor the window overlaps most, and turns the window's WPF
        /// size into pixels with that monitor's scale. For example, ActualWidth 200 at scale 1.5
        /// gives 300 px, so on a work area whose right side is 1920, a right-edge bar spans Left
        /// 1620 to Right 1920. ABM_QUERYPOS may shrink or shift the proposal; the thickness is then
        /// reapplied, ABM_SETPOS reserves the result, and the window moves into it.
        /// </summary>
        private void SetPosition(uint sidePos)
        {
            int monitorIndex;
            User32.Rect currentRect;
            Size currentSize = new Size();
            Shell32.APPBARDATA data = new Shell32.APPBARDATA();
            data.cbSize = Marshal.SizeOf(data);
            data.hWnd = hWnd;
            data.uEdge = sidePos;

            User32.GetWindowRect(hWnd, out currentRect);


            monitorIndex = GetIntersectMonitorIndex(currentRect);
            if (monitorIndex == -1)
            {

                return;
            }
            var monitor = monitorHelper.Monitors[monitorIndex].MonitorInfo.rcWork;
            // The width is used only by the top and bottom branch, and the height only by the
            // bottom case.
            currentSize.Width = monitor.Right - monitor.Left-1;
            currentSize.Height = monitor.Bottom - monitor.Top ;

            if (data.uEdge == Shell32.ABE_LEFT || data.uEdge == Shell32.ABE_RIGHT)
            {
                data.rc.Top = monitor.Top;
                data.rc.Bottom = monitor.Bottom;
                if (data.uEdge == Shell32.ABE_LEFT)
                {
                    data.rc.Left = monitor.Left;
                    data.rc.Right = (int)(window.ActualWidth * monitorHelper.Monitors[monitorIndex].ScaleX);
                }
                else
                {
                    data.rc.Right = monitor.Right;
                    data.rc.Left = data.rc.Right - (int)(window.ActualWidth * monitorHelper.Monitors[monitorIndex].ScaleX);
                }

            }
            else
            {
                data.rc.Left = monitor.Left;
                data.rc.Right = (int)currentSize.Width;
                if (data.uEdge == Shell32.ABE_TOP)
                {
                    data.rc.Top = 0;
                    data.rc.Bottom = (int)(window.ActualHeight * monitorHelper.Monitors[monitorIndex].ScaleY);
                }

                else
                {
                    data.rc.Bottom = (int)currentSize.Height;
                    data.rc.Top = data.rc.Bottom - (int)(window.ActualHeight * monitorHelper.Monitors[monitorIndex].ScaleY);
                }

            }



            

            Shell32.SHAppBarMessage(Shell32.ABM_QUERYPOS, ref data); //returns the maximum axis defined by the caller that is available.

            // The shell may have moved the inner side of the rectangle, so the thickness is
            // measured again from the outer side that it granted.
            switch (data.uEdge)
            {
                case Shell32.ABE_LEFT:
                    data.rc.Right = data.rc.Left + (int)(window.ActualWidth * monitorHelper.Monitors[monitorIndex].ScaleX);
                    break;
                case Shell32.ABE_RIGHT:
                    data.rc.Left = data.rc.Right - (int)(window.ActualWidth * monitorHelper.Monitors[monitorIndex].ScaleX);
                    break;
                case Shell32.ABE_TOP:
                    data.rc.Bottom = data.rc.Top + (int)(window.ActualHeight * monitorHelper.Monitors[monitorIndex].ScaleY);
                    break;
                case Shell32.ABE_BOTTOM:
                    data.rc.Top = data.rc.Bottom - (int)(window.ActualHeight * monitorHelper.Monitors[monitorIndex].ScaleY);
                    break;

            }
            Shell32.SHAppBarMessage(Shell32.ABM_SETPOS, ref data);




            // Places the window exactly on the reserved rectangle; dockPosition and fDocked are
            // set only after this move.
            User32.MoveWindow(hWnd, data.rc.Left, data.rc.Top, data.rc.Right - data.rc.Left, data.rc.Bottom - data.rc.Top, true);
            
            dockPosition = sidePos;
            fDocked = true;



        }



    }
}
