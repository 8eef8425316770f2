/*
 * Displays the properties of whatever object is passed in, bound as the window's DataContext. The
 * window closes on the OK button, or when the Escape key is released.
 */
using System.Windows;
using System.Windows.Input;

namespace FolderExplorer
{
    /// <summary>
    /// ファイルのプロパティのダイアログクラス
    /// </summary>
    public partial class FilePropertyDialog : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="file">ファイル名</param>
        public FilePropertyDialog(object file)
        {
            InitializeComponent();
            this.DataContext = file;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
