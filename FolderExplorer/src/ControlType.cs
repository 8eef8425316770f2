namespace FolderExplorer;

/// <summary>
/// FilterlistControlのタイプ
/// </summary>
enum ControlType
{
    /// <summary>
    /// フォルダツリー
    /// </summary>
    FolderTree,
    /// <summary>
    /// ログ
    /// </summary>
    Log,
    /// <summary>
    /// 検索結果
    /// </summary>
    SearchResult,
    /// <summary>
    /// ファイル一覧
    /// </summary>
    FileList,
    /// <summary>
    /// フォルダ一覧
    /// </summary>
    FolderList,
    /// <summary>
    /// エラー一覧
    /// </summary>
    ErrorList,
    /// <summary>
    /// 作成日付の一覧
    /// </summary>
    CreateDateList,
    /// <summary>
    /// 最終アクセス日付の一覧
    /// </summary>
    LastAccessDateList,
    /// <summary>
    /// 最終書き込み日付の一覧
    /// </summary>
    LastWriteDateList,
    /// <summary>
    /// ファイル種別の一覧
    /// </summary>
    FileTypeList
}
