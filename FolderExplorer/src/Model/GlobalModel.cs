/*
 * Holds one named setting as an Element/Value string pair, stored as a row of the Global table;
 * both columns are indexed, so a row can be looked up by name or by value.
 */
using System.Diagnostics.CodeAnalysis;

using Shared.Core;
using Shared.Data;

namespace FolderExplorer.Model;

/// <summary>
/// グローバル変数モデル
/// </summary>
[Table(Name = "Global")]
public class GlobalModel : BindableObject
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GlobalModel() => IsDirty = false;

    /// <inheritdoc/>
    [Column(Name = "ID", DataType = typeof(int), IsPrimaryKey = true)]
    public long ID { get; set; }

    /// <summary>
    /// 変数名
    /// </summary>
    private string? _element;
    /// <inheritdoc/>
    [Column(Name = "Element", DataType = typeof(string), Length = 32)]
    [Index("Element")]
    public string? Element
    {
        get => _element;
        // Assigning an equal string skips the change notification; ID has no notification at all.
        set { if (_element != value) { _element = value; RaisePropertyChanged(); } }
    }

    /// <summary>
    /// 値
    /// </summary>
    private string? _value;
    /// <inheritdoc/>
    [Column(Name = "Value", DataType = typeof(string), Length = 512)]
    [Index("Value")]
    public string? Value
    {
        get => _value;
        // The Value column is declared with length 512, Element with 32.
        set { if (_value != value) { _value = value; RaisePropertyChanged(); } }
    }
}
