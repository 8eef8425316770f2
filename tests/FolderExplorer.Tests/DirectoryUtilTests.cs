using Shared.Windows;
using Xunit;

namespace FolderExplorer.Tests;

public class DirectoryUtilTests
{
    [Fact]
    public void EnumeratesFilesAndFoldersWithTheirData()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        try
        {
            Directory.CreateDirectory(Path.Combine(root, "sub", "deep"));
            File.WriteAllBytes(Path.Combine(root, "a.txt"), new byte[10]);
            File.WriteAllBytes(Path.Combine(root, "sub", "b.csv"), new byte[3]);
            File.WriteAllBytes(Path.Combine(root, "sub", "deep", "c.txt"), new byte[7]);
            var written = new DateTime(2020, 1, 2, 3, 4, 5);
            File.SetLastWriteTime(Path.Combine(root, "a.txt"), written);

            var top = DirectoryUtil.EnumerateFilesData(root, "*", SearchOption.TopDirectoryOnly).ToList();
            var a = Assert.Single(top);
            Assert.Equal(("a.txt", ".txt", 10L, written), (a.Name, a.Extension, a.Length, a.LastWriteTime));
            Assert.Equal(Path.Combine(root, "a.txt"), a.FullName);
            Assert.Equal(0, (int)(a.Attributes & FileAttributes.Directory));

            var all = DirectoryUtil.EnumerateFilesData(root, "*.txt", SearchOption.AllDirectories).Select(f => f.Name).OrderBy(n => n);
            Assert.Equal(new[] { "a.txt", "c.txt" }, all);

            var dir = Assert.Single(DirectoryUtil.EnumerateDirectoriesData(root));
            Assert.Equal("sub", dir.Name);
            Assert.True((dir.Attributes & FileAttributes.Directory) != 0);
        }
        finally { Directory.Delete(root, true); }
    }
}
