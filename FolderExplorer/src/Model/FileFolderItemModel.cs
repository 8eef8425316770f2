/*
 * Bindable row model for a file-system listing, where each instance holds one file or folder's
 * identity, sizes, timestamps, attributes, hash and signer. Column attributes map it to the
 * FileFolderList table, and DataGridExtension attributes describe its grid columns. Most setters
 * store the value and raise a change notification only when it differs, but the folder totals and
 * the error count notify on every assignment. Status, AttributesName and UpdatedElementsName are
 * computed from backing fields rather than stored, so the UpdateStatus and UpdatedElements setters
 * also announce those derived names.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls.Extension;
using System.Windows.Media;

using Shared.Core;
using Shared.Data;
using Shared.WPF;

namespace FolderExplorer.Model;

[Table(Name = "FileFolderList")]
public class FileFolderItemModel : BindableObject
{
		/// <summary>
		/// Starts each new instance with the inherited IsDirty flag cleared.
		/// </summary>
		public FileFolderItemModel()
		{
				IsDirty = false;
		}

		/// <summary>
		/// Primary key column; as an auto-property it raises no change notification when assigned.
		/// </summary>
		[DataGridExtension(Header = "ID", Width = 50)]
		[DisplayName("ID")]
		[Column(Name = "ID", DataType = typeof(int), IsPrimaryKey = true)]
		public long ID { get; set; }

		// 更新ステータスの表色
		[DataGridExtension(Header = "{HeaderStar}", Type = typeof(Color), Width = 10)]
		public SolidColorBrush Status
		{
			// Exact single states are tested before flag membership, so a pure Deleted value gets
			// Crimson while a combined value containing Deleted falls through to the HasFlag tests
			// below.
			get
			{
				if (this._updatestatus == UpdateStatus.Same)
				{
					return System.Windows.Media.Brushes.Transparent;
				}
				else if (this._updatestatus == UpdateStatus.Updated)
				{
					return System.Windows.Media.Brushes.PaleGoldenrod;
				}
				else if (this._updatestatus == UpdateStatus.Added)
				{
					return System.Windows.Media.Brushes.LightSeaGreen;
				}
				else if (this._updatestatus == UpdateStatus.Deleted)
				{
					return System.Windows.Media.Brushes.Crimson;
				}
				else if (this._updatestatus.HasFlag(UpdateStatus.Deleted))
				{
					return System.Windows.Media.Brushes.IndianRed;
				}
				else if (this._updatestatus.HasFlag(UpdateStatus.Updated))
				{
					return System.Windows.Media.Brushes.YellowGreen;
				}
				else if (this._updatestatus.HasFlag(UpdateStatus.Added))
				{
					return System.Windows.Media.Brushes.SkyBlue;
				}
				// Reached by any value that matches none of the equality or flag tests above.
				return System.Windows.Media.Brushes.LightSlateGray;
			}
		}
		/// <summary>
		/// Shared by UpdateStatus and the computed Status brush, which reads it directly.
		/// </summary>
		private UpdateStatus _updatestatus;

		[DisplayName("ステータス")]
		[Column(Name = "UpdateStatus", DataType = typeof(int)), Index("UpdateStatus")]
		[Description("ステータス")]
		public UpdateStatus UpdateStatus 
		{ 
      get => _updatestatus;
      set 
			{
				if (_updatestatus != value)
				{
					this._updatestatus = value;
					RaisePropertyChanged();
					// Status has no setter of its own, so bound views only redraw the colour
					// because this extra notification follows every real status change.
					RaisePropertyChanged("Status");
				}
			}
		}

		[DataGridExtension(Header = "{HeaderGetDate}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss")]
		[DisplayName("取得日付")]
		[Column(Name = "Date", DataType = typeof(string), Length = 32), Index("Date"), Description("取得した日時")]
		public DateTime? Date
		{
			get => _Date;
			set
			{
				if (_Date!=value)
				{
					_Date = value;
					RaisePropertyChanged();
				}
			}
		}
		private DateTime? _Date;

		/// <summary>
		/// Persisted and indexed but carries no DataGridExtension attribute, unlike the visible
		/// columns.
		/// </summary>
		[Column(Name = "FolderID", DataType = typeof(int)), Index("FolderID")]
		public long FolderID
		{
			get => _FolderID;
			set 
			{
				if (_FolderID != value)
				{
					_FolderID = value;
					RaisePropertyChanged();
				}
			}
		}

		private long _FolderID;

		[DataGridExtension(Header = "{HeaderFolder}", Width = 300)]
	  [Column(Name = "FolderName", DataType = typeof(string), Length = 512), DisplayName("フォルダー名")]
		public string FolderName
		{
			get => _FolderName;
      set
			{
				if (_FolderName != value)
				{
					_FolderName = value;
					RaisePropertyChanged();
				}
			}
		}

  private string? _FolderName;

		[DataGridExtension(Header = "{HeaderFile}", Width = 300)]
		[DisplayName("ファイル")]
	  [Column(Name = "FileName", DataType = typeof(string), Length = 512), Index("FileName")]
		public string FileName
		{
			get => _FileName;
      set
			{
				if (_FileName!=value)
				{
					_FileName = value;
					RaisePropertyChanged();
				}
			}
		}
  private string? _FileName;

		[DataGridExtension(Header = "{HeaderSize}", Width = 80)]
		[DisplayName("サイズ")]
		[Column(Name = "FileSize", DataType = typeof(int))]
		public long FileSize 
		{ 
            get => _FileSize; 	
            set 
			{ 
				if (_FileSize != value)
				{
					_FileSize = value; 
					RaisePropertyChanged();
				}
			}
		}
		private long _FileSize;

		[DataGridExtension(Header = "{HeaderFolderSize}", Width = 100)]
		[Column(Name = "FolderSize", DataType = typeof(int))]
		[DisplayName("フォルダーサイズ")]
		public long FolderSize
		{
			get => _FolderSize;
			set
			{
				// Unlike most setters here, this notifies even when the same value is assigned
				// again; the same holds for the two folder counts and ErrorFileCount.
				_FolderSize = value;
				RaisePropertyChanged();
			}
		}

		protected long _FolderSize;

		[DataGridExtension(Header = "{HeaderTotalFileCountUnderFolder}", Width = 80)]
		[Column(Name = "FolderFileCount", DataType = typeof(int))]
		[DisplayName("フォルダー内ファイル総数")]
		public long FolderFileCount 
		{ 
			get => _FolderFileCount; 		
			set 
			{
				_FolderFileCount = value;
				RaisePropertyChanged();
			}
		}
		protected long _FolderFileCount;

		[DataGridExtension(Header = "{HeaderTotalFolderCountUnderFolder}", Width = 80)]
		[Column(Name = "FolderFolderCount", DataType = typeof(int))]
		[DisplayName("フォルダー内フォルダ総数")]
		public long FolderFolderCount
		{
			get => _FolderFolderCount;
			set
			{
				_FolderFolderCount = value;
				RaisePropertyChanged();
			}
		}
		protected long _FolderFolderCount;

		/// <summary>
		/// Has no Column attribute, unlike the other counts.
		/// </summary>
		[DataGridExtension(Header = "{HeaderErrorFileCount}", Width = 80)]
		[DisplayName("エラーファイル数")]
		public long ErrorFileCount
		{
			get => _ErrorFileCount;
			set
			{
				_ErrorFileCount = value;
				RaisePropertyChanged();
			}
		}
		protected long _ErrorFileCount;


		[DataGridExtension(Header = "{HeaderCreattionDate}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss")]
		[DisplayName("作成日時")]
		[Column(Name = "CreationTime", DataType = typeof(string), Length = 32), Description("作成日時")]
    public DateTime? CreationTime
		{
			get => _CreationTime;
      set
			{
				if (_CreationTime != value)
				{
					_CreationTime = value;
					RaisePropertyChanged();
				}
			}
		}
		private DateTime? _CreationTime;

		[DataGridExtension(Header = "{HeaderLastUpdate}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss")]
		[DisplayName("更新日時")]
		[Column(Name = "LastWriteTime", DataType = typeof(string), Length = 32), Description("更新日時")]
    public DateTime? LastWriteTime
		{
			get => _LastWriteTime;
      set
			{
				if (_LastWriteTime != value)
				{
					_LastWriteTime = value;
					RaisePropertyChanged();
				}
			}
		}
		private DateTime? _LastWriteTime;

		[DataGridExtension(Header = "{HeaderLastAccess}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss")]
		[DisplayName("最終アクセス日時")]
		[Column(Name = "LastAccessTime", DataType = typeof(string), Length = 32), Description("最終アクセス日時")]
    public DateTime? LastAccessTime
		{
			get => _LastAccessTime;
      set
			{
				if (_LastAccessTime != value)
				{
					_LastAccessTime = value;
					RaisePropertyChanged();
				}
			}
		}
		private DateTime? _LastAccessTime;

		/// <summary>
		/// Holds the raw flags; AttributesName derives its display text from the same backing
		/// field.
		/// </summary>
		[Column(Name = "Attributes", DataType = typeof(int))]
    public FileAttributes Attributes
		{
			get => _Attributes;
      set
			{
				if (_Attributes != value)
				{
					_Attributes = value;
					RaisePropertyChanged();
				}
			}
		}

		protected FileAttributes _Attributes;


		[DataGridExtension(Header = "{HeaderAttributes}", Width = 60)]
		[DisplayName("ファイル属性"), Description("ファイル属性")]
		public string AttributesName
		{
			// Appends one letter per recognised flag in the fixed order A, R, S, H, T, C, O, P, so
			// ReadOnly plus Hidden gives "RH" and Archive plus SparseFile gives "AP". Flags not
			// tested here, such as Directory, add nothing, so a plain directory yields an empty
			// string.
			get
			{
				string result = "";
				if (this._Attributes.HasFlag(FileAttributes.Archive))
				{
					result += "A";
				}
				if (this._Attributes.HasFlag(FileAttributes.ReadOnly))
				{
					result += "R";
				}
				if (this._Attributes.HasFlag(FileAttributes.System))
				{
					result += "S";
				}
				if (this._Attributes.HasFlag(FileAttributes.Hidden))
				{
					result += "H";
				}
				if (this._Attributes.HasFlag(FileAttributes.Temporary))
				{
					result += "T";
				}
				if (this._Attributes.HasFlag(FileAttributes.Compressed))
				{
					result += "C";
				}
				if (this._Attributes.HasFlag(FileAttributes.Offline))
				{
					result += "O";
				}
				if (this._Attributes.HasFlag(FileAttributes.SparseFile))
				{
					result += "P";
				}
				return result;
			}
		}

		/// <summary>
		/// Flags recording which elements changed; the display string is built in
		/// UpdatedElementsName.
		/// </summary>
		[Column(Name = "UpdatedElements", DataType = typeof(int))]
		public FileUpdatedElement UpdatedElements
		{
			get => _UpdatedElements;
      set
			{
				if (_UpdatedElements != value)
				{
					_UpdatedElements = value;
					RaisePropertyChanged();
					// UpdatedElementsName is computed, so this notification is what refreshes its
					// bound cell.
					RaisePropertyChanged("UpdatedElementsName");
				}
			}
		}

		private FileUpdatedElement _UpdatedElements;

		[DataGridExtension(Header = "{HeaderUpdatedAttributes}", Width = 60)]
		[DisplayName("更新された属性"), Description("更新された属性")]
		public string UpdatedElementsName
		{
			// Letters follow the fixed order A, C, L, W, S, H; for example LastWriteTime plus Size
			// gives "WS", and no flags give an empty string.
			get
			{
				string result = "";
				if (this._UpdatedElements.HasFlag(FileUpdatedElement.Attributes))
				{
					result += "A";
				}
				if (this._UpdatedElements.HasFlag(FileUpdatedElement.CreationTime))
				{
					result += "C";
				}
				if (this._UpdatedElements.HasFlag(FileUpdatedElement.LastAccessTime))
				{
					result += "L";
				}
				if (this._UpdatedElements.HasFlag(FileUpdatedElement.LastWriteTime))
				{
					result += "W";
				}
				if (this._UpdatedElements.HasFlag(FileUpdatedElement.Size))
				{
					result += "S";
				}
				if (this._UpdatedElements.HasFlag(FileUpdatedElement.Hash))
				{
					result += "H";
				}
				return result;
			}
		}

		[DataGridExtension(Header = "{HeaderHash}", Width = 60)]
		[DisplayName("ハッシュアルゴリズム")]
  [Column(Name = "HashArgorithm", DataType = typeof(int))]
		public HashMethod HashArgorithm
		{
			get => _HashArgorithm;
      set
			{
				if (_HashArgorithm != value)
				{
					_HashArgorithm = value;
					RaisePropertyChanged();
				}
			}
		}

		private HashMethod _HashArgorithm;


		[DataGridExtension(Header = "{HeaderHashValue}", Width = 300)]
		[DisplayName("ハッシュ値")]
		[Column(Name = "HashValue", DataType = typeof(string), Length = 512, CanBeNull = true)]
		public string HashValue
		{
			get => _HashValue;
      set
			{
				if (_HashValue != value)
				{
					_HashValue = value;
					RaisePropertyChanged();
				}
			}
		}
  /// <summary>
  /// Starts as an empty string, so the getter returns a non-null value before any assignment even
  /// though the column allows null.
  /// </summary>
  private string _HashValue = "";


		[DataGridExtension(Header = "{HeaderSigner}", Width = 400)]
		[DisplayName("署名")]
		[Column(Name = "Signer", DataType = typeof(string), Length = 512, CanBeNull = true)]
  public string Signer
		{
			get => _Signer;
      set
			{
				if (_Signer != value)
				{
					_Signer = value;
					RaisePropertyChanged();
				}
			}
		}
		private string? _Signer;
}
