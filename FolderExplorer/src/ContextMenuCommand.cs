namespace FolderExplorer;

/// <summary>
/// コンテキストメニューで使用するコマンド
/// </summary>
enum ContextMenuCommand
{
    /// <summary>
    /// ファイルエクスプローラで開く
    /// </summary>
    OpenInFileExplorer = 0,
    /// <summary>
    /// 対象項目(先頭のみ)のフルパスをコピーする
    /// </summary>
    CopyFullPath,
    /// <summary>
    /// ファイルを開く
    /// </summary>
    OpenFile,
    /// <summary>
    /// ファイルを編集する
    /// </summary>
    EditFile,
    /// <summary>
    /// すべて選択
    /// </summary>
    SelectAll,
    /// <summary>
    /// 選択解除
    /// </summary>
    ClearSelection,
    /// <summary>
    /// 対象項目に含まれるファイルをクリップボードにコピー
    /// </summary>
    CopyFileToClipboard,
    /// <summary>
    /// ファイルをカット(ペースト用)
    /// </summary>
    CutFile,
    /// <summary>
    /// ファイル削除
    /// </summary>
    DeleteFile,
    /// <summary>
    /// リストをエクスポート
    /// </summary>
    ExportList,
    /// <summary>
    /// リストをコピー(ヘッダーあり)
    /// </summary>
    CopyList,
    /// <summary>
    /// フォルダ情報更新
    /// </summary>
    UpdateFolder,
    /// <summary>
    /// プロパティ
    /// </summary>
    Property,
}
