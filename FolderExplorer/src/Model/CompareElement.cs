using System;
using System.Windows.Controls;

using Shared.Extension;

namespace FolderExplorer.Model;
/// <summary>
/// ファイル比較要素
/// </summary>
[Flags]
[EnumExtension(Name = "{OptionComparision}", DisplayName = "{OptionComparisonDisplayName}")]
public enum CompareElement
{
    /// <summary>
    /// ファイル属性
    /// </summary>
    [EnumExtension(Name = "{OptionAttributes}", DisplayName = "{OptionAttributesDisplayName}", Control = typeof(CheckBox))]
    Attributes = 0x00002,
    /// <summary>
    /// 作成日時
    /// </summary>
    [EnumExtension(Name = "{OptionCreateDateTime}", DisplayName = "{OptionCreateDateTimeDisplayName}", Control = typeof(CheckBox))]
    CreationTime = 0x00004,
    /// <summary>
    /// 最終アクセス日時
    /// </summary>
    [EnumExtension(Name = "{OptionLastAccessDateTime}", DisplayName = "{OptionLastAccessDateTimeDisplayName}", Control = typeof(CheckBox))]
    LastAccessTime = 0x00008,
    /// <summary>
    /// 最終書込日時
    /// </summary>
    [EnumExtension(Name = "{OptionLastWriteDateTime}", DisplayName = "{OptionLastWriteDateTimeDisplayName}", Control = typeof(CheckBox))]
    LastWriteTime = 0x00010,
    /// <summary>
    /// ファイルサイズ
    /// </summary>
    [EnumExtension(Name = "{OptionFileSize}", DisplayName = "{OptionFileSizeDisplayName}", Control = typeof(CheckBox))]
    Size = 0x00020,
    /// <summary>
    /// ハッシュ
    /// </summary>
    [EnumExtension(Name = "{OptionHashValue}", DisplayName = "{OptionHashValueDisplayName}", Control = typeof(CheckBox))]
    Hash = 0x00040
}
