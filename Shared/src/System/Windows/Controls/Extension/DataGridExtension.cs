using ClosedXML.Excel;
using Shared.Dialog;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Properties = Shared.Resources.Properties;

namespace System.Windows.Controls.Extension;

/// <summary>
/// Marks a model property as a DataGrid column. Header is a resource key such as "{HeaderSize}";
/// Format is a binding StringFormat ("N0", "{0:F1}", "yyyy/MM/dd"); Type picks a special cell:
/// typeof(ProgressBar) for a percentage bar, typeof(Color) for a cell painted with the property's
/// brush, whose tooltip is the property named by Tooltip; that text, not the brush, sorts and
/// exports the column, which has no text to sort or export without it.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class DataGridExtensionAttribute : Attribute
{
    public string Header;
    public double Width = double.NaN;
    public string Format;
    public Type Type;
    public string SortingPath;
    public int DisplayIndex = -1;
    public string Tooltip;
}

/// <summary>
/// One column in the column chooser, and one entry of a saved column configuration.
/// </summary>
public class ColumnHeaderItem
{
    public bool IsEnabled { get; set; }
    public string Title { get; set; }
    public int DisplayIndex { get; set; }
}

/// <summary>
/// DataGrid and ListBox helpers: columns from DataGridExtensionAttribute, saved column widths and
/// layout, the column chooser, and copying or exporting the rows.
/// </summary>
public static class DataGridExtension
{
    public static void SetColumns(this DataGrid grid, Type modelType)
    {
        grid.AutoGenerateColumns = false;
        grid.Columns.Clear();
        var indexes = new List<(DataGridColumn Column, int Index)>();
        foreach (var prop in modelType.GetProperties())
        {
            var attr = prop.GetCustomAttribute<DataGridExtensionAttribute>();
            if (attr == null)
            {
                continue;
            }
            var binding = new Binding(prop.Name) { Mode = BindingMode.OneWay, StringFormat = attr.Format };
            DataGridColumn column;
            if (attr.Type == typeof(ProgressBar))
            {
                var bar = new FrameworkElementFactory(typeof(ProgressBar));
                bar.SetBinding(RangeBase.ValueProperty, new Binding(prop.Name) { Mode = BindingMode.OneWay });
                var text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetBinding(TextBlock.TextProperty, binding);
                text.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                var cell = new FrameworkElementFactory(typeof(Grid));
                cell.AppendChild(bar);
                cell.AppendChild(text);
                column = new DataGridTemplateColumn { CellTemplate = new DataTemplate { VisualTree = cell } };
            }
            else if (attr.Type == typeof(Color))
            {
                var cell = new FrameworkElementFactory(typeof(Border));
                cell.SetBinding(Border.BackgroundProperty, new Binding(prop.Name) { Mode = BindingMode.OneWay });
                if (attr.Tooltip != null)
                {
                    cell.SetBinding(FrameworkElement.ToolTipProperty, new Binding(attr.Tooltip) { Mode = BindingMode.OneWay });
                }
                column = new DataGridTemplateColumn { CellTemplate = new DataTemplate { VisualTree = cell } };
            }
            else
            {
                column = new DataGridTextColumn { Binding = binding };
            }
            column.Header = Properties.GetString(attr.Header);
            column.Width = double.IsNaN(attr.Width) ? DataGridLength.Auto : new DataGridLength(attr.Width);
            column.SortMemberPath = attr.SortingPath ?? (attr.Type == typeof(Color) ? attr.Tooltip : prop.Name);
            column.IsReadOnly = true;
            grid.Columns.Add(column);
            if (attr.DisplayIndex >= 0)
            {
                indexes.Add((column, attr.DisplayIndex));
            }
        }
        foreach (var (column, index) in indexes.Where(i => i.Index < grid.Columns.Count))
        {
            column.DisplayIndex = index;
        }
    }

    public static void ExportColumnsWidth(this DataGrid grid, string file)
        => File.WriteAllText(file, JsonSerializer.Serialize(grid.Columns.Select(c => c.ActualWidth)));

    /// <summary>
    /// Applies widths saved by ExportColumnsWidth; a missing file or one saved for another set of
    /// columns is ignored.
    /// </summary>
    public static void ImportColumnsWidth(this DataGrid grid, string file)
    {
        var widths = File.Exists(file) ? JsonSerializer.Deserialize<double[]>(File.ReadAllText(file)) : null;
        if (widths?.Length == grid.Columns.Count)
        {
            for (int i = 0; i < widths.Length; i++)
            {
                grid.Columns[i].Width = new DataGridLength(widths[i]);
            }
        }
    }

    public static void ExportColumnsConfig(this DataGrid grid, string file)
        => File.WriteAllText(file, JsonSerializer.Serialize(grid.Columns.Select(c => new ColumnHeaderItem
        {
            IsEnabled = c.Visibility == Visibility.Visible,
            Title = c.Header?.ToString(),
            DisplayIndex = c.DisplayIndex,
        })));

    /// <summary>
    /// Applies column order and visibility saved by ExportColumnsConfig; a missing file or one
    /// saved for another set of columns is ignored.
    /// </summary>
    public static void ImportColumnsConfig(this DataGrid grid, string file)
    {
        var items = File.Exists(file) ? JsonSerializer.Deserialize<ColumnHeaderItem[]>(File.ReadAllText(file)) : null;
        if (items?.Length == grid.Columns.Count)
        {
            for (int i = 0; i < items.Length; i++)
            {
                grid.Columns[i].Visibility = items[i].IsEnabled ? Visibility.Visible : Visibility.Hidden;
            }
            foreach (var (item, i) in items.Select((item, i) => (item, i)).OrderBy(x => x.item.DisplayIndex))
            {
                grid.Columns[i].DisplayIndex = item.DisplayIndex;
            }
        }
    }

    /// <summary>
    /// A right click on a column header opens the column chooser.
    /// </summary>
    public static void SetColumnChooser(this DataGrid grid, Window owner)
    {
        grid.PreviewMouseRightButtonUp += (sender, e) =>
        {
            for (var element = e.OriginalSource as DependencyObject; element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (element is DataGridColumnHeader)
                {
                    new ColumnChooserDialog(owner, grid).ShowDialog();
                    e.Handled = true;
                    return;
                }
            }
        };
    }

    public static void CopyToClipboard(this DataGrid grid, bool withHeader)
        => Clipboard.SetText(string.Join(Environment.NewLine, Rows(grid, withHeader).Select(r => string.Join("\t", r))));

    public static void ExportToExcelFile(this DataGrid grid, string fileName, string sheetName, bool withHeader)
        => SaveSheet(Rows(grid, withHeader), fileName, sheetName);

    public static void CopyToClipboard(this ListBox list)
        => Clipboard.SetText(string.Join(Environment.NewLine, Lines(list)));

    public static void ExportToExcelFile(this ListBox list, string fileName, string sheetName)
        => SaveSheet(Lines(list).Select(l => new object[] { l }), fileName, sheetName);

    /// <summary>
    /// The visible columns in display order: the header row if asked for, then one row per item
    /// with each column's value read through its sort path.
    /// </summary>
    private static IEnumerable<object[]> Rows(DataGrid grid, bool withHeader)
    {
        var columns = grid.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
        if (withHeader)
        {
            yield return columns.Select(c => c.Header).ToArray();
        }
        foreach (var item in grid.Items)
        {
            yield return columns.Select(c => item.GetType().GetProperty(c.SortMemberPath ?? "")?.GetValue(item)).ToArray();
        }
    }

    private static IEnumerable<string> Lines(ListBox list)
        => list.Items.Cast<object>().Select(i => string.IsNullOrEmpty(list.DisplayMemberPath)
            ? i?.ToString()
            : i?.GetType().GetProperty(list.DisplayMemberPath)?.GetValue(i)?.ToString());

    private static void SaveSheet(IEnumerable<object[]> rows, string fileName, string sheetName)
    {
        using var book = new XLWorkbook();
        var sheet = book.AddWorksheet(sheetName);
        int r = 1;
        foreach (var row in rows)
        {
            for (int c = 0; c < row.Length; c++)
            {
                sheet.Cell(r, c + 1).Value = XLCellValue.FromObject(row[c]);
            }
            r++;
        }
        book.SaveAs(fileName);
    }
}
