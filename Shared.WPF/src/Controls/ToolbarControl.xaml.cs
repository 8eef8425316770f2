/*
 * Hosts a toolbar whose buttons are built by a ToolbarHelper. The constructor hands the helper the
 * toolbar and grid from the markup. The dependency properties ToolbarType, ToolbarGroup and
 * ToolbarItem pass each new value to the helper through static change callbacks, which cast the
 * sender back to this control. A handled button click is raised again as the tunneling ClickEvent,
 * which callers subscribe to through ToolbarClick, and Buttons exposes the helper's list of
 * created buttons.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Shared.WPF.Controls
{
    public partial class ToolbarControl : UserControl, INotifyPropertyChanged
    {
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public event RoutedEventHandler ToolbarClick { add { base.AddHandler(ClickEvent, value); } remove { base.RemoveHandler(ClickEvent, value); } }
        public static RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("ClickEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(ToolbarControl));

        /// <summary>
        /// Defaults to Flat, and the change callback runs only when the value actually changes, so
        /// the default value itself never reaches the helper through this property.
        /// </summary>
        public static readonly DependencyProperty ToolbarTypeProperty =
            DependencyProperty.Register("ToolbarType",
            typeof(ToolbarStyle),
            typeof(ToolbarControl),
            new PropertyMetadata(ToolbarStyle.Flat, ToolbarTypePropertyChanged));

        public ToolbarStyle ToolbarType
        {
            get { return (ToolbarStyle)GetValue(ToolbarTypeProperty); }
            set { SetValue(ToolbarTypeProperty, value); }
        }

        private void ToolbarTypePropertyChanged(ToolbarStyle style)
        {
            toolbarHelper.ToolbarType = style;
        }

        /// <summary>
        /// PropertyMetadata needs a static callback; d is the ToolbarControl the value was set on,
        /// because the property is registered with this control as owner.
        /// </summary>
        private static void ToolbarTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToolbarControl)d).ToolbarTypePropertyChanged((ToolbarStyle)e.NewValue);
        }

        public static readonly DependencyProperty ToolbarGroupProperty =
            DependencyProperty.Register("ToolbarGroup",
            typeof(ToolbarGroup[]),
            typeof(ToolbarControl),
            new PropertyMetadata(null, ToolbarGroupPropertyChanged));

        /// <summary>
        /// Assigning the same array instance again does not fire the callback, so changing elements
        /// in place does not rebuild the toolbar; assign a new array to rebuild it.
        /// </summary>
        public ToolbarGroup[] ToolbarGroup
        {
            get { return (ToolbarGroup[])GetValue(ToolbarGroupProperty); }
            set { SetValue(ToolbarGroupProperty, value); }
        }

        private void ToolbarGroupPropertyChanged(ToolbarGroup[] group)
        {
            toolbarHelper.SetToolbarEx(group);
        }

        private static void ToolbarGroupPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToolbarControl)d).ToolbarGroupPropertyChanged((ToolbarGroup[])e.NewValue);
        }

        public static readonly DependencyProperty ToolbarItemProperty =
            DependencyProperty.Register("ToolbarItem",
            typeof(ToolbarItem[]),
            typeof(ToolbarControl),
            new PropertyMetadata(null, ToolbarItemPropertyChanged));

        public ToolbarItem[] ToolbarItem
        {
            get { return (ToolbarItem[])GetValue(ToolbarItemProperty); }
            set { SetValue(ToolbarItemProperty, value); }
        }

        private void ToolbarItemPropertyChanged(ToolbarItem[] items)
        {
            toolbarHelper.SetToolbarEx(items);
        }

        private static void ToolbarItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToolbarControl)d).ToolbarItemPropertyChanged((ToolbarItem[])e.NewValue);
        }

        private ToolbarHelper toolbarHelper = new ToolbarHelper();

        public ToolbarControl()
        {
            InitializeComponent();
            // Sets Flat directly to match the property default, because the ToolbarType callback
            // does not fire for a value that was never changed.
            toolbarHelper.ToolbarType = ToolbarStyle.Flat;
            toolbarHelper.BaseToolbar = toolBar;
            toolbarHelper.BaseGrid = gridToolbar;
        }

        public List<object> Buttons
        {
            get { return toolbarHelper.Buttons; }
        }

        /// <summary>
        /// Ignores the sender and arguments of the original click and raises a new ClickEvent from
        /// this control, so handlers see the control as the source, not the clicked button.
        /// </summary>
        private void ToolbarButton_Click(object sender, RoutedEventArgs e)
        {
            base.RaiseEvent(new RoutedEventArgs(ToolbarControl.ClickEvent));
        }
    }
}
