using System.Windows.Media;

namespace System.Windows.Controls.Extension;

public static class TreeViewExtension
{
    /// <summary>
    /// Depth-first search for the container whose DataContext is item. Nodes are expanded on the
    /// way down so their children get generated, and branches that do not hold item are collapsed
    /// again. Returns null when nothing matches.
    /// </summary>
    public static TreeViewItem GetTreeViewItem(this ItemsControl container, object item)
    {
        if (container != null)
        {
            if (container.DataContext == item)
            {
                return container as TreeViewItem;
            }
            // A collapsed item generates no child containers, so it must be expanded before its
            // children can be searched.
            if (container is TreeViewItem treeViewItem && !treeViewItem.IsExpanded)
            {
                container.SetValue(TreeViewItem.IsExpandedProperty, true);
            }
            // ApplyTemplate builds the template's parts, so FindName can see ItemsHost.
            container.ApplyTemplate();
            var itemsPresenter = (ItemsPresenter)container.Template.FindName("ItemsHost", container);
            if (itemsPresenter != null)
            {
                itemsPresenter.ApplyTemplate();
            }
            else
            {
                // The Tree template has not named the ItemsPresenter,
                // so walk the descendents and find the child.
                itemsPresenter = FindVisualChild<ItemsPresenter>(container);
                if (itemsPresenter == null)
                {
                    // Forces a layout pass that builds the visual tree, then searches again.
                    container.UpdateLayout();
                    itemsPresenter = FindVisualChild<ItemsPresenter>(container);
                }
            }
            // The presenter's first visual child is the panel that hosts the item containers.
            var itemsHostPanel = (Panel) VisualTreeHelper.GetChild(itemsPresenter, 0);

            // Ensure that the generator for this panel has been created.
            var children = itemsHostPanel.Children;
            var virtualizingPanel = itemsHostPanel as TreeViewVirtualizingStackPanel;
            for (int i = 0, count = container.Items.Count; i < count; i++)
            {
                TreeViewItem subContainer;
                // In a virtualizing panel, ContainerFromIndex returns null for items that are not
                // realized, so the index is brought into view first.
                if (virtualizingPanel != null)
                {
                    virtualizingPanel.BringIntoView(i);
                    subContainer = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                }
                else
                {
                    // Bring the TreeViewItem into view.
                    subContainer = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                    subContainer?.BringIntoView();
                }
                if (subContainer != null)
                {
                    // Search the next level for the object.
                    TreeViewItem resultContainer = subContainer.GetTreeViewItem(item);
                    if (resultContainer != null)
                    {
                        return resultContainer;
                    }

                    // It's not in the current level;
                    // close this subContainer.
                    subContainer.IsExpanded = false;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Searches descendants only, not the visual itself, and returns the first match in depth-first
    /// order or null.
    /// </summary>
    private static T FindVisualChild<T>(Visual visual)
        where T : Visual
    {
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
        {
            // Retrieve child visual at specified index value.
            var child = (Visual)VisualTreeHelper.GetChild(visual, i);
            if (child != null)
            {
                // Do processing of the child visual object.
                if (child is T childItem)
                {
                    return childItem;
                }
                // Enumerate children of the child visual object.
                var descendant = FindVisualChild<T>(child);
                if (descendant != null)
                {
                    return descendant;
                }
            }
        }
        return null;
    }
}
