/*
 * Saves a tree of FolderNode objects into one SQLite file of eight tables and rebuilds that tree
 * from such a file, reporting progress through property changes and through status, start and
 * completion events. Open and Save both go through OpenDatabase, which closes any earlier
 * collections and makes fresh ones over the same file. When saving, it first deletes the file,
 * then creates the tables and a version row. SaveNode flattens the tree with PrepareData into
 * lists and writes each table with one AddRange and Commit. ParseData reads each table in pages of
 * ReadCount rows, links folders to their parents by ID and attaches every other row to its folder
 * by FolderID.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Shared.Core;
using Shared.Data.SQLite;
using ClosedXML.Excel;
using FolderExplorer.Properties;
using Shared.WPF;

namespace FolderExplorer
{
    public class FolderDatabase : BindableObject, IDisposable
    {
        #region 변수 정의
        /// <summary>
        /// Per-table ID counters: OpenDatabase sets all of them to 1, and ParseData moves each one
        /// past the highest ID it read from that table.
        /// </summary>
        public long FolderIndex;
        public long FileIndex;
        public long ErrorFileIndex;
        public long CreationDateIndex;
        public long LastAccessDateIndex;
        public long LastWriteDateIndex;
        public long FileTypeIndex;

        /// <summary>
        /// Both flags are set by ParseData and SaveNode while they run and exposed read-only
        /// through IsLoading and IsSaving.
        /// </summary>
        bool isloading = false;
        bool issaving = false;

        /// <summary>
        /// Static, so the 200 ms notification throttle in RaisePropertyProgress is shared by every
        /// FolderDatabase instance.
        /// </summary>
        static int tickcount;
        #endregion

        #region 파일 목록 데이터베이스 정의
        /// <summary>
        /// One collection per table, all opened on DatabaseFileName by OpenDatabase and set to null
        /// by Close.
        /// </summary>
        public SQLiteCollection<Model.FileItemModel> FileCollection { get; set; }
        public SQLiteCollection<Model.FileErrorItemModel> ErrorFileCollection { get; set; }
        public SQLiteCollection<FolderItemModel> FolderCollection { get; set; }
        public SQLiteCollection<Model.FileListByLastAccessDateModel> FileListByLastAccessDateCollection { get; set; }
        public SQLiteCollection<Model.FileListByLastWriteDateModel> FileListByLastWriteDateCollection { get; set; }
        public SQLiteCollection<Model.FileListByCreationDateModel> FileListByCreationDateCollection { get; set; }
        public SQLiteCollection<Model.FileListByTypeModel> FileListByTypeCollection { get; set; }
        public SQLiteCollection<Model.GlobalModel> GlobalCollection { get; set; }
        #endregion

        #region FolderDatabase 속성들
        /// <summary>
        /// Percentage from 0 to 100, computed as ProgressCount divided by TotalCount times 100.
        /// </summary>
        public double Progress { get; set; } = 0;

        /// <summary>
        /// 전체 항목 수
        /// </summary>
        public long TotalCount { get; set; } = 0;

        /// <summary>
        /// 현재 처리된 항목 수
        /// </summary>
        public long ProgressCount { get; set; } = 0;

        /// <summary>
        /// 데이터 로딩 여부
        /// </summary>
        public bool IsLoading
        {
            get { return isloading; }
        }

        /// <summary>
        /// 데이터 저장 여부
        /// </summary>
        public bool IsSaving
        {
            get { return issaving; }
        }

        /// <summary>
        /// 데이터베이스 경로
        /// </summary>
        private string DatabasePath { get; set; }

        /// <summary>
        /// 데이터베이스 파일명
        /// </summary>
        private string DatabaseFileName { get; set; }

        /// <summary>
        /// 최상위 노드
        /// </summary>
        private FolderItemModel RootNode { get; set; } = null;

        /// <summary>
        /// 데이터 버전 관리
        /// </summary>
        private readonly string Version = "Version";

        /// <summary>
        /// 데이터 읽기 단위 정보
        /// </summary>
        private readonly int ReadCount = 500;

        /// <summary>
        /// 상태 정보
        /// </summary>
        private string statusmessage = "";
        public string StatusMessage
        {
            get { return statusmessage; }
        }
        #endregion

        #region Event 정의
        /// <summary>
        /// Open and SaveNode copy these handlers into locals first, so one run raises start and
        /// completion to the same subscribers.
        /// </summary>
        public event EventHandler<FolderEventArgs>? StatusEvent;
        public event EventHandler<FolderEventArgs>? StartedEvent;
        public event EventHandler<FolderEventArgs>? CompletedEvent;
        #endregion

        /// <summary>
        /// 외부 데이터베이스 엑세스를 위한 생성자
        /// </summary>
        public FolderDatabase() { }

        /// <summary>
        /// 리소스 정리
        /// </summary>
        public void Close()
        {
            // Each collection is disposed only if set, so Close is harmless before any Open and
            // when called twice.
            if (FileCollection != null)
            {
                FileCollection.Dispose();
            }

            if (FolderCollection != null)
            {
                FolderCollection.Dispose();
            }

            if (ErrorFileCollection != null)
            {
                ErrorFileCollection.Dispose();
            }

            if (GlobalCollection != null)
            {
                GlobalCollection.Dispose();
            }

            if (FileListByLastAccessDateCollection != null)
            {
                FileListByLastAccessDateCollection.Dispose();
            }

            if (FileListByLastWriteDateCollection != null)
            {
                FileListByLastWriteDateCollection.Dispose();
            }

            if (FileListByCreationDateCollection != null)
            {
                FileListByCreationDateCollection.Dispose();
            }

            if (FileListByTypeCollection != null)
            {
                FileListByTypeCollection.Dispose();
            }

            // Clearing the fields after disposal keeps a later Close from disposing the same
            // collections again.
            FileCollection = null!;
            ErrorFileCollection = null!;
            FolderCollection = null!;
            GlobalCollection = null!;

            FileListByLastAccessDateCollection = null!;
            FileListByLastWriteDateCollection = null!;
            FileListByCreationDateCollection = null!;
            FileListByTypeCollection = null!;
        }

        /// <summary>
        /// 리소스 정리
        /// </summary>
        public void Dispose()
        {
            // After Dispose, the object can still be reused, because Open and Save build new
            // collections.
            Close();
        }

        /// <summary>
        /// 데이터 파일 읽기.
        /// </summary>
        public bool Open(string filename, ThreadSafeObservableCollection<FolderNode> node)
        {
            // OpenDatabase reads this name, so it must be set first; opening without reset keeps
            // the file and fails if any of the eight tables is missing.
            DatabaseFileName = filename;

            if (OpenDatabase(false) == true)
            {
                var statusevent = StatusEvent;
                var startevent = StartedEvent;
                var completeevent = CompletedEvent;

                // Progress is zeroed before the events so listeners start from zero; ParseData
                // then sets TotalCount from the table row counts.
                Progress = 0;
                TotalCount = 0;
                statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogStartParseDatafile));

                startevent?.Invoke(this, new FolderEventArgs());
                // ParseData adds the loaded root nodes to the given collection without clearing
                // what is already there.
                var ret = ParseData(node);
                completeevent?.Invoke(this, new FolderEventArgs());

                return ret;
            }

            // When the file is not a complete database, no events are raised.
            return false;
        }

        /// <summary>
        /// 파일에 저장하기
        /// </summary>
        public bool Save(string filename, ThreadSafeObservableCollection<FolderNode> nodes)
        {
            DatabaseFileName = filename;
            // With reset, the existing file is deleted first; if the delete fails, false is
            // returned and nothing is written.
            if (OpenDatabase(true) == false)
            {
                return false;
            }

            // SaveNode writes into the tables OpenDatabase has just created.
            SaveNode(nodes);
            return true;
        }

        /// <summary>
        /// 데이터베이스 열기
        /// </summary>
        private bool OpenDatabase(bool fReset)
        {
            var baseVersion = Directories.ApplicationVersion.Substring(0, Directories.ApplicationVersion.IndexOf(".", 0));
            var localVersion = Directories.ApplicationVersion.Split('.')[1];
            var appVersion = baseVersion + "." + localVersion;

            // Collections of an earlier Open or Save are closed before new ones are made.
            Close();
            // New collections for all eight tables, replacing the ones Close has just disposed.
            FileCollection = new SQLiteCollection<Model.FileItemModel>();
            ErrorFileCollection = new SQLiteCollection<Model.FileErrorItemModel>();
            FolderCollection = new SQLiteCollection<FolderItemModel>();
            GlobalCollection = new SQLiteCollection<Model.GlobalModel>();
            FileListByCreationDateCollection  = new SQLiteCollection<Model.FileListByCreationDateModel>();
            FileListByLastAccessDateCollection = new SQLiteCollection<Model.FileListByLastAccessDateModel>();
            FileListByLastWriteDateCollection = new SQLiteCollection<Model.FileListByLastWriteDateModel>();
            FileListByTypeCollection = new SQLiteCollection<Model.FileListByTypeModel>();
            // The counters restart at 1 on every open; only ParseData moves them forward.
            FolderIndex = 1;
            FileIndex = 1;
            ErrorFileIndex = 1;
            CreationDateIndex = 1;
            LastAccessDateIndex = 1;
            LastWriteDateIndex = 1;
            FileTypeIndex = 1;

            // The file is deleted only when saving, so each Save writes into an empty file instead
            // of adding to old rows.
            if (fReset == true && System.IO.File.Exists(DatabaseFileName) == true)
            {
                try
                {
                    System.IO.File.Delete(DatabaseFileName);
                }
                catch (Exception)
                {
                    // This returns after the new collections are made but before any of them is
                    // opened on the file.
                    return false;
                }
            }

            // All eight collections open the same file, each one using the table for its own model
            // type.
            FileCollection.OpenDatabase(DatabaseFileName, false);
            FolderCollection.OpenDatabase(DatabaseFileName, false);
            ErrorFileCollection.OpenDatabase(DatabaseFileName, false);
            GlobalCollection.OpenDatabase(DatabaseFileName, false);
            FileListByCreationDateCollection.OpenDatabase(DatabaseFileName, false);
            FileListByLastAccessDateCollection.OpenDatabase(DatabaseFileName, false);
            FileListByLastWriteDateCollection.OpenDatabase(DatabaseFileName, false);
            FileListByTypeCollection.OpenDatabase(DatabaseFileName, false);

            // While saving, the file was just deleted or never existed, so this branch creates
            // every table.
            if (fReset == true)
            {
                if (FileCollection.IsTableExist() == false)
                {
                    FileCollection.CreateTable();
                }

                if (FolderCollection.IsTableExist() == false)
                {
                    FolderCollection.CreateTable();
                }

                if (ErrorFileCollection.IsTableExist() == false)
                {
                    ErrorFileCollection.CreateTable();
                }

                if (GlobalCollection.IsTableExist() == false)
                {
                    GlobalCollection.CreateTable();
                }

                if (FileListByCreationDateCollection.IsTableExist() == false)
                {
                    FileListByCreationDateCollection.CreateTable();
                }

                if (FileListByLastAccessDateCollection.IsTableExist() == false)
                {
                    FileListByLastAccessDateCollection.CreateTable();
                }

                if (FileListByLastWriteDateCollection.IsTableExist() == false)
                {
                    FileListByLastWriteDateCollection.CreateTable();
                }

                if (FileListByTypeCollection.IsTableExist() == false)
                {
                    FileListByTypeCollection.CreateTable();
                }

                // Records the two-part version under the element name Version, e.g. Element
                // Version with Value 2.5.
                var ret = GlobalCollection.Add(new Model.GlobalModel() { Element = Version, Value = appVersion });
            }
            else if (FileCollection.IsTableExist() == false ||
                    FolderCollection.IsTableExist() == false ||
                    ErrorFileCollection.IsTableExist() == false ||
                    GlobalCollection.IsTableExist() == false ||
                    FileListByCreationDateCollection.IsTableExist() == false ||
                    FileListByLastAccessDateCollection.IsTableExist() == false ||
                    FileListByLastWriteDateCollection.IsTableExist() == false ||
                    FileListByTypeCollection.IsTableExist() == false)
            {
                // An incomplete file closes every collection, so after a false return the
                // collection properties are null.
                Close();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 노드 단위로 파일에 저장
        /// </summary>
        private void SaveNode(ThreadSafeObservableCollection<FolderNode> nodes)
        {
            var statusevent = StatusEvent;
            var startevent = StartedEvent;
            var completeevent = CompletedEvent;

            var folders = new List<FolderItemModel>();
            var files = new List<Model.FileItemModel>();
            var errors = new List<Model.FileErrorItemModel>();
            var creation = new List<Model.FileListByCreationDateModel>();
            var lastaccess = new List<Model.FileListByLastAccessDateModel>();
            var lastwrite = new List<Model.FileListByLastWriteDateModel>();
            var filetype = new List<Model.FileListByTypeModel>();

            // The counters are reset here, so progress from an earlier load or save does not carry
            // over.
            ProgressCount = 0;
            TotalCount = 0;
            issaving = true;

            startevent?.Invoke(this, new FolderEventArgs());
            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogSaveToFile));
            // Sums the counts each root node reports, e.g. one root with 3 folders, 10 files and 1
            // error gives 14, which then becomes 28.
            foreach (var item in nodes)
            {
                TotalCount += item.FolderFolderCount;
                TotalCount += item.FolderFileCount;
                TotalCount += item.ErrorFileCount;
            }
            TotalCount += TotalCount;       // 파일 개수는 2번 추가

            // Roots are added here because PrepareData adds only the children of the node it is
            // given.
            foreach (var item in nodes)
            {
                folders.Add((FolderItemModel)item);
                PrepareData(folders, files, errors, creation, lastaccess, lastwrite, filetype, item);
            }
            // The remaining tables are counted only after preparation, e.g. 2 errors and 4 rows in
            // each date and type list add 2 + 16 = 18.
            TotalCount += errors.Count() + creation.Count() + lastaccess.Count()
                          + lastwrite.Count() + filetype.Count();       // 오류파일, 시간 정보, 파일 형식 정보개수 대입

            // Each table is written with one AddRange and Commit, folders first, and progress then
            // advances by the number of rows just written.
            FolderCollection.AddRange(folders);
            FolderCollection.Commit();
            RaisePropertyProgress(folders.Count());

            FileCollection.AddRange(files);
            FileCollection.Commit();
            RaisePropertyProgress(files.Count());

            ErrorFileCollection.AddRange(errors);
            ErrorFileCollection.Commit();
            RaisePropertyProgress(errors.Count());

            FileListByCreationDateCollection.AddRange(creation);
            FileListByCreationDateCollection.Commit();
            RaisePropertyProgress(creation.Count());

            FileListByLastAccessDateCollection.AddRange(lastaccess);
            FileListByLastAccessDateCollection.Commit();
            RaisePropertyProgress(lastaccess.Count());

            FileListByLastWriteDateCollection.AddRange(lastwrite);
            FileListByLastWriteDateCollection.Commit();
            RaisePropertyProgress(lastwrite.Count());

            FileListByTypeCollection.AddRange(filetype);
            FileListByTypeCollection.Commit();
            RaisePropertyProgress(filetype.Count());

            // Completion is raised only after all seven tables are committed.
            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogCompleteToSave));
            completeevent?.Invoke(this, new FolderEventArgs());

            // If a write throws before this line, issaving stays true.
            issaving = false;
        }

        /// <summary>
        /// 진행 정도를 화면에 표시
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void RaisePropertyProgress(long count)
        {
            // The count is always added, but notifications go out at most once per 200 ms; calls
            // within that window only accumulate.
            ProgressCount += count;

            // e.g. with tickcount 1000, a call at 1150 returns early, and a call at 1200 or later
            // reports and stores the new tick.
            if (Environment.TickCount < tickcount + 200) return;
            tickcount = Environment.TickCount;

            // Capping at TotalCount keeps the percentage at or below 100; if TotalCount is 0, the
            // division is 0/0 and Progress becomes NaN.
            ProgressCount = Math.Min(ProgressCount, TotalCount);

            Progress = ((double)ProgressCount / (double)TotalCount) * 100;
            Progress = Math.Min(Progress, 100);
            RaisePropertyChanged("Progress");
            RaisePropertyChanged("ProgressCount");
        }

        /// <summary>
        /// 데이터 베이스에 저장하기 위한 데이터 준비
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void PrepareData(List<FolderItemModel> folders, List<Model.FileItemModel> files, List<Model.FileErrorItemModel> errors,
            List<Model.FileListByCreationDateModel> creations, List<Model.FileListByLastAccessDateModel> lastaccesses,
            List<Model.FileListByLastWriteDateModel> lastwrites, List<Model.FileListByTypeModel> types, FolderNode node)
        {
            // Depth-first: a node's children and files are appended before the recursion, so a
            // parent folder's row always comes before its descendants' rows.
            folders.AddRange(node.Children);
            files.AddRange(node.Files);

            // Error entries whose FolderID is another folder are skipped, so each error row is
            // written only under its own folder.
            foreach (var error in node.ErrorFiles)
            {
                if (error.FolderID == node.ID)
                {
                    errors.Add(error);
                }
            }

            // Only the values of the sorted lists are stored; ParseData rebuilds the keys from
            // each row's date or extension.
            creations.AddRange(node.FilesByCreation.Values);
            lastaccesses.AddRange(node.FilesByLastAccess.Values);
            lastwrites.AddRange(node.FilesByLastWrite.Values);
            types.AddRange(node.FileTypeList.Values);

            // Progress is raised here on every node, without the throttle; the folders and files
            // counted here make up the first half of the doubled TotalCount.
            ProgressCount += node.Children.Count + node.Files.Count;
            Progress = ((double)ProgressCount / (double)TotalCount) * 100;
            RaisePropertyChanged("Progress");
            RaisePropertyChanged("ProgressCount");

            // Recursion depth equals the depth of the folder tree.
            foreach (var item in node.Children)
            {
                PrepareData(folders, files, errors, creations, lastaccesses, lastwrites, types, item);
            }
        }

        /// <summary>
        /// 데이터베이스의 값을 읽어온다.
        /// </summary>
        private bool ParseData(ThreadSafeObservableCollection<FolderNode> nodeCollection)
        {
            var statusevent = StatusEvent;
            // nodeIndexList maps a folder ID to its node, and parentNodeList maps a folder ID to
            // that node's Children collection.
            SortedList<long, FolderNode> nodeIndexList = new SortedList<long, FolderNode>();
            SortedList<long, ThreadSafeObservableCollection<FolderNode>> parentNodeList = new SortedList<long, ThreadSafeObservableCollection<FolderNode>>();
            var folders = new List<FolderItemModel>();
            var files = new List<Model.FileItemModel>();
            var errors = new List<Model.FileErrorItemModel>();
            var filesbycreation = new List<Model.FileListByCreationDateModel>();
            var filesbylastaccess = new List<Model.FileListByLastAccessDateModel>();
            var filesbylastwrite = new List<Model.FileListByLastWriteDateModel>();
            var filebytype = new List<Model.FileListByTypeModel>();

            isloading = true;
            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogStartLoading));

            ProgressCount = 0;
            // Seven tables count toward progress, but the version table does not, e.g. 10 + 100 +
            // 2 + 30 + 30 + 30 + 5 = 207 steps of 1 each.
            TotalCount = FolderCollection.Count() + FileCollection.Count() + ErrorFileCollection.Count() +
                         FileListByCreationDateCollection.Count() + FileListByLastWriteDateCollection.Count() +
                         FileListByLastAccessDateCollection.Count() + FileListByTypeCollection.Count();

            // IDs of folders with ParentID 0; they become the top-level nodes given to the caller.
            List<long> first = new List<long>();
            int rowsRead, next;

            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogLoadFolders));

            // Pages of ReadCount rows: next becomes the highest ID read plus one and is passed as
            // the start of the next page, and a page shorter than ReadCount ends the loop.
            next = 0;
            do
            {
                folders.Clear();
                rowsRead = FolderCollection.CopyTo(folders, next, ReadCount);
                foreach (var item in folders)
                {
                    // Each node starts with empty collections, which the later table loops fill;
                    // FolderFullName is set later from the parent.
                    var node = new FolderNode(item)
                    {
                        FolderFullName = null,
                        Children = new ThreadSafeObservableCollection<FolderNode>(),
                        Files = new ThreadSafeObservableCollection<Model.FileItemModel>(),
                        ErrorFiles = new ThreadSafeObservableCollection<Model.FileErrorItemModel>(),
                        FilesByCreation = new SortedList<long, Model.FileListByCreationDateModel>(),
                        FilesByLastAccess = new SortedList<long, Model.FileListByLastAccessDateModel>(),
                        FilesByLastWrite = new SortedList<long, Model.FileListByLastWriteDateModel>(),
                        FileTypeList = new SortedList<string, Model.FileListByTypeModel>(new StrCompare()),
                        IsParsed = true
                    };
                    // SortedList.Add throws on a duplicate folder ID, and the ascending key order
                    // is what the linking passes below rely on.
                    nodeIndexList.Add(item.ID, node);
                    next = Math.Max((int)item.ID, next);
                    RaisePropertyProgress(1);

                    // A root's full name is just its folder name.
                    if (item.ParentID == 0)
                    {
                        node.FolderFullName = item.FolderName;
                        first.Add(item.ID);
                    }
                }
                ++next;
            } while (rowsRead == ReadCount);
            // Because next is incremented once more after each page, FolderIndex ends at least one
            // above the highest folder ID.
            FolderIndex = next;

            next = 0;
            // Every folder's Children collection is registered under its own ID, so the next pass
            // can attach children to it.
            for (; next < nodeIndexList.Count(); ++next)
            {
                var key = nodeIndexList.Values[next].ID;
                if (parentNodeList.ContainsKey(key) == false)
                {
                    parentNodeList.Add(key, nodeIndexList.Values[next].Children);
                }
            }

            // This assumes the lowest ID is a root. A file saved with no folders has none.
            if (nodeIndexList.Count > 0)
            {
                nodeIndexList.Values[0].FolderFullName = nodeIndexList.Values[0].FolderName;
            }
            // Folders are walked in ascending ID order, and each full name is built from the
            // parent's name, e.g. root C: with ID 1 and Windows with ID 2 and parent 1 give
            // C:\Windows; this needs each parent's ID to be lower than its children's.
            next = 0;
            for (;  next < nodeIndexList.Count();++next)
            {
                var key = nodeIndexList.Values[next].ParentID;
                // A ParentID that is not a loaded folder, such as 0 for roots, leaves the node
                // without a parent.
                if (parentNodeList.ContainsKey(key) == true)
                {
                    parentNodeList[key].Add(nodeIndexList.Values[next]);
                    nodeIndexList.Values[next].Parent = nodeIndexList[key];
                    nodeIndexList.Values[next].FolderFullName = nodeIndexList.Values[next].Parent.FolderFullName + "\\" + nodeIndexList.Values[next].FolderName;
                }
            }

            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogLoadFiles));
            next = 0;
            do
            {
                files.Clear();
                rowsRead = FileCollection.CopyTo(files, next, ReadCount);
                foreach (var item in files)
                {
                    // The indexer throws KeyNotFoundException when a row names a folder that is
                    // not in the folder table; the same holds for the error, date and type loops
                    // below.
                    item.Folder = nodeIndexList[item.FolderID];
                    nodeIndexList[item.FolderID].Files.Add(item);

                    next = Math.Max((int)item.ID, next);

                    RaisePropertyProgress(1);
                }
                ++next;
            } while (rowsRead == ReadCount);
            FileIndex = next;

            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogLoadErrorFileData));
            next = 0;
            do
            {
                errors.Clear();
                rowsRead = ErrorFileCollection.CopyTo(errors, next, ReadCount);
                foreach (var item in errors)
                {
                    // Error rows go through the node's AddErrorFile rather than a direct add to
                    // ErrorFiles.
                    nodeIndexList[item.FolderID].AddErrorFile(item, false);

                    next = Math.Max((int)item.ID, next);

                    RaisePropertyProgress(1);
                }
                ++next;
            } while (rowsRead == ReadCount);
            ErrorFileIndex = next;

            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogLoadCreationData));
            next = 0;
            do
            {
                filesbycreation.Clear();
                rowsRead = FileListByCreationDateCollection.CopyTo(filesbycreation, next, ReadCount);
                foreach (var item in filesbycreation)
                {
                    // Keyed by ToDateLong of the creation time; SortedList.Add throws if two rows
                    // of one folder have the same key, and the same holds for the access and write
                    // lists.
                    nodeIndexList[item.FolderID].FilesByCreation.Add(item.CreationTime.ToDateLong(), item);
                    next = Math.Max((int)item.ID, next);

                    RaisePropertyProgress(1);
                }
                ++next;
            } while (rowsRead == ReadCount);
            CreationDateIndex = next;

            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogLoadLastAccessData));

            next = 0;
            do
            {
                filesbylastaccess.Clear();
                rowsRead = FileListByLastAccessDateCollection.CopyTo(filesbylastaccess, next, ReadCount);
                foreach (var item in filesbylastaccess)
                {
                    nodeIndexList[item.FolderID].FilesByLastAccess.Add(item.LastAccessTime.ToDateLong(), item);
                    next = Math.Max((int)item.ID, next);

                    RaisePropertyProgress(1);
                }
                ++next;
            } while (rowsRead == ReadCount);
            LastAccessDateIndex = next;

            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogLoadLastWriteData));
            next = 0;
            do
            {
                filesbylastwrite.Clear();
                rowsRead = FileListByLastWriteDateCollection.CopyTo(filesbylastwrite, next, ReadCount);
                foreach (var item in filesbylastwrite)
                {
                    nodeIndexList[item.FolderID].FilesByLastWrite.Add(item.LastWriteTime.ToDateLong(), item);
                    next = Math.Max((int)item.ID, next);

                    RaisePropertyProgress(1);
                }
                ++next;
            } while (rowsRead == ReadCount);
            LastWriteDateIndex = next;

            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogLoadFileTypeData));

            next = 0;
            do
            {
                filebytype.Clear();
                rowsRead = FileListByTypeCollection.CopyTo(filebytype, next, ReadCount);
                foreach (var item in filebytype)
                {
                    // Keys use StrCompare, so extensions that differ only in case are kept as
                    // separate entries.
                    nodeIndexList[item.FolderID].FileTypeList.Add(item.FileExtension, item);
                    next = Math.Max((int)item.ID, next);

                    RaisePropertyProgress(1);
                }
                ++next;
            } while (rowsRead == ReadCount);
            FileTypeIndex = next;

            // Roots reach the caller only after every table is loaded, in the order they were
            // read.
            foreach (var item in first)
            {
                nodeCollection.Add(nodeIndexList[item]);
            }

            statusevent?.Invoke(this, new FolderEventArgs(Properties.Resources.LogCompleteLoadingData));
            isloading = false;
            return true;
        }

        /// <summary>
        /// 문자열 비교를 위한 내부 클래스
        /// </summary>
        internal class StrCompare : IComparer<string>
        {
            /// <summary>
            /// Ordinal comparison, char by char, with no culture rules and case-sensitive; by
            /// string.Compare, null sorts before any string.
            /// </summary>
            public int Compare(string? x, string? y)
            {
                return string.Compare(x, y, StringComparison.Ordinal);
            }
        }
    }
}
