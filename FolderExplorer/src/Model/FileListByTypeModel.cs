/*
 * Aggregate row for one application and file extension within a folder. It holds a running file
 * count and total byte size, shown in the grid with thousands separators. FolderID,
 * ApplicationName and FileExtension raise PropertyChanged only when their value changes.
 * AddFileTypeCountAndSize and RemoveFileTypeCountAndSize adjust the two totals atomically through
 * Interlocked, without notifications, so several threads can add to the same row.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Controls.Extension;
using Shared.Core;
using Shared.Data;

namespace FolderExplorer.Model
{
    [Table(Name = @"FileListByType")]
    public class FileListByTypeModel : BindableObject
    {
        public FileListByTypeModel()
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
        private string _ApplicationName;

        /// <summary>
        /// Indexed application column of up to 64 characters, so rows can be grouped or looked up
        /// by application.
        /// </summary>
        [Column(Name = @"ApplicationName", DataType = typeof(string), Length = 64)]
        [Index(@"ApplicationName")]
        [DataGridExtension(Header = @"{HeaderApplication}", Width = 200)]
        [DisplayName(@"アプリケーション")]
        public string ApplicationName
        {
            get
            {
                return _ApplicationName;
            }
            set
            {
                if (_ApplicationName != value)
                {
                    _ApplicationName = value;
                    RaisePropertyChanged(@"ApplicationName");
                }
            }
        }

        private string _FileExtension;
        /// <summary>
        /// Extension column of up to 64 characters; together with ApplicationName and FolderID it
        /// identifies what this row counts.
        /// </summary>
        [Column(Name = @"FileExtension", DataType = typeof(string), Length = 64)]
        [DataGridExtension(Header = @"{HeaderExtension}", Width = 90)]
        [DisplayName(@"拡張子")]
        public string FileExtension
        {
            get
            {
                return _FileExtension;
            }
            set
            {
                if (_FileExtension != value)
                {
                    _FileExtension = value;
                    RaisePropertyChanged(@"FileExtension");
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
                // Assignment always notifies; there is no equality guard, unlike the setters
                // above.
                _TotalFileSize = value;
                RaisePropertyChanged(@"TotalFileSize");
            }
        }
        private long _FileCount;
        [Column(Name = @"FileCount", DataType = typeof(int))]
        [DataGridExtension(Header = @"{HeaderFileCount}", Width = 80, Format = @"N0")]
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
            Interlocked.Add(ref _TotalFileSize, _size);
            Interlocked.Add(ref _FileCount, _count);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RemoveFileTypeCountAndSize(long _count, long _size)
        {
            // The reverse of the add: the size and count are negated and added, with no clamping
            // below zero.
            Interlocked.Add(ref _TotalFileSize, _size * -1);
            Interlocked.Add(ref _FileCount, _count * -1);
        }
    }
}
