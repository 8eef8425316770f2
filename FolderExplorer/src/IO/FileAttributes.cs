using System;

namespace FolderExplorer.IO;
/// <summary>
/// ファイル属性を表します。
/// </summary>
[Flags]
public enum FileAttributes
{
    /// <summary>
    /// アーカイブ済み
    /// </summary>
    Archive = 32,
    /// <summary>
    /// 圧縮
    /// </summary>
    Compressed = 2048,
    /// <summary>
    /// デバイス
    /// </summary>
    Device = 64,
    /// <summary>
    /// ディレクトリ
    /// </summary>
    Directory = 16,
    /// <summary>
    /// 暗号化
    /// </summary>
    Encrypted = 16384,
    /// <summary>
    /// 隠しファイル
    /// </summary>
    Hidden = 2,
    /// <summary>
    /// 整合性ストリーム
    /// </summary>
    IntegrityStream = 32768,
    /// <summary>
    /// 標準ファイル
    /// </summary>
    Normal = 128,
    /// <summary>
    /// スクラビング不要
    /// </summary>
    NoScrubData = 131072,
    /// <summary>
    /// コンテンツインデックスの非対称
    /// </summary>
    NotContentIndexed = 8192,
    /// <summary>
    /// 遅延読み込み
    /// </summary>
    Offline = 4096,
    /// <summary>
    /// 書き込み禁止
    /// </summary>
    ReadOnly = 1,
    /// <summary>
    /// 種類によって処理が異なる
    /// </summary>
    ReparsePoint = 1024,
    /// <summary>
    /// 部分的なスパース ファイル
    /// </summary>
    SparseFile = 512,
    /// <summary>
    /// システムファイル
    /// </summary>
    System = 4,
    /// <summary>
    /// 一時ファイル
    /// </summary>
    Temporary = 256,
    /// <summary>
    /// OneDrive が保存する
    /// </summary>
    Pinned = 524288,
    /// <summary>
    /// OneDrive がローカルにキャッシュ
    /// </summary>
    Unpinned = 1048576,
    /// <summary>
    /// OneDrive が保存する(予約扱い)
    /// </summary>
    RecallOnOpen = 262144,
    /// <summary>
    /// OneDrive がローカルにキャッシュ(予約扱い)
    /// </summary>
    RecallOnDataAccess = 4194304,
}
