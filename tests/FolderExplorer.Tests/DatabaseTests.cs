/*
 * Builds a small folder tree on disk, scans it with ScanTests.Scan, saves it with FolderDatabase,
 * opens it back under another culture and compares the two trees node by node. Then it checks that
 * a file saved from an empty collection opens as an empty tree. Each test instance owns a fresh
 * temp folder and database file, and Dispose deletes both.
 */
using System.Globalization;
using FolderExplorer.Model;
using Xunit;

namespace FolderExplorer.Tests;

public class DatabaseTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// The database file sits beside the scanned folder rather than inside it, so it is not scanned
    /// and needs its own delete; the GUID name keeps runs apart.
    /// </summary>
    private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".fed");

    public void Dispose()
    {
        Directory.Delete(root, true);
        File.Delete(file);
    }

    [Fact]
    public async Task SaveThenOpenGivesTheSameTree()
    {
        GlobalOptions.Options = new OptionModel();
        GlobalOptions.Options.Reset();
        // Error checking and cascading are on so that ErrorFiles and ErrorFileCount also take part
        // in the comparison below.
        GlobalOptions.Options.CheckErrors = true;
        GlobalOptions.Options.CascadeErrorFiles = true;
        Directory.CreateDirectory(Path.Combine(root, "sub", "deep"));
        File.WriteAllBytes(Path.Combine(root, "a.txt"), new byte[100]);
        File.WriteAllBytes(Path.Combine(root, "b.csv"), new byte[50]);
        File.WriteAllBytes(Path.Combine(root, "sub", "c%.txt"), new byte[30]);
        File.WriteAllBytes(Path.Combine(root, "sub", "deep", "d.txt"), new byte[7]);
        // A fixed write day on b.csv gives the by-date tables an entry that differs from the other
        // files.
        File.SetLastWriteTime(Path.Combine(root, "b.csv"), new DateTime(2024, 4, 2, 10, 0, 0));
        var roots = await ScanTests.Scan(new ParseFolder(), root);

        using (var saving = new FolderDatabase())
        {
            saving.Save(file, roots);
        }
        // Opened where the decimal mark is a comma: the stored times still read back exactly.
        var loaded = new ThreadSafeObservableCollection<FolderNode>();
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using var opening = new FolderDatabase();
            Assert.True(opening.Open(file, loaded));
        }
        finally
        {
            // The culture is restored in finally so a failed Open cannot leave later tests running
            // under it.
            CultureInfo.CurrentCulture = culture;
        }

        var before = Flatten(Assert.Single(roots)).ToList();
        var after = Flatten(Assert.Single(loaded)).ToList();
        // Describe puts IDs, sizes, counts and every grouped table into one string, with write
        // times to seven decimal places, so a lost tick or a renumbered ID shows as a mismatch.
        foreach (var (b, a) in before.Zip(after)) Assert.Equal(Describe(b), Describe(a));
        Assert.Equal(root, loaded[0].FolderFullName);
        // The loaded path may use backslashes, so they are turned into the platform separator
        // before comparing.
        Assert.Equal(Path.Combine(root, "sub", "deep"), after.Last().FolderFullName.Replace('\\', Path.DirectorySeparatorChar));

        // A file saved with no tree opens as an empty tree.
        using (var saving = new FolderDatabase())
        {
            Assert.True(saving.Save(file, new ThreadSafeObservableCollection<FolderNode>()));
        }
        var none = new ThreadSafeObservableCollection<FolderNode>();
        using (var opening = new FolderDatabase())
        {
            Assert.True(opening.Open(file, none));
        }
        Assert.Empty(none);
    }

    /// <summary>
    /// Yields the node, then its subtree, with children sorted by FolderName so both trees are
    /// walked in the same order.
    /// </summary>
    private static IEnumerable<FolderNode> Flatten(FolderNode node)
        => new[] { node }.Concat(node.Children.OrderBy(c => c.FolderName).SelectMany(Flatten));

    /// <summary>
    /// The date tables use the "d" format, which depends on culture; both trees are described after
    /// the culture is restored, so they use the same one.
    /// </summary>
    private static string Describe(FolderNode n) => string.Join(" | ",
        n.ID, n.ParentID, n.FolderName, n.FolderSize, n.SizeInFolder, n.FolderFileCount, n.FolderFolderCount, n.ErrorFileCount,
        string.Join(",", n.Files.OrderBy(f => f.FileName).Select(f => $"{f.ID}:{f.FileName}:{f.FileSize}:{f.LastWriteTime:yyyy-MM-dd HH:mm:ss.fffffff}:{f.Attributes}")),
        string.Join(",", n.ErrorFiles.OrderBy(e => e.FileName).Select(e => $"{e.FileName}:{e.ErrorDescription}")),
        string.Join(",", n.FileTypeList.Values.Select(t => $"{t.FileExtension}:{t.ApplicationName}:{t.FileCount}:{t.TotalFileSize}")),
        string.Join(",", n.FilesByCreation.Values.Select(t => $"{t.CreationTime:d}:{t.FileCount}:{t.TotalFileSize}")),
        string.Join(",", n.FilesByLastAccess.Values.Select(t => $"{t.LastAccessTime:d}:{t.FileCount}:{t.TotalFileSize}")),
        string.Join(",", n.FilesByLastWrite.Values.Select(t => $"{t.LastWriteTime:d}:{t.FileCount}:{t.TotalFileSize}")));
}
