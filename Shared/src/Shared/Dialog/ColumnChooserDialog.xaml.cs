/*
 * Lets the user choose which columns of a DataGrid are visible. The constructor copies each
 * column's visibility, header text and display index into a list bound to the list box. It then
 * places the window at the mouse position over the grid, clamped to the work area. OK writes each
 * item's IsEnabled back to the column at the same index, while Cancel or Escape closes without
 * touching the grid.
 */
using Shared.Extension;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Extension;
using System.Windows.Input;

namespace Shared.Dialog
{
  /// <summary>
  /// ColumnChooserDialog.xaml の相互作用ロジック
  /// </summary>
  public partial class ColumnChooserDialog : Window
  {
    #region メンバー変数

    private DataGrid dataGrid;
    private List<ColumnHeaderItem> listColumns;
    private IEnumerable<ColumnHeaderItem>? items;

    #endregion

    #region コンストラクタ

    /// <summary>
    /// コンストラクタ
    /// ・X、Y位置を数値で指定すると96DPIのみ対応で、現在のDPIに手動対応する必要があるため、
    ///   企画書画面を横に長くし、DataGridの右クリック位置を基準にしてダイアログを出力する
    /// </summary>
    /// <param name="owner">オーナー</param>
    /// <param name="grid">該当データグリッド</param>
    public ColumnChooserDialog(System.Windows.Window owner, DataGrid grid)
    {
      dataGrid = grid;
      InitializeComponent();

      // Items are added in Columns order, so item i always corresponds to Columns[i], which the OK
      // handler relies on.
      listColumns = new List<ColumnHeaderItem>();
      foreach (DataGridColumn column in dataGrid.Columns)
      {
        listColumns.Add(new ColumnHeaderItem()
        {
          IsEnabled = column.Visibility == Visibility.Visible,
          Title = column?.Header?.ToString(),
          DisplayIndex = column!.DisplayIndex,
        });
      }

      Owner = owner;
      // The mouse position relative to the grid is turned into screen coordinates, then divided by
      // the owner's scale factor before being used as Left and Top.
      Point position = Mouse.GetPosition(grid);
      Point ds = owner.GetDpiScaleFactor();
      position = grid.PointToScreen(position);
      position.X = position.X / ds.X;
      position.Y = position.Y / ds.Y;

      // Keeps the dialog inside the work area; for example, with Width 300 and a 1920-wide work
      // area, an X of 1800 becomes 1620.
      position.X = Math.Max(position.X, 0);
      position.Y = Math.Max(position.Y, 0);
      position.X = Math.Min(position.X, SystemParameters.WorkArea.Width - this.Width);
      position.Y = Math.Min(position.Y, SystemParameters.WorkArea.Height - this.Height);
      this.Left = position.X;
      this.Top = position.Y;
      // Manual makes the window use Left and Top instead of a computed start location.
      this.WindowStartupLocation = WindowStartupLocation.Manual;
      this.ItemsSource = listColumns;
    }

    #endregion

    #region プロパティ

    /// <summary>
    /// 表示する項目X
    /// </summary>
    public IEnumerable<ColumnHeaderItem>? ItemsSource
    {
      get
      {
        return items;
      }
      set
      {
        // Also rebinds the list box, so it may only be set after InitializeComponent has created
        // listBoxColumns.
        items = value;
        listBoxColumns.ItemsSource = value;
      }
    }
    #endregion

    #region 関数リスナー

    /// <summary>
    /// OKボタン押下
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ButtonOK_Click(object sender, RoutedEventArgs e)
    {
      // On a modal dialog, setting DialogResult also closes the window, so no Close call is needed
      // here.
      DialogResult = true;
      for (int i = 0; i < listColumns.Count; i++)
      {
        dataGrid.Columns[i].Visibility = listColumns[i].IsEnabled ? Visibility.Visible : Visibility.Hidden;
      }
    }

    /// <summary>
    /// キャンセルボタン押下
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      this.Close();
    }

    /// <summary>
    /// KeyUp
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Window_KeyUp(object sender, KeyEventArgs e)
    {
      // Escape is handled the same way as Cancel.
      if (e.Key == Key.Escape)
      {
        DialogResult = false;
        this.Close();
      }
    }

    #endregion
  }
}
