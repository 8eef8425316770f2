using System;
using System.Windows.Input;

namespace Shared.WPF.Controls
{
    /// <summary>
    /// One toolbar button (or menu entry): image, title, tooltip, command and an optional drop-down
    /// menu. An item with no image and no title is shown as a separator.
    /// </summary>
    public class ToolbarItem
    {
        public Uri Image { get; set; }
        public string Title { get; set; }
        public string Tooltip { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public object Tag { get; set; }
        public ToolbarItem[] Menu { get; set; }
    }

    /// <summary>Flat and FlatToolbar name the one flat style (image left of the text).</summary>
    public enum ToolbarStyle { Flat, FlatToolbar = Flat, Ribbon }
}
