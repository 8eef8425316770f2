/*
 * Builds an editing form at run time for whatever object is assigned to ItemSource. Reflection
 * finds its readable and writable properties that carry a PropertyExtensionAttribute, and
 * DeployPropertyControls creates a header and an input for each one according to the property
 * type, binding each input back to the property. Rows go into gridProperties, or into the inner
 * grid of a GroupBox while a Box-style group is open, with two counters tracking the next row in
 * each. Generated buttons carry their context in Tag through ButtonContainer or FlagContainer, so
 * the click handlers know which TextBox or property to update. Uploading or clearing a byte array
 * writes the property directly and then rebuilds the whole form, because the size label is plain
 * text rather than a binding.
 */
using Microsoft.Win32;

using Shared.Converter;
using Shared.Extension;
using Shared.Resources;

using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Extension;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using RadioButton = System.Windows.Controls.RadioButton;
using StackPanel = System.Windows.Controls.StackPanel;
using Extension = Shared.Extension;

namespace Shared.Control;

using Properties = Shared.Resources.Properties;

public partial class PropertyControl : UserControl
{
    #region File Variable

    /// <summary>
    /// Any run of characters other than digits, '.' or '-' matches, so IsDoubleText is true when
    /// the typed text contains something outside that set; for example "1.5" does not match and
    /// "1a" does.
    /// </summary>
    private static readonly Regex _regexdnum = new("[^0-9.-]+"); //regex that matches anything that is not a number
    /// <summary>
    /// Same as the decimal pattern but without '.', so "12" and "-3" do not match while "1.2" does;
    /// IsIntText uses it to reject typed input.
    /// </summary>
    private static readonly Regex _regexinum = new("[^0-9-]+"); //regex that matches anything that is not a number

    #endregion

    #region Structure Variable

    /// <summary>
    /// Context for a byte-array row's Upload and Delete buttons, stored in their Tag: Property and
    /// Container say which property on which object to set. CheckBoxOnChecked also reads Flag as a
    /// single bit of an int property.
    /// </summary>
    public class FlagContainer
    {
        public string Name { get; set; }
        public int Flag { get; set; }
        public PropertyInfo Property { get; set; }
        public object Container { get; set; }
    }

    /// <summary>
    /// Context stored in the Tag of a file or folder browse button, so ButtonOnClick can read the
    /// dialog settings from the attribute and write the chosen path into the TextBox beside it.
    /// </summary>
    public class ButtonContainer
    {
        public PropertyExtensionAttribute Properties { get; set; }
        public TextBox TargetTextBox { get; set; }
    }

    #endregion

    #region Property

    public string FileName { get; set; }

    private object _ItemSource;

    /// <summary>
    /// The object being edited. The comparison is by reference, so assigning the same instance
    /// again does not rebuild, while assigning another one rebuilds every control. Assigning null
    /// skips the rebuild, because DeployPropertyControls returns before clearing, so the previous
    /// controls stay on screen.
    /// </summary>
    public object ItemSource
    {
        get => _ItemSource;
        set
        {
            if (_ItemSource != value)
            {
                _ItemSource = value;
                DeployPropertyControls();
            }
        }
    }

    #endregion

    #region Variable

    public static RoutedCommand ParseCommand = new("ParseCommand", typeof(UserControl));

    /// <summary>
    /// Shared by every binding of the matching type that DeployPropertyControls creates, rather
    /// than one converter per TextBox.
    /// </summary>
    public DoubleToTextConverter doubleToTextConverter = new();
    public IntToTextConverter intToTextConverter = new();
    public PointToTextConverter pointToTextConverter = new();
    /// <summary>
    /// Read once when the control is created; it picks Japanese or English for the byte-array
    /// labels and buttons and for the upload dialog filter.
    /// </summary>
    private bool IsJapanese = Thread.CurrentThread.CurrentUICulture.Name == "ja-JP";

    #endregion

    #region Constructor

    public PropertyControl()
    {
        // Bindings without an explicit source resolve against this control itself.
        DataContext = this;

        FileName = null;

        Shared.Core.Directories.SetTargetApplication(Assembly.GetEntryAssembly());
        Shared.Core.Directories.PrepareDirectories();

        InitializeComponent();
        // ItemSource is still null here, so this call returns at once; the form is first built
        // when ItemSource is assigned.
        DeployPropertyControls();
    }

    #endregion

    #region Event Handler Method

    /// <summary>
    /// Takes a DispatcherFrame as its argument; setting Continue to false ends the nested message
    /// loop that Dispatcher.PushFrame runs for that frame. It returns null because dispatcher
    /// callbacks return object.
    /// </summary>
    private object ExitFrames(object obj)
    {
        ((DispatcherFrame)obj).Continue = false;
        return null;
    }

    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {

    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {

    }

    #endregion

    #region Utility Method

    /// <summary>
    /// Gets WPF grid length from double
    /// </summary>
    /// <param name="width"></param>
    /// <returns></returns>
    private GridLength DoubleToGridLength(double width)
    {
        // NaN means no size was set, so the row or column takes a star share of the remaining
        // space. A value of 0 sizes it to its content. Any other value is a fixed size in
        // device-independent pixels; for example, 120 gives a 120-pixel column.
        if (double.IsNaN(width))
        {
            return new GridLength(1, GridUnitType.Star);
        }
        else if (width == 0.0d)
        {
            return GridLength.Auto;
        }
        else
        {
            return new GridLength(width);
        }
    }

    /// <summary>
    /// Arrange control for deploying
    /// </summary>
    private Grid BuildGridItem(UIElement header, UIElement control, PropertyExtensionAttribute propertyAttribute)
    {
        // Builds one labelled row: the header goes in the first cell and the input in the next.
        // Vertical stacks them, using HeaderWidth and ControlWidth as row heights. Horizontal and Box
        // put them side by side.
        Grid itemContainer = new();
        // The header is added after the control, so where they overlap the header is drawn on top.
        // An orientation not handled below adds no definitions, and both elements then share the
        // grid's single default cell.
        itemContainer.Children.Add(control);
        itemContainer.Children.Add(header);

        switch (propertyAttribute.Orientation)
        {
            case LayoutOrientation.Vertical:
                // HeaderWidth and ControlWidth become row heights here, converted by
                // DoubleToGridLength. The file or folder browse button is added only in the
                // side-by-side layouts.
                itemContainer.RowDefinitions.Insert(itemContainer.RowDefinitions.Count, new RowDefinition { Height = DoubleToGridLength(propertyAttribute.HeaderWidth) });
                itemContainer.RowDefinitions.Insert(itemContainer.RowDefinitions.Count, new RowDefinition { Height = DoubleToGridLength(propertyAttribute.ControlWidth) });

                Grid.SetColumn(header, 0);
                Grid.SetColumn(control, 0);

                Grid.SetRow(header, 0);
                Grid.SetRow(control, 1);
                break;

            case LayoutOrientation.Horizontal:
            case LayoutOrientation.Box:
                itemContainer.ColumnDefinitions.Insert(itemContainer.ColumnDefinitions.Count, new ColumnDefinition { Width = DoubleToGridLength(propertyAttribute.HeaderWidth) });
                itemContainer.ColumnDefinitions.Insert(itemContainer.ColumnDefinitions.Count, new ColumnDefinition { Width = DoubleToGridLength(propertyAttribute.ControlWidth) });

                // File and folder strings get a third column holding a browse button. The control
                // must then be the TextBox made for the string property, because the cast below
                // throws InvalidCastException for any other element.
                if (propertyAttribute.StringType == StringType.FileName || propertyAttribute.StringType == StringType.FolderName)
                {
                    ButtonContainer bc = new();
                    Button button = new();

                    button.Content = Properties.GetString(propertyAttribute.CommandTitle);
                    button.Click += ButtonOnClick;
                    bc.Properties = propertyAttribute;
                    bc.TargetTextBox = (TextBox)control;
                    button.Tag = bc;
                    itemContainer.Children.Add(button);

                    // Auto sizes the third column to the button, leaving the first two widths as
                    // configured.
                    itemContainer.ColumnDefinitions.Insert(itemContainer.ColumnDefinitions.Count, new ColumnDefinition { Width = GridLength.Auto });

                    Grid.SetColumn(header, 0);
                    Grid.SetColumn(control, 1);
                    Grid.SetColumn(button, 2);

                    Grid.SetRow(header, 0);
                    Grid.SetRow(control, 0);
                    Grid.SetRow(button, 0);
                }
                else
                {
                    Grid.SetColumn(header, 0);
                    Grid.SetColumn(control, 1);

                    Grid.SetRow(header, 0);
                    Grid.SetRow(control, 0);
                }

                break;
        }

        return itemContainer;
    }

    /// <summary>
    /// Runs the dialog that matches the button's StringType and writes the chosen path into the
    /// row's TextBox; the binding made in DeployPropertyControls is what carries that text to the
    /// property. Cancelling either dialog leaves the text unchanged.
    /// </summary>
    private void ButtonOnClick(object sender, RoutedEventArgs e)
    {
        var bc = (ButtonContainer)((Button)sender).Tag;

        if (bc.Properties.StringType == StringType.FileName)
        {
            OpenFileDialog dialog = new OpenFileDialog();   //create OpenFileDialog to show on window

            dialog.CheckFileExists = true;                  //specifies whether or not a specified file exists
            dialog.CheckPathExists = true;
            dialog.Title = bc.Properties.ActionTitle;       //gets/sets the file dialog title
            dialog.DefaultExt = bc.Properties.DefaultExtension; //gets or sets the default file extension
            dialog.Filter = bc.Properties.Filter;           //gets/sets the current file name filter string
            dialog.Multiselect = false;                     //gets/sets a value indicating whether the dialog box allows multiple files to be selected
            dialog.RestoreDirectory = true;                 //RestoreDirectory

            // ShowDialog returns true when the user accepts a file and false on cancel.
            if (dialog.ShowDialog().Value == true)          //Show the dialog and file selected
            {
                bc.TargetTextBox.Text = dialog.FileName;
            }
        }
        else if (bc.Properties.StringType == StringType.FolderName)
        {
            // With IsFolderPicker set, this dialog returns a folder path in FileName; the using
            // block disposes it once it closes.
            using (var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog())
            {      // Init OpenDirectoryDialog
                dialog.IsFolderPicker = true; // Desable file selection in the dialog.

                dialog.EnsurePathExists = true; // Verify that files/folders exsit.
                dialog.RestoreDirectory = true; // RestoreDirectory
                dialog.Title = bc.Properties.ActionTitle; // Dialog tile

                if (dialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok) // Show the dialog and file selected
                {
                    // The text is written only when the folder differs, so choosing the same
                    // folder raises no text change.
                    if (bc.TargetTextBox.Text != dialog.FileName)
                    {
                        bc.TargetTextBox.Text = dialog.FileName;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Rebuilds the form from ItemSource, turning each qualifying property into one row placed
    /// through two counters. A property whose attribute has IsGroup without IsMember starts a new
    /// group. In Box orientation that group is a GroupBox whose inner grid receives later rows
    /// until the next group start; otherwise it is a separator and a header in the outer grid.
    /// Called by the constructor, the ItemSource setter, and after a byte-array upload or clear.
    /// </summary>
    private void DeployPropertyControls()
    {
        PropertyExtensionAttribute controlAttribute = null;
        // Non-null only while a Box-style group is open; every later item then goes into
        // groupContainer instead of gridProperties.
        GroupBox groupBox = null;
        Grid groupContainer = null;
        // Next free row in gridProperties. It moves by one for each item outside a Box group, one
        // for a drawn separator or a Box group, and two for any other group start.
        int currentRowNo = 0;
        // Row index inside the open Box group's grid; reset to 0 when a new Box group begins.
        int groupItemNo = 0;

        if (ItemSource == null)
        {
            return;
        }

        // Children and row definitions are both cleared, so a rebuild starts again at row 0 with
        // no controls left from an earlier build.
        this.gridProperties.Children.Clear();

        #region Set container

        // Both public and non-public instance members are included, and rows appear in the order
        // GetMembers returns them.
        MemberInfo[] members = ItemSource.GetType().GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        // A PropertyExtensionAttribute on the class itself sets the overall width and, through its
        // Orientation, whether separators are drawn.
        controlAttribute = ItemSource.GetType().GetCustomAttributes<PropertyExtensionAttribute>().FirstOrDefault();

        gridProperties.RowDefinitions.Clear();
        // NaN leaves the grid width automatic.
        if (controlAttribute != null && !double.IsNaN(controlAttribute.ControlWidth))
        {
            this.gridProperties.Width = controlAttribute.ControlWidth;
        }

        #endregion

        #region Component Creation

        foreach (MemberInfo member in members.Where(f => f.MemberType == MemberTypes.Property))
        {
            // Read-only and write-only properties are skipped because each control both shows the
            // current value and writes edits back.
            if (((PropertyInfo)member).CanRead && ((PropertyInfo)member).CanWrite)
            {
                // Only properties with a PropertyExtensionAttribute that is not IsHidden get a
                // row; a DescriptionAttribute is optional and only feeds the tooltip.
                PropertyExtensionAttribute controlAttr = member.GetCustomAttribute(typeof(PropertyExtensionAttribute)) as PropertyExtensionAttribute;
                System.ComponentModel.DescriptionAttribute descriptionAttr = member.GetCustomAttribute(typeof(System.ComponentModel.DescriptionAttribute)) as System.ComponentModel.DescriptionAttribute;

                if (controlAttr != null && !controlAttr.IsHidden)
                {
                    /// Get header texts
                    string headerText;
                    string contentText;
                    string tooltipText;
                    // The header falls back to the property name when the attribute gives none.
                    // Either way, the text is looked up through Properties.GetString and ' :' is
                    // appended.
                    if (!string.IsNullOrEmpty(controlAttr.Header))
                    {
                        headerText = Properties.GetString(controlAttr.Header);
                    }
                    else
                    {
                        headerText = Properties.GetString(member.Name);
                    }
                    TextBlock header = new();
                    header.Text = headerText + " :";
                    header.HorizontalAlignment = HorizontalAlignment.Right;
                    header.VerticalAlignment = VerticalAlignment.Top;

                    // Content is only used as the caption of a Boolean CheckBox, again falling
                    // back to the property name.
                    if (!string.IsNullOrEmpty(controlAttr.Content))
                    {
                        contentText = Properties.GetString(controlAttr.Content);
                    }
                    else
                    {
                        contentText = Properties.GetString(member.Name);
                    }
                    // The tooltip source in order of preference is a non-empty
                    // DescriptionAttribute, then the attribute's Tooltip, then its Description;
                    // with none of them, the tooltip is null.
                    if (descriptionAttr != null && !string.IsNullOrEmpty(descriptionAttr.Description))
                    {
                        tooltipText = Properties.GetString(descriptionAttr.Description);
                    }
                    else if (!string.IsNullOrWhiteSpace(controlAttr?.Tooltip))
                    {
                        tooltipText = Properties.GetString(controlAttr?.Tooltip);
                    }
                    else if (!string.IsNullOrWhiteSpace(controlAttr?.Description))
                    {
                        tooltipText = Properties.GetString(controlAttr?.Description);
                    }
                    else
                    {
                        tooltipText = null;
                    }

                    // A group start closes any open Box group first, so a property that starts a
                    // new group never lands inside the previous GroupBox.
                    if (controlAttr != null && controlAttr.IsGroup && !controlAttr.IsMember) { groupBox = null; groupContainer = null; }

                    // Two Auto rows are added per property while the counters advance by one or
                    // two, so spare rows stay empty and, being Auto, take no height. Inside a Box
                    // group the rows go to the group's own grid, whose indices come from
                    // groupItemNo.
                    if (groupBox != null)
                    {
                        groupContainer.RowDefinitions.Insert(groupContainer.RowDefinitions.Count, new RowDefinition { Height = GridLength.Auto });
                        groupContainer.RowDefinitions.Insert(groupContainer.RowDefinitions.Count, new RowDefinition { Height = GridLength.Auto });
                    }
                    else
                    {
                        gridProperties.RowDefinitions.Insert(gridProperties.RowDefinitions.Count, new RowDefinition { Height = GridLength.Auto });
                        gridProperties.RowDefinitions.Insert(gridProperties.RowDefinitions.Count, new RowDefinition { Height = GridLength.Auto });
                    }

                    // Separator entries draw only a line: no input is created, and the row counter
                    // moves only when the line is actually drawn.
                    if (controlAttr != null && controlAttr.IsSeparator)
                    {
                        // When the class-level attribute uses Box orientation, no separator is
                        // drawn and currentRowNo stays put. The line goes to column 1 of the outer
                        // grid, even while a Box group is open.
                        if (!(controlAttribute?.Orientation == LayoutOrientation.Box))
                        {
                            Separator separator = new();
                            separator.BorderThickness = new Thickness(0.5);
                            separator.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
                            Grid.SetColumn(separator, 1);
                            Grid.SetRow(separator, currentRowNo);

                            gridProperties.Children.Add(separator);

                            currentRowNo += 1;
                        }
                    }
                    else
                    {
                        /// New Line for group
                        if (controlAttr != null && controlAttr.IsGroup && !controlAttr.IsMember)
                        {
                            // Box groups get a GroupBox in column 0 of the outer grid, taking one
                            // row there. Later items fill rows 0, 1, 2 and so on of its inner grid
                            // until the next group start. Its Width comes from the group
                            // attribute's ControlWidth unless that is NaN.
                            if (controlAttr.Orientation == LayoutOrientation.Box)
                            {
                                groupItemNo = 0;
                                groupContainer = new();
                                groupBox = new GroupBox() { Header = Properties.GetString(headerText) };
                                if (!double.IsNaN(controlAttr.ControlWidth))
                                {
                                    groupBox.Width = controlAttr.ControlWidth;
                                }

                                gridProperties.Children.Add(groupBox);
                                Grid.SetColumn(groupBox, 0);
                                Grid.SetRow(groupBox, currentRowNo);

                                groupBox.Content = groupContainer;

                                currentRowNo += 1; // Add Grid Row
                            }
                            else
                            {
                                // Other orientations mark the group with a line across both
                                // columns and then the header alone in column 0, using two outer
                                // rows. For example, starting at row 3, the line sits in row 3,
                                // the header in row 4 and the next item in row 5. Later items stay
                                // in the outer grid because groupBox is null.
                                Separator separator = new();
                                separator.BorderThickness = new Thickness(0.5);
                                separator.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
                                Grid.SetColumn(separator, 0);
                                Grid.SetRow(separator, currentRowNo);
                                Grid.SetColumnSpan(separator, 2);
                                gridProperties.Children.Add(separator);

                                currentRowNo += 1; // Add Grid Row

                                gridProperties.Children.Add(header);
                                Grid.SetColumn(header, 0);
                                Grid.SetRow(header, currentRowNo);

                                currentRowNo += 1; // Add Grid Row
                            }
                        }
                        else
                        {
                            // For non-group items, the property type's simple name, without
                            // namespace, chooses the control. Types that match no case and are not
                            // enums still use up a row below, which stays empty.
                            Type type = ((PropertyInfo)member).PropertyType;

                            switch (type.Name)
                            {
                                case "String":
                                    TextBox textbox = new();
                                    textbox.ToolTip = Properties.GetString(tooltipText);
                                    // The initial text comes from reflection, and the binding
                                    // below then keeps it in sync. TextBox.Text binds two-way by
                                    // default and, with no trigger given, writes back when the box
                                    // loses focus.
                                    textbox.Text = (string)ItemSource.GetType().GetProperty(member.Name).GetValue(ItemSource);

                                    Grid itemContainer = BuildGridItem(header, textbox, controlAttr);
                                    /// Put into control
                                    if (groupContainer != null)
                                    {
                                        groupContainer.Children.Add(itemContainer);
                                    }
                                    else
                                    {
                                        gridProperties.Children.Add(itemContainer);
                                    }

                                    // Every item sits in column 1; its row is the group index
                                    // inside a Box group, or the outer row counter otherwise.
                                    Grid.SetColumn(itemContainer, 1);
                                    Grid.SetRow(itemContainer, groupContainer == null ? currentRowNo : groupItemNo);
                                    textbox.SetBinding(TextBox.TextProperty, new Binding(member.Name) { Source = ItemSource });
                                    break;

                                case "Double":
                                    textbox = new();
                                    // Typed characters other than digits, '.' and '-' are blocked;
                                    // only individual characters are checked, not whether the
                                    // whole text forms a number.
                                    textbox.PreviewTextInput += TextBox_PreviewDoubleTextInput;
                                    textbox.ToolTip = Properties.GetString(tooltipText);
                                    textbox.Text = ItemSource.GetType().GetProperty(member.Name).GetValue(ItemSource).ToString();

                                    itemContainer = BuildGridItem(header, textbox, controlAttr);
                                    /// Put into control
                                    if (groupContainer != null)
                                    {
                                        groupContainer.Children.Add(itemContainer);
                                    }
                                    else
                                    {
                                        gridProperties.Children.Add(itemContainer);
                                    }

                                    Grid.SetColumn(itemContainer, 1);
                                    Grid.SetRow(itemContainer, groupContainer == null ? currentRowNo : groupItemNo);
                                    // PropertyChanged pushes every keystroke through
                                    // doubleToTextConverter to the property, unlike the String
                                    // binding, which waits for focus loss.
                                    textbox.SetBinding(TextBox.TextProperty, new Binding(member.Name) { Source = ItemSource, Converter = doubleToTextConverter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                                    break;

                                case "Byte[]":
                                    // Byte arrays get no editable input: the header is replaced by
                                    // a size line, with Upload and Delete buttons beneath it in a
                                    // vertical StackPanel.
                                    StackPanel panel = new();
                                    panel.Orientation = Orientation.Vertical;

                                    byte[] data = (byte[])ItemSource.GetType().GetProperty(member.Name).GetValue(ItemSource);
                                    if (data != null)
                                    {
                                        // The custom format "#,#" inserts the current culture's
                                        // group separators; for example, 1234567 bytes shows as
                                        // 1,234,567 under en-US. For a length of 0, every # is
                                        // dropped, leaving the number blank.
                                        header.Text = IsJapanese ? $"サイズ：{data.Length:#,#} bytes" : $"Size : {data.Length:#,#} bytes";
                                    }
                                    else
                                    {
                                        header.Text = IsJapanese ? "Size : n/a" : "Size: n/A";
                                    }

                                    Button buttonImageSet = new();
                                    buttonImageSet.Content = IsJapanese ? "アップロード" : "Upload";
                                    buttonImageSet.Width = 70;
                                    buttonImageSet.Click += ButtonUploadOnClick;

                                    Button buttonImageClear = new();
                                    buttonImageClear.Content = IsJapanese ? "削除" : "Delete";
                                    buttonImageClear.Width = 70;
                                    buttonImageClear.Click += ButtonClearOnClick;

                                    StackPanel buttonPanel = new();
                                    buttonPanel.Orientation = Orientation.Horizontal;

                                    // Both buttons share one FlagContainer naming the property and
                                    // the object, which is all the upload and clear handlers need.
                                    FlagContainer pcData = new()
                                    {
                                        Property = ItemSource.GetType().GetProperty(member.Name),
                                        Container = ItemSource,
                                    };

                                    buttonImageSet.Tag = pcData;
                                    buttonImageClear.Tag = pcData;

                                    buttonPanel.Children.Add(buttonImageSet);
                                    buttonPanel.Children.Add(buttonImageClear);
                                    panel.Children.Add(header);
                                    panel.Children.Add(buttonPanel);

                                    /// Put into control
                                    if (groupContainer != null)
                                    {
                                        groupContainer.Children.Add(panel);
                                    }
                                    else
                                    {
                                        gridProperties.Children.Add(panel);
                                    }

                                    // The panel is placed without BuildGridItem, so its size line
                                    // stays above the buttons in column 1 rather than in a header
                                    // column.
                                    Grid.SetColumn(panel, 1);
                                    Grid.SetRow(panel, groupContainer == null ? currentRowNo : groupItemNo);

                                    break;

                                case "Int32":
                                case "Int64":
                                    textbox = new();
                                    // Blocks characters outside digits and '-', and blocks all
                                    // typing once the text already has 9 or more characters.
                                    textbox.PreviewTextInput += TextBox_PreviewIntTextInput;
                                    textbox.ToolTip = Properties.GetString(tooltipText);
                                    // Convert.ToInt64 formats both Int32 and Int64 values through
                                    // one path.
                                    textbox.Text = Convert.ToInt64(ItemSource.GetType().GetProperty(member.Name).GetValue(ItemSource)).ToString();
                                    if (!double.IsNaN(controlAttr.ControlWidth))
                                    {
                                        // The box is made 7 pixels narrower than ControlWidth,
                                        // which BuildGridItem also uses for the control cell; for
                                        // example, a width of 120 gives a 113-pixel box in a
                                        // 120-pixel cell.
                                        textbox.Width = controlAttr.ControlWidth - 7;
                                    }

                                    itemContainer = BuildGridItem(header, textbox, controlAttr);
                                    /// Put into control
                                    if (groupContainer != null)
                                    {
                                        groupContainer.Children.Add(itemContainer);
                                    }
                                    else
                                    {
                                        gridProperties.Children.Add(itemContainer);
                                    }

                                    Grid.SetColumn(itemContainer, 1);
                                    Grid.SetRow(itemContainer, groupContainer == null ? currentRowNo : groupItemNo);
                                    textbox.SetBinding(TextBox.TextProperty, new Binding(member.Name) { Source = ItemSource, Converter = intToTextConverter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                                    break;

                                case "Point":
                                    textbox = new();
                                    // The value is cast to System.Windows.Point and shown as
                                    // "X,Y"; for example, (3, 4.5) becomes "3,4.5" under en-US.
                                    // The binding below then takes over through
                                    // pointToTextConverter, writing back on focus loss.
                                    System.Windows.Point pt = (System.Windows.Point)(ItemSource.GetType().GetProperty(member.Name).GetValue(ItemSource));
                                    textbox.Text = $"{pt.X},{pt.Y}";

                                    itemContainer = BuildGridItem(header, textbox, controlAttr);
                                    /// Put into control
                                    if (groupContainer != null)
                                    {
                                        groupContainer.Children.Add(itemContainer);
                                    }
                                    else
                                    {
                                        gridProperties.Children.Add(itemContainer);
                                    }
                                    Grid.SetColumn(itemContainer, 1);
                                    Grid.SetRow(itemContainer, groupContainer == null ? currentRowNo : groupItemNo);

                                    textbox.SetBinding(TextBox.TextProperty, new Binding(member.Name) { Source = ItemSource, Converter = pointToTextConverter });
                                    break;

                                // Any Nullable<T> lands here. The TextBox is placed directly in
                                // column 1 without BuildGridItem, so no header is shown, and a
                                // null value gives a null Text through the ?. operator.
                                case "Nullable`1":
                                    textbox = new();
                                    textbox.Text = ItemSource.GetType().GetProperty(member.Name).GetValue(ItemSource)?.ToString();

                                    if (groupContainer != null)
                                    {
                                        groupContainer.Children.Add(textbox);
                                    }
                                    else
                                    {
                                        gridProperties.Children.Add(textbox);
                                    }

                                    Grid.SetColumn(textbox, 1);
                                    Grid.SetRow(textbox, groupContainer == null ? currentRowNo : groupItemNo);
                                    textbox.SetBinding(TextBox.TextProperty, new Binding(member.Name) { Source = ItemSource, Converter = doubleToTextConverter });
                                    break;

                                case "Color":
                                    break;

                                case "Boolean":
                                    CheckBox checkBox = new();
                                    // contentText is the CheckBox caption, while the header from
                                    // BuildGridItem still appears beside it.
                                    checkBox.Content = Properties.GetString(contentText);
                                    checkBox.ToolTip = Properties.GetString(tooltipText);
                                    checkBox.IsChecked = (bool)(ItemSource.GetType().GetProperty(member.Name).GetValue(ItemSource));

                                    itemContainer = BuildGridItem(header, checkBox, controlAttr);
                                    /// Selects component containner
                                    if (groupContainer != null)
                                    {
                                        groupContainer.Children.Add(itemContainer);
                                    }
                                    else
                                    {
                                        gridProperties.Children.Add(itemContainer);
                                    }

                                    Grid.SetColumn(itemContainer, 1);
                                    Grid.SetRow(itemContainer, groupContainer == null ? currentRowNo : groupItemNo);
                                    // IsChecked on a CheckBox binds two-way by default, so
                                    // toggling writes the bool back at once.
                                    checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(member.Name) { Source = ItemSource });
                                    break;
                            }

                            // Enums are recognised after the switch by their System.Enum base
                            // type. One panel then holds a RadioButton or CheckBox for each enum
                            // value, chosen by the EnumExtensionAttribute on that value.
                            if (type.BaseType.Name == "Enum")
                            {
                                StackPanel panel = null;
                                WrapPanel wrapPanel = null;
                                IValueConverter converter = new BitValueConverter();

                                // A Layout of WrapPanel wraps the choices. Anything else uses a
                                // StackPanel that runs vertically for Vertical and horizontally
                                // otherwise. Exactly one of panel and wrapPanel is non-null after
                                // this.
                                if (controlAttr.Layout == typeof(WrapPanel))
                                {
                                    wrapPanel = new();
                                }
                                else
                                {
                                    panel = new();

                                    if (controlAttr.Orientation == LayoutOrientation.Vertical)
                                    {
                                        panel.Orientation = Orientation.Vertical;
                                    }
                                    else
                                    {
                                        panel.Orientation = Orientation.Horizontal;
                                    }
                                }

                                Array eValues = Enum.GetValues(type); //get number of choices

                                foreach (var eValue in eValues)
                                {
                                    // Each value needs an EnumExtensionAttribute, and values whose
                                    // Control is neither RadioButton nor CheckBox get no control.
                                    EnumExtensionAttribute enumAttr = ((Enum)eValue).GetAttribute<EnumExtensionAttribute>();

                                    /// Exculsive or
                                    if (enumAttr.Control == typeof(RadioButton))
                                    {
                                        // Radio buttons suit enums where exactly one value
                                        // applies. They share one parent panel and have no
                                        // GroupName, and WPF groups such RadioButtons by parent,
                                        // so checking one unchecks the rest.
                                        RadioButton radioButton = new();

                                        radioButton.Content = Properties.GetString(enumAttr.Name);
                                        radioButton.ToolTip = Properties.GetString(enumAttr.DisplayName);

                                        // The boxed enum is unboxed to int, which works only when
                                        // the enum's underlying type is int; any other underlying
                                        // type throws InvalidCastException.
                                        if ((int)(ItemSource.GetType().
                                            GetProperty(member.Name).
                                            GetValue(ItemSource)) ==
                                            (int)eValue)
                                        {
                                            radioButton.IsChecked = true;
                                        }
                                        else
                                        {
                                            radioButton.IsChecked = false;
                                        }
                                        // In a StackPanel with a set ControlWidth, the width is
                                        // split evenly; for example, 300 across 3 values gives 100
                                        // each. A WrapPanel, or a NaN ControlWidth, uses ItemWidth
                                        // instead, and if that is also NaN the width stays
                                        // automatic.
                                        if (!double.IsNaN(controlAttr.ControlWidth) && panel != null)
                                        {
                                            radioButton.Width = controlAttr.ControlWidth / eValues.Length;
                                        }
                                        else if (!double.IsNaN(controlAttr.ItemWidth))
                                        {
                                            radioButton.Width = controlAttr.ItemWidth;
                                        }

                                        // The path given to the constructor is replaced by
                                        // member.Name two lines later, so the binding always
                                        // targets the enum property. EnumConverter receives this
                                        // enum value as ConverterParameter.
                                        var bind = new Binding(eValue.ToString());
                                        bind.Source = ItemSource;
                                        bind.Path = new PropertyPath(member.Name);
                                        bind.Converter = new EnumConverter();
                                        bind.ConverterParameter = Enum.ToObject(type, eValue);
                                        bind.ValidatesOnNotifyDataErrors = false;

                                        radioButton.SetBinding(RadioButton.IsCheckedProperty, bind);

                                        // Only one of the two panels exists, so the
                                        // null-conditional calls add the control to whichever one
                                        // was created.
                                        panel?.Children.Add(radioButton);
                                        wrapPanel?.Children.Add(radioButton);
                                    }
                                    /// Or
                                    else if (enumAttr.Control == typeof(CheckBox))
                                    {
                                        // Check boxes treat the enum as a set of bit flags, where
                                        // several values can be on at once.
                                        CheckBox checkbox = new();

                                        checkbox.Content = Properties.GetString(enumAttr.Name);
                                        checkbox.ToolTip = Properties.GetString(enumAttr.DisplayName);

                                        // A value is checked when it shares any bit with the
                                        // current value; for example, a current value of 5 (binary
                                        // 101) checks the choice 4 but not 2. A zero-valued choice
                                        // is never initially checked, since x & 0 is 0. The same
                                        // int unboxing rule as for radio buttons applies.
                                        if (((int)(ItemSource.GetType().
                                            GetProperty(member.Name).
                                            GetValue(ItemSource)) &
                                            (int)eValue) > 0)
                                        {
                                            checkbox.IsChecked = true;
                                        }
                                        else
                                        {
                                            checkbox.IsChecked = false;
                                        }
                                        if (!double.IsNaN(controlAttr.ControlWidth) && panel != null)
                                        {
                                            checkbox.Width = controlAttr.ControlWidth / eValues.Length;
                                        }
                                        else if (!double.IsNaN(controlAttr.ItemWidth))
                                        {
                                            checkbox.Width = controlAttr.ItemWidth;
                                        }

                                        // All check boxes of this property share one
                                        // BitValueConverter instance, each passing its own enum
                                        // value as the parameter. The mode is set to TwoWay
                                        // explicitly so that a toggle writes back.
                                        var bind = new Binding(eValue.ToString());
                                        bind.Source = ItemSource;
                                        bind.Converter = converter;
                                        bind.ConverterParameter = Enum.ToObject(type, eValue);
                                        bind.Mode = BindingMode.TwoWay;
                                        bind.Path = new PropertyPath(member.Name);
                                        bind.ValidatesOnNotifyDataErrors = false;

                                        checkbox.SetBinding(CheckBox.IsCheckedProperty, bind);

                                        panel?.Children.Add(checkbox);
                                        wrapPanel?.Children.Add(checkbox);
                                    }
                                }

                                // Group-start properties never reach this point, so IsGroup here
                                // means IsGroup together with IsMember. The enum type must then
                                // carry an EnumExtensionAttribute, whose Name becomes the GroupBox
                                // header; without it, the lookup yields null and reading Name
                                // throws.
                                if (controlAttr.IsGroup)
                                {
                                    GroupBox enumGroupBox = new()
                                    {
                                        Header = Properties.GetString(type.GetCustomAttribute<EnumExtensionAttribute>().Name)
                                    };

                                    // The GroupBox replaces the header row, so the header
                                    // TextBlock built above is not shown for grouped enums.
                                    enumGroupBox.Content = (UIElement)panel ?? wrapPanel;

                                    if (groupContainer != null)
                                    {
                                        groupContainer.Children.Add(enumGroupBox);
                                    }
                                    else
                                    {
                                        gridProperties.Children.Add(enumGroupBox);
                                    }

                                    Grid.SetColumn(enumGroupBox, 1);
                                    Grid.SetRow(enumGroupBox, groupContainer == null ? currentRowNo : groupItemNo);
                                }
                                else
                                {
                                    // Without IsGroup, the choices are laid out like any other
                                    // input, with the header beside or above them.
                                    Grid itemContainer;
                                    if (panel != null)
                                    {
                                        itemContainer = BuildGridItem(header, panel, controlAttr);
                                    }
                                    else
                                    {
                                        itemContainer = BuildGridItem(header, wrapPanel, controlAttr);
                                    }

                                    /// Put into control
                                    if (groupContainer != null)
                                    {
                                        groupContainer.Children.Add(itemContainer);
                                    }
                                    else
                                    {
                                        gridProperties.Children.Add(itemContainer);
                                    }

                                    Grid.SetColumn(itemContainer, 1);
                                    Grid.SetRow(itemContainer, groupContainer == null ? currentRowNo : groupItemNo);
                                }
                            }

                            // Advances whichever counter was used for placement. This also runs
                            // for types that produced no control, leaving their row empty.
                            if (groupBox != null)
                            {
                                groupItemNo += 1;
                            }
                            else
                            {
                                currentRowNo += 1;
                            }
                        }
                    }
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// Returns true when the text contains any character outside digits, '.' and '-'; the preview
    /// handler treats true as input to block.
    /// </summary>
    private static bool IsDoubleText(string text)
    {
        return _regexdnum.IsMatch(text);
    }

    private void TextBox_PreviewDoubleTextInput(object sender, TextCompositionEventArgs e)
    {
        // Setting Handled to true stops the typed text from reaching the TextBox, so only digits,
        // '.' and '-' get through.
        e.Handled = IsDoubleText(e.Text);
    }

    private static bool IsIntText(string text)
    {
        return _regexinum.IsMatch(text);
    }

    private void TextBox_PreviewIntTextInput(object sender, TextCompositionEventArgs e)
    {
        // This checks the text before the new input is added. With 9 or more characters, for
        // example "123456789", every further keystroke is blocked, even one that would replace a
        // selection. Otherwise, only characters outside digits and '-' are blocked.
        if (!string.IsNullOrWhiteSpace(((TextBox)sender).Text) && ((TextBox)sender).Text.Length > 8)
        {
            e.Handled = true;
            return;
        }

        e.Handled = IsIntText(e.Text);
    }

    /// <summary>
    /// Sets the byte-array property to null and rebuilds the form, because the size label is fixed
    /// text that would otherwise keep showing the old size.
    /// </summary>
    private void ButtonClearOnClick(object sender, RoutedEventArgs e)
    {
        var f = (FlagContainer)((Button)sender).Tag;
        f.Property.SetValue(f.Container, null);

        DeployPropertyControls();
    }

    /// <summary>
    /// Lets the user pick an image file, stores its entire contents in the property and rebuilds so
    /// the size label shows the new length; cancelling changes nothing.
    /// </summary>
    private void ButtonUploadOnClick(object sender, RoutedEventArgs e)
    {
        var f = (FlagContainer)((Button)sender).Tag;
        OpenFileDialog dlg = new OpenFileDialog();
        dlg.Multiselect = false;
        dlg.DefaultExt = ".jpg";
        dlg.RestoreDirectory = true;
        // FilterIndex is 1-based, so the JPG entry is selected first. The last entry still allows
        // any file type, whose bytes are stored unchanged.
        dlg.FilterIndex = 1;
        if (IsJapanese)
        {
            dlg.Filter = "JPGファイル(.jpeg)|*.jpg|PNGファイル(.png)|*.png|BMPファイル(.bmp)|*.bmp|全てのファイル(*.*)|*.*";
        }
        else
        {
            dlg.Filter = "JPG File (.jpeg)|*.jpg|PNG File (.png)|*.png|BMP File(.bmp)|*.bmp|All Files(*.*)|*.*";
        }
        if (dlg.ShowDialog() == true)
        {
            // ReadAllBytes loads the whole file, and ToArray returns a copy of the stream's
            // contents to use as the new property value.
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(dlg.FileName));
            f.Property.SetValue(f.Container, ms.ToArray());
            ms.Close();
            ms.Dispose();

            DeployPropertyControls();
        }
    }

    /// <summary>
    /// Keeps one bit of an int property in step with a CheckBox whose Tag is a FlagContainer. The
    /// bit is cleared first and set again only when checked; for example, value 5 with Flag 4
    /// becomes 5 when checked and 1 when unchecked, with other bits untouched.
    /// </summary>
    private void CheckBoxOnChecked(object sender, RoutedEventArgs e)
    {
        CheckBox c = (CheckBox)sender;
        var f = (FlagContainer)c.Tag;

        // The property must hold a boxed int and IsChecked must not be null; otherwise the
        // unboxing or the read of Value throws.
        int i = (int)f.Property.GetValue(f.Container);

        i &= ~f.Flag;

        if (c.IsChecked.Value)
        {
            i |= f.Flag;
        }

        f.Property.SetValue(f.Container, i);
    }

    #endregion
}
