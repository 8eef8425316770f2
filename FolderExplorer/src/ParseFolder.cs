/*
 * Builds and refreshes an in-memory tree of FolderNode objects that mirrors a directory on disk,
 * while keeping running totals of folders, bytes, files and failed files. Parse creates a root
 * from a path and Update re-reads an existing tree. Both hand the root to ExplorerFolderMainAsync,
 * which raises the start events, counts the root, then sends it into ExplorerFolderAsync through
 * the bounded ThreadPool. ExplorerFolderAsync reads one folder's subdirectories, builds or matches
 * child nodes, and passes each child to a free pool slot or, if none is free, walks it inline.
 * CallStackCount, shared by every call, tracks unfinished folders, and the main method polls it
 * down to zero before raising CompletedEvent and storing Node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Shared;
using Shared.Core;
using Shared.WPF.Controls;

using Shared.Windows;
using System.Windows.Threading;
using FolderExplorer.Properties;
using FolderExplorer.Model;
using System.Windows;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Linq;

namespace FolderExplorer
{
    public class ParseFolder : BindableObject
    {
        private ThreadPool threadPool;
        private CancellationTokenSource cancellationToken;
        /// <summary>
        /// Counts ExplorerFolderAsync calls and queued child tasks not yet finished. Each call adds
        /// one after its cancellation check and gives it back on every later exit path, and
        /// ExplorerFolderMainAsync waits for it to fall to zero.
        /// </summary>
        private long CallStackCount;
        /// <summary>
        /// Orders keys by ordinal char value, independent of culture; for example "Zip" sorts
        /// before "apps" because 'Z' (90) is below 'a' (97).
        /// </summary>
        internal class StrCompare : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return string.Compare(x, y, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// ExplorerFolderMainAsync raises StatusEvent with the start-of-parse message and
        /// StartedEvent at the start of a run, and CompletedEvent, carrying the root, after every
        /// folder has been walked.
        /// </summary>
        public event EventHandler<FolderEventArgs> StatusEvent;
        public event EventHandler<FolderEventArgs> StartedEvent;
        public event EventHandler<FolderEventArgs> CompletedEvent;

        /// <summary>
        /// One mapper is shared by every node built while anonymizing, so names are numbered across
        /// the whole tree; Clear resets it.
        /// </summary>
        public NameMapper FileFolderNameMapper { get; set; }
        public FolderNode Node { get; set; }

        /// <summary>
        /// Full-parse totals. Workers add to the backing fields with Interlocked because many pool
        /// tasks update them at once.
        /// </summary>
        private long _TotalFolderCount;
        public long TotalFolderCount
        {
            get { return _TotalFolderCount; }
            set { _TotalFolderCount = value; }
        }
        private long _TotalFolderSize;
        public long TotalFolderSize
        {
            get { return _TotalFolderSize; }
            set { _TotalFolderSize = value; }
        }
        private long _TotalFileCount;
        public long TotalFileCount
        {
            get { return _TotalFileCount; }
            set { _TotalFileCount = value; }
        }

        private long _TotalErrorFileCount;
        public long TotalErrorFileCount
        {
            get { return _TotalErrorFileCount; }
            set { _TotalErrorFileCount = value; }
        }
        string statusmessage = "";
        public string StatusMessage
        {
            get
            {
                return statusmessage;
            }
        }
        /// <summary>
        /// Totals for an Update run, reset at the start of Update and kept apart from the Total*
        /// figures, which Update does not touch.
        /// </summary>
        private long _UpdatedTotalFolderCount;
        public long UpdatedTotalFolderCount
        {
            get { return _UpdatedTotalFolderCount; }
            set { _UpdatedTotalFolderCount = value; }
        }
        private long _UpdatedTotalFolderSize;
        public long UpdatedTotalFolderSize
        {
            get { return _UpdatedTotalFolderSize; }
            set { _UpdatedTotalFolderSize = value; }
        }
        private long _UpdatedTotalFileCount;
        public long UpdatedTotalFileCount
        {
            get { return _UpdatedTotalFileCount; }
            set { _UpdatedTotalFileCount = value; }
        }

        private long _UpdatedTotalErrorFileCount;
        public long UpdatedTotalErrorFileCount
        {
            get { return _UpdatedTotalErrorFileCount; }
            set { _UpdatedTotalErrorFileCount = value; }
        }


        /// <summary>
        /// The pool size comes from the global options here, and Parse and Update read that option
        /// again before each run.
        /// </summary>
        public ParseFolder()
        {
            FileFolderNameMapper = new NameMapper();
            threadPool = new ThreadPool(GlobalOptions.Options.ThreadCount);

            cancellationToken = null;

        }
        /// <summary>
        /// Parse file data to folder tree
        /// </summary>
        /// <param name="path">Folder path</param>
        /// <returns>parsed FolderNode</returns>
        public async Task<FolderNode> Parse(string path)
        {

            FolderNode folder = new((NameMapper)null);


            threadPool.MaxThreadCount = GlobalOptions.Options.ThreadCount;
            // With either option on, the root carries the shared mapper that the children also
            // get, and Update later refuses any root that carries a mapper.
            if (GlobalOptions.Options.AnonymizeFolderName == true || GlobalOptions.Options.AnonymizeFileName == true)
            {
                folder.FileFolderNameMapper = FileFolderNameMapper;
            }
            else
            {
                folder.FileFolderNameMapper = null;
            }
            DirectoryInfo p = new(path);
            folder.Date = DateTime.Now;
            folder.Parent = null;
            folder.FolderFullName = p.FullName;
            // A root's name is its full path, while a child takes only its own name.
            folder.FolderName = p.FullName;
            folder.Attributes = p.Attributes;
            folder.CreationTime = p.CreationTime;
            folder.LastAccessTime = p.LastAccessTime;
            folder.LastWriteTime = p.LastWriteTime;
            folder.FolderFolderCount = 1;
            // The root's files are read before the walk, so its size and file count exist when
            // ExplorerFolderMainAsync adds them to the totals.
            await folder.UpdateFiles();

            CallStackCount = 0;
            // Not awaited: the root is returned once the walk first yields, and children keep
            // appearing under it; CompletedEvent and Node mark the end.
            ExplorerFolderMainAsync(folder);

            return folder;
        }
        /// <summary>
        /// Re-reads a tree built by Parse, marking nodes Updated, Same, Added or Deleted and
        /// filling the Updated* totals, and returns the same root when the walk is done. It returns
        /// null and leaves the tree alone when names are anonymized, since FindNode matches stored
        /// names against names on disk.
        /// </summary>
        public async Task<FolderNode> Update(FolderNode folder)
        {
            UpdatedTotalErrorFileCount = 0;
            UpdatedTotalFileCount = 0;
            UpdatedTotalFolderCount = 0;
            UpdatedTotalFolderSize = 0;
            if (GlobalOptions.Options.AnonymizeFolderName == true || folder.FileFolderNameMapper != null)
            {
                return null;
            }

            threadPool.MaxThreadCount = GlobalOptions.Options.ThreadCount;
            DirectoryInfo p = new(folder.FolderFullName);
            
            // CompareFolderElements gives flag bits for what differs, and only bits selected in
            // CompareElements count. If the result holds only a bit that CompareElements leaves
            // out, the AND is 0 and the root is marked Same with its stored values kept.
            var result = folder.CompareFolderElements(p);
            if ((result & (FolderUpdateElement)GlobalOptions.Options.CompareElements) != 0)
            {
                folder.UpdateStatus = UpdateStatus.Updated;
                folder.Date = DateTime.Now;
                folder.FolderFullName = p.FullName;
                // As in Parse, only a root holds its full path as its name.
                folder.FolderName = folder.Parent == null ? p.FullName : p.Name;
                folder.Attributes = p.Attributes;
                folder.CreationTime = p.CreationTime;
                folder.LastAccessTime = p.LastAccessTime;
                folder.LastWriteTime = p.LastWriteTime;
            }
            else
            {
                folder.UpdateStatus = UpdateStatus.Same;
            }
            
            // Re-reads the root's files in diff mode before the walk, so its figures are current
            // when counted into the Updated* totals.
            await folder.UpdateFiles(true);

            CallStackCount = 0;
            await ExplorerFolderMainAsync(folder, true);
            return folder;
        }

        private async Task<FolderNode> ExplorerFolderMainAsync(FolderNode folder, bool fDiffCheck = false)
        {

            // Handlers are copied once, so handlers added or removed during the run do not affect
            // it.
            var status_handler = StatusEvent;

            var start_handler = StartedEvent;
            var completed = CompletedEvent;

            if (status_handler != null)
            {
                FolderEventArgs arg = new(Resources.LogStartParse);
                status_handler(this, arg);
            }

            if (start_handler != null)
            {
                start_handler(this, new FolderEventArgs());
            }

            if (fDiffCheck == true)
            {
                Interlocked.Increment(ref _UpdatedTotalFolderCount);
                Interlocked.Add(ref _UpdatedTotalFolderSize, folder.SizeInFolder);
                Interlocked.Add(ref _UpdatedTotalFileCount, folder.Files.Count);
                
            }
            else
            {
                Interlocked.Increment(ref _TotalFolderCount);
                Interlocked.Add(ref _TotalFolderSize, folder.SizeInFolder);
                Interlocked.Add(ref _TotalFileCount, folder.Files.Count);
            }
            // A new source is made for each run, so Cancel signals whichever run started last.
            cancellationToken = new CancellationTokenSource();

            // The root goes through the pool like any child. RunTask hands back an unstarted task,
            // which is started here.
            var task = threadPool.RunTask(() =>
            {
                ExplorerFolderAsync(folder.FolderFullName, folder, fDiffCheck).ConfigureAwait(false);
                return;
            });
            task.Start();

            await task;

            // The first task only dispatches the root, and WaitAll covers the pool slots. Calls
            // that ran inline or are still nested are caught by the counter loop below, which
            // waits without holding the calling (UI) thread that the workers' collection changes need.
            await threadPool.WaitAll();

            while (CallStackCount > 0)
            {
                await Task.Delay(10);
            }

            if (completed != null)
            {
                FolderEventArgs arg = new(folder);
                completed(this, arg);
            }
            // Node is set only after the walk, so it stays unchanged while a run is in progress.
            Node = folder;

            return folder;

        }

        /// <summary>
        /// Resets the full-parse totals and the mapper numbering, so the next Parse starts from
        /// zero; Update resets the Updated* totals itself.
        /// </summary>
        public void Clear()
        {
            TotalFileCount = 0;
            TotalFolderCount = 0;
            TotalFolderSize = 0;
            TotalErrorFileCount = 0;
            FileFolderNameMapper.Reset();
            if (Node != null)
            {
                Node = null;
            }
        }

        /// <summary>
        /// Counts only tasks handed out by the pool. A pooled task ends when its folder first
        /// yields, and inline walks are not counted, so this can be false while the walk still
        /// runs.
        /// </summary>
        public bool IsRunning()
        {
            if (threadPool.ThreadCount > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The walk stops at the next folder or entry check. The main method still waits for the
        /// counter to drain before raising CompletedEvent.
        /// </summary>
        public void Cancel()
        {
            cancellationToken.Cancel();
        }
        /// <summary>
        /// Searches a node's children one by one for an exact, case-sensitive FolderName and
        /// returns the first match, or null for a null or empty list.
        /// </summary>
        private FolderNode FindNode(ThreadSafeObservableCollection<FolderNode> dirs, string foldername)
        {
            if (dirs == null || dirs.Count == 0)
            {
                return null;
            }

            foreach (FolderNode dir in dirs)
            {
                if (dir.FolderName == foldername)
                {
                    return dir;
                }
            }
            return null;
        }
        /// <summary>
        /// Tells whether the freshly enumerated entries still include the given name, so vanished
        /// children can be found. Matching is exact and case-sensitive, so a folder renamed only in
        /// case is seen as both deleted and added.
        /// </summary>
        private bool FindNode(IEnumerable<FileData> dirs, string foldername)
        {
            if (dirs == null || dirs.Count() == 0)
            {
                return false;
            }

            foreach (var dir in dirs)
            {
                if (dir.Name == foldername)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private async Task ExplorerFolderAsync(string path, FolderNode node, bool fDiffCheck = false)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Children to walk next, keyed by their real path. The key stays the real path even
            // when node names are anonymized, so recursion still reads the right folder.
            // SortedList.Add throws on a duplicate key.
            SortedList<string, FolderNode> listFolders = new(new StrCompare());
            try
            {
                Interlocked.Increment(ref CallStackCount);

                IEnumerable<FileData> dirs = DirectoryUtil.EnumerateDirectoriesData(path);
                FolderNode? childNode = null;

                if (fDiffCheck == true)
                {
                    foreach (FileData folder in dirs)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }

                        // Only directories are taken. A plain directory always passes, while one
                        // with extra attributes passes only if it shares a bit with
                        // SearchFolderType. For example, Directory|Hidden passes when
                        // SearchFolderType includes Hidden and is skipped when it holds only
                        // System.
                        if ((folder.Attributes & System.IO.FileAttributes.Directory) != 0)
                        {
                            if (folder.Attributes != FileAttributes.Directory &&
                                (folder.Attributes & (FileAttributes)GlobalOptions.Options.SearchFolderType) == 0)
                            {
                                continue;
                            }

                            FolderNode currentNode;
                            // An existing child is matched by its stored name, so that name must
                            // still be the real one here.
                            currentNode = FindNode(node.Children, folder.Name);

                            if (currentNode == null)
                            {
                                childNode = new FolderNode(GlobalOptions.Options.AnonymizeFolderName || GlobalOptions.Options.AnonymizeFileName ? FileFolderNameMapper : null);
                                childNode.Parent = node;
                                childNode.Date = DateTime.Now;
                                childNode.FolderFullName = folder.FullName;
                                childNode.FolderName = folder.Name;
                                childNode.Attributes = folder.Attributes;
                                childNode.LastAccessTime = folder.LastAccessTime;
                                childNode.LastWriteTime = folder.LastWriteTime;
                                childNode.CreationTime = folder.CreationTime;
                                childNode.UpdateStatus = UpdateStatus.Added;
                                await childNode.UpdateFiles(fDiffCheck);
                                // Counted here once; the loop over the children below passes it by.
                                Interlocked.Increment(ref _UpdatedTotalFolderCount);
                                Interlocked.Add(ref _UpdatedTotalFolderSize, childNode.SizeInFolder);
                                Interlocked.Add(ref _UpdatedTotalFileCount, childNode.Files.Count);
                                Interlocked.Add(ref _UpdatedTotalErrorFileCount, childNode.ErrorFileCount);
                                if (GlobalOptions.Options.AnonymizeFolderName == true)
                                {
                                    long foldercount = FileFolderNameMapper.GetFolderNameIndex(folder.Name);
                                    childNode.FolderFullName = childNode.FolderFullName.Substring(0, childNode.FolderFullName.Length - childNode.FolderName.Length);
                                    childNode.FolderName = "D" + string.Format("{0:D8}", foldercount - 1);
                                    childNode.FolderFullName += childNode.FolderName;
                                }
                                node.Children.Add(childNode);

                                listFolders.Add(folder.FullName,childNode);
                            }
                            else
                            {
                                // Check Update or Not
                                var result = currentNode.CompareFolderElements(folder);
                                // Only properties selected in CompareElements refresh the stored
                                // values. The status is not set here but merged from the file
                                // update below.
                                if ((result & (FolderUpdateElement)GlobalOptions.Options.CompareElements) != 0)
                                {
                                    currentNode.Date = DateTime.Now;
                                    currentNode.FolderFullName = folder.FullName;
                                    currentNode.FolderName = folder.Name;
                                    currentNode.Attributes = folder.Attributes;
                                    currentNode.LastAccessTime = folder.LastAccessTime;
                                    currentNode.LastWriteTime = folder.LastWriteTime;
                                    currentNode.CreationTime = folder.CreationTime;
                                }

                                var status = await currentNode.UpdateFiles(fDiffCheck);
                                // ORs in the file-level result and keeps the flags the node
                                // already had.
                                currentNode.UpdateStatus |= status;
                                
                                listFolders.Add(folder.FullName, currentNode);
                            }
                            childNode = null;
                        }
                    }
                    // A child that is no longer on disk is marked Deleted along with its whole
                    // subtree. Children still present add their figures to the Updated* totals,
                    // except one just found in this pass (Added and not yet parsed), counted above.
                    foreach (FolderNode child in node.Children)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            Interlocked.Decrement(ref CallStackCount);
                            return;
                        }
                        if(FindNode(dirs, child.FolderName)== false)
                        {
                            child.UpdateStatus = UpdateStatus.Deleted;
                            UpdateChildNodeUpdateStatus(child, UpdateStatus.Deleted);
                        }
                        else if (child.UpdateStatus != UpdateStatus.Added || child.IsParsed)
                        {
                            Interlocked.Increment(ref _UpdatedTotalFolderCount);
                            Interlocked.Add(ref _UpdatedTotalFolderSize, child.SizeInFolder);
                            Interlocked.Add(ref _UpdatedTotalFileCount, child.Files.Count);
                            Interlocked.Add(ref _UpdatedTotalErrorFileCount, child.ErrorFileCount);
                        }

                    }
                }
                else
                {
                    foreach (FileData folder in dirs)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }

                        if ((folder.Attributes & System.IO.FileAttributes.Directory) != 0)
                        {
                            if (folder.Attributes != FileAttributes.Directory &&
                                (folder.Attributes & (FileAttributes)GlobalOptions.Options.SearchFolderType) == 0)
                            {
                                continue;
                            }
                            childNode = new FolderNode(GlobalOptions.Options.AnonymizeFolderName || GlobalOptions.Options.AnonymizeFileName ? FileFolderNameMapper : null);
                            // A failure building one child is logged and the loop goes on to the
                            // next entry. In the diff loop, an exception instead ends this
                            // folder's walk in the outer catch.
                            try
                            {
                                childNode.Parent = node;
                                childNode.Date = DateTime.Now;
                                childNode.FolderFullName = folder.FullName;
                                childNode.FolderName = folder.Name;
                                childNode.Attributes = folder.Attributes;
                                childNode.LastAccessTime = folder.LastAccessTime;
                                childNode.LastWriteTime = folder.LastWriteTime;
                                childNode.CreationTime = folder.CreationTime;
                                await childNode.UpdateFiles(fDiffCheck);
                                Interlocked.Increment(ref _TotalFolderCount);
                                Interlocked.Add(ref _TotalFolderSize, childNode.SizeInFolder);
                                Interlocked.Add(ref _TotalFileCount, childNode.Files.Count);
                                Interlocked.Add(ref _TotalErrorFileCount, childNode.ErrorFileCount);
                                if (GlobalOptions.Options.AnonymizeFolderName == true)
                                {
                                    // The name becomes D plus the mapper's index less one, padded
                                    // to eight digits. An index of 5 gives D00000004, and the full
                                    // path C:\data\photos with name photos becomes
                                    // C:\data\D00000004.
                                    long foldercount = FileFolderNameMapper.GetFolderNameIndex(folder.Name);
                                    childNode.FolderFullName = childNode.FolderFullName.Substring(0, childNode.FolderFullName.Length - childNode.FolderName.Length);
                                    childNode.FolderName = "D" + string.Format("{0:D8}", foldercount - 1);
                                    childNode.FolderFullName += childNode.FolderName;
                                }
                                node.Children.Add(childNode);
                                listFolders.Add(folder.FullName, childNode);
                            }
                            catch (Exception ec)
                            {
                                Logging.WriteException(ec);
                            }
                        }
                    }
                }
                // Set before the children are dispatched; the diff pass uses IsParsed to tell a
                // walked Added child from one just found.
                node.IsParsed = true;
                if (fDiffCheck == false)
                {
                    // Gets the number of enumerated entries before the directory and attribute
                    // filter.
                    node.AddFolderFolderCount(dirs.Count());
                }
                { 
                    foreach (KeyValuePair<string, FolderNode> folder in listFolders)
                    {
                        var item = folder;
                        var task = threadPool.RunTask(() =>
                        {
                            // Not awaited, so the lambda and its pool slot end when the child
                            // first yields, while the child's own count keeps the main method
                            // waiting.
                            ExplorerFolderAsync(item.Key, item.Value, fDiffCheck);
                            // The child has counted itself by now, so the count taken for it below
                            // is given back.
                            Interlocked.Decrement(ref CallStackCount);
                            return;
                        }) ;
                        if (task != null)
                        {
                            // Counted before the start, so the counter cannot reach zero while the
                            // queued child has not yet begun.
                            Interlocked.Increment(ref CallStackCount);
                            task.Start();
                        }
                        else
                        {
                            // With every slot busy, the child is walked here and awaited, so this
                            // folder's later children wait for it.
                            await ExplorerFolderAsync(item.Key, item.Value, fDiffCheck);
                        }
                    }
                }
                Interlocked.Decrement(ref CallStackCount);
            }
            catch (Exception ec)
            {
                // A folder that cannot be read, or whose files fail to update, is logged and still
                // gives back its count, so the run completes.
                Logging.WriteException(ec);
                Interlocked.Decrement(ref CallStackCount);
            }

        }
        /// <summary>
        /// Sets the status on every descendant folder and on the files of node and of each
        /// descendant, depth first; the caller sets node itself.
        /// </summary>
        void UpdateChildNodeUpdateStatus(FolderNode node, UpdateStatus status)
        {
            foreach (var child in node.Children)
            {
                child.UpdateStatus = status;
                if (child.Children != null)
                {
                    UpdateChildNodeUpdateStatus(child, status);
                }
            }
            foreach(var file in node.Files)
            {
                file.UpdateStatus = status;
            }
        }
    }
}
