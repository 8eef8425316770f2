// Stand-in for WindowsAPICodePack's CommonOpenFileDialog (not served by any package registry):
// only the members this program calls, handing on to WPF's OpenFolderDialog / OpenFileDialog.
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// For a folder picker this stub drops EnsurePathExists and RestoreDirectory, which the
    /// library's dialog applies as options for folders too.
    /// </summary>
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }
        public string InitialDirectory { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool RestoreDirectory { get; set; }
        public string Title { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            bool? result;
            if (IsFolderPicker)
            {
                var dialog = new OpenFolderDialog { Title = Title, InitialDirectory = InitialDirectory };
                result = dialog.ShowDialog();
                FileName = dialog.FolderName;
            }
            else
            {
                var dialog = new OpenFileDialog { Title = Title, InitialDirectory = InitialDirectory, CheckPathExists = EnsurePathExists, RestoreDirectory = RestoreDirectory };
                result = dialog.ShowDialog();
                FileName = dialog.FileName;
            }
            return result == true ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose()
        {
        }
    }
}
