/*
 * One search-result row, stored in the SearchResultList table and shown in a data grid through
 * DataGridExtension columns. Stored values live in backing fields whose setters notify only on a
 * real change. Status, AttributesName and UpdatedElementsName are read-only views computed from
 * those fields. The setters of UpdateStatus, Attributes and UpdatedElements raise an extra
 * notification for the matching view so the grid refreshes it. The constructor sets IsDirty to
 * false, so a newly built row starts unmarked.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls.Extension;
using System.Windows.Media;

using Shared.Core;
using Shared.Data;
using System.Diagnostics.CodeAnalysis;

namespace FolderExplorer.Model;

[Table(Name = "SearchResultList")]
public class SearchResultItemModel : BindableObject
{
    public SearchResultItemModel() => IsDirty = false;

    /// <summary>
    /// ID
    /// </summary>
    [DataGridExtension(Header = "ID", Width = 50)]
    [DisplayName("ID")]
    [Column(Name = "ID", DataType = typeof(int), IsPrimaryKey = true)]
    public long ID { get; set; }

    /// <summary>
    /// ステータス更新要素（DB用）
    /// </summary>
    private UpdateStatus _updatestatus;
    /// <summary>
    /// ステータス(ステータスバー表示用)
    /// </summary>
    [DataGridExtension(Header = "{HeaderStar}", Type = typeof(Color), Width = 10)]
    public SolidColorBrush Status
    {
        // Exact values are tested before the HasFlag checks. A lone Deleted gets Crimson, while
        // Deleted combined with other flags falls through to IndianRed. Among combinations,
        // Deleted outranks Updated, which outranks Added.
        get
        {
            if (_updatestatus == 0)
            {
                return Brushes.Transparent;
            }
            else if (_updatestatus == UpdateStatus.Updated)
            {
                return Brushes.PaleGoldenrod;
            }
            else if (_updatestatus == UpdateStatus.Added)
            {
                return Brushes.LightSeaGreen;
            }
            else if (_updatestatus == UpdateStatus.Deleted)
            {
                return Brushes.Crimson;

            }
            else if (_updatestatus.HasFlag(UpdateStatus.Deleted))
            {
                return Brushes.IndianRed;
            }
            else if (_updatestatus.HasFlag(UpdateStatus.Updated))
            {
                // Example: Added | Updated matches no exact value and lacks Deleted, so it shows
                // YellowGreen.
                return Brushes.YellowGreen;
            }
            else if (_updatestatus.HasFlag(UpdateStatus.Added))
            {
                return Brushes.SkyBlue;
            }

            return Brushes.LightSlateGray;
        }
    }
    /// <summary>
    /// The raw flag value is stored as an int column; Status has no column and is only its visible
    /// form.
    /// </summary>
    [DisplayName("ステータス")]
    [Description("ステータス")]
    [Column(Name = "UpdateStatus", DataType = typeof(int))]
    [Index("UpdateStatus")]
    public UpdateStatus UpdateStatus
    {
        get => _updatestatus;
        set
        {
            // Equal assignments return early, so neither UpdateStatus nor Status is raised.
            if (_updatestatus != value)
            {
                _updatestatus = value;
                RaisePropertyChanged();
                // Status has no setter, so this extra notification is what makes the grid redraw
                // the brush; the name is a string literal and must follow any rename.
                RaisePropertyChanged("Status");
            }
        }
    }

    /// <summary>
    /// 取得日時
    /// </summary>
    private DateTime? _Date;
    /// <summary>
    /// Stored in a 32-character string column although the property is DateTime?; the three file
    /// times below are stored the same way.
    /// </summary>
    [DataGridExtension(Header = "{HeaderGetDate}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss")]
    [DisplayName("取得日付")]
    [Description("取得した日時")]
    [Column(Name = "Date", DataType = typeof(string), Length = 32)]
    [Index("Date")]
    public DateTime? Date
    {
        get => _Date;
        // Every simple property here follows this pattern: store and notify only when the new
        // value differs.
        set { if (_Date != value) { _Date = value; RaisePropertyChanged(); } }
    }

    /// <summary>
    /// ファイル
    /// </summary>
    private string _FileName = default!;
    /// <summary>
    /// FileName is indexed, and its column is declared with length 512.
    /// </summary>
    [DataGridExtension(Header = "{HeaderFile}", Width = 300)]
    [DisplayName("ファイル")]
    [Column(Name = "FileName", DataType = typeof(string), Length = 512)]
    [Index("FileName")]
    public string FileName
    {
        get => _FileName;
        set { if (_FileName != value) { _FileName = value; RaisePropertyChanged(); } }
    }

    /// <summary>
    /// ファイルサイズ
    /// </summary>
    private long _FileSize;
    /// <summary>
    /// Declared long but mapped to an int column.
    /// </summary>
    [DataGridExtension(Header = "{HeaderSize}", Width = 80)]
    [DisplayName("サイズ")]
    [Column(Name = "FileSize", DataType = typeof(int))]
    public long FileSize
    {
        get => _FileSize;
        set { if (_FileSize != value) { _FileSize = value; RaisePropertyChanged(); } }
    }

    /// <summary>
    /// 作成日時
    /// </summary>
    private DateTime? _CreationTime;
    /// <summary>
    /// CreationTime, LastWriteTime and LastAccessTime use the same grid format as Date, yyyy/MM/dd
    /// HH:mm:ss.
    /// </summary>
    [DataGridExtension(Header = "{HeaderCreationDateTime}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss")]
    [DisplayName("作成日時")]
    [Description("作成日時")]
    [Column(Name = "CreationTime", DataType = typeof(string), Length = 32)]
    public DateTime? CreationTime
    {
        get => _CreationTime;
        set { if (_CreationTime != value) { _CreationTime = value; RaisePropertyChanged(); } }
    }
    /// <summary>
    /// 更新日時
    /// </summary>
    private DateTime? _LastWriteTime;
    [DataGridExtension(Header = "{HeaderLastUpdate}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss")]
    [DisplayName("更新日時")]
    [Description("更新日時")]
    [Column(Name = "LastWriteTime", DataType = typeof(string), Length = 32)]
    public DateTime? LastWriteTime
    {
        get => _LastWriteTime;
        set { if (_LastWriteTime != value) { _LastWriteTime = value; RaisePropertyChanged(); } }
    }
    /// <summary>
    /// 最終アクセス日時
    /// </summary>
    private DateTime? _LastAccessTime;
    [DataGridExtension(Header = "{HeaderLastAccess}", Width = 120, Format = "yyyy/MM/dd HH:mm:ss")]
    [DisplayName("最終アクセス日時")]
    [Description("最終アクセス日時")]
    [Column(Name = "LastAccessTime", DataType = typeof(string), Length = 32)]
    public DateTime? LastAccessTime
    {
        get => _LastAccessTime;
        set { if (_LastAccessTime != value) { _LastAccessTime = value; RaisePropertyChanged(); } }
    }
    /// <summary>
    /// 属性（数値）
    /// </summary>
    protected FileAttributes _Attributes;
    /// <summary>
    /// _Attributes is protected; a derived class that writes it directly skips both PropertyChanged
    /// calls.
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
                // AttributesName is computed from _Attributes, so it is announced together with
                // Attributes.
                RaisePropertyChanged(nameof(AttributesName));
            }
        }
    }
    /// <summary>
    /// 属性（名称）
    /// </summary>
    [DataGridExtension(Header = "{HeaderAttributes}", Width = 60)]
    [DisplayName("ファイル属性")]
    [Description("ファイル属性")]
    public string AttributesName
    {
        get
        {
            // Letters are appended in the fixed order A, R, S, H, T, C, O, P. For example, Archive
            // | ReadOnly | Hidden gives "ARH", and no matching flag gives an empty string. Other
            // flags, such as Directory or Encrypted, add no letter.
            var attname = "";
            if (_Attributes.HasFlag(FileAttributes.Archive)) attname += "A";
            if (_Attributes.HasFlag(FileAttributes.ReadOnly)) attname += "R";
            if (_Attributes.HasFlag(FileAttributes.System)) attname += "S";
            if (_Attributes.HasFlag(FileAttributes.Hidden)) attname += "H";
            if (_Attributes.HasFlag(FileAttributes.Temporary)) attname += "T";
            if (_Attributes.HasFlag(FileAttributes.Compressed)) attname += "C";
            if (_Attributes.HasFlag(FileAttributes.Offline)) attname += "O";
            if (_Attributes.HasFlag(FileAttributes.SparseFile)) attname += "P";

            return attname;
        }
    }

    /// <summary>
    /// ファイル更新要素（DB用）
    /// </summary>
    private FileUpdatedElement _UpdatedElements;
    /// <summary>
    /// Stored as an int column; UpdatedElementsName turns it into letters.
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
                // Uses a string literal rather than nameof, so renaming UpdatedElementsName also
                // requires changing this text.
                RaisePropertyChanged("UpdatedElementsName");
            }
        }
    }
    [DataGridExtension(Header = "{HeaderUpdatedAttributes}", Width = 60)]
    [DisplayName("更新された属性")]
    [Description("更新された属性")]
    public string UpdatedElementsName
    {
        get
        {
            // Fixed order A, C, L, W, S, H; for example, CreationTime | Hash gives "CH". Here A
            // means Attributes and C means CreationTime, unlike in AttributesName.
            var attname = "";
            if (_UpdatedElements.HasFlag(FileUpdatedElement.Attributes)) attname += "A";
            if (_UpdatedElements.HasFlag(FileUpdatedElement.CreationTime)) attname += "C";
            if (_UpdatedElements.HasFlag(FileUpdatedElement.LastAccessTime)) attname += "L";
            if (_UpdatedElements.HasFlag(FileUpdatedElement.LastWriteTime)) attname += "W";
            if (_UpdatedElements.HasFlag(FileUpdatedElement.Size)) attname += "S";
            if (_UpdatedElements.HasFlag(FileUpdatedElement.Hash)) attname += "H";

            return attname;
        }
    }

    /// <summary>
    /// ハッシュアルゴリズム
    /// </summary>
    private HashMethod _HashArgorithm;
    /// <summary>
    /// Stored as an int column holding the HashMethod value.
    /// </summary>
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

    /// <summary>
    /// ハッシュ値
    /// </summary>
    private string _HashValue = "";
    /// <summary>
    /// Starts as an empty string, not null, even though the column allows null.
    /// </summary>
    [DataGridExtension(Header = "{HashValue}", Width = 300)]
    [DisplayName("ハッシュ値")]
    [Column(Name = "HashValue", DataType = typeof(string), Length = 512,CanBeNull = true)]
    public string HashValue
    {
        get => _HashValue;
        set { if (_HashValue != value) { _HashValue = value; RaisePropertyChanged(); } }
    }

    /// <summary>
    /// 署名
    /// </summary>
    private string? _Signer;
    /// <summary>
    /// Unlike HashValue, Signer starts as null and may stay null.
    /// </summary>
    [DataGridExtension(Header = "{HeaderSigner}", Width = 400)]
    [DisplayName("署名")]
    [Column(Name = "Signer", DataType = typeof(string), Length = 512, CanBeNull = true)]
    public string? Signer
    {
        get => _Signer;
        set { if (_Signer != value) { _Signer = value; RaisePropertyChanged(); } }
    }

}
