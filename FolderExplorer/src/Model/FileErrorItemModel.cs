/*
 * Extends the file row model with an error message, mapped to an indexed ErrorDescription column
 * of the FileErrorList table and shown as a grid column; the setter notifies bound views only when
 * the text actually changes.
 */
using System;
using System.Windows.Controls.Extension;

using Shared.Core;
using Shared.Data;
using Shared.WPF;
using System.ComponentModel;



namespace FolderExplorer.Model;
[Table(Name = "FileErrorList")]
public class FileErrorItemModel : FileItemModel
{
    private string? _ErrorDescription;
    [DataGridExtension(Header = "{HeaderErrorDescription}", Width = 300)]
    [DisplayName("エラーメッセージ")]
    [Column(Name = "ErrorDescription", DataType = typeof(string), Length = 512), Index("ErrorDescription")]
    public string ErrorDescription
    {
        get => _ErrorDescription;
        set
        {
            if (_ErrorDescription != value)
            {
                _ErrorDescription = value;
                RaisePropertyChanged();
            }
        }
    }
}
