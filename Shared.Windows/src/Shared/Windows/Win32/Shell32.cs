/*
 * Declares the shell32 calls and constants used to register application bars and to add tray
 * icons. SHAppBarMessage takes an ABM_ message and an APPBARDATA whose uEdge holds an ABE_ value.
 * CreateTrayIcon fills a NOTIFYICONDATA from a WPF window's handle and passes it to
 * Shell_NotifyIcon with NIM_ADD.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Shared.Windows.Win32
{
    public class Shell32
    {
        // AppBar constants
        public const int ABM_NEW = 0x00;
        public const int ABM_REMOVE = 0x01;
        public const int ABM_QUERYPOS = 0x02;
        public const int ABM_SETPOS = 0x03;
        public const int ABM_GETSTATE = 0x04;
        public const int ABM_GETTASKBARPOS = 0x05;
        public const int ABM_ACTIVATE = 0x06;
        public const int ABM_GETAUTOHIDEBAR = 0x07;
        public const int ABM_SETAUTOHIDEBAR = 0x08;
        public const int ABM_WINDOWPOSCHANGED = 0x09;
        public const int ABM_SETSTATE = 0x0a;
        public const int ABM_GETAUTOHIDEBAREX = 0x0b;
        public   const int ABM_SETAUTOHIDEBAREX = 0x0c;


        public const uint ABE_LEFT = 0;
        public const uint ABE_TOP = 1;
        public const uint ABE_RIGHT = 2;
        public const uint ABE_BOTTOM = 3;
        public const uint SWP_NOZORDER = 0x4;
        public const uint SWP_NOACTIVATE = 0x0010;
        public const uint ABS_AUTOHIDE = 0x01;
        public const uint ABS_ALWAYSONTOP = 0x02;


        // AppBar structure
        [StructLayout(LayoutKind.Sequential)]
        public struct APPBARDATA
        {
            /// <summary>
            /// Must be set to Marshal.SizeOf of the struct before each SHAppBarMessage call, as
            /// every caller in TaskBarUtil does.
            /// </summary>
            public int cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            /// <summary>
            /// An ABE_ value naming a screen edge: ABM_GETTASKBARPOS fills it with the taskbar's
            /// edge, and ABM_QUERYPOS reads the edge being requested.
            /// </summary>
            public uint uEdge;
            /// <summary>
            /// A screen rectangle that ABM_QUERYPOS may rewrite with the space the shell grants,
            /// which ABM_SETPOS then reserves.
            /// </summary>
            public User32.Rect rc;
            public IntPtr lParam;
        }

        [DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SHAppBarMessage(uint dwMessage, ref APPBARDATA pData);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern bool Shell_NotifyIcon(uint dwMessage, ref NOTIFYICONDATA lpData);

        public const uint NIM_ADD = 0x00000000;
        public const uint NIF_MESSAGE = 0x00000001;
        public const uint NIF_ICON = 0x00000002;
        public const uint NIF_TIP = 0x00000004;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct NOTIFYICONDATA
        {
            public uint cbSize;
            public IntPtr hWnd;
            public uint uID;
            public uint uFlags;
            public uint uCallbackMessage;
            public IntPtr hIcon;

            /// <summary>
            /// ByValTStr with SizeConst 128 embeds a fixed 128-character buffer, so a longer tip is
            /// cut to fit together with its terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szTip;
        }

        public static bool CreateTrayIcon(Window window, uint customMessageId, IntPtr hIcon, string tip)
        {
            // The handle is IntPtr.Zero until the window's HWND exists, so this needs a window
            // that has been shown or has had its source initialized.
            IntPtr hWnd = new WindowInteropHelper(window).Handle;

            // uID is fixed at 1, and the shell identifies an icon by hWnd plus uID, so each window
            // gets at most one icon through this method.
            NOTIFYICONDATA nid = new NOTIFYICONDATA
            {
                cbSize = (uint)Marshal.SizeOf(typeof(NOTIFYICONDATA)),
                hWnd = hWnd,
                uID = 1,
                uFlags = NIF_MESSAGE | NIF_ICON | NIF_TIP,
                uCallbackMessage = customMessageId,
                hIcon = hIcon,
                szTip = tip
            };

            // Returns the shell's success flag; this class sends no message that removes the icon
            // again.
            return Shell_NotifyIcon(NIM_ADD, ref nid);
        }
    }
}
