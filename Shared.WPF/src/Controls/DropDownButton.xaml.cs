/*
 * A split button: the left part runs a command, and a toggle opens a context menu placed under the
 * control. Opening and closing the menu keep the toggle in step with it, and each change is
 * reported through IsCheckedState. SetDropDownMenu builds the menu's items. A click on any of them
 * is raised again as the bubbling OnClickMenu routed event, so a handler can be attached on the
 * button or on any element above it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Shared.WPF.Controls;
/// <summary>
/// Interaction logic for DropDownButton.xaml
/// </summary>
public partial class DropDownButton : UserControl, INotifyPropertyChanged
{
    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    private void RaisePropertyChanged(string propertyName)
    {
        // Does nothing when no handler is attached.
        if(PropertyChanged != null)
        {
            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public DropDownButton()
    {
        InitializeComponent();
        // Bindings that give no source, in this control's markup or set on it from outside,
        // resolve against the control itself.
        DataContext = this;
        
    }


    [Bindable(true)]
    [Localizability(LocalizationCategory.NeverLocalize)]
    public System.Windows.Input.ICommand? Command
    {
        // Only passes through to the inner button, so the value is stored on buttonA, not on this
        // control.
        get => buttonA.Command;
        set => buttonA.Command = value;
    }

    [Bindable(true)]
    [Localizability(LocalizationCategory.NeverLocalize)]
    public object? CommandParameter
    {
        get => buttonA.CommandParameter;
        set => buttonA.CommandParameter = value;
    }


    public ImageSource ToImageSource(Icon icon)
    {
        // Int32Rect.Empty converts the whole icon at its own size. The Icon stays with the caller.
        return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
            icon.Handle,
            System.Windows.Int32Rect.Empty,
            BitmapSizeOptions.FromEmptyOptions());
    }

    public ImageSource? Icon {
        get{
            return this.imageIcon.Source;
        }
        set{
            this.imageIcon.Source = value;
        }
    }

    public string? Title
    {
        get
        {
            return this.textBlockTitle.Text;
        }
        set
        {
            this.textBlockTitle.Text = value;
        }
    }

    public ContextMenu? DropDownMenu
    {
        get
        {
            return this.contextMenu;
        }
        set
        {
            // The new menu gets the open and close handlers the XAML menu has, so the toggle
            // follows it; SetDropDownMenu and the toggle fill and open the new one.
            this.contextMenu = value;
            if (value != null)
            {
                value.Opened += cm_Opened;
                value.Closed += cm_Closed;
            }
        }
    }

    /// <summary>
    /// Builds every item before clearing the menu and then adds them. An empty array leaves the
    /// menu empty. A clicked item runs its command and also raises OnClickMenu. The returned array
    /// lets the caller reach the new items.
    /// </summary>
    public MenuItem[] SetDropDownMenu(ToolbarItem[] items)
    {
        List<MenuItem> menuItems = new();
        foreach (ToolbarItem item in items)
        {
            MenuItem m = new();
            m.Header = item.Title;
            m.ToolTip = item.Tooltip;
            m.Command = item.Command;
            m.CommandParameter = item.CommandParameter;
            m.Tag = item.Tag;
            m.Click += MenuItem_Click;
            menuItems.Add(m);
        }

        contextMenu.Items.Clear();
        foreach (MenuItem item in menuItems)
        {
            contextMenu.Items.Add(item);
        }
        return menuItems.ToArray();
    } 

    public bool? IsCheckedState
    {
        get
        {
            // Read-only. Listeners learn of changes only through the PropertyChanged calls in the
            // menu and toggle handlers.
            return this.Tb.IsChecked;
        }
    }

    private void cm_Closed(object sender, RoutedEventArgs e)
    {
        this.Tb.IsChecked = false;
        RaisePropertyChanged("IsCheckedState");
    }

    private void cm_Opened(object sender, RoutedEventArgs e)
    {
        this.Tb.IsChecked = true;
        RaisePropertyChanged("IsCheckedState");
    }

    private void Tb_Checked(object sender, RoutedEventArgs e)
    {
        // Without a menu, nothing opens and the toggle stays checked.
        if (DropDownMenu == null)
        {
            return;
        }
        DropDownMenu.PlacementTarget = this.Gd;
        DropDownMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        DropDownMenu.IsOpen = true;
        // Makes the open menu as wide as the whole control.
        DropDownMenu.Width = Root.ActualWidth;
        RaisePropertyChanged("IsCheckedState");
    }

    private void Tb_Unchecked(object sender, RoutedEventArgs e)
    {
        this.Tb.IsChecked = false;
        RaisePropertyChanged("IsCheckedState");
    }

    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
        // The source is the clicked element, so a handler can read the item's Tag from it.
        this.RaiseEvent(new RoutedEventArgs(OnClickMenuEvent, e.OriginalSource));
    }

    public static readonly RoutedEvent OnClickMenuEvent =
        EventManager.RegisterRoutedEvent(
                "OnClickMenu", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(DropDownButton));

    // Provide CLR accessors for the event
    public event RoutedEventHandler OnClick
    {
        // The CLR name OnClick stands for the event registered as OnClickMenu.
        add { AddHandler(OnClickMenuEvent, value); }
        remove { RemoveHandler(OnClickMenuEvent, value); }
    }
}
