/*
 * Holds the startup options and works out what a context-menu command applies to. CommandParameter
 * carries the search folder, the save and open data files, and a flag that keeps the application
 * running. ControlConditions is built from a context menu whose Tag holds a ContextMenuTag. It
 * finds the list, grid or tree behind the menu, and sets selection flags from its selection. It
 * sets file-or-folder flags from the control type. It then fills a single Path and LinkName, and a
 * PathList of every selected path, for the command to read.
 */
using System.Collections.Specialized;
using System.IO;
using Shared.Core;
using Shared;
using System.Windows;
using System.Windows.Controls;
using AnonymousFolderMapModel;
using FolderExplorer.Model;

namespace FolderExplorer
{
    /// <summary>
    /// FolderExplorerのパラメータ
    /// </summary>
    public class CommandParameter
    {
        /// <summary>
        /// 検索フォルダ
        /// </summary>
        public string? SearchPath { get; set; }

        /// <summary>
        /// 取得結果の保存ファイル名
        /// </summary>
        public string? SaveDataPath { get; set; }
        
        /// <summary>
        /// 取得結果の一覧表示ファイル名
        /// </summary>
        public string? OpenDataPath { get; set; }
        
        /// <summary>
        /// アプリケーションを終了しない
        /// </summary>
        public bool IsKeepActive { get; set; }
    }

    /// <summary>
    /// A snapshot taken once in the constructor; the public fields are not refreshed if the
    /// selection changes afterwards.
    /// </summary>
    internal class ControlConditions
    {
        public ContextMenuTag ContextMenuTag;
        public ListBox? List;
        public DataGrid? Grid;
        public TreeView? Tree;
        public string? Path;
        public StringCollection PathList;
        public string? LinkName;
        public bool IsSingleSelected = false;
        public bool IsMultipleSelected = false;
        public bool IsItemAvailable = false;
        public bool IsFileList = false;
        public bool IsFolderList = false;
        public bool IsFileOnly = false;
        public ContextMenu ContextMenu;

        public ControlConditions(ContextMenu menu)
        {
            ContextMenu = menu;
            // The explicit cast throws if the menu's Tag holds any other type, so every menu using
            // this class must carry a ContextMenuTag.
            ContextMenuTag = (ContextMenuTag)menu.Tag;
            PathList = new StringCollection();

            // At most one of List, Grid and Tree is set; the other two stay null, so the
            // null-conditional tests below fall through for them.
            if (ContextMenuTag.Control is ListBox)
            {
                List = (ListBox)ContextMenuTag.Control;
            }
            else if (ContextMenuTag.Control is DataGrid)
            {
                Grid = (DataGrid)ContextMenuTag.Control;
            }
            else if (ContextMenuTag.Control is TreeView)
            {
                Tree = (TreeView)ContextMenuTag.Control;
            }

            // A null List makes both comparisons false and leaves the flags unset; with three
            // selected rows, IsMultipleSelected and IsItemAvailable become true.
            if (List?.SelectedItems?.Count > 1)
            {
                IsMultipleSelected = true;
                IsItemAvailable = true;
            }
            else if (List?.SelectedItems?.Count == 1)
            {
                IsSingleSelected = true;
                IsItemAvailable = true;
            }

            if (Grid?.SelectedItems.Count > 1)
            {
                IsMultipleSelected = true;
                IsItemAvailable = true;
            }
            else if (Grid?.SelectedItems.Count == 1)
            {
                IsSingleSelected = true;
                IsItemAvailable = true;
            }

            // A TreeView exposes only one SelectedItem, so the tree can set only the
            // single-selection flag.
            if (Tree?.SelectedItem != null)
            {
                IsSingleSelected = true;
                IsItemAvailable = true;
            }

            // FileList marks the selection as files only without checking the disk; SearchResult
            // does so only when every selected row's FileFullName exists as a file.
            if (ContextMenuTag.ControlType == ControlType.FileList)
            {
                IsFileList = true;
                IsFileOnly = true;
            }
            else if (ContextMenuTag.ControlType == ControlType.FolderList)
            {
                IsFolderList = true;
            }
            else if (ContextMenuTag.ControlType == ControlType.SearchResult)
            {
                if (IsItemAvailable)
                {
                    IsFileOnly = true;
                    foreach (LogItem item in Grid!.SelectedItems)
                    {
                        if (!File.Exists(item.FileFullName))
                        {
                            // One selected row that is not an existing file, such as a folder row,
                            // makes the whole selection not file-only.
                            IsFileOnly = false;
                            break;
                        }
                    }
                }
            }

            // The first matching case decides Path, in this order: list LogItem, grid LogItem,
            // grid FileItemModel, grid FolderNode, tree FolderNode; SelectedItem is the first
            // selected item.
            if (List != null && List.SelectedItem is LogItem logitem1)
            {
                Path = logitem1.Message;
                LinkName = null;
            }
            else if (Grid != null && Grid.SelectedItem is LogItem logitem2)
            {
                Path = logitem2.FileFullName;
                if (string.IsNullOrEmpty(Path))
                {
                    // Rows with no file name fall back to their folder name, so Path still points
                    // somewhere for folder entries.
                    Path = logitem2.FolderName;
                }
                LinkName = null;
            }
            else if (Grid != null && Grid.SelectedItem is Model.FileItemModel fItem)
            {
                if (fItem.Folder != null)
                {
                    // Joins with a backslash; Folder "C:\Data" and FileName "a.txt" give
                    // "C:\Data\a.txt", with "a.txt" as the link name.
                    Path = fItem.Folder.FolderFullName + "\\" + fItem.FileName;
                    LinkName = fItem.FileName;
                }
                else if( File.Exists(fItem.FileName) )
                {
                    Path = fItem.FileName;
                    LinkName = System.IO.Path.GetFileName(Path);
                }
            }
            else if (Grid != null && Grid.SelectedItem is FolderNode fldItem)
            {
                Path = fldItem.FolderFullName;
                LinkName = fldItem.FolderName;
            }
            else if (Tree != null && Tree.SelectedItem is FolderNode node)
            {
                Path = node.FolderFullName;
                LinkName = node.FolderName;
            }
            else
            {
                Path = null;
                LinkName = null;
            }

            // The type of the first selected row chooses the branch, and each loop casts every
            // selected row to that type.
            if (Grid != null)
            {
                if ( Grid.SelectedItems!.Count > 0 && Grid.SelectedItems[0] is LogItem)
                {
                    foreach (LogItem item in Grid.SelectedItems)
                    {
                        // Entries whose file or folder is not on disk are skipped, so PathList can
                        // hold fewer entries than the selection.
                        if (!string.IsNullOrEmpty(item.FileFullName) && File.Exists(item.FileFullName))
                        {
                            PathList.Add(item.FileFullName);
                        }
                        else if (!string.IsNullOrEmpty(item.FolderName) && Directory.Exists(item.FolderName))
                        {
                            PathList.Add(item.FolderName);
                        }
                    }
                }
                else if (Grid.SelectedItems!.Count > 0 && Grid.SelectedItems[0] is Model.FileItemModel)
                {
                    foreach (Model.FileItemModel item in Grid.SelectedItems)
                    {
                        // Unlike the LogItem branch, these paths are added without checking that
                        // they exist.
                        if (item.Folder == null)
                        {
                            PathList.Add(item.FileName);
                        }
                        else
                        {
                            PathList.Add(item.Folder.FolderFullName + "\\" + item.FileName);
                        }
                    }
                }
                else if (Grid.SelectedItem is FolderNode)
                {
                    foreach (FolderNode item in Grid.SelectedItems)
                    {
                        PathList.Add(item.FolderFullName);
                    }
                }
            }
            else if (Tree != null)
            {
                // The tree contributes at most one path, its selected node's full folder name.
                if (Tree.SelectedItem is FolderItemModel)
                {
                    PathList.Add(((FolderNode)Tree.SelectedItem).FolderFullName);
                }
            }
        }
    }
}
