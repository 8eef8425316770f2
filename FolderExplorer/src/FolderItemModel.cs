/*
 * Defines one grid row and database record for a scanned folder; the attributes on its properties
 * drive both the grid columns and the table mapping. Setters store into backing fields and raise
 * change notification. The read-only text and colour properties are computed from those fields, so
 * a setter also raises the names of the computed properties that read its field. The update state
 * is treated as a set of flags and turned into a colour and a tooltip, while file attributes and
 * changed elements become short letter codes.
 */
using FolderExplorer.Model;
using FolderExplorer.Properties;

using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls.Extension;
using System.Windows.Media;

namespace FolderExplorer {
    /// <summary>
    /// 各行の表示モデル
    /// </summary>
    [Shared.Data.Table( Name = "FolderList" )]
    public class FolderItemModel : Shared.Core.BindableObject {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public FolderItemModel() {
            // IsDirty belongs to the base class; a freshly built row starts out as not modified.
            this.IsDirty = false;
        }

        /// <summary>
        /// インデックス
        /// </summary>
        [DataGridExtension( Header = "{HeaderID}", Width = 50, DisplayIndex = 1 )]
        [DisplayName( nameof( ID ) )]
        [Shared.Data.Column( Name = nameof( ID ), DataType = typeof( int ), IsPrimaryKey = true )]
        public long ID { get; set; }

        /// <summary>
        /// 親ノードのインデックス
        /// </summary>
        [DisplayName( "ParenhtID" )]
        [Shared.Data.Column( Name = nameof( ParentID ), DataType = typeof( int ) )]
        [Shared.Data.Index( nameof( ParentID ) )]
        public long ParentID { get; set; }

        /// <summary>
        /// Backing field for UpdateStatus, read directly by Status and StatusTooltip so both always
        /// reflect the same value.
        /// </summary>
        private UpdateStatus _updatestatus;

        /// <summary>
        /// カラーコンバーター
        /// </summary>
        [DataGridExtension( Header = "{HeaderStar}", Type = typeof( Color ), Width = 10, DisplayIndex = 2 )]
        public SolidColorBrush Status {
            get {
                // Exact single values are tested before the HasFlag checks, so a plain Deleted
                // gets Crimson while a combined value that includes Deleted falls through to
                // IndianRed.
                if ( _updatestatus == UpdateStatus.Same ) {
                    return Brushes.Transparent;
                }
                if ( _updatestatus == UpdateStatus.Updated ) {
                    return Brushes.PaleGoldenrod;
                }
                if ( _updatestatus == UpdateStatus.Added ) {
                    return Brushes.LightSeaGreen;
                }
                if ( _updatestatus == UpdateStatus.Deleted ) {
                    return Brushes.Crimson;
                }
                // Combined values are ranked Deleted, then Updated, then Added: a value holding
                // both Updated and Added fails the Deleted test and returns YellowGreen.
                if ( _updatestatus.HasFlag( UpdateStatus.Deleted ) ) {
                    return Brushes.IndianRed;
                }
                if ( _updatestatus.HasFlag( UpdateStatus.Updated ) ) {
                    return Brushes.YellowGreen;
                }
                if ( _updatestatus.HasFlag( UpdateStatus.Added ) ) {
                    return Brushes.SkyBlue;
                }

                // Reached only when no known flag is set but the value is not Same, for example
                // a number read back from the database that matches no flag.
                return Brushes.LightSlateGray;
            }
        }

        public string StatusTooltip {
            get {
                // Names are appended in the fixed order Deleted, Updated, Added, joined by colons;
                // for Updated plus Added the result is the Updated text, a colon, then the Added
                // text.
                string ret = "";
                if ( _updatestatus.HasFlag( UpdateStatus.Deleted ) ) {
                    // The separator is added only once ret already holds a name, so the first name
                    // never gets a leading colon.
                    if ( ret.Length > 0 ) {
                        ret += ":";
                    }

                    ret += Resources.StatusDeleted;
                }

                if ( _updatestatus.HasFlag( UpdateStatus.Updated ) ) {
                    if ( ret.Length > 0 ) {
                        ret += ":";
                    }

                    ret += Resources.StatusUpdated;
                }

                if ( _updatestatus.HasFlag( UpdateStatus.Added ) ) {
                    if ( ret.Length > 0 ) {
                        ret += ":";
                    }

                    ret += Resources.StatusAdded;
                }

                // An empty result means no flag matched, which includes Same, so the tooltip is
                // never empty.
                if ( ret.Length == 0 ) {
                    ret = Resources.StatusNA;
                }

                return ret;
            }
        }


        [DisplayName( "ステータス" )]
        [Description( "ステータス" )]
        [Shared.Data.Column( Name = "UpdateStatus", DataType = typeof( int ) )]
        [Shared.Data.Index( nameof( UpdateStatus ) )]
        public UpdateStatus UpdateStatus {
            get => _updatestatus;
            set {
                // The equality check skips all three notifications when the value is unchanged.
                if ( _updatestatus != value ) {
                    _updatestatus = value;
                    // Status and StatusTooltip have no setters and are computed from this field,
                    // so the grid only redraws them when change is raised here.
                    this.RaisePropertyChanged( nameof( UpdateStatus ) );
                    this.RaisePropertyChanged( nameof( Status ) );
                    this.RaisePropertyChanged( nameof( StatusTooltip ) );
                }
            }
        }

        /// <summary>
        /// Date
        /// </summary>
        protected DateTimeOffset? _Date;

        /// <summary>
        /// Date
        /// </summary>
        [DataGridExtension( Header = "{HeaderUpdate}", Width = 130, Format = "yyyy/MM/dd HH:mm:ss" )]
        [DisplayName( "取得日付" )]
        [Description( "取得した日時" )]
        [Shared.Data.Column( Name = nameof( Date ), DataType = typeof( string ), Length = 32 )]
        [Shared.Data.Index( nameof( Date ) )]
        public DateTime? Date {
            get {
                // The offset is dropped here, so callers get the clock time held in _Date with an
                // Unspecified kind rather than the instant itself.
                return _Date?.DateTime;
            }
            set {
                // The incoming DateTime is converted to DateTimeOffset before comparing; the
                // conversion takes its offset from the Kind (Utc gives zero, Local or Unspecified
                // the local offset), and the comparison is on the UTC instant, so two values
                // naming the same moment count as equal and raise nothing.
                if ( _Date != (DateTimeOffset?)value ) {
                    _Date = value;
                    this.RaisePropertyChanged( nameof( Date ) );
                }
            }
        }

        /// <summary>
        /// Plain auto property: setting it raises no PropertyChanged, unlike the other column
        /// properties.
        /// </summary>
        [DataGridExtension( Header = "{HeaderFolder}", Width = 300 )]
        [Shared.Data.Column( Name = "FolderName", DataType = typeof( string ), Length = 512 )]
        [DisplayName( "フォルダー名" )]
        public string FolderName { get; set; }

        /// <summary>
        /// サイズ
        /// </summary>
        protected long _sizeinfolder;
        /// <summary>
        /// サイズ
        /// </summary>
        [DataGridExtension( Header = "{HeaderTotalFileSize}", Width = 100, Format = "N0" )]
        [Shared.Data.Column( Name = nameof( SizeInFolder ), DataType = typeof( int ) )]
        [DisplayName( "合計ファイルサイズ" )]
        public long SizeInFolder {
            get => _sizeinfolder;
            set {
                // Unlike the date setters, the size and count setters raise notification on every
                // assignment, even when the value does not change.
                _sizeinfolder = value;
                this.RaisePropertyChanged( nameof( SizeInFolder ) );
            }
        }

        /// <summary>
        /// FolderSize
        /// </summary>
        protected long _FolderSize;
        /// <summary>
        /// FolderSize
        /// </summary>
        [DataGridExtension( Header = "{HeaderFolderSize}", Width = 100 )]
        [Shared.Data.Column( Name = nameof( FolderSize ), DataType = typeof( int ) )]
        [DisplayName( "フォルダーサイズ" )]
        public long FolderSize {
            get => _FolderSize;
            set {
                _FolderSize = value;
                this.RaisePropertyChanged( nameof( FolderSize ) );
            }
        }


        protected long _FolderFileCount;
        [DataGridExtension( Header = "{HeaderTotalFileCountUnderFolder}", Width = 80 )]
        [Shared.Data.Column( Name = nameof( FolderFileCount ), DataType = typeof( int ) )]
        [DisplayName( "フォルダー内ファイル総数" )]
        public long FolderFileCount {
            get => _FolderFileCount;
            set {
                _FolderFileCount = value;
                this.RaisePropertyChanged( nameof( FolderFileCount ) );
            }
        }

        protected long _FolderFolderCount;
        [DataGridExtension( Header = "{HeaderTotalFolderCountUnderFolder}", Width = 80 )]
        [Shared.Data.Column( Name = nameof( FolderFolderCount ), DataType = typeof( int ) )]
        [DisplayName( "フォルダー内フォルダ総数" )]
        public long FolderFolderCount {
            get => _FolderFolderCount;
            set {
                _FolderFolderCount = value;
                this.RaisePropertyChanged( nameof( FolderFolderCount ) );
            }
        }

        /// <summary>
        /// Has a grid column but no Column attribute, unlike the neighbouring counts.
        /// </summary>
        protected long _ErrorFileCount;
        [DataGridExtension( Header = "{HeaderErrorFileCount}", Width = 80 )]
        [DisplayName( "エラーファイル数" )]
        public long ErrorFileCount {
            get => _ErrorFileCount;
            set {
                _ErrorFileCount = value;
                this.RaisePropertyChanged( nameof( ErrorFileCount ) );
            }
        }

        /// <summary>
        /// ファイルの作成日時
        /// </summary>
        protected DateTime? _CreationTime;
        /// <summary>
        /// ファイルの作成日時
        /// </summary>
        [DataGridExtension( Header = "{HeaderCreationDateTime}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss" )]
        [DisplayName( "作成日時" )]
        [Description( "作成日時" )]
        [Shared.Data.Column( Name = nameof( CreationTime ), DataType = typeof( string ), Length = 64 )]
        public DateTime? CreationTime {
            get => _CreationTime;
            set {
                // Nullable comparison: null to a value, a value to null, or one date to a
                // different one counts as a change; null to null does not.
                if ( _CreationTime != value ) {
                    _CreationTime = value;
                    this.RaisePropertyChanged( nameof( CreationTime ) );
                }
            }
        }
        /// <summary>
        /// ファイルの最終更新日時
        /// </summary>
        protected DateTime? _LastWriteTime;
        /// <summary>
        /// ファイルの最終更新日時
        /// </summary>
        [DataGridExtension( Header = "{HeaderLastUpdate}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss" )]
        [DisplayName( "更新日時" )]
        [Description( "更新日時" )]
        [Shared.Data.Column( Name = nameof( LastWriteTime ), DataType = typeof( string ), Length = 64 )]
        public DateTime? LastWriteTime {
            get => _LastWriteTime;
            set {
                if ( _LastWriteTime != value ) {
                    _LastWriteTime = value;
                    this.RaisePropertyChanged( nameof( LastWriteTime ) );
                }
            }
        }

        /// <summary>
        /// ファイルの最終アクセス日時
        /// </summary>
        protected DateTime? _LastAccessTime;
        /// <summary>
        /// ファイルの最終アクセス日時
        /// </summary>
        [DataGridExtension( Header = "{HeaderLastAccess}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss" )]
        [DisplayName( "最終アクセス日時" )]
        [Description( "最終アクセス日時" )]
        [Shared.Data.Column( Name = nameof( LastAccessTime ), DataType = typeof( string ), Length = 64 )]
        public DateTime? LastAccessTime {
            get => _LastAccessTime;
            set {
                if ( _LastAccessTime != value ) {
                    _LastAccessTime = value;
                    this.RaisePropertyChanged( nameof( LastAccessTime ) );
                }
            }
        }

        /// <summary>
        /// フォルダー属性
        /// </summary>
        protected FileAttributes _Attributes;
        /// <summary>
        /// フォルダー属性
        /// </summary>
        [Shared.Data.Column( Name = nameof( Attributes ), DataType = typeof( int ) )]
        public FileAttributes Attributes {
            get => _Attributes;
            set {
                if ( _Attributes != value ) {
                    _Attributes = value;
                    this.RaisePropertyChanged( nameof( Attributes ) );
                    // The raw flags carry a Column attribute but no grid attribute; the grid shows
                    // AttributesName, which is computed from this field, so it is notified here or
                    // its cell would keep the old letters.
                    this.RaisePropertyChanged( nameof( AttributesName ) );
                }
            }
        }

        [DataGridExtension( Header = "{HeaderAttributes}", Width = 60 )]
        [DisplayName( "フォルダー属性" )]
        [Description( "フォルダー属性" )]
        public string AttributesName {
            get {
                // Letters are appended in the fixed order A, R, S, H, T, C, O, P for Archive,
                // ReadOnly, System, Hidden, Temporary, Compressed, Offline and SparseFile, so
                // ReadOnly plus Hidden gives "RH". Other flags such as Directory add no letter,
                // and a value with none of these gives an empty string.
                string ret = "";
                if ( _Attributes.HasFlag( FileAttributes.Archive ) ) {
                    ret += "A";
                }

                if ( _Attributes.HasFlag( FileAttributes.ReadOnly ) ) {
                    ret += "R";
                }

                if ( _Attributes.HasFlag( FileAttributes.System ) ) {
                    ret += "S";
                }

                if ( _Attributes.HasFlag( FileAttributes.Hidden ) ) {
                    ret += "H";
                }

                if ( _Attributes.HasFlag( FileAttributes.Temporary ) ) {
                    ret += "T";
                }

                if ( _Attributes.HasFlag( FileAttributes.Compressed ) ) {
                    ret += "C";
                }

                if ( _Attributes.HasFlag( FileAttributes.Offline ) ) {
                    ret += "O";
                }

                if ( _Attributes.HasFlag( FileAttributes.SparseFile ) ) {
                    ret += "P";
                }

                return ret;
            }
        }

        /// <summary>
        /// 変更された属性
        /// </summary>
        private FileUpdatedElement _UpdatedElements;
        /// <summary>
        /// 変更された属性
        /// </summary>
        [Shared.Data.Column( Name = nameof( UpdatedElements ), DataType = typeof( int ) )]
        public FileUpdatedElement UpdatedElements {
            get => _UpdatedElements;
            set {
                if ( _UpdatedElements != value ) {
                    _UpdatedElements = value;
                    this.RaisePropertyChanged( nameof( UpdatedElements ) );
                    // UpdatedElementsName is computed from this field, so both names are raised
                    // together.
                    this.RaisePropertyChanged( nameof( UpdatedElementsName ) );
                }
            }
        }

        [DataGridExtension( Header = "{HeaderUpdatedAttributes}", Width = 60 )]
        [DisplayName( "更新された属性" )]
        [Description( "更新された属性" )]
        public string UpdatedElementsName {
            get {
                // Same scheme for changed elements: A, C, L, W for Attributes, CreationTime,
                // LastAccessTime and LastWriteTime in that order, so CreationTime plus
                // LastWriteTime gives "CW" and no change gives an empty string.
                string ret = "";
                if ( _UpdatedElements.HasFlag( FileUpdatedElement.Attributes ) ) {
                    ret += "A";
                }

                if ( _UpdatedElements.HasFlag( FileUpdatedElement.CreationTime ) ) {
                    ret += "C";
                }

                if ( _UpdatedElements.HasFlag( FileUpdatedElement.LastAccessTime ) ) {
                    ret += "L";
                }

                if ( _UpdatedElements.HasFlag( FileUpdatedElement.LastWriteTime ) ) {
                    ret += "W";
                }

                return ret;
            }
        }

        /// <summary>
        /// Tree node this row belongs to; it carries neither a Column nor a grid attribute.
        /// </summary>
        public FolderNode Folder { get; set; }
    }
}
