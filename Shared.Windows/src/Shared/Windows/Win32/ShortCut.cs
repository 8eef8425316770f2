/*
 * Gets a file's associated icon as a WPF bitmap through the shell and releases the native icon
 * handle once the bitmap is made. Resolving a shortcut's target is handed on to TaskBarUtil.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Shared.Windows.Win32
{
    /// <summary>
    /// ショートカット（.lnk）のリンク先とアイコン
    /// </summary>
    public static class ShortCut
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr ExtractAssociatedIcon(IntPtr hInst, StringBuilder lpIconPath, out ushort lpiIcon);

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);

        public static string? ResolveShortcutTarget(string lnkPath) => TaskBarUtil.TryResolveShortcutTarget(lnkPath);

        /// <summary>
        /// ファイル（ショートカットならそのアイコン）に関連付けられたアイコン、無ければ null
        /// </summary>
        public static BitmapSource? GetIconFromShortcut(string path)
        {
            // File.Exists is false for folders and for missing paths, so both return null without
            // a native call.
            if (!File.Exists(path)) return null;
            // The 260-character buffer gives the shell room to write back the path of the icon's
            // source. The returned icon index is discarded.
            IntPtr hIcon = ExtractAssociatedIcon(IntPtr.Zero, new StringBuilder(path, 260), out _);
            if (hIcon == IntPtr.Zero) return null;
            try
            {
                return Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // The finally block releases the handle whether or not the conversion throws.
                DestroyIcon(hIcon);
            }
        }
    }
}
