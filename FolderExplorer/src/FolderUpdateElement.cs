using System;

namespace FolderExplorer;
/// <summary>
/// フォルダ更新要素
/// </summary>
[Flags]
public enum FolderUpdateElement
{
    /// <summary>
    /// フォルダ名
    /// </summary>
    Name = 0x00000001,
    /// <summary>
    /// フォルダ属性
    /// </summary>
    Attributes = 0x00000002,
    /// <summary>
    /// 作成日
    /// </summary>
    CreationTime = 0x00000004,
    /// <summary>
    /// 最終アクセス日
    /// </summary>
    LastAccessTime = 0x00000008,
    /// <summary>
    /// 最終書込日
    /// </summary>
    LastWriteTime = 0x00000010,
    /// <summary>
    /// ファイルサイズ
    /// </summary>
    Size = 0x00000020
}
