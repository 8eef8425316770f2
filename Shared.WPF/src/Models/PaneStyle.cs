namespace Shared.WPF.Models
{
    /// <summary>
    /// PaneControl layouts: panes in the middle row, and whether a lower pane is shown.
    /// </summary>
    public enum PaneStyle { Middle2, Middel1Lower1, Middle2Lower1, Middle3Lower1 }
}
