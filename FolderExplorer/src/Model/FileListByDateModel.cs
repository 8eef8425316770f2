/*
 * Three aggregate row types with the same shape, one per date kind: creation, last access and last
 * write. Each row pairs a FolderID and one date with a running file count and total size. The Add
 * and Remove methods adjust both counters atomically through Interlocked, so several threads can
 * add to one row without a lock. Those methods write the backing fields directly and raise no
 * PropertyChanged. Only the TotalFileSize and FileCount setters notify, and they do so on every
 * assignment, even when the value is unchanged.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Extension;
using Shared.Core;
using Shared.Data;

namespace FolderExplorer.Model
{
    /// <summary>
    /// Aggregate keyed by creation date within a folder; the grid shows the date without a time
    /// part, as yyyy/MM/dd.
    /// </summary>
    [Table(Name = @"FileListByCreationDateModel")]
    public class FileListByCreationDateModel : BindableObject
    {
        public FileListByCreationDateModel()
        {
            IsDirty = false;
        }
        [Column(Name = @"ID", DataType = typeof(int), IsPrimaryKey = true)]
        public long ID { get; set; }
        /// <summary>
        /// Indexed link to the folder the totals belong to; the setter raises a notification only
        /// on change.
        /// </summary>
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
        private long _FolderID;

        private DateTime? _CreationTime;
        [Column(Name = @"CreationTime", DataType = typeof(string), Length = 32)]
        [DataGridExtension(Header = @"{HeaderCreationDateTime}", Width = 110, Format = @"yyyy/MM/dd")]
        [DisplayName(@"作成日時")]
        [Description(@"作成日時")]
        public DateTime? CreationTime
        {
            get
            {
                return _CreationTime;
            }
            set
            {
                // Null and non-null compare as different here, so clearing the date still raises
                // the notification.
                if ((_CreationTime != value))
                {
                    _CreationTime = value;
                    RaisePropertyChanged(@"CreationTime");
                }
            }
        }

        private long _TotalFileSize;
        /// <summary>
        /// The N0 format shows the total with thousands separators and no decimals.
        /// </summary>
        [Column(Name = @"TotalFileSize", DataType = typeof(int))]
        [DataGridExtension(Header = @"{HeaderTotalFileSize}", Width = 100, Format = @"N0")]
        [DisplayName(@"合計ファイルサイズ")]
        public long TotalFileSize
        {
            get
            {
                return _TotalFileSize;
            }
            set
            {
                // No equality guard, so every assignment raises PropertyChanged, even when the
                // value is the same.
                _TotalFileSize = value;
                RaisePropertyChanged(@"TotalFileSize");
            }
        }
        private long _FileCount;
        [Column(Name = @"FileCount", DataType = typeof(int))]
        [DataGridExtension(Header = @"{HeaderFileCount}", Width = 100, Format = @"N0")]
        [DisplayName(@"ファイル数")]
        public long FileCount
        {
            get
            {
                return _FileCount;
            }
            set
            {
                _FileCount = value;
                RaisePropertyChanged(@"FileCount");
            }
        }
        /// <summary>
        /// Adds _count files and _size bytes to the running totals. Each field is updated
        /// atomically, but the two updates are separate, so a reader can briefly see the new size
        /// with the old count.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddFileTypeCountAndSize(long _count, long _size)
        {
            Interlocked.Add(ref _TotalFileSize, _size);
            Interlocked.Add(ref _FileCount, _count);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RemoveFileTypeCountAndSize(long _count, long _size)
        {
            // Negates before adding. Remove(1, 4096) subtracts 4096 bytes and one file. Nothing
            // clamps the result, so removing more than was added leaves negative totals.
            Interlocked.Add(ref _TotalFileSize, _size * -1);
            Interlocked.Add(ref _FileCount, _count * -1);
        }
    }

    /// <summary>
    /// Same layout as the creation-date aggregate, keyed instead by last access date.
    /// </summary>
    [Table(Name = @"FileListByLastAccessDateModel")]
    public class FileListByLastAccessDateModel : BindableObject
    {
        public FileListByLastAccessDateModel()
        {
            IsDirty = false;
        }
        [Column(Name = @"ID", DataType = typeof(int), IsPrimaryKey = true)]
        public long ID { get; set; }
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
        private long _FolderID;

        private DateTime? _LastAccessTime;
        [Column(Name = @"LastAccessTime", DataType = typeof(string), Length = 32)]
        [DataGridExtension(Header = @"{HeaderLastAccess}", Width = 110, Format = @"yyyy/MM/dd")]
        [DisplayName(@"最終アクセス日時")]
        [Description(@"最終アクセス日時")]
        public DateTime? LastAccessTime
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

        private long _TotalFileSize;
        [Column(Name = @"TotalFileSize", DataType = typeof(int))]
        [DataGridExtension(Header = @"{HeaderTotalFileSize}", Width = 100, Format = @"N0")]
        [DisplayName(@"合計ファイルサイズ")]
        public long TotalFileSize
        {
            get
            {
                return _TotalFileSize;
            }
            set
            {
                _TotalFileSize = value;
                RaisePropertyChanged(@"TotalFileSize");
            }
        }
        private long _FileCount;
        [Column(Name = @"FileCount", DataType = typeof(int))]
        [DataGridExtension(Header = @"{HeaderFileCount}", Width = 100, Format = @"N0")]
        [DisplayName(@"ファイル数")]
        public long FileCount
        {
            get
            {
                return _FileCount;
            }
            set
            {
                _FileCount = value;
                RaisePropertyChanged(@"FileCount");
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddFileTypeCountAndSize(long _count, long _size)
        {
            // Direct field writes through Interlocked: the totals change, but no notification is
            // raised.
            Interlocked.Add(ref _TotalFileSize, _size);
            Interlocked.Add(ref _FileCount, _count);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RemoveFileTypeCountAndSize(long _count, long _size)
        {
            // Subtracts by adding the negated count and size, like the creation-date version.
            Interlocked.Add(ref _TotalFileSize, _size * -1);
            Interlocked.Add(ref _FileCount, _count * -1);
        }
    }

    /// <summary>
    /// Same layout again, keyed by last write date.
    /// </summary>
    [Table(Name = @"FileListByLastWriteDateModel")]
    public class FileListByLastWriteDateModel : BindableObject
    {
        public FileListByLastWriteDateModel()
        {
            IsDirty = false;
        }
        [Column(Name = @"ID", DataType = typeof(int), IsPrimaryKey = true)]
        public long ID { get; set; }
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
        private long _FolderID;

        private DateTime? _LastWriteTime;
        [Column(Name = @"LastWriteTime", DataType = typeof(string), Length = 32)]
        [DataGridExtension(Header = @"{HeaderLastUpdate}", Width = 110, Format = @"yyyy/MM/dd")]
        [DisplayName(@"更新日時")]
        [Description(@"更新日時")]
        public DateTime? LastWriteTime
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

        private long _TotalFileSize;
        [Column(Name = @"TotalFileSize", DataType = typeof(int))]
        [DataGridExtension(Header = @"{HeaderTotalFileSize}", Width = 100, Format = @"N0")]
        [DisplayName(@"合計ファイルサイズ")]
        public long TotalFileSize
        {
            get
            {
                return _TotalFileSize;
            }
            set
            {
                _TotalFileSize = value;
                RaisePropertyChanged(@"TotalFileSize");
            }
        }
        private long _FileCount;
        [Column(Name = @"FileCount", DataType = typeof(int))]
        [DataGridExtension(Header = @"{HeaderFileCount}", Width = 100, Format = @"N0")]
        [DisplayName(@"ファイル数")]
        public long FileCount
        {
            get
            {
                return _FileCount;
            }
            set
            {
                _FileCount = value;
                RaisePropertyChanged(@"FileCount");
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AddFileTypeCountAndSize(long _count, long _size)
        {
            // Atomic accumulation without notification; a bound grid shows the new totals only
            // after a setter raises a change.
            Interlocked.Add(ref _TotalFileSize, _size);
            Interlocked.Add(ref _FileCount, _count);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RemoveFileTypeCountAndSize(long _count, long _size)
        {
            // Remove(2, 1000) lowers the total by 1000 and the count by 2.
            Interlocked.Add(ref _TotalFileSize, _size * -1);
            Interlocked.Add(ref _FileCount, _count * -1);
        }
    }
}
