/*
 * Holds one scanned file as a bindable row: its name, size, three timestamps, attributes, hash,
 * signer and owning folder ID. Attributes on the class and its properties name the FileList table,
 * its columns and indexes, and the grid headers, widths and formats. Each persisted setter raises
 * PropertyChanged only when the value actually changes. The status brush, status tooltip and the
 * two letter strings are not stored; they are rebuilt on every read from the UpdateStatus,
 * Attributes and UpdatedElements backing fields. CompareFileElements compares fresh FileData with
 * a stored row and returns the differences as a flag mask, which can be stored through
 * UpdatedElements.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Extension;
using System.Windows.Media;
using FolderExplorer.Properties;
using Microsoft.Win32;
using Shared.Core;
using Shared.Data;
using Shared.Data.SQLite;
using Shared.Windows;
using static System.Environment;

namespace FolderExplorer.Model
{
    /// <summary>
    /// Maps to the FileList table; each Column attribute below names the column for the property it
    /// decorates, and the Index attributes name the columns to index.
    /// </summary>
    [Table(Name = @"FileList")]
    public class FileItemModel : BindableObject
    {
        /// <summary>
        /// Backing state shared by UpdateStatus, Status and StatusTooltip, so both display getters
        /// always reflect the last value set through UpdateStatus.
        /// </summary>
        private UpdateStatus _updatestatus;
        private DateTime? _Date;
        private long _FolderID;
        /// <summary>
        /// A new row starts with IsDirty set to false, so creating and filling an instance does not
        /// by itself count as an edit in the construction step.
        /// </summary>
        public FileItemModel()
        {
            IsDirty = false;
        }
        /// <summary>
        /// The property is long, but the column attribute declares an int data type; FolderID,
        /// FileSize and the enum-backed columns follow the same pattern.
        /// </summary>
        [Column(Name = @"ID", DataType = typeof(int), IsPrimaryKey = true)]
        [DataGridExtension(Header = @"{HeaderID}", Width = 50)]
        [DisplayName(@"ID")]
        public long ID { get; set; }

        /// <summary>
        /// Turns the update status into a brush for the grid's star column. A single pure state
        /// gets one colour, and a combined state gets a softer variant. StatusTooltip supplies the
        /// hover text for this column.
        /// </summary>
        [DataGridExtension(Header = @"{HeaderStar}", Type = typeof(System.Windows.Media.Color), Width = 10, Tooltip = @"StatusTooltip")]
        public System.Windows.Media.SolidColorBrush Status
        {
            get
            {
                // The exact-equality tests must come before the HasFlag tests. Otherwise a value
                // that is exactly Deleted would match the HasFlag branch and show IndianRed
                // instead of Crimson.
                if (_updatestatus == UpdateStatus.Same)
                {
                    return Brushes.Transparent;
                }

                if (_updatestatus == UpdateStatus.Updated)
                {
                    return Brushes.PaleGoldenrod;
                }
                if (_updatestatus == UpdateStatus.Added)
                {
                    return Brushes.LightSeaGreen;
                }
                if (_updatestatus == UpdateStatus.Deleted)
                {
                    // 完全に削除
                    return Brushes.Crimson;
                }
                // Reached only when Deleted is combined with other flags. For example,
                // Deleted|Updated fails the exact test above and stops here, so Deleted outranks
                // Updated, and Updated outranks Added.
                if (_updatestatus.HasFlag(UpdateStatus.Deleted))
                {
                    return Brushes.IndianRed;
                }
                // A value such as Updated|Added is neither exactly Updated nor exactly Added, and
                // it has no Deleted flag, so it stops here and shows YellowGreen.
                if (_updatestatus.HasFlag(UpdateStatus.Updated))
                {
                    return Brushes.YellowGreen;
                }
                if (_updatestatus.HasFlag(UpdateStatus.Added))
                {
                    return Brushes.SkyBlue;
                }
                // Used for any value that matched none of the tests above.
                return Brushes.LightSlateGray;
            }
        }
        /// <summary>
        /// Builds hover text for the status column by joining localized names with ":" in the fixed
        /// order Deleted, Updated, Added. For example, Deleted|Added yields the StatusDeleted text,
        /// then ":", then the StatusAdded text.
        /// </summary>
        public string StatusTooltip
        {
            get
            {
                var _Tooltip = "";
                if (_updatestatus.HasFlag(UpdateStatus.Deleted))
                {
                    if (_Tooltip.Length > 0) { _Tooltip += @":"; }
                    _Tooltip += FolderExplorer.Properties.Resources.StatusDeleted;
                }
                if (_updatestatus.HasFlag(UpdateStatus.Updated))
                {
                    if (_Tooltip.Length > 0) { _Tooltip += @":"; }
                    _Tooltip += FolderExplorer.Properties.Resources.StatusUpdated;
                }
                if (_updatestatus.HasFlag(UpdateStatus.Added))
                {
                    if (_Tooltip.Length > 0) { _Tooltip += @":"; }
                    _Tooltip += FolderExplorer.Properties.Resources.StatusAdded;
                }
                // When no flag matched, the tooltip shows the StatusNA resource instead of an
                // empty string.
                if (_Tooltip.Length == 0) { _Tooltip = FolderExplorer.Properties.Resources.StatusNA; }



                return _Tooltip;
            }
        }
        /// <summary>
        /// Flag-style status of the row, stored as an int and indexed. Its setter drives the
        /// refresh of the computed Status brush.
        /// </summary>
        [DisplayName(@"ステータス")]
        [Description(@"ステータス")]
        [Column(Name = @"UpdateStatus", DataType = typeof(int))]
        [Index(@"UpdateStatus")]
        public UpdateStatus UpdateStatus
        {
            get
            {
                return _updatestatus;
            }
            set
            {
                if (_updatestatus != value)
                {
                    _updatestatus = value;
                    RaisePropertyChanged(@"UpdateStatus");
                    // Status has no backing field of its own, so it is announced here; without
                    // this call the grid would keep showing the old colour.
                    RaisePropertyChanged(@"Status");
                }
            }
        }
        /// <summary>
        /// Timestamp for the row, indexed for lookups. Like the other DateTime? columns, it is
        /// declared as a string column of length 32, while the grid formats it to the second.
        /// </summary>
        [Column(Name = @"Date", DataType = typeof(string), Length = 32)]
        [Index(@"Date")]
        [DataGridExtension(Header = @"{HeaderGetDate}", Width = 120, Format = @"yyyy/MM/dd HH:mm:ss")]
        [DisplayName(@"取得日付")]
        [Description(@"取得した日時")]
        public DateTime? Date
        {
            get
            {
                return _Date;
            }
            set
            {
                // Comparing two nullable values treats null and non-null as different, so changing
                // from null to a time, or back to null, still raises the notification.
                if ((_Date != value))
                {
                    _Date = value;
                    RaisePropertyChanged(@"Date");
                }
            }
        }
        [Column(Name = @"FolderID", DataType = typeof(int))]
        [Index(@"FolderID")]
        public long FolderID
        {
            get
            {
                return _FolderID;
            }
            set
            {
                if (_FolderID != value)
                {
                    _FolderID = value;
                    RaisePropertyChanged(@"FolderID");
                }
            }
        }
        private string _FileName;

        /// <summary>
        /// Indexed name column of up to 512 characters; CompareFileElements compares it against
        /// FileData.Name.
        /// </summary>
        [Column(Name = @"FileName", DataType = typeof(string), Length = 512)]
        [Index(@"FileName")]
        [DataGridExtension(Header = @"{HeaderFile}", Width = 300)]
        [DisplayName(@"ファイル")]
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                if (_FileName != value)
                {
                    _FileName = value;
                    RaisePropertyChanged(@"FileName");
                }
            }
        }
        private long _FileSize;

        /// <summary>
        /// Byte length of the file; CompareFileElements compares it against FileData.Length to set
        /// the Size flag.
        /// </summary>
        [Column(Name = @"FileSize", DataType = typeof(int))]
        [DataGridExtension(Header = @"{HeaderSize}", Width = 80)]
        [DisplayName(@"サイズ")]
        public long FileSize
        {
            get
            {
                return _FileSize;
            }
            set
            {
                if (_FileSize != value)
                {
                    _FileSize = value;
                    RaisePropertyChanged(@"FileSize");
                }
            }
        }
        private System.DateTime? _CreationTime;

        [Column(Name = @"CreationTime", DataType = typeof(string), Length = 32)]
        [DataGridExtension(Header = @"{HeaderCreationDateTime}", Width = 120, Format = @"yyyy/MM/dd HH:mm:ss")]
        [DisplayName(@"作成日時")]
        [Description(@"作成日時")]
        public System.DateTime? CreationTime
        {
            get
            {
                return _CreationTime;
            }
            set
            {
                if ((_CreationTime != value))
                {
                    _CreationTime = value;
                    RaisePropertyChanged(@"CreationTime");
                }
            }
        }
        private System.DateTime? _LastWriteTime;
        [Column(Name = @"LastWriteTime", DataType = typeof(string), Length = 32)]
        [DataGridExtension(Header = @"{HeaderLastUpdate}", Width = 120, Format = @"yyyy/MM/dd HH:mm:ss")]
        [DisplayName(@"更新日時")]
        [Description(@"更新日時")]
        public System.DateTime? LastWriteTime
        {
            get
            {
                return _LastWriteTime;
            }
            set
            {
                if ((_LastWriteTime != value))
                {
                    _LastWriteTime = value;
                    RaisePropertyChanged(@"LastWriteTime");
                }
            }
        }
        private System.DateTime? _LastAccessTime;
        [Column(Name = @"LastAccessTime", DataType = typeof(string), Length = 32)]
        [DataGridExtension(Header = @"{HeaderLastAccess}", Width = 120, Format = @"yyyy/MM/dd HH:mm:ss")]
        [DisplayName(@"最終アクセス日時")]
        [Description(@"最終アクセス日時")]
        public System.DateTime? LastAccessTime
        {
            get
            {
                return _LastAccessTime;
            }
            set
            {
                if ((_LastAccessTime != value))
                {
                    _LastAccessTime = value;
                    RaisePropertyChanged(@"LastAccessTime");
                }
            }
        }
        /// <summary>
        /// Protected rather than private, so derived types can read or write the raw flags. Writing
        /// the field directly skips both change notifications.
        /// </summary>
        protected FileAttributes _Attributes;
        [Column(Name = @"Attributes", DataType = typeof(int))]
        public System.IO.FileAttributes Attributes
        {
            get
            {
                return _Attributes;
            }
            set
            {
                if ((_Attributes != value))
                {
                    _Attributes = value;
                    RaisePropertyChanged(@"Attributes");
                    // AttributesName is computed from _Attributes, so it must be announced here
                    // for the grid's letter column to update.
                    RaisePropertyChanged(@"AttributesName");
                }
            }
        }
        /// <summary>
        /// Display-only, with no column of its own; it is rebuilt from Attributes on each read, and
        /// the Attributes setter raises its change.
        /// </summary>
        [DataGridExtension(Header = @"{HeaderAttributes}", Width = 60)]
        [DisplayName(@"ファイル属性")]
        [Description(@"ファイル属性")]
        public string AttributesName
        {
            get
            {
                // Letters are appended in the fixed order A, R, S, H, T, C, O, P. For example,
                // ReadOnly|Archive|Hidden becomes "ARH". Any flag outside these eight adds
                // nothing, so a plain Normal file shows an empty string.
                string attributeLetters = "";

                if (_Attributes.HasFlag(FileAttributes.Archive)) { attributeLetters += "A"; }
                if (_Attributes.HasFlag(FileAttributes.ReadOnly)) { attributeLetters += "R"; }
                if (_Attributes.HasFlag(FileAttributes.System)) { attributeLetters += "S"; }
                if (_Attributes.HasFlag(FileAttributes.Hidden)) { attributeLetters += "H"; }
                if (_Attributes.HasFlag(FileAttributes.Temporary)) { attributeLetters += "T"; }
                if (_Attributes.HasFlag(FileAttributes.Compressed)) { attributeLetters += "C"; }
                if (_Attributes.HasFlag(FileAttributes.Offline)) { attributeLetters += "O"; }
                // "P" is the letter used for a sparse file.
                if (_Attributes.HasFlag(FileAttributes.SparseFile)) { attributeLetters += "P"; }

                return attributeLetters;
            }
        }


        /// <summary>
        /// Mask of which file properties differed at the last comparison; it is typically filled
        /// from CompareFileElements.
        /// </summary>
        private FileUpdatedElement _UpdatedElements;
        [Column(Name = @"UpdatedElements", DataType = typeof(int))]
        public FileUpdatedElement UpdatedElements
        {
            get
            {
                return _UpdatedElements;
            }
            set
            {
                if ((_UpdatedElements != value))
                {
                    _UpdatedElements = value;
                    RaisePropertyChanged(@"UpdatedElements");
                    // UpdatedElementsName is derived from this mask, so both names are raised
                    // together.
                    RaisePropertyChanged(@"UpdatedElementsName");
                }
            }
        }
        /// <summary>
        /// Builds the difference mask by starting from None and ORing in one flag for each field
        /// that differs between the scanned filedata and the stored file. If name and size both
        /// differ, the result is Name|Size. The Hash flag is never set here.
        /// </summary>
        public static FileUpdatedElement CompareFileElements(FileData filedata, FileItemModel file)
        {
            var updatedElements = FileUpdatedElement.None;

            // The comparison uses the current culture and is case-sensitive, so "a.txt" versus
            // "A.txt" counts as a name change.
            if (String.Compare(filedata.Name, file.FileName, StringComparison.CurrentCulture) != 0)
            {
                updatedElements = updatedElements | FileUpdatedElement.Name;
            }
            if (filedata.Attributes != file.Attributes)
            {
                updatedElements = updatedElements | FileUpdatedElement.Attributes;
            }
            // Calling .Value requires the stored CreationTime to be set; a null value throws
            // InvalidOperationException. The same precondition applies to LastAccessTime and
            // LastWriteTime below.
            if (DateTime.Compare(filedata.CreationTime, file.CreationTime.Value) != 0)
            {
                updatedElements = updatedElements | FileUpdatedElement.CreationTime;
            }
            if (DateTime.Compare(filedata.LastAccessTime, file.LastAccessTime.Value) != 0)
            {
                updatedElements = updatedElements | FileUpdatedElement.LastAccessTime;
            }
            if (DateTime.Compare(filedata.LastWriteTime, file.LastWriteTime.Value) != 0)
            {
                updatedElements = updatedElements | FileUpdatedElement.LastWriteTime;
            }
            // Length is compared as a raw byte count against FileSize.
            if (filedata.Length != file.FileSize)
            {
                updatedElements = updatedElements | FileUpdatedElement.Size;
            }

            return updatedElements;
        }
        [DataGridExtension(Header = @"{HeaderUpdatedAttributes}", Width = 60)]
        [DisplayName(@"更新された属性")]
        [Description(@"更新された属性")]
        public string UpdatedElementsName
        {
            get
            {
                // Letters follow the fixed order A, C, L, W, S, H. For example, LastWriteTime|Size
                // gives "WS". The Name flag has no letter in this string.
                string elementLetters = "";

                if (_UpdatedElements.HasFlag(FileUpdatedElement.Attributes)) { elementLetters += "A"; }
                if (_UpdatedElements.HasFlag(FileUpdatedElement.CreationTime)) { elementLetters += "C"; }
                if (_UpdatedElements.HasFlag(FileUpdatedElement.LastAccessTime)) { elementLetters += "L"; }
                if (_UpdatedElements.HasFlag(FileUpdatedElement.LastWriteTime)) { elementLetters += "W"; }
                if (_UpdatedElements.HasFlag(FileUpdatedElement.Size)) { elementLetters += "S"; }
                if (_UpdatedElements.HasFlag(FileUpdatedElement.Hash)) { elementLetters += "H"; }

                return elementLetters;
            }
        }
        /// <summary>
        /// Hash algorithm chosen for this row, shown in the grid and stored as an int column.
        /// </summary>
        private HashMethod _HashArgorithm;
        [DataGridExtension(Header = @"{HeaderHash}", Width = 60)]
        [DisplayName(@"ハッシュアルゴリズム")]
        [Column(Name = @"HashArgorithm", DataType = typeof(int))]
        public HashMethod HashArgorithm
        {
            get
            {
                return _HashArgorithm;
            }
            set
            {
                if (_HashArgorithm != value)
                {
                    _HashArgorithm = value;
                    RaisePropertyChanged(@"HashArgorithm");
                }
            }
        }
        /// <summary>
        /// Starts as an empty string rather than null, although the column is declared nullable.
        /// </summary>
        private string _HashValue = "";
        [DataGridExtension(Header = @"{HeaderHashValue}", Width = 300)]
        [DisplayName(@"ハッシュ値")]
        [Column(Name = @"HashValue", DataType = typeof(string), Length = 512, CanBeNull = true)]
        public string HashValue
        {
            get
            {
                return _HashValue;
            }
            set
            {
                if (_HashValue != value)
                {
                    _HashValue = value;
                    RaisePropertyChanged(@"HashValue");
                }
            }
        }

        /// <summary>
        /// Signer text, up to 512 characters; null when no value has been assigned.
        /// </summary>
        private string? _Signer;
        [DataGridExtension(Header = @"{HeaderSigner}", Width = 400)]
        [DisplayName(@"署名")]
        [Column(Name = @"Signer", DataType = typeof(string), Length = 512, CanBeNull = true)]
        public string? Signer
        {
            get
            {
                return _Signer;
            }
            set
            {
                if (_Signer != value)
                {
                    _Signer = value;
                    RaisePropertyChanged(@"Signer");
                }
            }
        }


        /// <summary>
        /// Link to the owning folder node. It carries no Column attribute, unlike the mapped
        /// properties, and has no change notification.
        /// </summary>
        public FolderNode? Folder { get; set; }

    }
}
