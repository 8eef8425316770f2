/*
 * Scans one or more folder trees with parseFolder, shows them in a tree view and a set of detail
 * grids, searches them by name, saves and loads them through folderDatabase, and exports lists to
 * Excel or the clipboard. The constructor builds the toolbar, context menus, log tab and event
 * wiring. Toolbar clicks go through this window's own ICommand CanExecute and Execute, and XAML
 * command bindings reach the same actions by parameter string. Scan and database events arrive
 * from worker threads and are marshalled back with Dispatcher.Invoke. RootFolderNode, the ID
 * counters, DataFileName and IsDataUpdated are shared across scanning, loading, saving and
 * searching, and they decide which commands are enabled and what the title shows.
 */
using ClosedXML.Excel;
using FolderExplorer.Model;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Shared;
using Shared.Core;
using Shared.Data;
using Shared.Dialog;
using Shared.Resources;
using Shared.Windows;
using Shared.WPF;
using Shared.WPF.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Extension;
using System.Windows.Data;
using System.Windows.Extension;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FolderExplorer
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged, ICommand
	{
        #region //////// Private fields ////////
        /// <summary>
        /// Identifiers stored in Parameter.CommandId for toolbar items; CanExecute and Execute
        /// switch on them. Search has no toolbar button, but CommandBinding_CanExecute builds a
        /// Parameter with it so the search button uses the same enabling rule.
        /// </summary>
        private enum ToolbarCommand
        {
            Parse, Update, Clear, Cancel, Search, Open, Save, SaveAs, Option, About
        }

        /// <summary>
        /// Stays false until the constructor has run InitializeComponent; CanExecute returns false
        /// while it is false, so any command queried during XAML loading, before the fields it
        /// reads exist, reports disabled.
        /// </summary>
        private bool IsInitialized = false;

        /// <summary>
        /// Template for the HTML clipboard format used by the CopyFullPath menu commands:
        /// string.Format puts "file:" plus the path into {0}, which appears as both SourceURL and
        /// the link target, and conditions.LinkName into {1} as the link text. The result is set as
        /// DataFormats.Html next to the plain-text path.
        /// </summary>
        private const string PathUrl =
"Version:0.9\r\n" +
"StartHTML:<<<<<<<1\r\n" +
"EndHTML:<<<<<<<2\r\n" +
"StartFragment:<<<<<<<3\r\n" +
"EndFragment:<<<<<<<4\r\n" +
"SourceURL: {0}\r\n" +
"<html>\r\n" +
"<body>\r\n" +
"<!--StartFragment-->\r\n" +
"<a href='{0}'>{1}</a>\r\n" +
"<!--EndFragment-->\r\n" +
"</body>\r\n" +
"</html>";

        /// <summary>
        /// Toolbar entries in display order, including two separator entries built with all-null
        /// arguments; the constructor hands it to toolbarControl as an array.
        /// </summary>
        List<ToolbarItem> listToolbar;
        ToolbarItem toolbarItemParse, toolbarItemUpdate, toolbarItemClear;
        ToolbarItem toolbarItemCancel, toolbarItemOpen, toolbarItemSave;
        ToolbarItem toolbarItemSaveAs, toolbarItemOption, toolbarItemAbout;
        /// <summary>
        /// Ticks every 200 ms while a scan or update runs; SelectFolder and UpdateFolder start it
        /// and ParseFolder_CompletedEvent stops it, and each tick recomputes the status bar totals.
        /// </summary>
        DispatcherTimer statusTimer;

        /// <summary>
        /// Loads and saves the scanned tree. Its IsLoading and IsSaving flags disable every toolbar
        /// command and block closing, its Progress drives the progress bar, and its index counters
        /// are copied back after a load.
        /// </summary>
        private FolderDatabase folderDatabase;

        /// <summary>
        /// Scans folders on its own threads. IsRunning gates most commands and the tree selection
        /// handler, and its Started, Status and Completed events feed the log and the final
        /// renumbering.
        /// </summary>
        private ParseFolder parseFolder;
        /// <summary>
        /// Path of the database the current data came from or was saved to; null after ClearAll or
        /// ClearForSearch. It decides the title suffix, the Save target and whether SaveAs is
        /// enabled.
        /// </summary>
        private string DataFileName;
        private string ApplicationName;
        /// <summary>
        /// Set true once a scan completes and false after a successful save or a clear; Save is
        /// enabled when this is true even if no file name exists yet.
        /// </summary>
        private bool IsDataUpdated;
        /// <summary>
        /// The three search flags are copied from the checkboxes when a search starts, so the
        /// worker task reads fixed values instead of touching UI controls off the UI thread.
        /// </summary>
        private bool IsSearchFolder;
        private bool IsSearchFile;
        private bool IsSearchRegex;
        /// <summary>
        /// Rebuilt for every regex search with Compiled and IgnoreCase, so regex matching is
        /// case-insensitive like the plain substring search.
        /// </summary>
        private Regex SearchRegex;

        // フォルダ表示の段落用コレクションビュー
        private ICollectionView collectionViewFiles;

        /// <summary>
        /// One node per scanned root, in scan order. OpenDatabase fills it inside a Task and the
        /// search walks it on a worker, so it uses a thread-safe collection. SelectFolder rejects a
        /// second root with the same path.
        /// </summary>
        private ThreadSafeObservableCollection<FolderNode> RootFolderNode;

        /// <summary>
        /// The seven counters are the next IDs handed out by FolderNode.NumberingIDs. ResetIndex
        /// sets each to 1; after a database load they are taken from folderDatabase so numbering
        /// continues where the saved data stopped.
        /// </summary>
        private long FolderIndex;
        private long FileIndex;
        private long ErrorFileIndex;
        private long CreationDateIndex;
        private long LastAccessDateIndex;
        private long LastWriteDateIndex;
        private long FileTypeIndex;

        /// <summary>
        /// True only while UpdateFolder awaits parseFolder.Update; UpdateStatusBarLabel then shows
        /// parseFolder's Updated* totals instead of summing the roots.
        /// </summary>
        private bool IsUpdateMode;

        /// <summary>
        /// Backing field for IsDirty; the setter only raises PropertyChanged when the value
        /// actually changes.
        /// </summary>
        private bool isdirty;

        private object _lockObject = new object();

        #region //////// File List Header  ////////

        /// <summary>
        /// Column layout files for the seven grids, filled in the constructor under
        /// LocalConfigDirectory. Widths are stored at the path itself and other column settings at
        /// the path plus the config suffix, for example View.colFile and View.colFileConfig.
        /// </summary>
        private string columnsFile = "";
        private string columnsFolder = "";
        private string columnsErrorFile = "";
        private string columnsFileTypes = "";
        private string columnsLastAccess = "";
        private string columnsLastWrite = "";
        private string columnsCreation = "";
        /// <summary>
        /// Suffix appended to each column file path to name its separate column-config file.
        /// </summary>
        private readonly string config = "Config";

        #endregion // File List Header

        #region //////// Log Files  ////////
        
        /// <summary>
        /// ItemsSource of tabControlStatus; ResetStatusTab rebuilds it so the log tab always comes
        /// first and search tabs follow in creation order.
        /// </summary>
        ObservableCollection<TabItem> collectionStatusTab { set; get; }
        TabItem tabLog { set; get; }
        ListBox listBoxLog { set; get; }
        /// <summary>
        /// Log lines shown in listBoxLog through their Message member, newest first. It is null
        /// until the constructor creates it after the context menus are built.
        /// </summary>
        ObservableCollection<LogItem> Log { set; get; }
        /// <summary>
        /// One entry per search run, each owning its own tab, grid and result list. ClearAll
        /// empties it; ClearForSearch keeps it, so earlier result tabs survive a new scan.
        /// </summary>
        private List<SearchResult> listSearchResult { set; get; }

        /// <summary>
        /// File where the window position is read in Window_Loaded and written in Window_Closing.
        /// </summary>
        private string windowFile = "";

        #endregion // Log Files

        #endregion // Private fields

        #region //////// アプリケーション独自の定義 ////////

        /// <summary>
        /// Builds the window in a fixed order: every collection and object that a later step reads
        /// is created before that step, and ClearAll runs last because it touches the log, search
        /// list, roots and parser.
        /// </summary>
        public MainWindow()
        {
            // Log starts null and is only assigned after the context menus exist; Parameter starts
            // null so Window_Loaded skips command-line handling unless a caller sets it.
            Log = null;
            Parameter = null;

            // Must exist before any InitializeListContextMenu call, because BuildMenu adds every
            // menu item it creates to this table.
            hashMenuCommand = new Hashtable();

            InitializeComponent();

            // Set only after InitializeComponent, so CanExecute no longer returns false solely for
            // initialization.
            IsInitialized = true;

            // Registers the resource set used by Shared.Resources.Properties.GetString, which the
            // Excel export uses for its sheet name, headers and error title.
            Shared.Resources.Properties.SetResource("FolderExplorer.Properties.Resources");

            // Replaces every merged dictionary of the window with the default theme, so any
            // dictionaries merged from XAML are dropped.
            var TargetTheme = GetTheme.FindTheme("default");
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(TargetTheme);

            // カレントカルチャをカレントUI カルチャへ反映
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            // ツールバー初期化

            Uri ImageFileParse   = new Uri("pack://application:,,,/Resources/Icons/media_play.png", UriKind.Absolute);
            Uri ImageFileUpdate  = new Uri("pack://application:,,,/Resources/Icons/refresh.png", UriKind.Absolute);
            Uri ImageFileClear   = new Uri("pack://application:,,,/Resources/Icons/erase.png", UriKind.Absolute);
            Uri ImageFileCancel  = new Uri("pack://application:,,,/Resources/Icons/media_stop.png", UriKind.Absolute);
            Uri ImageFileLoad    = new Uri("pack://application:,,,/Resources/Icons/folder_document.png", UriKind.Absolute);
            Uri ImageFileSave    = new Uri("pack://application:,,,/Resources/Icons/data_floppy_disk.png", UriKind.Absolute);
            Uri ImageFileSaveAs  = new Uri("pack://application:,,,/Resources/Icons/save_as.png", UriKind.Absolute);
            Uri ImageFileOption  = new Uri("pack://application:,,,/Resources/Icons/gearwheels.png", UriKind.Absolute);
            Uri ImageFileAbout   = new Uri("pack://application:,,,/Resources/Icons/about.png", UriKind.Absolute);

            // Toolbar order is Parse, Update, Clear, Cancel, separator, Open, Save, SaveAs,
            // separator, Options, About. Every item's command is this window, so enabling and
            // execution go through CanExecute and Execute.
            listToolbar = new List<ToolbarItem>();

            toolbarItemParse = CreateToolbarItem(ImageFileParse, Properties.Resources.Parse, null, ToolbarCommand.Parse, null, null);
            listToolbar.Add(toolbarItemParse);

            toolbarItemUpdate = CreateToolbarItem(ImageFileUpdate, Properties.Resources.Update, null, ToolbarCommand.Update, null, null);
            listToolbar.Add(toolbarItemUpdate);

            toolbarItemClear  = CreateToolbarItem(ImageFileClear, Properties.Resources.Clear, null, ToolbarCommand.Clear, null, null);
            listToolbar.Add(toolbarItemClear);

            toolbarItemCancel = CreateToolbarItem(ImageFileCancel, Properties.Resources.Cancel, null, ToolbarCommand.Cancel, null, null);
            listToolbar.Add(toolbarItemCancel);

            // 区切り
            listToolbar.Add(CreateToolbarItem(null, null, null, null, null, null));

            toolbarItemOpen  = CreateToolbarItem(ImageFileLoad, Properties.Resources.Open, null, ToolbarCommand.Open, null, null);
            listToolbar.Add(toolbarItemOpen);

            toolbarItemSave  = CreateToolbarItem(ImageFileSave, Properties.Resources.Save, null, ToolbarCommand.Save, null, null);
            listToolbar.Add(toolbarItemSave);

            toolbarItemSaveAs = CreateToolbarItem(ImageFileSaveAs, Properties.Resources.SaveAs, null, ToolbarCommand.SaveAs, null, null);
            listToolbar.Add(toolbarItemSaveAs);

            // 区切り
            listToolbar.Add(CreateToolbarItem(null, null, null, null, null, null));

            toolbarItemOption  = CreateToolbarItem(ImageFileOption, Properties.Resources.Options, null, ToolbarCommand.Option, null, null);
            listToolbar.Add(toolbarItemOption);

            toolbarItemAbout = CreateToolbarItem(ImageFileAbout, Properties.Resources.About, null, ToolbarCommand.About, null, null);
            listToolbar.Add(toolbarItemAbout);

            // The toolbar control receives a copy as an array, so items added to listToolbar after
            // this line would not appear.
            toolbarControl.ToolbarItem = listToolbar.ToArray();

            // Resultタブ初期化
            listSearchResult = new List<SearchResult>();

            // ログタブ初期化

            collectionStatusTab = new ObservableCollection<TabItem>();
            // listSearchResult is created above because ResetStatusTab, called below, iterates it.
            tabControlStatus.ItemsSource = collectionStatusTab;

            // The log tab is built in code rather than XAML; its list box sits in a Grid and is
            // reused for the whole session, while ResetStatusTab only re-adds the tab itself.
            tabLog = new TabItem();
            tabLog.Header = Properties.Resources.Log;

            tabLog.Width = 75; // 75はデザイン的に収まりが良い値。

            Grid g = new Grid();

            listBoxLog = new ListBox();
            // Multiple selection lets the log's Select All, Clear Selection and Copy List commands
            // act on several lines.
            listBoxLog.SelectionMode = SelectionMode.Multiple;

            g.Children.Add(listBoxLog);

            tabLog.Content = g;

            // タブリセット
            ResetStatusTab();

            // Used by UpdateApplicationTitle as the title prefix, formed as name, a space, then
            // version.
            ApplicationName = Directories.ApplicationName + " " + Directories.ApplicationVersion;

            // 右クリックメニュー初期化

            InitializeListContextMenu(listBoxLog, ControlType.Log);
            // Each fixed control gets its context menu and Escape handler here; search result
            // grids are created later and get theirs in Search.
            InitializeListContextMenu(dataGridFiles, ControlType.FileList);
            InitializeListContextMenu(dataGridFolders, ControlType.FolderList);
            InitializeListContextMenu(treeView, ControlType.FolderTree);

            InitializeListContextMenu(dataGridErrorFiles, ControlType.ErrorList);
            InitializeListContextMenu(dataGridLastWrite, ControlType.LastWriteDateList);
            InitializeListContextMenu(dataGridCreation, ControlType.CreateDateList);
            InitializeListContextMenu(dataGridLastAccess, ControlType.LastAccessDateList);
            InitializeListContextMenu(dataGridFileTypes, ControlType.FileTypeList);

            // 検索ログ

            Log = new ObservableCollection<LogItem>();
            // Bound only now that Log exists; ClearAll at the end of the constructor relies on it
            // being non-null.
            listBoxLog.ItemsSource       = Log;
            listBoxLog.DisplayMemberPath = "Message";

            // Prepares the local directories before the config file paths below are built from
            // LocalConfigDirectory.
            Directories.PrepareDirectories();

            columnsFile = Directories.LocalConfigDirectory + @"\View.colFile";
            columnsFolder = Directories.LocalConfigDirectory + @"\View.colFolder";
            columnsErrorFile = Directories.LocalConfigDirectory + @"\View.colErrorFile";
            columnsFileTypes = Directories.LocalConfigDirectory + @"\View.colFileType";
            columnsCreation = Directories.LocalConfigDirectory + @"\View.colCreation";
            columnsLastAccess = Directories.LocalConfigDirectory + @"\View.colLastAccess";
            columnsLastWrite = Directories.LocalConfigDirectory + @"\View.colLastWrite";

            // Window layout file read in Window_Loaded and written in Window_Closing.
            windowFile   = Directories.LocalConfigDirectory + @"\View.wnd";

            // The tree stays unbound until a scan or a load assigns RootFolderNode as its
            // ItemsSource.
            RootFolderNode = new ThreadSafeObservableCollection<FolderNode>();
            
            treeView.ItemsSource = null;

            folderDatabase = new FolderDatabase();
            // Both workers are created before the event wiring below and before ClearAll, which
            // calls parseFolder.Clear.
            parseFolder = new ParseFolder();

            // 全体オプションファイル読み込み
            LoadOptions();

            // Event connection

            parseFolder.StatusEvent += OnStatusChanged;
            // These events can fire from worker threads; every handler marshals to the UI with
            // Dispatcher.Invoke.
            parseFolder.StartedEvent += ParseFolder_StartedEvent;
            parseFolder.CompletedEvent += ParseFolder_CompletedEvent;

            folderDatabase.StatusEvent += OnStatusChanged;
            folderDatabase.StartedEvent += FolderDatabase_StartedEvent;
            folderDatabase.CompletedEvent += FolderDatabase_CompletedEvent;
            // Progress changes during load and save drive the progress bar through
            // FolderDatabase_PropertyChanged.
            folderDatabase.PropertyChanged += FolderDatabase_PropertyChanged;

            statusTimer = new DispatcherTimer();
            // 200 ms between status bar refreshes while a scan or update runs.
            statusTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            statusTimer.Tick += StatusTimer_Tick;

            // Leaves the window empty: no roots, no file name, search box disabled and ID counters
            // at 1.
            ClearAll();
        }

        /// <summary>
        /// Command-line options: SearchPath or OpenDataPath are acted on in Window_Loaded,
        /// SaveDataPath is used once after a scan completes, and IsKeepActive false closes the
        /// window after start-up handling.
        /// </summary>
        public CommandParameter Parameter { set; get; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property name; it does nothing when no handler is
        /// attached.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set true by SelectFolder when a scan starts; the setter suppresses redundant
        /// notifications.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return isdirty;
            }
            set
            {
                if (value == isdirty)
                {
                    return;
                }

                isdirty = value;
                RaisePropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// Wraps cmdId, the owning item and para in a Parameter that becomes the item's
        /// CommandParameter, and makes this window the item's ICommand, so the toolbar calls
        /// CanExecute and Execute with that Parameter. The constructor calls it with all nulls for
        /// separator entries.
        /// </summary>
        private ToolbarItem CreateToolbarItem(Uri image, string title, string tooltip, object cmdId, object para, object tag)
        {
            Parameter p = new Parameter();
            ToolbarItem item = new ToolbarItem();

            p.CommandId = cmdId;
            p.Owner = item;
            p.Param = para;

            item.Image = image;
            item.Title = title;
            item.Tooltip = tooltip;
            item.Command = this;
            item.CommandParameter = p;
            item.Tag = tag;

            return item;
        }

        /// <summary>
        /// Safe to call from worker threads because the insert runs on listBoxLog's dispatcher;
        /// inserting at index 0 keeps the newest line at the top.
        /// </summary>
        private void WriteLog(string log)
        {
            listBoxLog.Dispatcher.Invoke(new Action(() =>
            {
                Log.Insert(0, new LogItem(log, (FolderNode)null));
            }
            ));
        }

        /// <summary>
        /// Same as the plain overload, but the entry keeps a reference to the folder and, when
        /// given, the file it refers to.
        /// </summary>
        private void WriteLog(string log, FolderNode folder, Model.FileItemModel file = null)
        {
            listBoxLog.Dispatcher.Invoke(new Action(() =>
            {
                Log.Insert(0, new LogItem(log, file, folder));
            }
            ));
        }

        /// <summary>
        /// Writes into one search's own result list through the dispatcher of that result's
        /// control, so the search worker can call it; newest entries go first.
        /// </summary>
        private void WriteSearchLog(string log, SearchResult result)
        {
            result.Control.Dispatcher.Invoke(new Action(() =>
            {
                result.ResultList.Insert(0, new LogItem(log, (FolderNode)null));
            }
            ));
        }

        /// <summary>
        /// A folder hit is stored with the folder only; a file hit keeps both file and folder so
        /// the grid row can show and open the file.
        /// </summary>
        private void WriteSearchLog(string log, SearchResult result, FolderNode folder, Model.FileItemModel file = null)
        {
            result.Control.Dispatcher.Invoke(new Action(() =>
            {
                if (file == null)
                {
                    result.ResultList.Insert(0, new LogItem(log, folder));
                }
                else
                { 
                    result.ResultList.Insert(0, new LogItem(log, file, folder));
                }
            }
            ));
        }

        /// <summary>
        /// Accepts every item; Window_Loaded attaches it to the file list's collection view when
        /// that view supports filtering.
        /// </summary>
        private bool Filter(object obj)
        {
            FolderNode node = (FolderNode)obj;
            return true;
        }

        /// <summary>
        /// Rebuilds the tab strip from scratch as the log tab followed by every search tab in the
        /// order searches ran, then selects and focuses the log tab.
        /// </summary>
        private void ResetStatusTab()
        {
            collectionStatusTab.Clear();
            collectionStatusTab.Add(tabLog);

            foreach (var tab in listSearchResult)
            {
                collectionStatusTab.Add(tab.Tab);
            }

            tabLog.IsSelected = true;
            tabLog.Focus();
        }


        /// <summary>
        /// With no data file the title is just ApplicationName; otherwise the path is appended
        /// after " - ", e.g. the name and version followed by " - C:\data\scan.fed".
        /// </summary>
        private void UpdateApplicationTitle()
        {
            if (string.IsNullOrWhiteSpace(DataFileName))
            {
                Title = ApplicationName;
            }
            else
            {
                Title = ApplicationName + " - " + DataFileName;
            }
        }

        /// <summary>
        /// ルート ディレクトリの選択。
        /// </summary>
        private void SelectFolder(string targetfolder)
        {
            // Adds targetfolder, or a folder picked in the dialog, as a new scan root and starts
            // parsing it. Options are reloaded first, a path that is already a root is refused
            // with a message, and a path that does not exist does nothing.
            using (var folderDialog = new CommonOpenFileDialog())
            {
                folderDialog.IsFolderPicker = true;
                folderDialog.InitialDirectory = Properties.Settings.Default.ParseFolderPath;
                folderDialog.EnsurePathExists = true;
                folderDialog.RestoreDirectory = false;
                folderDialog.Title = Properties.Resources.PleaseSelectParseFolder;

                // The dialog only appears when no folder was passed in; the command-line path from
                // Window_Loaded skips it.
                if (string.IsNullOrWhiteSpace(targetfolder))
                {
                    if (folderDialog.ShowDialog() == CommonFileDialogResult.Ok)
                    {
                        targetfolder = folderDialog.FileName;
                        // Stores the parent of the chosen folder as the next starting point:
                        // picking C:\Work\Docs stores C:\Work, so the next dialog opens one level
                        // above the last pick.
                        Properties.Settings.Default.ParseFolderPath = System.IO.Path.GetDirectoryName(folderDialog.FileName);
                        Properties.Settings.Default.Save();
                    }
                }

                if (!string.IsNullOrWhiteSpace(targetfolder))
                {
                    // 全体オプションファイル読み込み
                    LoadOptions();

                    // The comparison lowercases both sides, so C:\Data and c:\data count as the
                    // same root and the second one is refused before any scan starts.
                    var IsExist = false;

                    foreach (var r in RootFolderNode)
                    {
                        if (r.FolderFullName.ToLower() == targetfolder.ToLower())
                        {
                            IsExist = true;
                            break;
                        }
                    }

                    if (IsExist)
                    {
                        _ = MessageBox.Show(Properties.Resources.MessageAlreadyExplored, Properties.Resources.MessageErrorTitle,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // A folder that does not exist, or a cancelled dialog that left targetfolder
                    // empty, ends here with no scan and no message.
                    if (Directory.Exists(targetfolder))
                    {
                        // ClearForSearch keeps the existing roots and search tabs but unbinds the
                        // detail grids, forgets the data file name and disables search until this
                        // scan completes.
                        ClearForSearch();
                        textBoxPath.Text = targetfolder;
                        IsDirty = true;

                        // Setting ItemsSource to null and back makes the tree rebind to
                        // RootFolderNode, which may have been assigned before or not at all.
                        treeView.ItemsSource = null;
                        treeView.ItemsSource = RootFolderNode;

                        // The node taken from Parse's Result is appended as a new root, and the
                        // status timer begins refreshing totals while the scan runs.
                        var node = parseFolder.Parse(targetfolder);

                        RootFolderNode.Add(node.Result);
                        statusTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// フォルダの更新
        /// </summary>
        private async Task UpdateFolder(FolderNode node)
        {
            // Rescans a node, defaulting to the tree's selected node when none is passed. A
            // missing node or a folder that no longer exists on disk falls through to the error
            // message.
            if (node == null)
            {
                node = (FolderNode)treeView.SelectedItem;
            }

            if (node != null)
            {
                if (Directory.Exists(node.FolderFullName))
                {
                    // While this flag is true, each timer tick shows parseFolder's Updated*
                    // totals; it is cleared once Update's task finishes.
                    IsUpdateMode = true;

                    statusTimer.Start();

                    await parseFolder.Update(node);

                    IsUpdateMode = false;

                    return;
                }
            }

            // Reached only when there is no node or its folder is missing; a successful update
            // returns above.
            _ = MessageBox.Show(Properties.Resources.MessageNoTarget, Properties.Resources.MessageErrorTitle,
                MessageBoxButton.OK, MessageBoxImage.Error);
         }

        /// <summary>
        /// ファイル名の検索。
        /// </summary>
        private async void Search(string key)
        {
            // Creates a new result tab with its own grid, runs a name search over every root on a
            // worker task, and labels the tab with the hit count. Each search keeps its tab until
            // ClearAll.
            Task task = null;
            var result = new SearchResult();

            result.ResultList = new ObservableCollection<LogItem>();
            result.DataGrid = new DataGrid();

            // Result rows use the columns of FileFolderItemModel; double-click opens the hit and
            // the context menu is the SearchResult variant.
            result.DataGrid.SetColumns(typeof(FileFolderItemModel));

            result.DataGrid.SelectionMode = DataGridSelectionMode.Extended;
            result.DataGrid.MouseDoubleClick += ListAndGrid_MouseDoubleClick;
            result.DataGrid.SelectionChanged += dataGridSearchResult_SelectionChanged;

            result.DataGrid.ItemsSource = result.ResultList;

            InitializeListContextMenu(result.DataGrid, ControlType.SearchResult);

            Grid g = new Grid();

            // The result's ListBox is hosted when the SearchResult carries one; otherwise the
            // DataGrid built above is shown.
            if (result.ListBox != null)
            {
                g.Children.Add(result.ListBox);
            }
            else
            {
                g.Children.Add(result.DataGrid);
            }

            // searchtab
            result.Tab = new TabItem();
            result.Tab.Content = g;

            // The tab's Tag points back to its SearchResult so the tab can be mapped to its
            // results.
            result.Tab.Tag = result;

            // The result is registered before the search runs, and ResetStatusTab rebuilds the
            // strip so the new tab appears after the log and earlier results.
            listSearchResult.Add(result);
            ResetStatusTab();

            // Snapshot of the checkboxes on the UI thread; the worker reads these fields instead
            // of the controls.
            IsSearchFolder = checkBoxSearchFolder.IsChecked.Value;
            IsSearchFile   = checkBoxSearchFile.IsChecked.Value;
            IsSearchRegex  = checkBoxSearchRegex.IsChecked.Value;

            // If the pattern does not compile, a message is shown and task stays null: no walk
            // runs, but the start and completion log lines are still written and the tab header
            // shows 0.
            if (IsSearchRegex)
            {
                try
                {
                    SearchRegex = new Regex(key, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    task = new Task(() => { _ = SearchFolderMain(RootFolderNode, SearchRegex, result); });
                }
                catch
                {
                    MessageBox.Show(Properties.Resources.MessageErrorInvalidRegularExpression, Properties.Resources.MessageErrorTitle,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // The plain search passes the raw text, matched as a case-insensitive substring.
                task = new Task(() => { _ = SearchFolderMain(RootFolderNode, key, result); });
            }

            WriteLog(Properties.Resources.LogStartSearch);

            // The task body discards SearchFolderMain's task, but the walk never awaits anything
            // that yields and each hit is written with a blocking Dispatcher.Invoke, so the whole
            // walk finishes inside the body before await task resumes.
            if (task != null)
            {
                task.Start();
                await task;
            }

            WriteLog(Properties.Resources.LogSearchCompleted + " " + result.ResultList.Count + " " + Properties.Resources.LogItemsFound);

            // The header shows the localized result label, a colon and the hit count, for example
            // a count of 12 after twelve hits.
            result.Tab.Header = $"{Properties.Resources.TabSearchResult} : {result.ResultList.Count}";
            result.Tab.Focus();

            return;
        }

        /// <summary>
        /// Walks each root in RootFolderNode order, finishing one root's whole subtree before
        /// starting the next.
        /// </summary>
        private async Task SearchFolderMain(ThreadSafeObservableCollection<FolderNode> nodes, string key, SearchResult result)
        {
            foreach (var node in nodes)
            {
                await SearchFolder(node, key, result);
            }
        }

        /// <summary>
        /// Regex counterpart of the root loop above, with the same order.
        /// </summary>
        private async Task SearchFolderMain(ThreadSafeObservableCollection<FolderNode> nodes, Regex regex, SearchResult result)
        {
            foreach (var node in nodes)
            {
                await SearchFolder(node, regex, result);
            }
        }

        /// <summary>
        /// Depth-first walk: the folder name is tested first (when folder search is on), then each
        /// file name (when file search is on), then every child. Key "doc" matches both "MyDocs"
        /// and "doc.txt" regardless of case. Because each hit is inserted at index 0, the list ends
        /// up in reverse order of discovery.
        /// </summary>
        private async Task SearchFolder(FolderNode node, string key, SearchResult result)
        {
            if (IsSearchFolder && node.FolderName.Contains(key, StringComparison.OrdinalIgnoreCase))
            {
                WriteSearchLog(node.FolderFullName, result, node);
            }

            if (IsSearchFile)
            {
                foreach(var file in node.Files)
                {
                    if (file.FileName.Contains(key, StringComparison.OrdinalIgnoreCase))
                    {
                        // A file hit is logged with its full path, built as folder path plus
                        // backslash plus file name.
                        WriteSearchLog(node.FolderFullName + @"\" + file.FileName, result, node, file);
                    }
                }
            }

            foreach (var child in node.Children)
            {
                await SearchFolder(child, key, result);
            }
        }

        /// <summary>
        /// Same walk as the plain version, but a hit is any regex match anywhere in the name unless
        /// the pattern anchors itself; for example \.txt$ matches only names ending in .txt.
        /// </summary>
        private async Task SearchFolder(FolderNode node, Regex regex, SearchResult result)
        {
            if (IsSearchFolder && regex.IsMatch(node.FolderName))
            {
                WriteSearchLog(node.FolderFullName, result, node);
            }

            if (IsSearchFile)
            {
                foreach (var file in node.Files)
                {
                    if (regex.IsMatch(file.FileName))
                    {
                        WriteSearchLog(node.FolderFullName + @"\" + file.FileName, result, node, file);
                    }
                }
            }

            foreach (var child in node.Children)
            {
                await SearchFolder(child, regex, result);
            }
        }

        /// <summary>
        /// オプションダイアログ
        /// </summary>
        private void OptionsDialog()
        {
            // オプションファイル読み込み
            LoadOptions();

            // Shows the global options in a property dialog centred on this window and saves them
            // only when the dialog returns true.
            var dialog = new PropertyDialog();

            dialog.ItemSource = GlobalOptions.Options;
            dialog.Width = 740;
            dialog.Height = 880; 
            // Centres the dialog over the window: with Left 100 and Width 1200, the 740-wide
            // dialog gets Left 100 + (1200 - 740) / 2 = 330; Top is found the same way from the
            // heights.
            dialog.Left = Left + (Width - dialog.Width) / 2;
            dialog.Top = Top + (Height - dialog.Height) / 2;

            // Cleared before showing so the flag only reflects edits made in this dialog session.
            GlobalOptions.Options.IsDirty = false;

            // ShowDialog returns a nullable bool, and only true (OK) leads to saving.
            if ((bool)dialog.ShowDialog()) 
            {
                SaveOptions();
            }
        }

        /// <summary>
        /// プロパティダイアログ
        /// </summary>
        /// <param name="Control"></param>
        private void FileAndFolderPropertyDialog(Control control)
        {
            // Chooses the dialog from the selected item's type: a file row or log/search hit in a
            // grid opens the file dialog, a folder row in a grid or a folder node in the tree
            // opens the folder dialog. Any other control or item shows nothing.
            DataGrid dataGrid = null;
            TreeView treeView = null;

            if (control is DataGrid)
            {
                dataGrid = (DataGrid)control;
            }
            else if (control is TreeView)
            {
                treeView = (TreeView)control;
            }

                if (dataGrid?.SelectedItem is Model.FileItemModel || 
                    dataGrid?.SelectedItem is LogItem)
                {
                    FilePropertyDialog dialog = new FilePropertyDialog(dataGrid.SelectedItem);

                    WindowsExtension.PositionToCenter(dialog, this);
                    dialog.ShowDialog();
                }
                else if (dataGrid?.SelectedItem is FolderItemModel ||
                         treeView?.SelectedItem  is FolderNode)
                {
                    // A grid takes precedence over the tree as the source of the selected item.
                    FolderPropertyDialog dialog = new FolderPropertyDialog(dataGrid != null ? dataGrid.SelectedItem : treeView.SelectedItem);

                    WindowsExtension.PositionToCenter(dialog, this);
                    dialog.ShowDialog();
                }
        }

        /// <summary>
        /// 全体オプションファイル読み込み
        /// </summary>
        private void LoadOptions()
        {
            // Reloads the global options and clamps ThreadCount into 1 to Define.MaxThreadCount: 0
            // becomes 1 and any value above the maximum becomes the maximum.
            GlobalOptions.Load();

            GlobalOptions.Options.ThreadCount = Math.Min(Define.MaxThreadCount, GlobalOptions.Options.ThreadCount);
            GlobalOptions.Options.ThreadCount = Math.Max(1, GlobalOptions.Options.ThreadCount);

            // The search checkboxes are reset from the saved user settings; those settings are
            // only written on close, so checkbox changes made earlier in the session revert
            // whenever a scan starts or the options dialog opens.
            checkBoxSearchFolder.IsChecked = Properties.Settings.Default.SearchFolder;
            checkBoxSearchFile.IsChecked   = Properties.Settings.Default.SearchFile;
            checkBoxSearchRegex.IsChecked  = Properties.Settings.Default.SearchRegex;
        }

        /// <summary>
        /// 全体オプションファイル保存
        /// </summary>
        private void SaveOptions()
        {
            // Persists the global options edited in the options dialog.
            GlobalOptions.Save();
        }
        #endregion // Private methods

        #region //////// File Save & Load Functions ////////

        /// <summary>
        /// クリアー（すべて）
        /// </summary>
        public void ClearAll()
        {
            // ログクリア
            Log.Clear();

            // 検索タブクリア
            listSearchResult.Clear();

            // フォルダリスト
            RootFolderNode.Clear();
            // Resets everything: log, search tabs, roots and parser state, detail grids, status
            // text, path box and file name. The title reverts to the bare application name, search
            // is disabled, only the log tab remains and the ID counters return to 1.
            parseFolder.Clear();

            // ファイル、フォルダ表示リスト
            dataGridFiles.ItemsSource = null;
            // Unbinding the grids drops the references to the previous tree's collections.
            dataGridErrorFiles.ItemsSource = null;
            dataGridFolders.ItemsSource = null;
            dataGridFileTypes.ItemsSource = null;
            dataGridLastWrite.ItemsSource = null;
            dataGridCreation.ItemsSource = null;
            dataGridLastAccess.ItemsSource = null;

            // ステータス
            statusLabelStatus.Text = "";

            textBoxPath.Text = "";
            DataFileName = null;
            IsDataUpdated = false;

            UpdateApplicationTitle();

            // Search stays disabled until a scan completes or a database is opened.
            textBoxSearch.IsEnabled = false;

            ResetStatusTab();

            ResetIndex();
        }

        private void ResetIndex()
        {
            // Every counter restarts at 1; ParseFolder_CompletedEvent calls this before
            // renumbering, so IDs never carry over from an earlier tree.
            FolderIndex = FileIndex = ErrorFileIndex = CreationDateIndex = LastAccessDateIndex = LastWriteDateIndex = FileTypeIndex = 1L;
        }

        /// <summary>
        /// 検索用クリアー
        /// </summary>
        public void ClearForSearch()
        {
            // フォルダリスト
            parseFolder.Clear();

            // ファイル、フォルダ表示リスト
            dataGridFiles.ItemsSource = null;
            // Lighter reset used before a new scan: unlike ClearAll it keeps the roots, the log,
            // the search result tabs and the ID counters, but clears the parser state, grids,
            // status, path box and data file name.
            dataGridErrorFiles.ItemsSource = null;
            dataGridFolders.ItemsSource = null;
            dataGridFileTypes.ItemsSource = null;
            dataGridLastWrite.ItemsSource = null;
            dataGridCreation.ItemsSource = null;
            dataGridLastAccess.ItemsSource = null;

            // ステータス
            statusLabelStatus.Text = "";

            textBoxPath.Text = "";
            DataFileName = null;
            IsDataUpdated = false;

            UpdateApplicationTitle();

            textBoxSearch.IsEnabled = false;

            ResetStatusTab();
        }

        /// <summary>
        /// トランザクション データの読み込み。
        /// </summary>
        public async void OpenDatabase(string filename)
        {
            // Loads a saved database into the tree, asking for a file when filename is empty or
            // does not exist. IsUI records whether the file came from the dialog, and only then is
            // a load failure reported to the user.
            var IsUI = false;

            if (string.IsNullOrWhiteSpace(filename) || !File.Exists(filename))
            {
                var ofd = new OpenFileDialog();

                // The dialog opens in the folder of the last opened or saved file and preselects
                // that file.
                if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.OpenFilePath))
                {
                    ofd.InitialDirectory = Path.GetDirectoryName(Properties.Settings.Default.OpenFilePath);
                }

                ofd.FileName = Properties.Settings.Default.OpenFilePath;
                ofd.CheckFileExists = true;
                ofd.CheckPathExists = true;
                ofd.Title = Properties.Resources.LoadDatabase;
                ofd.DefaultExt = "fed"; // default file extension
                ofd.Filter = "FolderExplorer Database *.fed|*.fed|All files|*.*";
                ofd.Multiselect = false;
                ofd.RestoreDirectory = false;

                // Cancelling leaves filename as it was, empty or pointing to a missing file, so
                // the existence check below skips the load.
                if (ofd.ShowDialog().Value)
                {
                    filename = ofd.FileName;
                    Properties.Settings.Default.OpenFilePath = ofd.FileName;
                    Properties.Settings.Default.Save();
                    IsUI = true;
                }
            }

            if (!string.IsNullOrWhiteSpace(filename) && File.Exists(filename))
            {
                // DBの読み込み
                using (folderDatabase)
                {
                    // Existing roots are discarded and the tree unbound so it does not show the
                    // collection while the worker fills it.
                    RootFolderNode.Clear();
                    treeView.ItemsSource = null;

                    // Open runs on a worker task and fills RootFolderNode directly; its bool
                    // result reports success.
                    var task = new Task<bool>(() =>
                    {
                        return folderDatabase.Open(filename, RootFolderNode);
                    });

                    // Progress controls are shown for the duration of the load;
                    // FolderDatabase_PropertyChanged updates them as progress arrives.
                    progressStatus.Value = 0;
                    textBlockProgressLabel.Visibility = Visibility.Visible;
                    progressStatus.Visibility = Visibility.Visible;
                    textBlockProgressNumber.Visibility = Visibility.Visible;

                    task.Start();
                    await task;

                    // A failed load from a command-line path shows no message, because IsUI is
                    // still false.
                    if (!task.Result)
                    {
                        if (IsUI == true)
                        {
                            _ = MessageBox.Show(Properties.Resources.MessageFailedToLoad, Properties.Resources.MessageFailedToLoadTitle,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        DataFileName = filename;
                    }

                    // The tree is rebound whether or not the load succeeded, showing whatever Open
                    // put into RootFolderNode.
                    treeView.ItemsSource = RootFolderNode;

                    // Counters come from the loaded database so a later renumbering or save
                    // continues from the stored values.
                    FolderIndex         = folderDatabase.FolderIndex;
                    FileIndex           = folderDatabase.FileIndex;
                    ErrorFileIndex      = folderDatabase.ErrorFileIndex;
                    CreationDateIndex   = folderDatabase.CreationDateIndex;
                    LastAccessDateIndex = folderDatabase.LastAccessDateIndex;
                    LastWriteDateIndex  = folderDatabase.LastWriteDateIndex;
                    FileTypeIndex       = folderDatabase.FileTypeIndex;

                    textBlockProgressLabel.Visibility = Visibility.Hidden;
                    progressStatus.Visibility = Visibility.Hidden;
                    textBlockProgressNumber.Visibility = Visibility.Hidden;
                    // Search becomes available once a load has been attempted.
                    textBoxSearch.IsEnabled = true;

                    UpdateApplicationTitle();
                }
            }
        }

        /// <summary>
        /// データベースの書き込み。
        /// </summary>
        public async void SaveDatabase(string filename)
        {
            // Saves the tree to a .fed file. A missing or non-existent filename opens the Save
            // dialog, so Save on a file deleted from disk asks for a name again; a cancelled
            // dialog leaves filename empty and nothing is written.
            if (string.IsNullOrWhiteSpace(filename) || !File.Exists(filename))
            {
                var sfd = new SaveFileDialog();

                if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.OpenFilePath))
                {
                    sfd.InitialDirectory = Path.GetDirectoryName(Properties.Settings.Default.OpenFilePath);
                }

                // The dialog starts in the folder of the last file used and preselects it; the
                // chosen name becomes the new last file.
                sfd.FileName            = Properties.Settings.Default.OpenFilePath;
                sfd.CheckFileExists     = false;
                sfd.RestoreDirectory    = false;
                sfd.Title               = Properties.Resources.SaveData;
                sfd.DefaultExt          = "fed"; // default file extension
                sfd.Filter              = "FolderExplorer database (*.fed)|*.fed|All|*.*";

                if (sfd.ShowDialog().Value)
                {
                    filename = sfd.FileName;
                    Properties.Settings.Default.OpenFilePath = filename;
                    Properties.Settings.Default.Save();
                }
            }

            // DBの書き込み
            if (!string.IsNullOrWhiteSpace(filename))
            {
                // Progress controls are shown for the whole save and hidden afterwards regardless
                // of the result.
                using (folderDatabase) 
                {
                    progressStatus.Value = 0;
                    textBlockProgressLabel.Visibility = Visibility.Visible;
                    progressStatus.Visibility = Visibility.Visible;
                    textBlockProgressNumber.Visibility = Visibility.Visible;

                    // The progress total is the first root's folder plus file counts, raised by
                    // 7/20 with integer arithmetic: 100 folders and 900 files give 1000, then 1000
                    // + 7000 / 20 = 1350.
                    folderDatabase.TotalCount = (RootFolderNode[0].FolderFolderCount + RootFolderNode[0].FolderFileCount);
                    folderDatabase.TotalCount += folderDatabase.TotalCount * 7 / 20;

                    // Save runs on a worker task and returns whether the file was written.
                    var task = new Task<bool>(() => folderDatabase.Save(filename, RootFolderNode));
                    task.Start();

                    if (await task)
                    {
                        // On success the saved file becomes the current data file, the unsaved
                        // flag clears and the title shows the new path.
                        DataFileName = filename;
                        IsDataUpdated = false;
                        UpdateApplicationTitle();
                    }
                    else
                    {
                        // The file could not be replaced, e.g. it is read-only or in use.
                        _ = MessageBox.Show(Properties.Resources.MessageFileOrFolderNotAccessible, Properties.Resources.MessageErrorTitle,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    textBlockProgressLabel.Visibility = Visibility.Hidden;
                    progressStatus.Visibility = Visibility.Hidden;
                    textBlockProgressNumber.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Excel ファイルの選択（保存用）。
        /// Excel file selection (for saving).
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        private string SelectExcelFileToSave(string title)
        {
            // Asks for an .xlsx target, with an overwrite prompt and the extension appended when
            // missing. It returns the chosen path, or null when cancelled, and every export caller
            // stops on a null or blank result.
            var sfd = new SaveFileDialog();
            sfd.Filter = "Excel file|*.xlsx|All|*.*";
            sfd.DefaultExt = "xlsx";                    // default file extension
            sfd.Title = title;
            sfd.AddExtension = true;
            sfd.CheckFileExists = false;
            sfd.CheckPathExists = true;
            sfd.RestoreDirectory = true;
            sfd.FilterIndex = 0;
            sfd.OverwritePrompt = true;

            if (sfd.ShowDialog() == true)
            {
                return sfd.FileName;
            }

            return null;
        }

        #endregion // File Save & Load Functions

        #region //////// 業務系関数 ////////

        /// <summary>
        /// Maps each context-menu MenuItem to its MenuTag; BuildMenu adds every item it creates.
        /// </summary>
        public Hashtable hashMenuCommand { set; get; }

        /// <summary>
        /// Creates one context-menu item whose Tag is a MenuTag naming the owning control, its
        /// ControlType and the command, so the shared Menu_Click and ContextMenu_ContextMenuOpening
        /// handlers know what the item does and which control it targets.
        /// </summary>
        private MenuItem BuildMenu(string iconurl, string header, Control control, ControlType controltype, 
            ContextMenuCommand menuid, string? Gesture = null)
        {
            Image imageIcon;
            MenuItem menuItem;
            MenuTag menuTag;

            imageIcon = new Image();

            menuItem = new MenuItem();
            menuItem.Click += Menu_Click;
            menuItem.Header = header;
            menuItem.IsCheckable = false;

            // An icon is only attached when a pack URI is given; a null or blank iconurl leaves
            // the item without one.
            if (!string.IsNullOrWhiteSpace(iconurl))
            {
                imageIcon.Source = new BitmapImage(new Uri(iconurl));
                menuItem.Icon = imageIcon;
            }

            // The gesture text is display-only; it does not bind a key.
            if (!string.IsNullOrWhiteSpace(Gesture))
            {
                menuItem.InputGestureText = Gesture;
            }

            menuTag = new MenuTag();
            menuTag.Control     = control;
            menuTag.ControlType = controltype;
            menuTag.MenuID      = menuid;

            menuItem.Tag = menuTag;

            // Hashtable.Add throws on a duplicate key, which cannot happen here because every call
            // adds a freshly created MenuItem.
            hashMenuCommand.Add(menuItem, menuTag);

            return menuItem;
        }

        /// <summary>
        /// Builds the context menu for one control by type. All list types except the folder tree
        /// start with Select All, Clear Selection and a separator; every type gets Export; all but
        /// the tree get Copy List. Search results, file and folder lists add Explorer, Copy Path,
        /// Open, Edit and Properties, with Copy, Cut and Delete left out of the folder list. The
        /// tree gets Update and Properties.
        /// </summary>
        private void InitializeListContextMenu(Control control, ControlType controltype)
        {
            ContextMenu contextMenu = new ContextMenu();
            ContextMenuTag menucontrol = new ContextMenuTag();

            if (controltype != ControlType.FolderTree)
            {
                contextMenu?.Items.Add(BuildMenu(null,
                    Properties.Resources.MenuSelectAll, control, controltype, ContextMenuCommand.SelectAll));

                contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/selection_delete.ico",
                    Properties.Resources.MenuClearSelection, control, controltype, ContextMenuCommand.ClearSelection));


                contextMenu?.Items.Add(new Separator());
            }

            contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/save_as.ico",
                Properties.Resources.MenuExportListToFile, control, controltype, ContextMenuCommand.ExportList));

            if (controltype != ControlType.FolderTree)
            {
                contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/copy.ico",
                    Properties.Resources.MenuCopyList, control, controltype, ContextMenuCommand.CopyList));
            }

            // gridFolders
            if (controltype == ControlType.SearchResult ||
                controltype == ControlType.FileList ||
                controltype == ControlType.FolderList)
            {
                contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/folder_open.ico",
                    Properties.Resources.MenuOpenInExplorer, control, controltype, ContextMenuCommand.OpenInFileExplorer));

                contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/element_copy.ico",
                    Properties.Resources.MenuCopyFullPath, control, controltype, ContextMenuCommand.CopyFullPath));

                contextMenu?.Items.Add(BuildMenu(null, 
                    Properties.Resources.MenuOpen, control, controltype, ContextMenuCommand.OpenFile));

                contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/pencil.ico", 
                    Properties.Resources.MenuEdit, control, controltype, ContextMenuCommand.EditFile));

                contextMenu?.Items.Add(new Separator());

                // gridFiles
                if (controltype != ControlType.FolderList)
                {
                    contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/element_copy.ico", 
                        Properties.Resources.MenuCopyFile, control, controltype, ContextMenuCommand.CopyFileToClipboard));

                    contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/cut.ico", 
                        Properties.Resources.MenuCut, control, controltype, ContextMenuCommand.CutFile));

                    contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/delete.ico", 
                        Properties.Resources.MenuDelete, control, controltype, ContextMenuCommand.DeleteFile));

                    contextMenu?.Items.Add(new Separator());
                }

                contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/list_style_bullets.ico", 
                    Properties.Resources.MenuProperty, control, controltype, ContextMenuCommand.Property));
            }
            // Foldertree
            else if (controltype == ControlType.FolderTree)
            {
                contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/refresh.ico", 
                    Properties.Resources.MenuUpdate, control, controltype, ContextMenuCommand.UpdateFolder));

                contextMenu?.Items.Add(new Separator());

                contextMenu?.Items.Add(BuildMenu("pack://application:,,,/Resources/Icons/list_style_bullets.ico", 
                    Properties.Resources.MenuProperty, control, controltype, ContextMenuCommand.Property));
            }

            // The ContextMenuTag on the menu itself records the owning control and type, next to
            // the per-item MenuTags.
            menucontrol.Control     = control;
            menucontrol.ControlType = controltype;

            contextMenu.Tag = menucontrol;

            // Each control with a context menu also gets the Escape handler that clears its
            // selection.
            control.KeyDown += Control_KeyDown;

            control.ContextMenu = contextMenu;
            // Items are enabled or disabled each time the menu opens, based on the current
            // selection.
            control.ContextMenuOpening += ContextMenu_ContextMenuOpening;
        }

        /// <summary>
        /// Updates the status bar info.
        /// </summary>
        private void UpdateStatusBarLabel()
        {
            // Writes folder count, file count and total size to the status bar, formatted with
            // group separators. Normally it sums these over every root; during an update it shows
            // parseFolder's running Updated* totals instead.
            long totalFolders = 0;
            long totalFiles = 0;
            long totalsize = 0;

            // Calculating the totals.
            foreach (var node in RootFolderNode)
            {
                // With "#,0", 1234567 is shown as 1,234,567, using the current culture's group
                // separator.
                totalFolders += node.FolderFolderCount;
                totalFiles += node.FolderFileCount;
                totalsize += node.FolderSize;
            }

            if (IsUpdateMode)
            {
                statusLabelStatus.Text = ($"{Properties.Resources.statusFolderCount} : " +
                    $"{parseFolder.UpdatedTotalFolderCount:#,0} / {Properties.Resources.TotalFileCount} : " +
                    $"{parseFolder.UpdatedTotalFileCount:#,0} / {Properties.Resources.statusTotalFileSize} : " +
                    $"{parseFolder.UpdatedTotalFolderSize:#,0}");
            }
            else
            {
                statusLabelStatus.Text = ($"{Properties.Resources.statusFolderCount} : " +
                    $"{totalFolders:#,0} / {Properties.Resources.TotalFileCount} : " +
                    $"{totalFiles:#,0} / {Properties.Resources.statusTotalFileSize} : " +
                    $"{totalsize:#,0}");
            }
        }

        #endregion // 共通メソッド

        #region //////// コマンドハンドラー ////////

        #region -------- Status
        /// <summary>
        /// Each tick refreshes the status bar with the current totals.
        /// </summary>
        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            UpdateStatusBarLabel();
        }
        #endregion // Status

        #region -------- ICommand メンバー

        /// <summary>
        /// Decides enabling for the toolbar and the search button. Nothing is enabled before
        /// initialization, without a parameter or parser, or while the database is loading or
        /// saving. Parse, Open and Options need an idle parser; Update also needs a tree selection;
        /// Clear needs at least one root; Cancel needs a running scan; Search needs roots, search
        /// text and at least one of the folder or file checkboxes; About is always enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            bool result = false;
            Parameter param = (Parameter)parameter;

            if (!IsInitialized)
            {
                return false;
            }

            if (parameter == null || parseFolder == null)
            {
                return result;
            }

            if(folderDatabase != null)
            {
                if (folderDatabase.IsLoading == true ||
                    folderDatabase.IsSaving == true)
                {
                    return false;
                }
            }

            // メニューの制御
            //
            // 実行中はメニューをすべて禁止する。
            if (param.CommandId is ToolbarCommand)
            {
                // Only ToolbarCommand ids are handled; any other CommandId leaves the result
                // false.
                switch ((ToolbarCommand)param.CommandId)
                {
                    case ToolbarCommand.Parse:
                        if (parseFolder.IsRunning())
                        {
                            break;
                        }
                        result = true;
                        break;

                    case ToolbarCommand.Update:
                        if (parseFolder.IsRunning() ||
                            treeView.SelectedItem == null)
                        {
                            break;
                        }

                        result = true;
                        break;

                    case ToolbarCommand.Clear:
                        if (parseFolder.IsRunning() || 
                            RootFolderNode.Count <= 0)
                        {
                            break;
                        }
                        result = true;
                        break;

                    case ToolbarCommand.Cancel:
                        if (!parseFolder.IsRunning())
                        {
                            break;
                        }

                        result = true;
                        break;

                    case ToolbarCommand.Search:
                        if (parseFolder.IsRunning() ||
                            RootFolderNode.Count <= 0 ||
                            string.IsNullOrWhiteSpace(textBoxSearch.Text) ||
                            (!checkBoxSearchFolder.IsChecked.Value && !checkBoxSearchFile.IsChecked.Value))
                        {
                            break;
                        }

                        result = true;
                        break;

                    case ToolbarCommand.Open:
                        if (parseFolder.IsRunning())
                        {
                            break;
                        }
                        result = true;
                        break;

                    // Save needs roots and an idle parser, plus either unsaved scan results or an
                    // existing file name; with neither, it stays disabled.
                    case ToolbarCommand.Save:
                        if (RootFolderNode.Count <= 0 ||
                            parseFolder.IsRunning() ||
                            (!IsDataUpdated && string.IsNullOrWhiteSpace(DataFileName)))
                        {
                            break;
                        }
                        result = true;
                        break;

                    // SaveAs is only enabled once DataFileName is set, by a load or a previous
                    // save.
                    case ToolbarCommand.SaveAs:
                        if (RootFolderNode.Count <= 0 ||
                            parseFolder.IsRunning() ||
                            string.IsNullOrWhiteSpace(DataFileName))
                        {
                            break;
                        }
                        result = true;
                        break;

                    case ToolbarCommand.Option:
                        if (parseFolder.IsRunning())
                        {
                            break;
                        }
                        result = true;
                        break;

                    case ToolbarCommand.About:
                        result = true;
                        break;

                    default:
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the action for a toolbar command; a null parameter or a non-ToolbarCommand id does
        /// nothing. Enabling is left to CanExecute, which WPF checks before a click reaches here.
        /// </summary>
        public void Execute(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            // コマンド
            if (((Parameter)parameter).CommandId is ToolbarCommand)
            {
                switch ((ToolbarCommand)((Parameter)parameter).CommandId)
                {
                    case ToolbarCommand.Parse:
                        SelectFolder(null);
                        break;

                    case ToolbarCommand.Update:
                        // The update task is started without being awaited; its flags and timer
                        // are handled inside UpdateFolder.
                        _ = UpdateFolder(null);
                        break;

                    case ToolbarCommand.Cancel:
                        parseFolder.Cancel();
                        break;

                    case ToolbarCommand.Clear:
                        ClearAll();
                        break;

                    case ToolbarCommand.Open:
                        OpenDatabase(null);
                        break;

                    case ToolbarCommand.Save:
                        // Save passes the current file name; SaveDatabase falls back to its dialog
                        // when that name is empty or the file no longer exists.
                        SaveDatabase(DataFileName);
                        break;

                    case ToolbarCommand.SaveAs:
                        SaveDatabase(null);
                        break;

                    case ToolbarCommand.Option:
                        OptionsDialog();
                        break;

                    case ToolbarCommand.Search:
                        Search(textBoxSearch.Text);
                        break;

                    case ToolbarCommand.About:
                        DialogAbout dialog = new DialogAbout();
                        dialog.ShowDialog();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Forwards subscriptions to CommandManager.RequerySuggested, so WPF re-evaluates
        /// CanExecute for the toolbar on its usual requery triggers rather than on an explicit
        /// event from this class.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion // ICommand メンバー

        #region -------- コマンドハンドラー

        /// <summary>
        /// Routed command used by the XAML command bindings; the action is chosen by the binding's
        /// string parameter, not by the command itself.
        /// </summary>
        public static RoutedCommand Command = new RoutedCommand("Command", typeof(MainWindow));

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The search button is enabled by the same rule as the toolbar's Search.
            e.CanExecute = e.Parameter as string == "Search" && CanExecute(new Parameter { CommandId = ToolbarCommand.Search });
        }

        /// <summary>
        /// Maps the XAML parameter strings to the same actions as the toolbar. "ClearData",
        /// "OpenDatabase", "SaveDatabase", "SaveDatabaseAs" and "Options" correspond to Clear,
        /// Open, Save, SaveAs and Option; an unknown string does nothing.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string name = ((RoutedCommand)e.Command).Name;
            string targetName = ((FrameworkElement)sender).Name;

            switch (e.Parameter as string)
            {
                case "Parse":
                    SelectFolder(null);
                    break;

                case "Update":
                    _ = UpdateFolder(null);
                    break;

                case "Cancel":
                    parseFolder.Cancel();
                    break;

                case "ClearData":
                    ClearAll();
                    break;

                case "OpenDatabase":
                    OpenDatabase(null);
                    break;

                case "SaveDatabase":
                    SaveDatabase(DataFileName);
                    break;

                case "SaveDatabaseAs":
                    SaveDatabase(null);
                    break;

                case "Options":
                    OptionsDialog();
                    break;

                case "Search":
                    Search(textBoxSearch.Text);
                    break;

                case "About":
                    DialogAbout dialog = new DialogAbout();
                    dialog.ShowDialog();
                    break;
            }
        }
        #endregion // CommandBinding handlers

        #endregion // コマンドハンドラー

        #region //////// イベントハンドラー ////////

        #region -------- Parser events

        /// <summary>
        /// Runs when a scan finishes: it stops the status timer, renumbers every root from fresh
        /// counters, then on the UI thread rebinds the tree, enables search, marks the data as
        /// unsaved and refreshes the status bar.
        /// </summary>
        private void ParseFolder_CompletedEvent(object sender, FolderEventArgs e)
        {
            statusTimer.Stop();

            WriteLog(Properties.Resources.LogCleanup);

            ResetIndex();

            // The first root's own ID is set to 0 before numbering, while the counters
            // NumberingIDs hands out start at 1.
            RootFolderNode[0].ID = 0;

            // The counters are passed by reference and shared across roots, so IDs keep increasing
            // from one root to the next instead of restarting.
            foreach (var node in RootFolderNode)
            {
                FolderNode.NumberingIDs(node, 
                    ref FolderIndex, ref FileIndex, ref ErrorFileIndex, ref CreationDateIndex,
                    ref LastAccessDateIndex, ref LastWriteDateIndex, ref FileTypeIndex);
            }

            WriteLog(Properties.Resources.LogParseCompleted);

            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Focus();
                StatusTimer_Tick(null, null);
                toolbarControl.Focus();

                treeView.ItemsSource = RootFolderNode;

                textBoxSearch.IsEnabled = true;

                // Marks the data as unsaved, which enables Save even without a file name.
                IsDataUpdated = true;

                // A scan started with /F is saved to the /D file once it completes.
                if (!string.IsNullOrWhiteSpace(Parameter?.SaveDataPath))
                {
                    // With a command-line save path, the finished scan is saved synchronously
                    // here; on success the path becomes the data file and the data counts as
                    // saved.
                    using (folderDatabase)
                    {
                        if (folderDatabase.Save(Parameter.SaveDataPath, RootFolderNode))
                        {
                            DataFileName = Parameter.SaveDataPath;
                            IsDataUpdated = false;
                        }
                    }
                    // The path is cleared so only the first completed scan is auto-saved, not
                    // later ones in the same session.
                    Parameter.SaveDataPath = null;
                    UpdateApplicationTitle();
                }

                UpdateStatusBarLabel();
            }
            ));
        }

        /// <summary>
        /// Moves focus back to the window and toolbar when a scan starts.
        /// </summary>
        private void ParseFolder_StartedEvent(object sender, FolderEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Focus();
                toolbarControl.Focus();
            }
                ));
        }

        /// <summary>
        /// Status messages from either worker go to the log on the UI thread.
        /// </summary>
        private void OnStatusChanged(object sender, FolderEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                WriteLog(e.Message);
            }));
        }
        #endregion // Parser events

        #region -------- Database events

        /// <summary>
        /// Moves focus to the window and toolbar when a load or save starts.
        /// </summary>
        private void FolderDatabase_StartedEvent(object sender, FolderEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Focus();
                toolbarControl.Focus();
            }
            ));
        }

        /// <summary>
        /// Refreshes the status totals and focus when a load or save finishes.
        /// </summary>
        private void FolderDatabase_CompletedEvent(object sender, FolderEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Focus();
                UpdateStatusBarLabel();
                toolbarControl.Focus();
            }));
        }

        /// <summary>
        /// Mirrors folderDatabase's Progress into the progress bar and percentage text on the UI
        /// thread.
        /// </summary>
        private void FolderDatabase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            double rate = 0.0;

            this.Dispatcher.Invoke(new Action(() =>
            {
                rate = ((FolderDatabase)sender).Progress;

                // Values outside 0 to 100 are shown as 0; for example 105 displays as 0.0%.
                if (rate < 0.0 || rate > 100.0)
                {
                    rate = 0;
                }

                // One decimal place, so 42.36 shows as 42.4%.
                textBlockProgressNumber.Text = ($"{rate:F1}%");
                progressStatus.Value = rate;
            }));
        }
        #endregion -------- Database events

        #region -------- Window & Tool bar events
        /// <summary>
        /// Restores the window position and each grid's columns, sets up the file list view,
        /// applies the saved pane width, then carries out command-line requests. A scan path wins
        /// over a database path when both are given.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowsExtension.LoadPosition(this, windowFile);

            // ファイルリスト

            dataGridFiles.SetColumns(typeof(Model.FileItemModel));
            // Columns are generated from the model type first, then the saved widths and settings
            // are applied on top.
            dataGridFiles.ImportColumnsWidth(columnsFile);
            dataGridFiles.ImportColumnsConfig(columnsFile + config);

            // フォルダリスト

            dataGridFiles.SetColumnChooser(this);

            dataGridFolders.Focus();
            dataGridFolders.SetColumns(typeof(FolderNode));
            dataGridFolders.ImportColumnsWidth(columnsFolder);
            dataGridFolders.ImportColumnsConfig(columnsFolder + config);
            dataGridFolders.SetColumnChooser(this);

            // エラーリスト

            dataGridErrorFiles.SetColumns(typeof(Model.FileErrorItemModel));
            dataGridErrorFiles.ImportColumnsWidth(columnsErrorFile);
            dataGridErrorFiles.ImportColumnsConfig(columnsErrorFile + config);
            dataGridErrorFiles.SetColumnChooser(this);

            // ファイルタイプリスト

            dataGridFileTypes.SetColumns(typeof(Model.FileListByTypeModel));
            dataGridFileTypes.ImportColumnsWidth(columnsFileTypes);
            dataGridFileTypes.ImportColumnsConfig(columnsFileTypes + config);
            dataGridFileTypes.SetColumnChooser(this);

            // 作成日リスト

            dataGridCreation.SetColumns(typeof(Model.FileListByCreationDateModel));
            dataGridCreation.ImportColumnsWidth(columnsCreation);
            dataGridCreation.ImportColumnsConfig(columnsCreation + config);
            dataGridCreation.SetColumnChooser(this);

            // 最終アクセスリスト

            dataGridLastAccess.SetColumns(typeof(Model.FileListByLastAccessDateModel));
            dataGridLastAccess.ImportColumnsWidth(columnsLastAccess);
            dataGridLastAccess.ImportColumnsConfig(columnsLastAccess + config);
            dataGridLastAccess.SetColumnChooser(this);

            // 最終更新リスト

            dataGridLastWrite.SetColumns(typeof(Model.FileListByLastWriteDateModel));
            dataGridLastWrite.ImportColumnsWidth(columnsLastWrite);
            dataGridLastWrite.ImportColumnsConfig(columnsLastWrite + config);
            dataGridLastWrite.SetColumnChooser(this);

            // Taken from dataGridFiles.ItemsSource at load time; when a view exists it is sorted
            // by Date descending and given the accept-all Filter, each only if the view supports
            // it.
            collectionViewFiles = CollectionViewSource.GetDefaultView(dataGridFiles.ItemsSource);

            if (collectionViewFiles != null)
            {
                if (collectionViewFiles.CanSort == true)
                {
                    collectionViewFiles.SortDescriptions.Clear();
                    collectionViewFiles.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Descending));
                }

                if (collectionViewFiles.CanFilter == true)
                {
                    collectionViewFiles.Filter += new Predicate<object>(Filter);
                }
            }
            // Pane
            gridView.ColumnDefinitions[0].Width = new GridLength(Properties.Settings.Default.SeperatorPos);

            // After a fixed cutoff date the window shows an expiry warning and closes instead of
            // continuing start-up.
            if (DateTime.Compare(DateTime.Today, new DateTime(2026, 12, 31, 0, 0, 0)) > 0)
            {
                MessageBox.Show(Properties.Resources.MessageExpired, Properties.Resources.MessageExpiredTitle,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                Close();
                return;
            }

            if (Parameter != null)
            {
                if (!string.IsNullOrWhiteSpace(Parameter.SearchPath) && Directory.Exists(Parameter.SearchPath))
                {
                    SelectFolder(Parameter.SearchPath);
                }
                else if (!string.IsNullOrWhiteSpace(Parameter.OpenDataPath) && File.Exists(Parameter.OpenDataPath))
                {
                    OpenDatabase(Parameter.OpenDataPath);
                }

                // The close goes through Window_Closing, which refuses while a scan, load or save
                // started above is still running.
                if (Parameter.IsKeepActive == false)
                {
                    Close();
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused while a scan runs or data is loading or saving.
            if (parseFolder.IsRunning() || folderDatabase.IsLoading || folderDatabase.IsSaving)
            {
                MessageBox.Show(Properties.Resources.IsRunning, Properties.Resources.IsRunningTitle,
                MessageBoxButton.OK, MessageBoxImage.Warning);

                e.Cancel = true;
                return;
            }

            // Position, pane width, column widths and column settings, and the search checkboxes
            // are saved only when closing is allowed.
            WindowsExtension.SavePosition(this, windowFile);

            // 物理値指定
            Properties.Settings.Default.SeperatorPos = gridView.ColumnDefinitions[0].Width.Value;

            // Widths and column settings are written to the same files Window_Loaded reads, under
            // separate names.
            dataGridFiles.ExportColumnsWidth(columnsFile);
            dataGridFolders.ExportColumnsWidth(columnsFolder);
            dataGridErrorFiles.ExportColumnsWidth(columnsErrorFile);
            dataGridFileTypes.ExportColumnsWidth(columnsFileTypes);
            dataGridCreation.ExportColumnsWidth(columnsCreation);
            dataGridLastAccess.ExportColumnsWidth(columnsLastAccess);
            dataGridLastWrite.ExportColumnsWidth(columnsLastWrite);

            dataGridFiles.ExportColumnsConfig(columnsFile + config);
            dataGridFolders.ExportColumnsConfig(columnsFolder + config);
            dataGridErrorFiles.ExportColumnsConfig(columnsErrorFile + config);
            dataGridFileTypes.ExportColumnsConfig(columnsFileTypes + config);
            dataGridCreation.ExportColumnsConfig(columnsCreation + config);
            dataGridLastAccess.ExportColumnsConfig(columnsLastAccess + config);
            dataGridLastWrite.ExportColumnsConfig(columnsLastWrite + config);

            // The search checkboxes are stored with the other user settings and written by the
            // single Save call below.
            Properties.Settings.Default.SearchFolder = checkBoxSearchFolder.IsChecked.Value;
            Properties.Settings.Default.SearchFile   = checkBoxSearchFile.IsChecked.Value;
            Properties.Settings.Default.SearchRegex  = checkBoxSearchRegex.IsChecked.Value;

            Properties.Settings.Default.Save();
        }

        #endregion // Window & Tool bar events

        #region -------- File list
        private void dataGridFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion // File list

        #region -------- Folder list
        private void dataGridFolders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion // Folder list

        #region -------- Error list
        private void dataGridErrorFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion // Error list

        #region -------- Folder tree

        /// <summary>
        /// Shows the selected folder's contents in the detail grids and focuses its tree item;
        /// nothing changes while a scan runs, so the grids never bind to a tree that is still being
        /// built.
        /// </summary>
        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            FolderNode target = (FolderNode)treeView.SelectedItem;

            if (target != null && !parseFolder.IsRunning())
            {
                dataGridFiles.ItemsSource      = target.Files;
                dataGridErrorFiles.ItemsSource = target.ErrorFiles;
                // Child folders are copied into a list, while the other grids bind to the node's
                // own collections.
                dataGridFolders.ItemsSource    = target.Children.ToList();
                dataGridCreation.ItemsSource   = target.FilesByCreation.Values;
                dataGridLastAccess.ItemsSource = target.FilesByLastAccess.Values;
                dataGridLastWrite.ItemsSource  = target.FilesByLastWrite.Values;
                dataGridFileTypes.ItemsSource  = target.FileTypeList.Values;

                // The tree item is looked up from the node; when it is not found no focus change
                // happens.
                var focusItem = (UIElement)treeView.GetTreeViewItem(target);

                if (focusItem != null)
                {
                    focusItem.Focus();
                }
            }
        }

        #endregion //Folder tree

        #region -------- File types
        private void dataGridFileTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion // File types

        #region -------- List & Grid

        /// <summary>
        /// Acts only when the sender is a ListBox holding a LogItem with a folder: it expands every
        /// ancestor of that folder, selects it in the tree, then returns focus to the list.
        /// </summary>
        private void dataGridSearchResult_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox)
            {
                ListBox listBox = (ListBox)sender;

                if (listBox.SelectedItem != null)
                {
                    if(listBox.SelectedItem is LogItem)
                    {
                        var logitem = (LogItem)listBox.SelectedItem;

                        // The loop expands ancestors only, not the hit folder itself, so the
                        // folder becomes visible without showing its children.
                        if (logitem.Folder != null)
                        {
                            FolderNode folderNode = logitem.Folder;

                            // 親をすべて開く。
                            while (folderNode.Parent != null)
                            {
                                folderNode = folderNode.Parent;
                                folderNode.IsExpanded = true;
                            }

                            // UpdateLayout makes the tree generate containers for the newly
                            // expanded items before focus moves back to the list.
                            logitem.Folder.IsSelected = true;
                            treeView.UpdateLayout();

                            ((ListBox)sender).Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the double-clicked entry with the shell: a log line's text, a file row's full
        /// path, a folder row's path, or a search hit's file path (or its folder when it is a
        /// folder hit).
        /// </summary>
        private void ListAndGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string path = null;

            if (sender is ListBox)
            {
                if (((ListBox)sender).SelectedItem != null && ((ListBox)sender).SelectedItem is LogItem)
                {
                    path = ((LogItem)((ListBox)sender).SelectedItem).Message;
                }
            }
            else if (sender is DataGrid)
            {
                if (((DataGrid)sender).SelectedItem != null && ((DataGrid)sender).SelectedItem is Model.FileItemModel)
                {
                    Model.FileItemModel file = (Model.FileItemModel)((DataGrid)sender).SelectedItem;
                    // The path is built from the file's folder, a backslash and the file name.
                    path = file.Folder.FolderFullName + @"\" + file.FileName;
                }
                else if (((DataGrid)sender).SelectedItem != null && ((DataGrid)sender).SelectedItem is FolderNode)
                {
                    path = ((FolderNode)((DataGrid)sender).SelectedItem).FolderFullName;
                }
                else if (((DataGrid)sender).SelectedItem is LogItem log)
                {
                    // A search hit opens its file, or its folder when it is a folder hit.
                    path = string.IsNullOrWhiteSpace(log.FileFullName) ? log.FolderName : log.FileFullName;
                }
            }

            // File.Exists and Directory.Exists return false for a null path, so a double-click on
            // nothing recognisable ends silently; only a non-blank path that no longer exists
            // shows the message.
            if (File.Exists(path) || Directory.Exists(path))
            {
                try
                {
                    // UseShellExecute makes the shell choose the program for a file, or open a
                    // folder window.
                    Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    _ = MessageBox.Show(ex.Message, Properties.Resources.MessageErrorTitle,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else if (!string.IsNullOrWhiteSpace(path))
            {
                _ = MessageBox.Show(Properties.Resources.MessageFileOrFolderNotAccessible, Properties.Resources.MessageErrorTitle,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region -------- Search text

        /// <summary>
        /// Pressing Enter searches under the same conditions as the toolbar rule except that the
        /// folder and file checkboxes are not checked here.
        /// </summary>
        private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter &&
                !parseFolder.IsRunning() &&
                RootFolderNode.Count > 0 &&
                string.IsNullOrWhiteSpace(textBoxSearch.Text) == false)
            {
                Search(textBoxSearch.Text);
            }
        }
        #endregion // 検索テキストボックス

        #region -------- Control
        /// <summary>
        /// Escape clears every selected row in the list or grid that has focus.
        /// </summary>
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (sender is ListBox)
                {
                    ((ListBox?)sender)?.SelectedItems?.Clear();
                }
                else if (sender is DataGrid)
                {
                    ((DataGrid?)sender)?.SelectedItems?.Clear();
                }
            }
        }
        #endregion Control

        #region -------- Context menu
        /// <summary>
        /// Enables each menu item from the selection of the control whose menu is opening. Open and
        /// Edit also require that exactly one file is selected and that FindExecutable finds a
        /// program for it; that lookup is repeated for every menu item.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ControlConditions conditions = new ControlConditions((((RoutedEventArgs)e).Source as FrameworkElement).ContextMenu);

            foreach (var m in conditions.ContextMenu.Items)
            {
                StringBuilder sb = new StringBuilder(255);
                var IsOpenExists = false;

                if (conditions.IsSingleSelected && !string.IsNullOrEmpty(conditions.Path) && File.Exists(conditions.Path))
                {
                    int n = NativeMethods.FindExecutable(conditions.Path, null, sb);

                    // 32 より大きい値はエラーではありません。実行ファイルのパスが返されます。
                    if (n > 32)
                    {
                        IsOpenExists = true;
                    }
                }

                if (m is MenuItem)
                {
                    MenuItem mi = (MenuItem)m;

                    MenuTag menuTag = ((MenuTag)(((MenuItem)m).Tag));

                    // Single-item commands need exactly one selection; Copy, Cut and Delete need
                    // the selection to be files only; Export and Copy List need any items; Update
                    // needs a tree selection.
                    switch (menuTag.MenuID)
                    {
                        case ContextMenuCommand.OpenInFileExplorer:
                            mi.IsEnabled = (conditions.IsSingleSelected);
                            break;

                        case ContextMenuCommand.CopyFullPath:
                            mi.IsEnabled = (conditions.IsSingleSelected);
                            break;

                        case ContextMenuCommand.OpenFile:
                            mi.IsEnabled = (conditions.IsSingleSelected && conditions.IsFileOnly && IsOpenExists);
                            break;

                        case ContextMenuCommand.EditFile:
                            mi.IsEnabled = (conditions.IsSingleSelected && conditions.IsFileOnly && IsOpenExists);
                            break;

                        case ContextMenuCommand.SelectAll:
                            // Select All is disabled for the tree, which has no multi-selection.
                            mi.IsEnabled = conditions.IsItemAvailable && conditions.Tree == null;
                            break;

                        case ContextMenuCommand.ClearSelection:
                            mi.IsEnabled = (conditions.IsSingleSelected || conditions.IsMultipleSelected);
                            break;

                        case ContextMenuCommand.CopyFileToClipboard:
                            mi.IsEnabled = (conditions.IsFileOnly);
                            break;

                        case ContextMenuCommand.CutFile:
                            mi.IsEnabled = (conditions.IsFileOnly);
                            break;

                        case ContextMenuCommand.DeleteFile:
                            mi.IsEnabled = (conditions.IsFileOnly);
                            break;

                        case ContextMenuCommand.ExportList:
                            mi.IsEnabled = (conditions.IsItemAvailable);
                            break;

                        case ContextMenuCommand.CopyList:
                            mi.IsEnabled = (conditions.IsItemAvailable);
                            break;

                        case ContextMenuCommand.UpdateFolder:
                            mi.IsEnabled = (conditions.Tree?.SelectedItem != null);
                            break;

                        case ContextMenuCommand.Property:
                            mi.IsEnabled = (conditions.IsSingleSelected);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs a context-menu command. The MenuTag on the clicked item gives the control type and
        /// command, and ControlConditions, built from the item's parent menu, describes the current
        /// selection, its paths and its control.
        /// </summary>
        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            ControlConditions conditions = new ControlConditions((ContextMenu)((MenuItem)mi).Parent);

            if (((MenuItem)mi)?.Tag is MenuTag)
            { 
                MenuTag tag = ((MenuItem)mi)?.Tag as MenuTag;

                // ListBox
                if (tag.ControlType == ControlType.Log)
                {
                    // The log supports selection, Excel export under the log sheet name and
                    // clipboard copy of its lines.
                    switch (tag.MenuID)
                    {
                        case ContextMenuCommand.SelectAll:
                            ((ListBox?)((ListBox?)tag.Control))?.SelectAll();
                            break;

                        case ContextMenuCommand.ClearSelection:
                            ((ListBox?)((ListBox?)tag.Control))?.SelectedItems?.Clear();
                            break;

                        case ContextMenuCommand.ExportList:
                            {
                                var filename = SelectExcelFileToSave(Properties.Resources.SaveData);

                                if (string.IsNullOrWhiteSpace(filename))
                                {
                                    break;
                                }

                                ListBox? list = (ListBox?)tag.Control;

                                if (list == null)
                                {
                                    break;
                                }

                                list.ExportToExcelFile(filename, Properties.Resources.SheetLog);

                                break;
                            }
                        case ContextMenuCommand.CopyList:
                            {
                                ListBox? list = (ListBox?)tag.Control;

                                if (list == null)
                                {
                                    break;
                                }

                                list.CopyToClipboard();
                                break;
                            }

                        case ContextMenuCommand.CopyFileToClipboard:
                        case ContextMenuCommand.CutFile:
                        case ContextMenuCommand.DeleteFile:
                            break;
                    }
                }
                else if (tag.ControlType == ControlType.ErrorList ||
                    tag.ControlType == ControlType.LastAccessDateList ||
                    tag.ControlType == ControlType.LastWriteDateList ||
                    tag.ControlType == ControlType.CreateDateList ||
                    tag.ControlType == ControlType.FileTypeList)
                {
                    // DataGrid
                    switch (tag.MenuID)
                    {
                        // Error, date and file-type grids share one branch: selection, Excel
                        // export and clipboard copy.
                        case ContextMenuCommand.SelectAll:
                            ((DataGrid?)((DataGrid?)tag.Control))?.SelectAll();
                            break;

                        case ContextMenuCommand.ClearSelection:
                            ((DataGrid?)((DataGrid?)tag.Control))?.SelectedItems?.Clear();
                            break;

                        case ContextMenuCommand.ExportList:
                            {
                                var filename = SelectExcelFileToSave(Properties.Resources.SaveData);

                                if (string.IsNullOrWhiteSpace(filename))
                                {
                                    break;
                                }

                                DataGrid? grid = (DataGrid?)tag.Control;

                                if (grid == null)
                                {
                                    break;
                                }

                                grid.ExportToExcelFile(filename, Properties.Resources.SheetLog, true);

                                break;
                            }
                        case ContextMenuCommand.CopyList:
                            {
                                DataGrid? grid = (DataGrid?)tag.Control;

                                if (grid == null)
                                {
                                    break;
                                }

                                grid.CopyToClipboard(true);
                                break;
                            }

                        case ContextMenuCommand.CopyFileToClipboard:
                        case ContextMenuCommand.CutFile:
                        case ContextMenuCommand.DeleteFile:
                            break;
                    }
                }
                else if (tag.ControlType == ControlType.FolderTree)
                {
                    switch (tag.MenuID)
                    {
                        case ContextMenuCommand.CutFile:
                        case ContextMenuCommand.DeleteFile:
                        case ContextMenuCommand.CopyList:
                            break;

                        // Exports the selected folder's subtree; nothing happens without a single
                        // selection or when the file dialog is cancelled.
                        case ContextMenuCommand.ExportList:
                            {
                                if (conditions.IsSingleSelected)
                                {
                                    var filename = SelectExcelFileToSave(Properties.Resources.SaveData);

                                    if (!string.IsNullOrWhiteSpace(filename))
                                    {
                                        ExportFolderTreeToExcel(filename, Shared.Resources.Properties.GetString("{TreeListSheetName}"));
                                    }
                                }
                                break;
                            }

                        case ContextMenuCommand.UpdateFolder:
                            // Update runs on the tree's current selection, and only when its path
                            // is still an existing folder.
                            if (conditions.IsSingleSelected && System.IO.Directory.Exists(conditions.Path))
                            {
                                _ = UpdateFolder(null);
                            }
                            break;

                        case ContextMenuCommand.OpenInFileExplorer:
                            {
                                if (conditions.IsSingleSelected && System.IO.Directory.Exists(conditions.Path))
                                {
                                    Process.Start(new ProcessStartInfo(conditions.Path) { UseShellExecute = true });
                                }
                                break;
                            }

                        case ContextMenuCommand.CopyFullPath:
                            {
                                if (conditions.IsSingleSelected)
                                {
                                    DataObject data = new DataObject();
                                    data.SetData(DataFormats.Text, conditions.Path);
                                    // Plain text carries the bare path, and HTML carries it as a
                                    // file: link whose text is conditions.LinkName.
                                    data.SetData(DataFormats.Html, string.Format(PathUrl, "file:" + conditions.Path, conditions.LinkName));

                                    Clipboard.SetDataObject(data);
                                }
                                break;
                            }

                        case ContextMenuCommand.CopyFileToClipboard:
                            {
                                if (conditions.IsSingleSelected)
                                {
                                    // Puts the selected path on the clipboard as a file-drop list,
                                    // as Explorer does for Copy.
                                    Clipboard.SetFileDropList(conditions.PathList);
                                }
                                break;
                            }

                        case ContextMenuCommand.Property:
                            if (conditions.IsSingleSelected)
                            {
                                FileAndFolderPropertyDialog(conditions.Tree);
                            }
                            break;
                    }
                }
                else if (tag.ControlType == ControlType.FileList)
                {
                    // Files
                    switch (tag.MenuID)
                    {
                        case ContextMenuCommand.UpdateFolder:
                            break;

                        // For a folder path the folder itself opens; otherwise the file's
                        // containing folder opens, so C:\a\b.txt opens C:\a.
                        case ContextMenuCommand.OpenInFileExplorer:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                if (Directory.Exists(conditions.Path))
                                {
                                    Process.Start(new ProcessStartInfo(conditions.Path) { UseShellExecute = true });
                                }
                                else
                                {
                                    FileInfo fileInfo = new FileInfo(conditions.Path);
                                    Process.Start(new ProcessStartInfo(fileInfo.DirectoryName) { UseShellExecute = true });
                                }
                                break;
                            }

                        case ContextMenuCommand.CopyFullPath:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                DataObject data = new DataObject();
                                data.SetData(DataFormats.Text, conditions.Path);
                                data.SetData(DataFormats.Html, string.Format(PathUrl, "file:" + conditions.Path, conditions.LinkName));

                                Clipboard.SetDataObject(data);
                                break;
                            }

                        // The file only opens when it exists and FindExecutable returns more than
                        // 32, the same check that enabled the menu item.
                        case ContextMenuCommand.OpenFile:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                StringBuilder sb = new StringBuilder(255);

                                if (File.Exists(conditions.Path) && NativeMethods.FindExecutable(conditions.Path, null, sb) > 32)
                                {
                                    Process.Start(new ProcessStartInfo(conditions.Path) { UseShellExecute = true });
                                }

                                break;
                            }

                        // Uses the shell's "edit" verb instead of the default open action.
                        case ContextMenuCommand.EditFile:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                StringBuilder sb = new StringBuilder(255);

                                if (File.Exists(conditions.Path) && NativeMethods.FindExecutable(conditions.Path, null, sb) > 32)
                                {
                                    Process.Start(new ProcessStartInfo(conditions.Path) { Verb = "edit", UseShellExecute = true });
                                }

                                break;
                            }

                        // Only one of List and Grid is expected to be set; the null-conditional
                        // calls make the other a no-op.
                        case ContextMenuCommand.SelectAll:
                            conditions.List?.SelectAll();
                            conditions.Grid?.SelectAll();
                            break;

                        case ContextMenuCommand.ClearSelection:
                            conditions.List?.SelectedItems.Clear();
                            conditions.Grid?.SelectedItems.Clear();
                            break;

                        // Copies every selected path, one or more, as a file-drop list.
                        case ContextMenuCommand.CopyFileToClipboard:
                            {
                                if (!conditions.IsSingleSelected && !conditions.IsMultipleSelected)
                                {
                                    break;
                                }

                                Clipboard.SetFileDropList(conditions.PathList);
                                break;
                            }

                        // Puts the file-drop list on the clipboard together with the four bytes
                        // below under "Preferred DropEffect"; that extra format is what separates
                        // this command from the plain file copy.
                        case ContextMenuCommand.CutFile:
                            {
                                if (!conditions.IsSingleSelected && !conditions.IsMultipleSelected)
                                {
                                    break;
                                }

                                byte[] dropEffect = new byte[] { 2, 0, 0, 0 };
                                var ms = new MemoryStream();
                                ms.Write(dropEffect, 0, dropEffect.Length);

                                var data = new DataObject();
                                data.SetFileDropList(conditions.PathList);
                                data.SetData("Preferred DropEffect", ms);
                                Clipboard.Clear();
                                // The second argument asks the clipboard to keep the data after
                                // the application exits.
                                Clipboard.SetDataObject(data, true);

                                break;
                            }

                        case ContextMenuCommand.DeleteFile:
                            {
                                // Needs at least one selected item; nothing asks for confirmation
                                // before deleting.
                                if (!conditions.IsSingleSelected && !conditions.IsMultipleSelected)
                                {
                                    break;
                                }

                                // Files are deleted in a first pass and folders in a second.
                                // Directory.Delete without the recursive flag throws IOException
                                // unless the folder is empty. Paths that no longer exist are
                                // skipped by the Exists checks.
                                // A file that is read-only or in use, or a folder that is not
                                // empty, stops the deletion with a message instead of a crash.
                                try
                                {
                                    foreach (var p in conditions.PathList)
                                    {
                                        if (File.Exists(p))
                                        {
                                            File.Delete(p);
                                        }
                                    }

                                    foreach (var p in conditions.PathList)
                                    {
                                        if (Directory.Exists(p))
                                        {
                                            Directory.Delete(p);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _ = MessageBox.Show(ex.Message, Properties.Resources.MessageErrorTitle,
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                }

                                break;
                            }

                        // Exports the list or grid to the chosen workbook with the sheet name used
                        // for file lists; a list is exported without the extra flag passed to
                        // grids.
                        case ContextMenuCommand.ExportList:
                            {
                                var filename = SelectExcelFileToSave(Properties.Resources.SaveData);

                                if (string.IsNullOrWhiteSpace(filename))
                                {
                                    break;
                                }

                                if (conditions.List != null)
                                {
                                    conditions.List.ExportToExcelFile(filename, Properties.Resources.SheetFolderExplorer);
                                    break;
                                }
                                else if (conditions.Grid != null)
                                {
                                    conditions.Grid?.ExportToExcelFile(filename, Properties.Resources.SheetFolderExplorer, true);
                                }
                                break;
                            }

                        // Copies whichever of the list or grid is present; the grid call passes
                        // true as the file-list branches do for export.
                        case ContextMenuCommand.CopyList:
                            {
                                if (conditions.List != null)
                                {
                                    conditions.List.CopyToClipboard();
                                }

                                if (conditions.Grid != null)
                                {
                                    conditions.Grid.CopyToClipboard(true);
                                }
                                break;
                            }

                        // The properties dialog receives the grid; the dialog chosen depends on
                        // whether the selected row is a file or a folder.
                        case ContextMenuCommand.Property:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                FileAndFolderPropertyDialog(conditions.Grid);
                                break;
                            }
                    }
                }
                else if (tag.ControlType == ControlType.FolderList)
                {
                    // FolderList
                    switch (tag.MenuID)
                    {
                        // File-only and tree-only commands fall through to a no-op for the folder
                        // list.
                        case ContextMenuCommand.OpenFile:
                        case ContextMenuCommand.EditFile:

                        case ContextMenuCommand.CopyFileToClipboard:
                        case ContextMenuCommand.CutFile:
                        case ContextMenuCommand.DeleteFile:

                        case ContextMenuCommand.UpdateFolder:
                            break;

                        // Same Explorer rule as the file list: a folder opens itself, anything
                        // else opens its parent.
                        case ContextMenuCommand.OpenInFileExplorer:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                if (Directory.Exists(conditions.Path))
                                {
                                    Process.Start(new ProcessStartInfo(conditions.Path) { UseShellExecute = true });
                                }
                                else
                                {
                                    FileInfo fileInfo = new FileInfo(conditions.Path);
                                    Process.Start(new ProcessStartInfo(fileInfo.DirectoryName) { UseShellExecute = true });
                                }
                                break;
                            }

                        case ContextMenuCommand.CopyFullPath:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                DataObject data = new DataObject();
                                data.SetData(DataFormats.Text, conditions.Path);
                                data.SetData(DataFormats.Html, string.Format(PathUrl, "file:" + conditions.Path, conditions.LinkName));

                                Clipboard.SetDataObject(data);
                                break;
                            }

                        case ContextMenuCommand.SelectAll:
                            conditions.List?.SelectAll();
                            conditions.Grid?.SelectAll();
                            break;

                        case ContextMenuCommand.ClearSelection:
                            conditions.List?.SelectedItems.Clear();
                            conditions.Grid?.SelectedItems.Clear();
                            break;

                        case ContextMenuCommand.ExportList:
                            {
                                var filename = SelectExcelFileToSave(Properties.Resources.SaveData);

                                if (string.IsNullOrWhiteSpace(filename))
                                {
                                    break;
                                }

                                if (conditions.List != null)
                                {
                                    conditions.List.ExportToExcelFile(filename, Properties.Resources.SheetFolderExplorer);
                                    break;
                                }
                                else if (conditions.Grid != null)
                                {
                                    conditions.Grid?.ExportToExcelFile(filename, Properties.Resources.SheetFolderExplorer, true);
                                }
                                break;
                            }

                        case ContextMenuCommand.CopyList:
                            {
                                if (conditions.List != null)
                                {
                                    conditions.List.CopyToClipboard();
                                }

                                if (conditions.Grid != null)
                                {
                                    conditions.Grid.CopyToClipboard(true);
                                }
                                break;
                            }

                        case ContextMenuCommand.Property:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                FileAndFolderPropertyDialog(conditions.Grid);
                                break;
                            }
                    }
                }
                else if (tag.ControlType == ControlType.SearchResult)
                {
                    // SearchResult
                    switch (tag.MenuID)
                    {
                        // Search results reuse the file list's handling for every command; Update
                        // does nothing here.
                        case ContextMenuCommand.UpdateFolder:
                            break;

                        // A folder hit opens itself, a file hit opens its containing folder.
                        case ContextMenuCommand.OpenInFileExplorer:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                if (Directory.Exists(conditions.Path))
                                {
                                    Process.Start(new ProcessStartInfo(conditions.Path) { UseShellExecute = true });
                                }
                                else
                                {
                                    FileInfo fileInfo = new FileInfo(conditions.Path);
                                    Process.Start(new ProcessStartInfo(fileInfo.DirectoryName) { UseShellExecute = true });
                                }
                                break;
                            }

                        case ContextMenuCommand.CopyFullPath:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                DataObject data = new DataObject();
                                data.SetData(DataFormats.Text, conditions.Path);
                                data.SetData(DataFormats.Html, string.Format(PathUrl, "file:" + conditions.Path, conditions.LinkName));

                                Clipboard.SetDataObject(data);
                                break;
                            }

                        case ContextMenuCommand.OpenFile:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                StringBuilder sb = new StringBuilder(255);

                                if (File.Exists(conditions.Path) && NativeMethods.FindExecutable(conditions.Path, null, sb) > 32)
                                {
                                    Process.Start(new ProcessStartInfo(conditions.Path) { UseShellExecute = true });
                                }

                                break;
                            }

                        case ContextMenuCommand.EditFile:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                StringBuilder sb = new StringBuilder(255);

                                if (File.Exists(conditions.Path) && NativeMethods.FindExecutable(conditions.Path, null, sb) > 32)
                                {
                                    Process.Start(new ProcessStartInfo(conditions.Path) { Verb = "edit", UseShellExecute = true });
                                }

                                break;
                            }

                        case ContextMenuCommand.SelectAll:
                            conditions.List?.SelectAll();
                            conditions.Grid?.SelectAll();
                            break;

                        case ContextMenuCommand.ClearSelection:
                            conditions.List?.SelectedItems.Clear();
                            conditions.Grid?.SelectedItems.Clear();
                            break;

                        case ContextMenuCommand.CopyFileToClipboard:
                            {
                                if (!conditions.IsSingleSelected && !conditions.IsMultipleSelected)
                                {
                                    break;
                                }

                                Clipboard.SetFileDropList(conditions.PathList);
                                break;
                            }

                        case ContextMenuCommand.CutFile:
                            {
                                if (!conditions.IsSingleSelected && !conditions.IsMultipleSelected)
                                {
                                    break;
                                }

                                byte[] dropEffect = new byte[] { 2, 0, 0, 0 };
                                var ms = new MemoryStream();
                                ms.Write(dropEffect, 0, dropEffect.Length);

                                var data = new DataObject();
                                data.SetFileDropList(conditions.PathList);
                                data.SetData("Preferred DropEffect", ms);
                                Clipboard.Clear();
                                Clipboard.SetDataObject(data, true);

                                break;
                            }

                        case ContextMenuCommand.DeleteFile:
                            {
                                // Needs at least one selected hit; the selection check comes
                                // before the null checks on conditions and PathList.
                                if ((!conditions.IsSingleSelected && !conditions.IsMultipleSelected) || 
                                    conditions == null || conditions.PathList == null)
                                {
                                    break;
                                }

                                // A file that is read-only or in use, or a folder that is not
                                // empty, stops the deletion with a message instead of a crash.
                                try
                                {
                                    foreach (var p in conditions.PathList)
                                    {
                                        if (File.Exists(p))
                                        {
                                            File.Delete(p);
                                        }
                                    }

                                    foreach (var p in conditions.PathList)
                                    {
                                        if (Directory.Exists(p))
                                        {
                                            Directory.Delete(p);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _ = MessageBox.Show(ex.Message, Properties.Resources.MessageErrorTitle,
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                }

                                break;
                            }

                        // Exports the list or grid of this search tab to the chosen workbook.
                        case ContextMenuCommand.ExportList:
                            {
                                var filename = SelectExcelFileToSave(Properties.Resources.SaveData);

                                if (string.IsNullOrWhiteSpace(filename))
                                {
                                    break;
                                }

                                if (conditions.List != null)
                                {
                                    conditions.List.ExportToExcelFile(filename, Properties.Resources.SheetFolderExplorer);
                                    break;
                                }
                                else if (conditions.Grid != null)
                                {
                                    conditions.Grid?.ExportToExcelFile(filename, Properties.Resources.SheetFolderExplorer, true);
                                }
                                break;
                            }

                        case ContextMenuCommand.CopyList:
                            {
                                if (conditions.List != null)
                                {
                                    conditions.List.CopyToClipboard();
                                }

                                if (conditions.Grid != null)
                                {
                                    conditions.Grid.CopyToClipboard(true);
                                }
                                break;
                            }

                        case ContextMenuCommand.Property:
                            {
                                if (!conditions.IsSingleSelected)
                                {
                                    break;
                                }

                                FileAndFolderPropertyDialog(conditions.Grid);
                                break;
                            }
                    }
                }
            }
        }
        #endregion // Context menu event

        #endregion // Event handler

        #region //////// Export ////////
        /// <summary>
        /// Writes the selected tree folder's subtree to one sheet of a new workbook. The header row
        /// holds seven figure columns followed by twenty narrow numbered columns that hold folder
        /// names indented by depth; a failed save shows its error, and the workbook is disposed in
        /// every case.
        /// </summary>
        private void ExportFolderTreeToExcel(string filename, string sheetname)
        {
            // Returns without creating a file when no folder is selected in the tree.
            if ((FolderNode?)treeView.SelectedItem == null)
            {
                return;
            }

            var workbook = new XLWorkbook();

            try
            {
                // column stays 1 for the whole export; it is the starting depth handed to the
                // recursive writer and offsets the numbered headers by column - 1, which is 0.
                int column = 1;
                int row = 1;

                var worksheet = workbook.Worksheets.Add(sheetname);
                int i = 1;

                // Each figure column gets built-in number format 3, a light fill, a bold header
                // with a thick bottom border, and a localized title from the resource set.
                worksheet.Column(i).Style.NumberFormat.NumberFormatId = 3;
                worksheet.Column(i).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                worksheet.Cell(row, i).Style.Border.BottomBorder = XLBorderStyleValues.Medium;
                worksheet.Cell(row, i).Style.Font.SetBold();
                worksheet.Cell(row, i++).Value = Shared.Resources.Properties.GetString("{HeaderFileCount}");

                worksheet.Column(i).Style.NumberFormat.NumberFormatId = 3;
                worksheet.Column(i).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                worksheet.Cell(row, i).Style.Border.BottomBorder = XLBorderStyleValues.Medium;
                worksheet.Cell(row, i).Style.Font.SetBold();
                worksheet.Cell(row, i++).Value = Shared.Resources.Properties.GetString("{HeaderTotalFileCountUnderFolder}");

                worksheet.Column(i).Style.NumberFormat.NumberFormatId = 3;
                worksheet.Column(i).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                worksheet.Column(i).Width = 11;
                worksheet.Cell(row, i).Style.Border.BottomBorder = XLBorderStyleValues.Medium;
                worksheet.Cell(row, i).Style.Font.SetBold();
                worksheet.Cell(row, i++).Value = Shared.Resources.Properties.GetString("{HeaderSize}");

                worksheet.Column(i).Style.NumberFormat.NumberFormatId = 3;
                worksheet.Column(i).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                worksheet.Cell(row, i).Style.Border.BottomBorder = XLBorderStyleValues.Medium;
                worksheet.Cell(row, i).Style.Font.SetBold();
                worksheet.Cell(row, i++).Value = Shared.Resources.Properties.GetString("{HeaderTotalFolderCountUnderFolder}");

                worksheet.Column(i).Style.NumberFormat.NumberFormatId = 3;
                worksheet.Column(i).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                worksheet.Column(i).Width = 11;
                worksheet.Cell(row, i).Style.Border.BottomBorder = XLBorderStyleValues.Medium;
                worksheet.Cell(row, i).Style.Font.SetBold();
                worksheet.Cell(row, i++).Value = Shared.Resources.Properties.GetString("{HeaderTotalFileSize}");

                // The two share columns use a two-decimal percentage format, matching the
                // fractions written by the recursive writer.
                worksheet.Column(i).Style.NumberFormat.Format = "0.00%";
                worksheet.Column(i).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                worksheet.Cell(row, i).Style.Border.BottomBorder = XLBorderStyleValues.Medium;
                worksheet.Cell(row, i).Style.Font.SetBold();
                worksheet.Cell(row, i++).Value = Shared.Resources.Properties.GetString("{HeaderFileCountShare}");

                worksheet.Column(i).Style.NumberFormat.Format = "0.00%";
                worksheet.Column(i).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
                worksheet.Cell(row, i).Style.Border.BottomBorder = XLBorderStyleValues.Medium;
                worksheet.Cell(row, i).Style.Font.SetBold();
                worksheet.Cell(row, i++).Value = Shared.Resources.Properties.GetString("{HeaderSizeShare}");

                // Twenty narrow columns labelled 1 to 20 follow the figures, with every other
                // column shaded so the depth levels are easy to follow.
                for (int j = 0; j < 20; j++)
                {
                    var cell = worksheet.Column(i + j);
                    cell.Width = 3;

                    if (j % 2 == 0)
                    {
                        worksheet.Column(i + j).Style.Fill.BackgroundColor = XLColor.GhostWhite;
                    }

                    worksheet.Cell(row, (i) + j).Style.Border.BottomBorder = XLBorderStyleValues.Medium;
                    worksheet.Cell(row, (i) + j).Style.Font.SetBold();
                    worksheet.Cell(row, (i) + j + column - 1).Value = ($"{j + 1}");
                }

                // Data starts on the second row, directly under the header.
                row++;

                // サブフォルダのリストをエクセルに出力。
                ExportFolderTreeToExcelRecursive(worksheet, (FolderNode)treeView.SelectedItem, column, row);

                // A save error, such as the target file being open elsewhere, is shown in a
                // message box instead of propagating.
                try
                {
                    workbook.SaveAs(filename);
                }
                catch (Exception e)
                {
                    _ = MessageBox.Show(e.Message, Shared.Resources.Properties.GetString("{TitleError}"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            finally
            {
                if (workbook != null)
                {
                    workbook.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes one row per child of parent, then recurses into that child before the next
        /// sibling, so the rows read as a depth-first outline. It returns the next free row, which
        /// the caller continues from.
        /// </summary>
        private int ExportFolderTreeToExcelRecursive(IXLWorksheet worksheet, FolderNode parent, int depth, int row)
        {
            using (var workbook = new XLWorkbook())
            {

                foreach (var child in parent.Children)
                {
                    int column = 1;

                    // The first column counts only the files directly in the child; the second
                    // holds the total file count under it.
                    worksheet.Cell(row, column++).Value = child?.Files?.Count();

                    worksheet.Cell(row, column++).Value = child.FolderFileCount;
                    worksheet.Cell(row, column++).Value = child.SizeInFolder;
                    worksheet.Cell(row, column++).Value = child.FolderFolderCount;
                    worksheet.Cell(row, column++).Value = child.FolderSize;
                    // Ratios held as percentages are divided by 100 for the percentage format:
                    // 25.0 becomes 0.25 and shows as 25.00%.
                    worksheet.Cell(row, column++).Value = (child.FileCountRatio != 0.0) ? (child.FileCountRatio / 100.0) : 0.0;
                    worksheet.Cell(row, column++).Value = (child.SizeRatio != 0.0) ?      (child.SizeRatio / 100.0) : 0.0;
                    // After the seven figures column is 8, so the name lands at 8 + depth - 1:
                    // depth 1 in the column headed 1, depth 3 in the column headed 3. A folder
                    // deeper than 20 levels lands past the numbered, styled columns.
                    worksheet.Cell(row, column + depth - 1).Value = child.FolderName;

                    row++;

                    // Children are only visited when the child has any, and the returned row
                    // becomes the next row for the following sibling.
                    if (child?.Children?.Count() > 0)
                    {
                        row = ExportFolderTreeToExcelRecursive(worksheet, child, depth + 1, row);
                    }
                }
            }
            // The next free row after everything written under parent; the recursion uses it to
            // place the next sibling.
            return row;
        }

        #endregion
    }
}
