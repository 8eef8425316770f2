using Shared.Core;
using Shared.Data;
using System.ComponentModel;

namespace AnonymousFolderMapModel
{
    /// <summary>
    /// ファイル名のインデックス用Class
    /// </summary>
    [Table(Name = "AnonymousFileMapModel")]
    public class AnonymousFileMapModel : BindableObject
    {
        /// <summary>
        /// ID
        /// </summary>
        [DisplayName("ID")]
        [Column(Name = "ID", DataType = typeof(int), IsPrimaryKey = true)]
        public long ID { get; set; }

        /// <summary>
        /// ファイル名
        /// </summary>
        [Column(Name = "FileName", DataType = typeof(string), Length = 1024)]
        [Index("FileName")]
        public string? FileName { get; set; }
    }

    /// <summary>
    /// フォルダ名のインデックス用Class
    /// </summary>
    [Table(Name = "AnonymousFolderMapModel")]
    public class AnonymousFolderMapModel : BindableObject
    {
        /// <summary>
        /// ID
        /// </summary>
        [Column(Name = "ID", DataType = typeof(int), IsPrimaryKey = true)]
        public long ID { get; set; }

        /// <summary>
        /// フォルダ名
        /// </summary>
        [Column(Name = "FolderName", DataType = typeof(string), Length = 1024)]
        [Index("FolderName")]
        public string? FolderName { get; set; }
    }
}
