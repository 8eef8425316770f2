/*
 * Shared data types for the explorer: a thread-count limit, a holder for command parameters, tags
 * that tie a menu to its control, timestamped log entries built from a folder node, file or folder
 * item, and a search result that links its log list to the view and tab showing it.
 */
using FolderExplorer.Model;
using System.Collections.ObjectModel;
using System.Extension;
using System.Windows.Controls;

namespace FolderExplorer
{
    internal class Define
    {
        /// <summary>
        /// Fixed at 32; static readonly, so it is set once and cannot be reassigned.
        /// </summary>
        public static readonly int MaxThreadCount = 32;
    }
    /// <summary>
    /// コマンドパラメータ定義
    /// </summary>
    internal class Parameter
    {
        /// <summary>
        /// コマンドID
        /// </summary>
        public object CommandId { get; set; }
        /// <summary>
        /// パラメータ
        /// </summary>
        public object Param { get; set; }
        /// <summary>
        /// IPassParameterを実装したオーナーオブジェクト
        /// </summary>
        public object Owner { get; set; }
    }
    internal class MenuTag
    {
        /// <summary>
        /// MenusControlを適用したコントロール
        /// </summary>
        public Control Control { get; set; }

        /// <summary>
        /// Kind of control the menu belongs to, stored alongside the control itself.
        /// </summary>
        public ControlType ControlType { get; set; }
        /// <summary>
        /// コマンドID
        /// </summary>
        public ContextMenuCommand MenuID { get; set; }
    }
    internal class ContextMenuTag
    {
        /// <summary>
        /// Starts as null until a control is assigned, so readers must check it.
        /// </summary>
        public Control Control { get; set; } = null;

        public ControlType ControlType { get; set; }
    }
    internal class LogItem : FileFolderItemModel
    {
        /// <summary>
        /// When a folder node is given, its data is copied into this entry and it becomes the
        /// related folder; otherwise FolderName and Folder stay null.
        /// </summary>
        public LogItem(string message, FolderNode node = null) : base()
        {
            // The format puts spaces around each separator, and in .NET custom formats '/' and ':'
            // become the culture's date and time separators.
            this.Message = $"{DateTime.Now:yyyy / MM / dd HH: mm: ss}   {message}";
            if (node != null)
            {
                node.CopyTo(this);
            }
            FolderName = node?.FolderFullName;
            this.Folder = node;
        }

        public LogItem(string message, FileItemModel file, FolderNode node = null) : base()
        {
            this.Message = $"{DateTime.Now:yyyy / MM / dd HH: mm: ss}   {message}";
            // The file and its Folder must both be non-null, because both are dereferenced here.
            file.CopyTo(this);
            FolderName = file.Folder.FolderFullName;
            // Joined with a backslash, so folder C:\Data and file a.txt give C:\Data\a.txt.
            FileFullName = file.Folder.FolderFullName + "\\" + file.FileName;
        }

        public LogItem(string message, FolderItemModel folder, FolderNode node = null) : base()
        {
            this.Message = $"{DateTime.Now:yyyy / MM / dd HH: mm: ss}   {message}";
            // The folder must be non-null, because CopyTo is called on it.
            folder.CopyTo(this);
            FolderName = folder.FolderName;
        }

        public string FileFullName { get; set; }

        /// <summary>
        /// ログに関連するフォルダ
        /// </summary>
        /// <remarks>
        /// テーブル操作を伴うので、Memberが未取得の場合は取得してから呼び出す
        /// </remarks>
        public FolderNode Folder { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Returning Message lets any list that shows items as text display the timestamped line.
        /// </summary>
        public override string ToString()
        {
            return Message;
        }
    }
    internal class SearchResult
    {
        public ObservableCollection<LogItem> ResultList { get; set; }

        public ListBox ListBox { get; set; } = null;
        public DataGrid DataGrid { get; set; } = null;
        public TabItem Tab { get; set; } = null;

        /// <summary>
        /// Returns the ListBox when it is set, otherwise the DataGrid, or null when neither is set.
        /// </summary>
        public Control Control {
            get {
                if (ListBox != null)
                    return ListBox;
                return DataGrid;
            }
        }
    }
}
