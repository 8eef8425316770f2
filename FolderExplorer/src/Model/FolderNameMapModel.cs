/*
 * Maps a numeric Index to an OriginalName string and stores each pair as a row of the
 * FolderNameMapModel table, keyed by ID.
 */
using System.ComponentModel;
using System.Windows.Controls.Extension;

using Shared.Core;
using Shared.Data;

namespace FolderExplorer.Model;
[Table(Name = "FolderNameMapModel")]
public class FolderNameMapModel : BindableObject
{
    /// <summary>
    /// ID
    /// </summary>
    [DataGridExtension(Header = "ID", Width = 50)]
    [DisplayName("ID")]
    [Column(Name = "ID", DataType = typeof(int), IsPrimaryKey = true)]
    public long ID { get; set; }

    /// <summary>
    /// Declared long but mapped to an int column and indexed; unlike ID, it has no data grid column
    /// attribute.
    /// </summary>
    [DisplayName("Index")]
    [Column(Name = "Index", DataType = typeof(int))]
    [Index("Index")]
    public long Index { get; set; }

    /// <summary>
    /// フォルダ名
    /// </summary>
    [DisplayName("OriginalName")]
    [Column(Name = "OriginalName", DataType = typeof(string), Length = 512)]
    public string OriginalName { get; set; } = default!;
}
