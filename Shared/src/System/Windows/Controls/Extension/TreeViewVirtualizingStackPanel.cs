using System.Windows.Controls.Primitives;

namespace System.Windows.Controls.Extension;

public class TreeViewVirtualizingStackPanel : VirtualizingStackPanel
{
    /// <summary>
    /// Makes the protected BringIndexIntoView callable from outside, so a container can be realized
    /// by index.
    /// </summary>
    public void BringIntoView(int index)
    {
        // Bring the item into view-
        // this makes sure it's loaded.
        this.BringIndexIntoView(index);
    }
}
