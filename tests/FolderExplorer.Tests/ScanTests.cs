/*
 * Each ParseFolder test builds files in its own temp folder with fixed write and access days,
 * scans through Scan, which waits for CompletedEvent and then numbers the IDs, and checks sizes,
 * counts and the grouped tables on FolderNode. GlobalOptions.Options is static and shared by all
 * tests, so the assembly attribute turns off parallel runs and each ScanTests instance starts from
 * a new OptionModel. UiThreadScanTests repeats a scan and rescans while a private message loop is
 * set as the context that owns the tree's collections.
 */
using FolderExplorer.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FolderExplorer.Tests;

/// <summary>
/// Scans, rescans, cancels, saves and opens folder trees made by each test, through the
/// program's own classes joined as MainWindow joins them.
/// </summary>
public class ScanTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Two days a month apart, so files land in two separate by-date entries.
    /// </summary>
    private static readonly DateTime Day1 = new(2024, 3, 1, 10, 0, 0), Day2 = new(2024, 4, 2, 10, 0, 0);

    public ScanTests() => GlobalOptions.Options = new OptionModel();

    public void Dispose() => Directory.Delete(root, true);

    /// <summary>
    /// Both write and access times are set to the same day; creation time is left at the time of
    /// writing.
    /// </summary>
    private string Write(string relative, int size, DateTime? written = null)
    {
        var file = Path.Combine(root, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, new byte[size]);
        File.SetLastWriteTime(file, written ?? Day1);
        File.SetLastAccessTime(file, written ?? Day1);
        return file;
    }

    /// <summary>root: a.txt 100, b.csv 50; sub: c.txt 30; sub/deep: d.txt 7</summary>
    private void MakeTree()
    {
        Write("a.txt", 100);
        // b.csv and d.txt are on Day2 and the others on Day1, so Day1 holds 100 + 30 = 130 bytes
        // and Day2 holds 50 + 7 = 57.
        Write("b.csv", 50, Day2);
        Write(Path.Combine("sub", "c.txt"), 30);
        Write(Path.Combine("sub", "deep", "d.txt"), 7, Day2);
    }

    /// <summary>As MainWindow: parse, add the root, wait for CompletedEvent, number the IDs.</summary>
    internal static async Task<ThreadSafeObservableCollection<FolderNode>> Scan(ParseFolder parser, string path)
    {
        // Parse hands back the root node while the scan goes on, so the end is awaited through
        // CompletedEvent.
        var done = new TaskCompletionSource();
        EventHandler<FolderEventArgs> completed = (s, e) => done.TrySetResult();
        parser.CompletedEvent += completed;
        var roots = new ThreadSafeObservableCollection<FolderNode> { await parser.Parse(path) };
        // The limit turns a CompletedEvent that never comes into a TimeoutException instead of a
        // hung test.
        await done.Task.WaitAsync(TimeSpan.FromSeconds(60));
        // Unsubscribing keeps a reused parser from signalling this call's source again.
        parser.CompletedEvent -= completed;
        Number(roots);
        return roots;
    }

    /// <summary>
    /// Every kind of ID has its own counter starting at 1, passed by ref so that numbering carries
    /// on across all roots.
    /// </summary>
    private static void Number(ThreadSafeObservableCollection<FolderNode> roots)
    {
        long folder = 1, file = 1, error = 1, creation = 1, access = 1, write = 1, type = 1;
        roots[0].ID = 0;
        foreach (var node in roots)
        {
            FolderNode.NumberingIDs(node, ref folder, ref file, ref error, ref creation, ref access, ref write, ref type);
        }
    }

    /// <summary>
    /// Single throws if the named child is missing or appears twice.
    /// </summary>
    private static FolderNode Child(FolderNode node, string name) => node.Children.Single(c => c.FolderName == name);

    [Fact]
    public async Task ParseCountsSizesTypesAndDays()
    {
        MakeTree();
        var node = (await Scan(new ParseFolder(), root))[0];

        // FolderSize counts all levels, 100 + 50 + 30 + 7 = 187; SizeInFolder counts only the
        // root's own files, 100 + 50 = 150.
        Assert.Equal((187L, 150L, 4L), (node.FolderSize, node.SizeInFolder, node.FolderFileCount));
        var sub = Child(node, "sub");
        Assert.Equal((37L, 30L, 2L), (sub.FolderSize, sub.SizeInFolder, sub.FolderFileCount));
        Assert.Equal(7L, Child(sub, "deep").FolderSize);
        Assert.Equal(new[] { "a.txt", "b.csv" }, node.Files.Select(f => f.FileName).OrderBy(n => n));

        // .txt holds a 100, c 30 and d 7: 3 files, 137 bytes.
        Assert.Equal((3L, 137L), (node.FileTypeList[".txt"].FileCount, node.FileTypeList[".txt"].TotalFileSize));
        Assert.Equal((1L, 50L), (node.FileTypeList[".csv"].FileCount, node.FileTypeList[".csv"].TotalFileSize));
        Assert.Equal((2L, 130L), (node.FilesByLastWrite[Day1.ToDateLong()].FileCount, node.FilesByLastWrite[Day1.ToDateLong()].TotalFileSize));
        Assert.Equal((2L, 57L), (node.FilesByLastAccess[Day2.ToDateLong()].FileCount, node.FilesByLastAccess[Day2.ToDateLong()].TotalFileSize));
        // Creation times are those of the test run, so only the total over all days is checked.
        Assert.Equal(4L, node.FilesByCreation.Values.Sum(v => v.FileCount));
        Assert.Equal(1L, sub.FilesByLastWrite[Day2.ToDateLong()].FileCount);
        Assert.Empty(node.ErrorFiles);
    }

    [Fact]
    public async Task ErrorFilesForLongNamesAndInvalidCharactersCascadeWithTheirDescription()
    {
        Write(Path.Combine("sub", "ok.txt"), 1);
        var bad = Write(Path.Combine("sub", "bad#name.txt"), 2);
        var longName = Write(Path.Combine("sub", new string('x', 40) + ".txt"), 3);
        GlobalOptions.Options.Reset();
        GlobalOptions.Options.CheckErrors = true;
        GlobalOptions.Options.CascadeErrorFiles = true;
        // The limit is checked against the full path, so one below the long path's length flags
        // only that file, with "(length > limit)" in its description.
        GlobalOptions.Options.MaxFileLength = longName.Length - 1;

        var node = (await Scan(new ParseFolder(), root))[0];
        var sub = Child(node, "sub");

        Assert.Equal(2, sub.ErrorFiles.Count);
        Assert.Contains(sub.ErrorFiles, e => e.FileName == longName && e.ErrorDescription.Contains($"({longName.Length} > {longName.Length - 1})"));
        Assert.Contains(sub.ErrorFiles, e => e.FileName == bad && e.ErrorDescription.Contains("(#)"));
        // With cascading on, the root carries the same error descriptions as sub.
        Assert.Equal(sub.ErrorFiles.Select(e => e.ErrorDescription).OrderBy(d => d), node.ErrorFiles.Select(e => e.ErrorDescription).OrderBy(d => d));
        Assert.Equal((2L, 2L), (sub.ErrorFileCount, node.ErrorFileCount));
    }

    [Fact]
    public async Task UpdateMarksChangesAndKeepsTotalsRightOnRepeat()
    {
        MakeTree();
        Directory.CreateDirectory(Path.Combine(root, "empty"));
        var parser = new ParseFolder();
        var node = (await Scan(parser, root))[0];

        Write("a.txt", 160, Day2);                      // changed: +60, moves to Day2
        File.Move(Path.Combine(root, "b.csv"), root + ".csv");   // deleted: -50
        Write("new.txt", 5);                            // added: +5
        Directory.Delete(Path.Combine(root, "empty"));
        Write(Path.Combine("added", "e.txt"), 9);

        // A second pass checks that changes already applied are reported as Same and are not added
        // to the totals again.
        for (int pass = 1; pass <= 2; pass++)
        {
            await parser.Update(node);
            var a = node.Files.Single(f => f.FileName == "a.txt");
            Assert.Equal((pass == 1 ? UpdateStatus.Updated : UpdateStatus.Same, 160L, Day2), (a.UpdateStatus, a.FileSize, a.LastWriteTime));
            Assert.Equal(pass == 1 ? UpdateStatus.Added : UpdateStatus.Same, node.Files.Single(f => f.FileName == "new.txt").UpdateStatus);
            // A deleted file stays in Files, marked Deleted, on both passes.
            Assert.Equal(UpdateStatus.Deleted, node.Files.Single(f => f.FileName == "b.csv").UpdateStatus);
            Assert.Equal(UpdateStatus.Deleted, Child(node, "empty").UpdateStatus);
            Assert.Equal(9L, Child(node, "added").FolderSize);

            // root 160 + 5, sub 30, deep 7, added 9
            Assert.Equal((211L, 165L, 5L), (node.FolderSize, node.SizeInFolder, node.FolderFileCount));
            // .txt is 160 + 30 + 7 + 5 + 9 = 211 bytes in 5 files.
            Assert.Equal((5L, 211L), (node.FileTypeList[".txt"].FileCount, node.FileTypeList[".txt"].TotalFileSize));
            // The .csv entry stays in the table at zero instead of being removed.
            Assert.Equal((0L, 0L), (node.FileTypeList[".csv"].FileCount, node.FileTypeList[".csv"].TotalFileSize));
            // Day2 writes are a.txt 160 + d.txt 7 = 167; Day1 writes are c 30 + new 5 + e 9 = 44
            // in 3 files.
            Assert.Equal((2L, 167L), (node.FilesByLastWrite[Day2.ToDateLong()].FileCount, node.FilesByLastWrite[Day2.ToDateLong()].TotalFileSize));
            Assert.Equal((3L, 44L), (node.FilesByLastWrite[Day1.ToDateLong()].FileCount, node.FilesByLastWrite[Day1.ToDateLong()].TotalFileSize));
            // Four folders are counted, root, sub, deep and added; the deleted empty folder is
            // not.
            Assert.Equal((4L, 211L), (parser.UpdatedTotalFolderCount, parser.UpdatedTotalFolderSize));
        }
        // The added folder is still Added after both passes, while files drop to Same on the
        // second.
        Assert.Equal(UpdateStatus.Added, Child(node, "added").UpdateStatus);

        // b.csv comes back unchanged: it is counted again.
        File.Move(root + ".csv", Path.Combine(root, "b.csv"));
        await parser.Update(node);
        Assert.NotEqual(UpdateStatus.Deleted, node.Files.Single(f => f.FileName == "b.csv").UpdateStatus);
        // b.csv's 50 bytes come back: 211 + 50 = 261 bytes in 6 files.
        Assert.Equal((261L, 6L), (node.FolderSize, node.FolderFileCount));
        Assert.Equal((1L, 50L), (node.FileTypeList[".csv"].FileCount, node.FileTypeList[".csv"].TotalFileSize));
    }

    [Fact]
    public async Task AFileThatCannotBeReadIsAnErrorFileAndTheRescanStillCompletes()
    {
        MakeTree();
        GlobalOptions.Options.HashArgorithm = HashMethod.MD5;
        var parser = new ParseFolder();
        // b.csv is held with FileShare.None during the scan, which then lists it as its single
        // error file.
        using (new FileStream(Path.Combine(root, "b.csv"), FileMode.Open, FileAccess.Read, FileShare.None))
        {
            var node = (await Scan(parser, root))[0];
            Assert.Equal(Path.Combine(root, "b.csv"), Assert.Single(node.ErrorFiles).FileName);

            // c.txt is changed while unlocked and then locked during Update; the test passes if
            // Update finishes within the limit.
            var c = Write(Path.Combine("sub", "c.txt"), 31);
            using (new FileStream(c, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                await parser.Update(node).WaitAsync(TimeSpan.FromSeconds(30));
            }
        }
    }

    [Fact]
    public async Task UpdateOfASubfolderKeepsItInTheTree()
    {
        Write(Path.Combine("photos", "raw", "a.txt"), 10);
        var parser = new ParseFolder();
        var node = (await Scan(parser, root))[0];
        var photos = Child(node, "photos");
        var raw = Child(photos, "raw");

        Write(Path.Combine("photos", "raw", "b.txt"), 100);
        // The raw folder's own write time is moved to Day2 as well as a file being added.
        Directory.SetLastWriteTime(Path.Combine(root, "photos", "raw"), Day2);
        await parser.Update(raw);

        // The rescanned subfolder keeps its parent and name, and its 100 new bytes reach photos
        // and the root: 10 + 100 = 110.
        Assert.Equal((photos, "raw"), (raw.Parent, raw.FolderName));
        Assert.Equal((110L, 110L, 2L), (node.FolderSize, photos.FolderSize, node.FolderFileCount));
    }

    [Fact]
    public async Task CancelStopsTheScanAndCompletedStillComes()
    {
        // Enough folders that the scan is still running when Cancel is called.
        for (int i = 0; i < 2000; i++)
        {
            Directory.CreateDirectory(Path.Combine(root, $"d{i:D4}"));
        }
        var parser = new ParseFolder();
        var done = new TaskCompletionSource();
        parser.CompletedEvent += (s, e) => done.TrySetResult();
        var node = await parser.Parse(root);
        parser.Cancel();
        await done.Task.WaitAsync(TimeSpan.FromSeconds(60));
        // Any count under 2000 shows the scan stopped before reaching every folder.
        Assert.InRange(node.Children.Count, 0, 1999);
    }

    [Fact]
    public async Task ClearResetsTotalsAndTheNameMapper()
    {
        MakeTree();
        // Anonymizing folder names fills the name mapper, so Clear has something to empty.
        GlobalOptions.Options.AnonymizeFolderName = true;
        var parser = new ParseFolder();
        var first = (await Scan(parser, root))[0];
        Assert.Equal(4L, parser.TotalFileCount);

        parser.Clear();
        Assert.Equal((0L, 0L, 0L), (parser.TotalFileCount, parser.TotalFolderCount, parser.TotalFolderSize));
        Assert.Empty(parser.FileFolderNameMapper.FolderMapList);
        var second = (await Scan(parser, root))[0];
        // Equal anonymous names on the second scan show that the mapper's numbering starts again
        // after Clear.
        Assert.Equal(first.Children.Select(c => c.FolderName), second.Children.Select(c => c.FolderName));
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public async Task AnonymizedNamesFollowTheirOwnOption(bool folders, bool files)
    {
        MakeTree();
        GlobalOptions.Options.AnonymizeFolderName = folders;
        GlobalOptions.Options.AnonymizeFileName = files;
        var node = (await Scan(new ParseFolder(), root))[0];

        var sub = Assert.Single(node.Children);
        // With folder anonymizing on, the only folder gets the mapper's first name; file names
        // follow only their own option.
        Assert.Equal(folders ? "D00000000" : "sub", sub.FolderName);
        Assert.Equal(files, sub.Files.Single().FileName.StartsWith('F'));
        Assert.Equal(files ? "F" : "c.txt", files ? sub.Files.Single().FileName[..1] : sub.Files.Single().FileName);
        // Renaming leaves the sizes as they were: 187 in total.
        Assert.Equal(187L, node.FolderSize);
    }
}

/// <summary>
/// Scans and rescans on a single-threaded message loop standing in for the window's UI thread,
/// which owns the tree's collections as in the running program.
/// </summary>
public class UiThreadScanTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(root, true);

    /// <summary>
    /// Every folder below path, plus path itself.
    /// </summary>
    private static List<string> Folders(string path) => Directory.GetDirectories(path, "*", SearchOption.AllDirectories).Append(path).ToList();

    /// <summary>
    /// The sum of every file's length, which is what the root's FolderSize must equal.
    /// </summary>
    private long SizeOnDisk() => Directory.GetFiles(root, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);

    [Fact]
    public async Task ParseAndUpdateFinishWhileTheUiThreadOwnsTheCollections()
    {
        GlobalOptions.Options = new OptionModel();
        var level = new List<string> { root };
        for (int depth = 0; depth < 5; depth++)
        {
            // Five levels of four give 4 + 16 + 64 + 256 + 1024 = 1364 folders, 1365 with the
            // root, each with a 3-byte f.txt: 4095 bytes.
            level = level.SelectMany(p => Enumerable.Range(0, 4).Select(i => Directory.CreateDirectory(Path.Combine(p, $"d{i}")).FullName)).ToList();
        }
        foreach (var folder in Folders(root)) File.WriteAllBytes(Path.Combine(folder, "f.txt"), new byte[3]);

        // The static Context field of the internal CollectionOwner is read by reflection, set to
        // the message loop, and restored in finally.
        var owner = typeof(ThreadSafeObservableCollection<>).Assembly.GetType("System.Collections.Generic.CollectionOwner").GetField("Context", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        var before = owner.GetValue(null);
        var ui = new MessageLoop();
        owner.SetValue(null, ui);
        try
        {
            var parser = new ParseFolder();
            var done = new TaskCompletionSource();
            parser.CompletedEvent += (s, e) => done.TrySetResult();
            // Parse is started on the loop thread, so its continuations run there as they would on
            // the UI thread.
            var node = await ui.Run(() => parser.Parse(root)).WaitAsync(TimeSpan.FromSeconds(60));
            await done.Task.WaitAsync(TimeSpan.FromSeconds(60));
            Assert.Equal(SizeOnDisk(), node.FolderSize);

            for (int pass = 1; pass <= 3; pass++)
            {
                // Folders is read before any new folder is made, so each existing folder gets one
                // n folder with a g.txt of pass bytes, doubling the folder count each pass.
                foreach (var folder in Folders(root)) File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, $"n{pass}")).FullName, "g.txt"), new byte[pass]);
                await ui.Run(() => parser.Update(node)).WaitAsync(TimeSpan.FromSeconds(60));
                Assert.Equal(SizeOnDisk(), node.FolderSize);
            }
        }
        finally
        {
            owner.SetValue(null, before);
        }
    }

    /// <summary>A background thread that runs what is posted to it, one at a time, as a window's message loop does.</summary>
    private sealed class MessageLoop : SynchronizationContext
    {
        /// <summary>
        /// Actions wait here until the loop thread runs them in order.
        /// </summary>
        private readonly System.Collections.Concurrent.BlockingCollection<Action> queue = new();
        private readonly Thread thread;

        public MessageLoop()
        {
            // The thread sets itself as the current context, so awaits inside posted actions
            // resume on it.
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in queue.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            // Send on the loop thread runs at once, since queueing and then waiting would block
            // the thread that has to run it.
            if (Thread.CurrentThread == thread)
            {
                d(state);
                return;
            }
            using var sent = new ManualResetEventSlim();
            // The event is set in finally, so a callback that throws still releases the waiting
            // caller.
            queue.Add(() => { try { d(state); } finally { sent.Set(); } });
            sent.Wait();
        }

        /// <summary>
        /// Posts start to the loop and hands its result or exception back through a
        /// TaskCompletionSource, as the posted lambda runs as async void.
        /// </summary>
        public Task<T> Run<T>(Func<Task<T>> start)
        {
            var result = new TaskCompletionSource<T>();
            Post(async _ =>
            {
                try { result.SetResult(await start()); }
                catch (Exception e) { result.SetException(e); }
            }, null);
            return result.Task;
        }
    }
}
