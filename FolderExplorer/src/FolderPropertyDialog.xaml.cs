/*
 * A property window that shows any object it is given through data binding, and closes when OK is
 * clicked or Enter is released.
 */
using System.Windows;
using System.Windows.Input;

namespace FolderExplorer
{
    /// <summary>
    /// FolderPropertyDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class FolderPropertyDialog : Window
    {
        public FolderPropertyDialog(object file)
        {
            InitializeComponent();
            this.DataContext = file;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Handled on KeyUp, so the window closes only after Enter is let go.
            if (e.Key == Key.Enter)
            {
                this.Close();
            }
        }
    }
}
