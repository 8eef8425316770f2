using System.IO;
using System.Text.Json;

namespace System.Windows.Extension;

/// <summary>
/// Window placement helpers: centring a dialog on its owner, and saving and restoring a window's
/// position, size and maximized state in a JSON file.
/// </summary>
public static class WindowsExtension
{
    public static void PositionToCenter(Window dialog, Window owner)
    {
        dialog.Owner = owner;
        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }

    /// <summary>
    /// A missing file leaves the window where it is.
    /// </summary>
    public static void LoadPosition(Window window, string file)
    {
        if (!File.Exists(file))
        {
            return;
        }
        var p = JsonSerializer.Deserialize<double[]>(File.ReadAllText(file));
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Left = p[0];
        window.Top = p[1];
        window.Width = p[2];
        window.Height = p[3];
        window.WindowState = (WindowState)p[4];
    }

    /// <summary>
    /// Saves the normal (restored) bounds, and whether the window is maximized.
    /// </summary>
    public static void SavePosition(Window window, string file)
    {
        var r = window.WindowState == WindowState.Normal ? new Rect(window.Left, window.Top, window.Width, window.Height) : window.RestoreBounds;
        var state = window.WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        File.WriteAllText(file, JsonSerializer.Serialize(new[] { r.Left, r.Top, r.Width, r.Height, (double)state }));
    }
}
