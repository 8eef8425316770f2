/*
 * Shows the application name and version, read from Directories, in an About window that its only
 * button closes.
 */
using System.Windows;
using Shared.Core;

namespace FolderExplorer
{
    /// <summary>
    /// DialogAbout.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogAbout : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DialogAbout()
        {
            InitializeComponent();
            ApplicationName.Text = Directories.ApplicationName;
            ApplicationVersion.Text = "Version " + Directories.ApplicationVersion;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
