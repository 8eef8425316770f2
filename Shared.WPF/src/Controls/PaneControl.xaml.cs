/*
 * Builds a user control whose main grid holds up to five panes (upper, middle left, center and
 * right, and lower) separated by grid splitters, together with a toolbar and a status bar. Setting
 * PaneStyle shows or hides those panes and writes 0 into the row and column sizes of the areas it
 * removes. The four splitter position properties read and write those rows and columns, and
 * WindowProperties bundles them into a model. The SetToolbar overloads fill a WPF ToolBar with
 * simple image and text buttons. The SetToolbarEx overloads lay out fixed-size buttons in a
 * separate grid, with group titles and dividers, and each family swaps which toolbar host is
 * visible. Every generated button sends its Click through one handler to the public ToolbarClick
 * delegate.
 */
using Shared.WPF.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Shared.WPF.Controls

{
    /// <summary>
    /// Interaction logic for PaneControl.xaml
    /// </summary>
    public partial class PaneControl : UserControl

    {
        //
        // Height of standard toolbar button
        //
        readonly int ToolBar_ButtonHeight = 72;
        /// <summary>
        /// Fixed width of each button built by the SetToolbarEx overloads; the height constant
        /// above sets their height and, plus 8, the height of the group dividers.
        /// </summary>
        readonly int ToolBar_ButtonWidth = 48;
        /// <summary>
        /// Side length of the square Viewbox that holds each SetToolbarEx icon, and also the fixed
        /// height of the caption under it, so that captions line up across buttons.
        /// </summary>
        readonly int ToolBar_ImageWidth = 32;
        /// <summary>
        /// Icon height used only by the plain SetToolbar overloads. It is set through
        /// ToolbarButtonHeight and read only while buttons are being built, so changing it does not
        /// resize buttons already shown.
        /// </summary>
        int _toolbarButtonHeight = 32;

        /// <summary>
        /// Holds the first middle column's ActualWidth at construction time, before any layout pass
        /// has run, so it starts at 0.
        /// </summary>
        private double? widthLeft;

        /// <summary>
        /// Callback for toolbar click handler 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ToolbarClickEvent(object sender, RoutedEventArgs e);

        /// <summary>
        /// Toolbar click handler
        /// </summary>
        public ToolbarClickEvent ToolbarClick;

        /// <summary>
        /// InitializeComponent must run first because it creates the named grids that the rest of
        /// the constructor touches. The initial style then hides the upper and middle-left panes
        /// and zeroes their sizes.
        /// </summary>
        public PaneControl()
        {
            InitializeComponent();
            PaneStyle = PaneStyle.Middle2Lower1;
            // Subscribes to the Width dependency property of the first middle column through a
            // property descriptor, so any change to that property calls WidthChanged.
            System.ComponentModel.DependencyPropertyDescriptor desc = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ColumnDefinition.WidthProperty, typeof(ColumnDefinition));
            desc.AddValueChanged(gridMiddlePane.ColumnDefinitions[0], WidthChanged);
            widthLeft = gridMiddlePane.ColumnDefinitions[0].ActualWidth;
        }

        private void WidthChanged(object? sender, EventArgs e)
        {

        }

        /// <summary>
        /// Window properties.
        /// </summary>
        public WindowPropertyModel WindowProperties {
            // Builds a new snapshot on every read, so later splitter drags do not alter a model
            // already returned. Height and Width are the control's assigned values, which are NaN
            // when never set. The four splitter values come from ActualWidth or ActualHeight and
            // are 0 before the first layout pass.
            get {
                return new WindowPropertyModel
                {
                    Height = Height,
                    Width = Width,
                    MiddleLeftVerticalSplitterPos = MiddleLeftVerticalSplitterPos,
                    MiddleRightVerticalSplitterPos = MiddleRightVerticalSplitterPos,
                    UpperHorizontalSplitterPos = UpperHorizontalSplitterPos,
                    LowerHorizontalSplitterPos = LowerHorizontalSplitterPos
                };
                }
        }

        /// <summary>
        /// Backing field that lets the getter report the last style applied. The visible state
        /// itself lives only in the named elements' Visibility and in the row and column sizes.
        /// </summary>
        PaneStyle _PaneStyle;
        /// <summary>
        /// Sets the visible parts of the pane
        /// </summary>
        public PaneStyle PaneStyle
        {
            // Applies a style by setting the Visibility of each affected pane and splitter and
            // writing 0 into the sizes of removed areas. It never restores a size, so switching
            // from Middle2Lower1 to Middle3Lower1 shows the left pane with column 0 still 0 wide
            // until MiddleLeftVerticalSplitterPos is set again.
            set
            {
                _PaneStyle = value;
                switch (value)
                {
                    // A style with no case of its own leaves every visibility and size from the
                    // previous style exactly as it was.
                    default:                // all panes
                        break;
                    // Removes only the upper row and its splitter, and zeroes the upper row
                    // height.
                    case PaneStyle.Middle3Lower1:
                        gridUpperPane.Visibility = Visibility.Collapsed;
                        gridSplitterUpperHorz.Visibility = Visibility.Collapsed;
                        UpperHorizontalSplitterPos = 0;
                        gridMiddleLeftPane.Visibility = Visibility.Visible;
                        gridMiddleCenterPane.Visibility = Visibility.Visible;
                        gridMiddleRightPane.Visibility = Visibility.Visible;
                        gridLowerPane.Visibility = Visibility.Visible;
                        gridSplitterMiddleLeftVert.Visibility = Visibility.Visible;
                        gridSplitterMiddleRightVert.Visibility = Visibility.Visible;
                        gridSplitterLowerHorz.Visibility = Visibility.Visible;
                        break;
                    // The constructor's default style: like Middle3Lower1, but it also removes the
                    // middle-left pane and its splitter and zeroes column 0.
                    case PaneStyle.Middle2Lower1:
                        gridUpperPane.Visibility = Visibility.Collapsed;
                        gridMiddleLeftPane.Visibility = Visibility.Collapsed;
                        gridSplitterUpperHorz.Visibility = Visibility.Collapsed;
                        gridSplitterMiddleLeftVert.Visibility = Visibility.Collapsed;
                        UpperHorizontalSplitterPos = 0;
                        MiddleLeftVerticalSplitterPos = 0;
                        gridMiddleCenterPane.Visibility = Visibility.Visible;
                        gridMiddleRightPane.Visibility = Visibility.Visible;
                        gridLowerPane.Visibility = Visibility.Visible;
                        gridSplitterMiddleRightVert.Visibility = Visibility.Visible;
                        gridSplitterLowerHorz.Visibility = Visibility.Visible;
                        break;
                    case PaneStyle.Middle2:
                        // The first removal shifts later columns down by one, so the second call
                        // removes what was column 4. The middle grid is then left with three
                        // columns, and the splitter position properties index that smaller set
                        // from here on; setting Middle2 again removes nothing more.
                        if (gridMiddlePane.ColumnDefinitions.Count == 5)
                        {
                            gridMiddlePane.ColumnDefinitions.RemoveAt(2);
                            gridMiddlePane.ColumnDefinitions.RemoveAt(3);
                        }

                        // These use Hidden rather than Collapsed, and in WPF a Hidden element
                        // still takes its space in layout while not being drawn.
                        gridUpperPane.Visibility = Visibility.Hidden;
                        gridMiddleCenterPane.Visibility = Visibility.Hidden;
                        gridLowerPane.Visibility = Visibility.Hidden;
                        gridSplitterUpperHorz.Visibility = Visibility.Hidden;
                        gridSplitterMiddleRightVert.Visibility = Visibility.Hidden;
                        gridSplitterLowerHorz.Visibility = Visibility.Hidden;
                        UpperHorizontalSplitterPos = 0;
                        MiddleLeftVerticalSplitterPos = 0;
                        gridSplitterMiddleLeftVert.Visibility = Visibility.Visible;
                        gridMiddleLeftPane.Visibility = Visibility.Visible;
                        gridMiddleCenterPane.Visibility = Visibility.Visible;
                        // Asks for new arrange and measure passes on the middle grid, because its
                        // column collection may just have changed.
                        gridMiddlePane.InvalidateArrange();
                        gridMiddlePane.InvalidateMeasure();
                        break;
                    // Keeps only the right middle pane and the lower pane visible. It zeroes the
                    // upper row and columns 0 and 2 of the middle grid.
                    case PaneStyle.Middel1Lower1:
                        gridUpperPane.Visibility = Visibility.Collapsed;
                        gridMiddleLeftPane.Visibility = Visibility.Collapsed;
                        gridMiddleCenterPane.Visibility = Visibility.Collapsed;
                        gridSplitterUpperHorz.Visibility = Visibility.Collapsed;
                        gridSplitterMiddleLeftVert.Visibility = Visibility.Collapsed;
                        gridSplitterMiddleRightVert.Visibility = Visibility.Collapsed;
                        UpperHorizontalSplitterPos = 0;
                        MiddleLeftVerticalSplitterPos = 0;
                        MiddleRightVerticalSplitterPos = 0;
                        gridMiddleRightPane.Visibility = Visibility.Visible;
                        gridLowerPane.Visibility = Visibility.Visible;
                        gridSplitterLowerHorz.Visibility = Visibility.Visible;
                        break;
                }
            }
            get { return _PaneStyle; }
        }

        /// <summary>
        /// These getters return the live named grids, so callers place content directly into them;
        /// their visibility follows PaneStyle.
        /// </summary>
        public Grid MiddleLeftPane
        {
            get { return gridMiddleLeftPane; }
        }

        public Grid MiddleCenterPane
        {
            get { return gridMiddleCenterPane; }
        }

        public Grid MiddleRightPane
        {
            get { return gridMiddleRightPane; }
        }

        public Grid UpperPane
        {
            get { return gridUpperPane; }
        }

        public Grid LowerPane
        {
            get { return gridLowerPane; }
        }

        /// <summary>
        /// This is the ToolBar filled by the SetToolbar overloads; SetToolbarEx hides it and uses
        /// gridToolbar instead.
        /// </summary>
        public ToolBar Toolbar
        {
            get { return toolBar; }
        }

        public int ToolbarButtonHeight
        {
            set { _toolbarButtonHeight = value; }
        }

        public System.Windows.Controls.Primitives.StatusBar StatusBar
        {
            get { return statusBar; }
        }

        /// <summary>
        /// Reads the column's rendered width but writes a fixed pixel width, so a star or auto
        /// column becomes fixed after the first write. For example, writing 0 shrinks the column to
        /// nothing.
        /// </summary>
        public double MiddleLeftVerticalSplitterPos
        {
            get { return gridMiddlePane.ColumnDefinitions[0].ActualWidth; }
            set { gridMiddlePane.ColumnDefinitions[0].Width = new GridLength(value); }
        }

        /// <summary>
        /// Uses the same split between reading the rendered size and writing a pixel size, on
        /// column 2 of the middle grid.
        /// </summary>
        public double MiddleRightVerticalSplitterPos
        {
            get { return gridMiddlePane.ColumnDefinitions[2].ActualWidth; }
            set { gridMiddlePane.ColumnDefinitions[2].Width = new GridLength(value); }
        }

        /// <summary>
        /// Row 1 of the main grid, which the styles zero when they hide the upper pane. Rows are
        /// addressed by fixed index, so the XAML row order has to stay as it is.
        /// </summary>
        public double UpperHorizontalSplitterPos
        {
            get { return gridMain.RowDefinitions[1].ActualHeight; }
            set { gridMain.RowDefinitions[1].Height = new GridLength(value); }
        }

        /// <summary>
        /// Row 3, read and written the same way. No style zeroes this row; Middle2 hides the lower
        /// pane without resizing it.
        /// </summary>
        public double LowerHorizontalSplitterPos
        {
            get { return gridMain.RowDefinitions[3].ActualHeight; }
            set { gridMain.RowDefinitions[3].Height = new GridLength(value); }
        }

        /// <summary>
        /// Sets the toolbar contents.
        /// </summary>
        /// <param name="toolbarGroups"></param>
        public void SetToolbar(ToolbarGroup[] toolbarGroups)
        {
            // Switches to the ToolBar host and clears its items first, so each call replaces the
            // whole toolbar.
            gridToolbar.Visibility = Visibility.Hidden;
            toolBar.Visibility = Visibility.Visible;
            toolBar.Items.Clear();
            foreach (var toolbarGroup in toolbarGroups)
            {
                // Each group becomes one vertical StackPanel, so its buttons stack top to bottom
                // inside a single ToolBar item; an empty group still adds an empty panel.
                var tbg = new StackPanel();
                tbg.Orientation = Orientation.Vertical;
                foreach (var tbi in toolbarGroup.Items)
                {
                    var sp = new StackPanel();
                    var but = new Button();
                    var vb = new Viewbox();
                    var tb = new TextBlock();
                    var im = new Image();
                    // Loads the bitmap from the item's Image URI and sizes the icon by
                    // _toolbarButtonHeight, with the title centred beneath it.
                    im.Source = new BitmapImage(tbi.Image);
                    im.Height = _toolbarButtonHeight;
                    im.HorizontalAlignment = HorizontalAlignment.Center;
                    vb.Child = im;
                    tb.Text = tbi.Title;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    sp.Orientation = Orientation.Vertical;
                    sp.Children.Add(vb);
                    sp.Children.Add(tb);
                    but.Content = sp;
                    // Tag and CommandParameter both carry the item, so a ToolbarClick handler can
                    // read it from the sending button's Tag and a command receives it as its
                    // parameter.
                    but.Tag = tbi;
                    but.ToolTip = tbi.Tooltip;
                    but.Background = Brushes.Transparent;
                    // Without a Command the button only raises Click. With one, WPF runs the
                    // command after Click and disables the button while CanExecute returns false.
                    if (tbi.Command != null)
                    {
                        but.Command = tbi.Command;
                        but.CommandParameter = tbi;
                    }
                    but.Click += ToolbarButton_Click;
                    tbg.Children.Add(but);
                }
                toolBar.Items.Add(tbg);
            }
        }

        /// <summary>
        /// Sets a toolbar with 32*32 images
        /// </summary>
        /// <param name="toolbarGroups"></param>
        public void SetToolbarEx(ToolbarGroup[] toolbarGroups)
        {
            // Next free grid column. Each divider and each button takes one column, and each group
            // title spans the columns of its group's buttons.
            int ColumnCount = 0;
            // Becomes true after the first group, so dividers appear only between groups, never
            // before the first or after the last.
            bool flag = false;

            borderToolbar.Visibility = Visibility.Visible;
            gridToolbar.Visibility = Visibility.Visible;
            toolBar.Visibility = Visibility.Hidden;
            gridToolbar.Children.Clear();
            gridToolbar.ColumnDefinitions.Clear();
            gridToolbar.RowDefinitions.Clear();
            // Two auto-height rows: buttons sit in row 0, the default row since their row is never
            // set, and group titles sit in row 1 under their buttons.
            RowDefinition rd1 = new RowDefinition();
            rd1.Height = new GridLength(0, GridUnitType.Auto);
            gridToolbar.RowDefinitions.Add(rd1);
            rd1 = new RowDefinition();
            rd1.Height = new GridLength(0, GridUnitType.Auto);
            gridToolbar.RowDefinitions.Add(rd1);
            foreach (var tbg in toolbarGroups)
            {
                if (flag)
                {
                    //
                    // Insert a divider line
                    //
                    Grid gr = new Grid();
                    gr.Background = Brushes.LightGray;
                    // The divider spans both rows and is 8 units taller than a button, 80 with the
                    // 72-unit button height.
                    gr.Height = ToolBar_ButtonHeight + 8;
                    gr.Width = 1;
                    ColumnDefinition cd = new ColumnDefinition();
                    cd.Width = new GridLength(0, GridUnitType.Auto);
                    gridToolbar.ColumnDefinitions.Add(cd);
                    Grid.SetColumn(gr, ColumnCount);
                    Grid.SetRow(gr, 0);
                    Grid.SetRowSpan(gr, 2);
                    gridToolbar.Children.Add(gr);
                    ColumnCount++;
                }
                TextBlock tb = new TextBlock();
                tb.Text = tbg.Title;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                // For example, groups of 2 and 3 items put buttons in columns 0 and 1, a divider
                // in column 2 and buttons in columns 3 to 5, with the second title at column 3
                // spanning 3.
                Grid.SetColumn(tb, ColumnCount);
                Grid.SetColumnSpan(tb, tbg.Items.Length);
                Grid.SetRow(tb, 1);
                tb.Margin = new Thickness(0, 0, 0, 2);
                gridToolbar.Children.Add(tb);
                foreach (var tbi in tbg.Items)
                {
                    var sp = new StackPanel();
                    var but = new Button();
                    var vb = new Viewbox();
                    var block = new TextBlock();
                    var image = new Image();
                    image.Source = new BitmapImage(tbi.Image);
                    image.HorizontalAlignment = HorizontalAlignment.Center;
                    vb.Child = image;
                    // The Viewbox scales the bitmap uniformly to fit a 32 by 32 box, whatever its
                    // pixel size, keeping its aspect ratio.
                    vb.Width = ToolBar_ImageWidth;
                    vb.Height = ToolBar_ImageWidth;
                    vb.Margin = new Thickness(0);
                    vb.VerticalAlignment = VerticalAlignment.Top;
                    block.Text = tbi.Title;
                    block.HorizontalAlignment = HorizontalAlignment.Center;
                    block.VerticalAlignment = VerticalAlignment.Top;
                    block.Margin = new Thickness(0);
                    block.TextWrapping = TextWrapping.Wrap;
                    block.Background = Brushes.Transparent;
                    block.Height = ToolBar_ImageWidth;
                    sp.Orientation = Orientation.Vertical;
                    sp.VerticalAlignment = VerticalAlignment.Top;
                    sp.Margin = new Thickness(0);
                    sp.Children.Add(vb);
                    sp.Children.Add(block);
                    but.Content = sp;
                    but.Tag = tbi;
                    but.ToolTip = tbi.Tooltip;
                    but.Background = Brushes.Transparent;
                    but.Height = ToolBar_ButtonHeight;
                    but.Width = ToolBar_ButtonWidth;
                    but.HorizontalAlignment = HorizontalAlignment.Left;
                    but.VerticalAlignment = VerticalAlignment.Top;
                    but.BorderThickness = new Thickness(0);
                    but.BorderBrush = Brushes.Transparent;
                    // Looks up the theme's ToolbarButton style for every button. If the key is
                    // absent, the as cast yields null and the default button style applies.
                    but.Style = GetTheme.LoadedResourceDictionary["ToolbarButton"] as Style;
                    if (tbi.Command != null)
                    {
                        but.Command = tbi.Command;
                        but.CommandParameter = tbi;
                    }
                    but.Click += ToolbarButton_Click;
                    // Each button gets its own auto-width column, so ColumnCount has to advance in
                    // step with these additions for Grid.SetColumn to point at the right column.
                    ColumnDefinition cd = new ColumnDefinition();
                    cd.Width = new GridLength(0, GridUnitType.Auto);
                    gridToolbar.ColumnDefinitions.Add(cd);
                    Grid.SetColumn(but, ColumnCount);
                    gridToolbar.Children.Add(but);
                    ColumnCount++;
                }
                flag = true;
            }
        }

        /// <summary>
        /// Buttons from both toolbar hosts route their Click here. The clicked button is passed on
        /// as the sender, and nothing happens while no delegate is assigned.
        /// </summary>
        private void ToolbarButton_Click(object sender, RoutedEventArgs e)
        {
            if (ToolbarClick != null)
            {
                ToolbarClick?.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Sets the toolbar contents.
        /// </summary>
        /// <param name="toolbarGroups"></param>
        public void SetToolbar(List<ToolbarGroup> toolbarGroups)
        {
            // Copies the list into an array and calls the array overload, so both overloads behave
            // the same.
            SetToolbar(toolbarGroups.ToArray());
        }

        /// <param name="toolbarItems"></param>
        public void SetToolbar(ToolbarItem[] toolbarItems)
        {
            // Flat variant: each item becomes one button added directly to the ToolBar, with no
            // group panels. It hides borderToolbar rather than gridToolbar.
            borderToolbar.Visibility = Visibility.Hidden;
            toolBar.Visibility = Visibility.Visible;
            toolBar.Items.Clear();
            foreach (var item in toolbarItems) {
                var sp = new StackPanel();
                var but = new Button();
                var vb = new Viewbox();
                var tb = new TextBlock();
                var im = new Image();
                im.Source = new BitmapImage(item.Image);
                im.Height = _toolbarButtonHeight;
                im.HorizontalAlignment = HorizontalAlignment.Center;
                vb.Child = im;
                tb.Text = item.Title;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                sp.Orientation = Orientation.Vertical;
                sp.Children.Add(vb);
                sp.Children.Add(tb);
                but.Content = sp;
                but.Tag = item;
                but.ToolTip = item.Tooltip;
                but.Background = Brushes.Transparent;
                if (item.Command != null)
                {
                    but.Command = item.Command;
                    but.CommandParameter = item;
                }
                but.Click += ToolbarButton_Click;
                toolBar.Items.Add(but);
            }
        }

        /// <param name="toolbarItems"></param>
        public void SetToolbarEx(ToolbarItem[] toolbarItems)
        {
            // Single-row form of the grouped grid layout, with no titles or dividers and one
            // auto-width column per button. Only children and columns are cleared, so row
            // definitions left by a grouped call remain, and every button sits in row 0.
            int ColumnCount = 0;

            borderToolbar.Visibility = Visibility.Visible;
            gridToolbar.Visibility = Visibility.Visible;
            toolBar.Visibility = Visibility.Hidden;
            gridToolbar.Children.Clear();
            gridToolbar.ColumnDefinitions.Clear();
            foreach (var item in toolbarItems)
            {
                var sp = new StackPanel();
                var but = new Button();
                var vb = new Viewbox();
                var block = new TextBlock();
                var image = new Image();
                image.Source = new BitmapImage(item.Image);
                image.HorizontalAlignment = HorizontalAlignment.Center;
                vb.Child = image;
                vb.Width = ToolBar_ImageWidth;
                vb.Height = ToolBar_ImageWidth;
                vb.Margin = new Thickness(0);
                vb.VerticalAlignment = VerticalAlignment.Top;
                block.Text = item.Title;
                block.HorizontalAlignment = HorizontalAlignment.Center;
                block.VerticalAlignment = VerticalAlignment.Top;
                block.Margin = new Thickness(0);
                block.TextWrapping = TextWrapping.Wrap;
                block.Background = Brushes.Transparent;
                block.Height = ToolBar_ImageWidth;
                sp.Orientation = Orientation.Vertical;
                sp.VerticalAlignment = VerticalAlignment.Top;
                sp.Margin = new Thickness(0);
                sp.Children.Add(vb);
                sp.Children.Add(block);
                but.Content = sp;
                but.Tag = item;
                but.ToolTip = item.Tooltip;
                but.Background = Brushes.Transparent;
                but.Height = ToolBar_ButtonHeight;
                but.Width = ToolBar_ButtonWidth;
                but.HorizontalAlignment = HorizontalAlignment.Left;
                but.VerticalAlignment = VerticalAlignment.Top;
                but.BorderThickness = new Thickness(0);
                but.BorderBrush = Brushes.Transparent;
                but.Style = GetTheme.LoadedResourceDictionary["ToolbarButton"] as Style;
                if (item.Command != null)
                {
                    but.Command = item.Command;
                    but.CommandParameter = item;
                }
                but.Click += ToolbarButton_Click;
                ColumnDefinition cd = new ColumnDefinition();
                cd.Width = new GridLength(0, GridUnitType.Auto);
                gridToolbar.ColumnDefinitions.Add(cd);
                Grid.SetColumn(but, ColumnCount);
                gridToolbar.Children.Add(but);
                ColumnCount++;
            }
        }

        /// <summary>
        /// Sets the toolbar contents.
        /// </summary>
        /// <param name="items"></param>
        public void SetToolbar(List<ToolbarItem> items)
        {
            // Copies the list into an array and calls the flat array overload.
            SetToolbar(items.ToArray());
        }

        /// <param name="items"></param>
        public void SetToolbarEx(List<ToolbarItem> items)
        {
            // Copies the list into an array and calls the flat grid overload, which gives the same
            // single-row result.
            SetToolbarEx(items.ToArray());
        }

        private void gridMiddlePane_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
