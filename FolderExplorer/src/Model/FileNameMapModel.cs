/*
 * Plain mapped row for the FileNameMapModel table, pairing an indexed numeric Index with an
 * OriginalName of up to 512 characters. Its auto-properties raise no change notifications.
 */
using System.ComponentModel;
using System.Windows.Controls.Extension;
using Shared.Core;
using Shared.Data;

namespace FolderExplorer.Model
{
    [Table(Name = @"FileNameMapModel")]
    public class FileNameMapModel : BindableObject
    {
        [DataGridExtension(Header = @"ID", Width = 50)]
        [DisplayName(@"ID")]
        [Column(Name = @"ID", DataType = typeof(int), IsPrimaryKey = true)]
        public long ID { get; set; }

        [Column(Name = @"Index", DataType = typeof(int))]
        [Index(@"Index")]
        [DisplayName(@"Index")]
        public long Index { get; set; }

        [Column(Name = @"OriginalName", DataType = typeof(string), Length = 512)]
        [DisplayName(@"OriginalName")]
        public string OriginalName { get; set; }
    }
}
