/*
 * Builds toolbar buttons at runtime from ToolbarGroup or ToolbarItem arrays. The SetToolbar
 * overloads put them into a WPF ToolBar, and the SetToolbarEx overloads lay them out as columns of
 * a Grid. Each build shows its own host and collapses the other one if it is set. Button sizes
 * come from Height and Width, which Initialize picks from the current ToolbarStyle and which also
 * drive GroupHeight and the image sizes. Every build clears its host and the shared button list,
 * then creates one control per entry and wires it to a single handler that re-raises the public
 * Click event. Assign BaseToolbar or BaseGrid, through a constructor or the properties, before
 * calling the matching build method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Shared.WPF.Controls
{
   /// <summary>
   /// Only Height, Width and ToolbarType raise PropertyChanged. GroupHeight, ImageWidth and
   /// ImageHeight are computed on read and send no notification of their own.
   /// </summary>
   public class ToolbarHelper : INotifyPropertyChanged
   {
      public event PropertyChangedEventHandler ? PropertyChanged;
      /// <summary>
      /// CallerMemberName fills in the calling member, so the Height setter raises "Height" and the
      /// ToolbarType setter raises "ToolbarType".
      /// </summary>
      private void RaisePropertyChanged([CallerMemberName] string ? propertyName = null)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      /// <summary>
      /// SetToolbarEx builds into BaseGrid and throws ArgumentException if it is null. SetToolbar
      /// does the same for BaseToolbar.
      /// </summary>
      public Grid ? BaseGrid { get; set; }
      public ToolBar ? BaseToolbar { get; set; }

      private double _Height;
      private double _Width;

      /// <summary>
      /// Resets Width and Height to the defaults for the current style: 150 wide by 40 high for
      /// FlatToolbar, 48 by 68 otherwise. Any size assigned earlier is overwritten, so a custom
      /// size must be set after ToolbarType.
      /// </summary>
      private void Initialize()
      {
         if (ToolbarType == ToolbarStyle.FlatToolbar)
         {
            Width = _FlatToolBar_ButtonWidth;
            Height = _FlatToolBar_ButtonHeight;
         }
         else
         {
            Width = _Ribbon_ButtonWidth;
            Height = _Ribbon_ButtonHeight;
         }
      }

      /// <summary>
      /// Field initializers run before constructor bodies, so these values are already in place
      /// when the constructors call Initialize.
      /// </summary>
      readonly int _Ribbon_ButtonHeight = 68;
      readonly int _Ribbon_ButtonWidth = 48;
      readonly int _FlatToolBar_ButtonHeight = 40;
      readonly int _FlatToolBar_ButtonWidth = 150;

      /// <summary>
      /// Backs Buttons. It holds both Button and DropDownButton instances, hence the element type
      /// object, and every build clears and refills it.
      /// </summary>
      List<object> listMenuButton = new List<object>();
      /// <summary>
      /// Starting with Ribbon means a new instance begins at 48 wide by 68 high.
      /// </summary>
      private ToolbarStyle _toolbarType = ToolbarStyle.Ribbon;

      /// <summary>
      /// Used only as the image height in the ToolBar builds. The grid builds size images through
      /// ImageWidth and ImageHeight instead.
      /// </summary>
      private int _toolbarButtonHeight = 32;
      /// <summary>
      /// No host is set here, so BaseGrid or BaseToolbar must be assigned before any build call.
      /// </summary>
      public ToolbarHelper()
      {
         Initialize();
      }

      /// <summary>
      /// Targets the grid layout and clears the toolbar host, so only SetToolbarEx can succeed
      /// until BaseToolbar is set.
      /// </summary>
      public ToolbarHelper(Grid grid)
      {
         Initialize();
         BaseGrid = grid;
         BaseToolbar = null;
      }

      /// <summary>
      /// Targets the ToolBar layout and clears the grid host, so only SetToolbar can succeed until
      /// BaseGrid is set.
      /// </summary>
      public ToolbarHelper(ToolBar toolbar)
      {
         Initialize();
         BaseGrid = null;
         BaseToolbar = toolbar;
      }

      /// <summary>
      /// Button height in the ribbon grid layouts, 24 units taller than Height. With the ribbon
      /// default of 68 this gives 92.
      /// </summary>
      public double GroupHeight
      {
         get { return Height + 24; }
      }

      public double Height
      {
         get { return _Height; }
         set
         {
            if (_Height != value)
            {
               _Height = value;
               RaisePropertyChanged();
            }
         }
      }
      /// <summary>
      /// Half of Height, so ribbon images get 34 by 34 and flat images 20 by 20. Width is derived
      /// from Height too, which keeps the picture box square.
      /// </summary>
      public double ImageWidth
      {
         get { return Height * (1 / 2d); }
      }
      public double ImageHeight
      {
         get { return Height * (1 / 2d); }
      }
      public double Width
      {
         get { return _Width; }
         set
         {
            if (_Width != value)
            {
               _Width = value;
               RaisePropertyChanged();
            }
         }
      }

      /// <summary>
      /// Initialize runs before the ToolbarType notification, so listeners first see the Width and
      /// Height changes. Switching style also discards any custom size.
      /// </summary>
      public ToolbarStyle ToolbarType
      {
         get { return _toolbarType; }
         set
         {
            if (value != _toolbarType)
            {
               _toolbarType = value;
               Initialize();
               RaisePropertyChanged();
            }
         }
      }

      /// <summary>
      /// Returns the live list, not a copy, and the next build replaces its contents.
      /// </summary>
      public List<object> Buttons
      {
         get { return listMenuButton; }
      }

      /// <summary>
      /// Write-only. It affects only buttons built after it is set.
      /// </summary>
      public int ToolbarButtonHeight
      {
         set { _toolbarButtonHeight = value; }
      }

      /// <summary>
      /// The sender is the clicked Button or MenuItem. A button's Tag holds its ToolbarItem, or
      /// that item's own Tag when the item has a Command.
      /// </summary>
      public event EventHandler ? Click;
      /// <summary>
      /// Command-bound buttons also pass through here, so both the command and Click subscribers
      /// run.
      /// </summary>
      private void ToolbarButton_Click(object sender, RoutedEventArgs e)
      {
         if (Click != null)
            Click(sender, e);
      }

      /// <summary>
      /// Each group becomes one vertical StackPanel inside the ToolBar, so its buttons stack in a
      /// column. The group title is not shown in this layout. Every item needs a non-null Image,
      /// because the BitmapImage(Uri) constructor rejects null.
      /// </summary>
      public void SetToolbar(ToolbarGroup[] toolbarGroups)
      {
         if (BaseToolbar == null) throw new ArgumentException("Toolbar is not set");
         if (BaseGrid != null)
            BaseGrid.Visibility = Visibility.Collapsed;
         BaseToolbar.Visibility = Visibility.Visible;

         // Clearing both collections first lets repeated calls replace the toolbar rather than
         // append to it.
         listMenuButton.Clear();
         BaseToolbar.Items.Clear();
         foreach (ToolbarGroup r in toolbarGroups)
         {

            StackPanel groupPanel = new()
            {
               Orientation = Orientation.Vertical
            };

            foreach (ToolbarItem s in r.Items)
            {
               StackPanel p = new StackPanel();
               Button childButton = new Button();

               Viewbox imageviewbox = new Viewbox();
               TextBlock txt = new TextBlock();

               Image image = new Image();
               image.Source = new BitmapImage(s.Image);
               image.Height = _toolbarButtonHeight;
               image.HorizontalAlignment = HorizontalAlignment.Center;
               imageviewbox.Child = image;
               txt.Text = s.Title;
               txt.HorizontalAlignment = HorizontalAlignment.Center;

               p.Orientation = Orientation.Vertical;
               p.Children.Add(imageviewbox);
               p.Children.Add(txt);
               childButton.Content = p;
               // By default the Tag is the ToolbarItem itself. A command-bound item replaces it
               // with its own Tag below.
               childButton.Tag = s;
               childButton.ToolTip = s.Tooltip;
               childButton.Background = Brushes.Transparent;
               if (s.Command != null)
               {
                  childButton.Command = s.Command;
                  childButton.CommandParameter = s.CommandParameter;
                  childButton.Tag = s.Tag;
               }
               childButton.Click += ToolbarButton_Click;
               groupPanel.Children.Add(childButton);
               listMenuButton.Add(childButton);
            }
            BaseToolbar.Items.Add(groupPanel);
         }
      }

      /// <summary>
      /// Lays the groups out in a two-row grid: buttons in row 0 and each group title in row 1
      /// under its own buttons. For example, groups of 2 and 3 items give columns 0 and 1 for the
      /// first group, column 2 for a separator, and columns 3 to 5 for the second group.
      /// </summary>
      public void SetToolbarEx(ToolbarGroup[] toolbarGroups)
      {
         int colCounter = 0;
         bool IsSecondGroup = false;
         if (BaseGrid == null)
            throw new ArgumentException("Grid Toolbar is not set");
         if (BaseToolbar != null)
            BaseToolbar.Visibility = Visibility.Collapsed;
         listMenuButton.Clear();
         if (BaseGrid != null)
         {
            BaseGrid.Visibility = Visibility.Visible;
            // Children, columns and rows are all cleared so that column numbering restarts at 0 on
            // each call.
            BaseGrid.Children.Clear();
            BaseGrid.ColumnDefinitions.Clear();
            BaseGrid.RowDefinitions.Clear();
            // Both rows are Auto-sized, so their heights follow the buttons and the title text.
            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(0, GridUnitType.Auto);
            BaseGrid.RowDefinitions.Add(row);
            row = new RowDefinition();
            row.Height = new GridLength(0, GridUnitType.Auto);
            BaseGrid.RowDefinitions.Add(row);
            foreach (ToolbarGroup group in toolbarGroups)
            {
               // A separator column is placed before every group except the first.
               if (IsSecondGroup)
               {
                  Grid lineGrid = new Grid();
                  lineGrid.Background = Brushes.LightGray;
                  lineGrid.Height = Height;
                  lineGrid.Width = 1;
                  ColumnDefinition colLine = new ColumnDefinition();
                  colLine.Width = new GridLength(0, GridUnitType.Auto);
                  BaseGrid.ColumnDefinitions.Add(colLine);
                  Grid.SetColumn(lineGrid, colCounter);
                  Grid.SetRow(lineGrid, 0);
                  // Spanning both rows makes the line cover the buttons and the title alike.
                  Grid.SetRowSpan(lineGrid, 2);
                  BaseGrid.Children.Add(lineGrid);
                  colCounter++;
               }
               //Überschrift der Toolbar
               TextBlock txtHeader = new TextBlock();
               txtHeader.Text = group.Title;
               txtHeader.HorizontalAlignment = HorizontalAlignment.Center;
               // colCounter still points at the group's first button here, so the title starts
               // there and spans Items.Length columns. A group therefore needs at least one item,
               // because a span of 0 is rejected.
               Grid.SetColumn(txtHeader, colCounter);
               Grid.SetColumnSpan(txtHeader, group.Items.Length);
               Grid.SetRow(txtHeader, 1);
               txtHeader.Margin = new Thickness(0, 0, 0, 2);
               BaseGrid.Children.Add(txtHeader);
               foreach (ToolbarItem s in group.Items)
               {
                  StackPanel p = new StackPanel();
                  Button childButton = new Button();

                  Viewbox imageviewbox = new Viewbox();
                  TextBlock txt = new TextBlock();

                  Image image = new Image();
                  image.Source = new BitmapImage(s.Image);
                  image.HorizontalAlignment = HorizontalAlignment.Center;
                  imageviewbox.Child = image;
                  imageviewbox.Width = ImageWidth;
                  imageviewbox.Height = ImageHeight;
                  imageviewbox.Margin = new Thickness(0);
                  imageviewbox.VerticalAlignment = VerticalAlignment.Top;
                  txt.Text = s.Title;
                  txt.HorizontalAlignment = HorizontalAlignment.Center;
                  txt.VerticalAlignment = VerticalAlignment.Top;
                  txt.Margin = new Thickness(0);
                  txt.TextWrapping = TextWrapping.Wrap;
                  txt.Background = Brushes.Transparent;
                  // A fixed text height of Height keeps every label the same height, even when
                  // some wrap and others do not.
                  txt.Height = Height;
                  p.Orientation = Orientation.Vertical;
                  p.VerticalAlignment = VerticalAlignment.Top;
                  p.Margin = new Thickness(0);
                  p.Children.Add(imageviewbox);
                  p.Children.Add(txt);
                  childButton.Content = p;
                  childButton.Tag = s;
                  childButton.ToolTip = s.Tooltip;
                  childButton.Background = Brushes.Transparent;
                  childButton.Height = GroupHeight;
                  childButton.Width = Width;
                  childButton.HorizontalAlignment = HorizontalAlignment.Left;
                  childButton.VerticalAlignment = VerticalAlignment.Top;
                  childButton.BorderThickness = new Thickness(0);
                  childButton.BorderBrush = Brushes.Transparent;
                  // The as cast yields null if the entry is not a Style, which leaves the button
                  // on its default style.
                  childButton.Style = GetTheme.LoadedResourceDictionary["ToolbarButton"] as Style;
                  if (s.Command != null)
                  {
                     childButton.Command = s.Command;
                     childButton.CommandParameter = s.CommandParameter;
                     childButton.Tag = s.Tag;
                  }
                  childButton.Click += ToolbarButton_Click;
                  ColumnDefinition column = new ColumnDefinition();
                  column.Width = new GridLength(0, GridUnitType.Auto);
                  BaseGrid.ColumnDefinitions.Add(column);
                  Grid.SetColumn(childButton, colCounter);
                  BaseGrid.Children.Add(childButton);
                  listMenuButton.Add(childButton);
                  colCounter++;
               }
               IsSecondGroup = true;
            }
         }
      }

      /// <summary>
      /// Converts with ToArray and delegates, so a null list throws before any host is touched.
      /// </summary>
      public void SetToolbar(List<ToolbarGroup> toolbarGroups)
      {
         SetToolbar(toolbarGroups.ToArray());
      }

      /// <summary>
      /// Puts each item straight into the ToolBar with no grouping panel. There is no separator
      /// handling here, so every entry becomes a button and needs an Image.
      /// </summary>
      public void SetToolbar(ToolbarItem[] toolbarItems)
      {
         if (BaseToolbar == null) throw new ArgumentException("Toolbar is not set");
         if (BaseGrid != null)
            BaseGrid.Visibility = Visibility.Collapsed;
         BaseToolbar.Visibility = Visibility.Visible;
         BaseToolbar.Items.Clear();
         listMenuButton.Clear();
         foreach (ToolbarItem t in toolbarItems)
         {
            StackPanel p = new StackPanel();
            Button b = new Button();
            Viewbox imageviewbox = new Viewbox();
            TextBlock txt = new TextBlock();

            Image image = new Image();
            image.Source = new BitmapImage(t.Image);
            image.Height = _toolbarButtonHeight;
            image.HorizontalAlignment = HorizontalAlignment.Center;
            imageviewbox.Child = image;
            txt.Text = t.Title;
            txt.HorizontalAlignment = HorizontalAlignment.Center;
            p.Orientation = Orientation.Vertical;
            p.Children.Add(imageviewbox);
            p.Children.Add(txt);
            b.Content = p;
            b.Tag = t;
            b.ToolTip = t.Tooltip;
            b.Background = Brushes.Transparent;
            if (t.Command != null)
            {
               b.Command = t.Command;
               b.CommandParameter = t.CommandParameter;
               b.Tag = t.Tag;
            }
            b.Click += ToolbarButton_Click;
            BaseToolbar.Items.Add(b);
            listMenuButton.Add(b);
         }
      }

      /// <summary>
      /// Lays the items out in one grid row. Entries with no Image, Title or Menu act as
      /// separators. ToolbarType chooses between an image-beside-text flat layout and an
      /// image-above-text ribbon layout.
      /// </summary>
      public void SetToolbarEx(ToolbarItem[] toolbarItems)
      {
         int colCounter = 0;
         // IsSeparator marks a pending separator for the next real item. IsContextMenu records
         // whether the previous item had a Menu.
         bool IsSeparator = false;
         bool IsContextMenu = false;
         if (BaseGrid == null)
            throw new ArgumentException("BaseGrid is not set");
         if (BaseToolbar != null)
            BaseToolbar.Visibility = Visibility.Collapsed;
         if (BaseGrid != null)
            BaseGrid.Visibility = Visibility.Visible;
         BaseGrid.Children.Clear();
         listMenuButton.Clear();

         foreach (ToolbarItem t in toolbarItems)
         {
            // Only the flag is set, so consecutive separator entries collapse into one. A trailing
            // separator produces nothing. For example, [A, sep, sep, B] gives A, one separator,
            // then B.
            if (t.Image == null && String.IsNullOrEmpty(t.Title) && t.Menu == null)
            {
               IsSeparator = true;
               continue;
            }

            // The separator gets its own Auto column before the current item: a 6-wide transparent
            // cell holding a 0.5-wide inner line.
            if (IsSeparator)
            {
               Grid lineGrid = new Grid();
               Grid lineGridInner = new Grid();
               lineGrid.Background = Brushes.Transparent;
               lineGrid.Height = Height;
               lineGrid.Width = 6;
               lineGrid.Margin = new Thickness(1);

               // The line is drawn only when neither this item nor the previous one has a Menu. In
               // a case like [A, sep, item with Menu], the column stays but the line is
               // transparent.
               if (t.Menu == null && IsContextMenu == false)
               {
                  lineGridInner.Background = Brushes.LightGray;
               }
               else
               {
                  lineGridInner.Background = Brushes.Transparent;
               }
               lineGridInner.Height = Height;
               lineGridInner.Width = .5;
               lineGridInner.Margin = new Thickness(1);

               lineGrid.Children.Add(lineGridInner);
               ColumnDefinition colLine = new ColumnDefinition();
               colLine.Width = new GridLength(0, GridUnitType.Auto);
               BaseGrid.ColumnDefinitions.Add(colLine);
               Grid.SetColumn(lineGrid, colCounter);
               Grid.SetRow(lineGrid, 0);
               BaseGrid.Children.Add(lineGrid);
               colCounter++;
               IsSeparator = false;
            }

            // Flat layout: items with a Menu become DropDownButtons, and the others become buttons
            // showing the image left of the title.
            if (ToolbarType == ToolbarStyle.FlatToolbar)
            {
               Grid imageGrid = new Grid();
               Viewbox imageviewbox = new Viewbox();
               TextBlock txt = new TextBlock();
               Button childButton;
               DropDownButton ddb;
               Image image = new Image();

               // An item without an Image gets no picture, here and in the drop-down and ribbon
               // branches.
               if (t?.Image != null)
               {
                  image.Source = new BitmapImage(t.Image);
                  image.HorizontalAlignment = HorizontalAlignment.Center;
               }

               if (t.Menu != null)
               {
                  // Sized to Height by Width, which is 40 by 150 with the flat defaults. The
                  // drop-down itself is not wired to ToolbarButton_Click; its menu entries are.
                  ddb = new DropDownButton();
                  ddb.Height = Height;
                  ddb.Width = Width;
                  ddb.Icon = t.Image == null ? null : new BitmapImage(t.Image);
                  ddb.Title = t.Title;
                  ddb.Margin = new Thickness(4, 0, 0, 0);
                  if (t.Command != null)
                  {
                     ddb.Command = t.Command;
                     ddb.CommandParameter = t.CommandParameter;
                     ddb.Tag = t.Tag;
                  }

                  // Existing entries are cleared before CreateContextMenu's items are added, so
                  // the menu holds only this item's Menu entries.
                  ddb.DropDownMenu.Items.Clear();
                  foreach (var git in CreateContextMenu(t.Menu))
                  {
                     ddb.DropDownMenu.Items.Add(git);
                  }

                  ColumnDefinition col = new ColumnDefinition();
                  col.Width = new GridLength(0, GridUnitType.Auto);
                  BaseGrid.ColumnDefinitions.Add(col);
                  Grid.SetColumn(ddb, colCounter);
                  BaseGrid.Children.Add(ddb);
                  listMenuButton.Add(ddb);
               }
               else
               {
                  // No Width is set on this button, so it sizes to its content, unlike the
                  // fixed-width drop-down.
                  childButton = new Button();
                  imageviewbox.Child = image;
                  imageviewbox.Width = ImageWidth;
                  imageviewbox.Height = ImageHeight;
                  imageviewbox.Margin = new Thickness(0);
                  imageviewbox.VerticalAlignment = VerticalAlignment.Center;
                  txt.Text = t.Title;
                  txt.HorizontalAlignment = HorizontalAlignment.Left;
                  txt.VerticalAlignment = VerticalAlignment.Center;
                  txt.Margin = new Thickness(5, 0, 5, 0);
                  txt.Padding = new Thickness(0);
                  txt.TextWrapping = TextWrapping.Wrap;
                  txt.Background = Brushes.Transparent;

                  ColumnDefinition column = new ColumnDefinition();
                  ColumnDefinition column2 = new ColumnDefinition();
                  column.Width = new GridLength(0, GridUnitType.Star);
                  column2.Width = new GridLength(0, GridUnitType.Star);
                  RowDefinition row = new RowDefinition();
                  // The single row takes Height as its star weight, and imageGrid itself is fixed
                  // to Height.
                  row.Height = new GridLength(Height, GridUnitType.Star);
                  imageGrid.ColumnDefinitions.Add(column);
                  imageGrid.ColumnDefinitions.Add(column2);
                  imageGrid.RowDefinitions.Add(row);
                  imageGrid.Height = Height;
                  imageGrid.VerticalAlignment = VerticalAlignment.Center;
                  imageGrid.Background = Brushes.Transparent;
                  Grid.SetColumn(imageviewbox, 0);
                  Grid.SetRow(imageviewbox, 0);
                  Grid.SetColumn(txt, 1);
                  Grid.SetRow(txt, 0);
                  imageGrid.Children.Add(imageviewbox);
                  imageGrid.Children.Add(txt);
                  childButton.Content = imageGrid;
                  // The Tag follows the same rule as the other builds: the item itself, or the
                  // item's Tag when it has a Command.
                  childButton.Tag = t;
                  childButton.ToolTip = t.Tooltip;
                  childButton.Background = Brushes.Transparent;
                  childButton.Height = Height;
                  childButton.HorizontalAlignment = HorizontalAlignment.Left;
                  childButton.VerticalAlignment = VerticalAlignment.Center;
                  childButton.BorderThickness = new Thickness(0);
                  childButton.BorderBrush = Brushes.Transparent;
                  childButton.Style = GetTheme.LoadedResourceDictionary["ToolbarButton"] as Style;
                  if (t.Command != null)
                  {
                     childButton.Command = t.Command;
                     childButton.CommandParameter = t.CommandParameter;
                     childButton.Tag = t.Tag;
                  }
                  childButton.Click += ToolbarButton_Click;
                  ColumnDefinition col = new ColumnDefinition();
                  col.Width = new GridLength(0, GridUnitType.Auto);
                  BaseGrid.ColumnDefinitions.Add(col);
                  Grid.SetColumn(childButton, colCounter);
                  BaseGrid.Children.Add(childButton);
                  listMenuButton.Add(childButton);
               }
            }
            else
            {
               // Ribbon layout: the same image-above-text button as the grouped grid build, but
               // with no title row.
               StackPanel p = new StackPanel();
               Button childButton = new Button();

               Viewbox imageviewbox = new Viewbox();
               TextBlock txt = new TextBlock();

               Image image = new Image();
               image.Source = t.Image == null ? null : new BitmapImage(t.Image);
               image.HorizontalAlignment = HorizontalAlignment.Center;
               imageviewbox.Child = image;
               imageviewbox.Width = ImageWidth;
               imageviewbox.Height = ImageHeight;
               imageviewbox.Margin = new Thickness(0);
               imageviewbox.VerticalAlignment = VerticalAlignment.Top;
               txt.Text = t.Title;
               txt.HorizontalAlignment = HorizontalAlignment.Center;
               txt.VerticalAlignment = VerticalAlignment.Top;
               txt.Margin = new Thickness(0);
               txt.TextWrapping = TextWrapping.Wrap;
               txt.Background = Brushes.Transparent;
               txt.Height = Height;
               p.Orientation = Orientation.Vertical;
               p.VerticalAlignment = VerticalAlignment.Top;
               p.Margin = new Thickness(0);
               p.Children.Add(imageviewbox);
               p.Children.Add(txt);
               childButton.Content = p;
               childButton.Tag = t;
               childButton.ToolTip = t.Tooltip;
               childButton.Background = Brushes.Transparent;
               // GroupHeight is Height plus 24, which leaves room below the Height-tall text
               // block.
               childButton.Height = GroupHeight;
               childButton.Width = Width;
               childButton.HorizontalAlignment = HorizontalAlignment.Left;
               childButton.VerticalAlignment = VerticalAlignment.Top;
               childButton.BorderThickness = new Thickness(0);
               childButton.BorderBrush = Brushes.Transparent;
               childButton.Style = GetTheme.LoadedResourceDictionary["ToolbarButton"] as Style;
               if (t.Command != null)
               {
                  childButton.Command = t.Command;
                  childButton.CommandParameter = t.CommandParameter;
                  childButton.Tag = t.Tag;
               }
               childButton.Click += ToolbarButton_Click;
               ColumnDefinition col = new ColumnDefinition();
               col.Width = new GridLength(0, GridUnitType.Auto);
               BaseGrid.ColumnDefinitions.Add(col);
               Grid.SetColumn(childButton, colCounter);
               BaseGrid.Children.Add(childButton);
               listMenuButton.Add(childButton);
            }

            // Each item takes exactly one column in either branch. A separator has already
            // advanced the counter for its own column.
            colCounter++;
            // Remembers whether this item had a Menu, so the next separator can decide whether to
            // draw its line.
            if (t.Menu != null)
               IsContextMenu = true;
            else
               IsContextMenu = false;
         }
      }

      /// <summary>
      /// List wrappers convert with ToArray, so a null list throws before the array overload runs.
      /// </summary>
      public void SetToolbar(List<ToolbarItem> items)
      {
         SetToolbar(items.ToArray());
      }
      public void SetToolbarEx(List<ToolbarItem> items)
      {
         SetToolbarEx(items.ToArray());
      }
      /// <summary>
      /// Makes one MenuItem per entry, each forwarding Click to the shared handler. Nested Menu
      /// arrays are not expanded, and Image is not used. Unlike the buttons, Tag is always the
      /// entry's own Tag, and Command is assigned even when it is null.
      /// </summary>
      public MenuItem[] CreateContextMenu(ToolbarItem[] toolbarItems)
      {
         List<MenuItem> menus = new List<MenuItem>();
         foreach (ToolbarItem t in toolbarItems)
         {
            MenuItem item = new MenuItem();
            item.Header = t.Title;
            item.ToolTip = t.Tooltip;
            item.Command = t.Command;
            item.CommandParameter = t.CommandParameter;
            item.Tag = t.Tag;
            item.Click += ToolbarButton_Click;
            menus.Add(item);
         }
         return menus.ToArray();
      }
   }
}
