/*
 * Checks DirectoryUtil's file and folder enumeration against a small temp tree, and checks that
 * ShortCut.ResolveShortcutTarget finds the target path in a link file built byte by byte. Each
 * test deletes its own files in finally.
 */
using System.Text;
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

            // With TopDirectoryOnly only a.txt comes back: the sub folder is not a file, and the
            // files below it are not searched.
            var top = DirectoryUtil.EnumerateFilesData(root, "*", SearchOption.TopDirectoryOnly).ToList();
            var a = Assert.Single(top);
            Assert.Equal(("a.txt", ".txt", 10L, written), (a.Name, a.Extension, a.Length, a.LastWriteTime));
            Assert.Equal(Path.Combine(root, "a.txt"), a.FullName);
            // Masking with Directory gives zero for a file, so this shows the attributes were read
            // as a file's.
            Assert.Equal(0, (int)(a.Attributes & FileAttributes.Directory));

            // The *.txt pattern over all levels skips b.csv and finds c.txt two folders down.
            var all = DirectoryUtil.EnumerateFilesData(root, "*.txt", SearchOption.AllDirectories).Select(f => f.Name).OrderBy(n => n);
            Assert.Equal(new[] { "a.txt", "c.txt" }, all);

            // Only the direct child sub is returned, not sub/deep.
            var dir = Assert.Single(DirectoryUtil.EnumerateDirectoriesData(root));
            Assert.Equal("sub", dir.Name);
            Assert.True((dir.Attributes & FileAttributes.Directory) != 0);
        }
        finally { Directory.Delete(root, true); }
    }
}

public class ShortCutTests
{
    [Fact]
    public void TargetIsReadFromTheLinkInfoAfterTheIdList()
    {
        var path = Encoding.ASCII.GetBytes(@"C:\Tools\app.exe");
        var header = new byte[0x4C];
        BitConverter.GetBytes(0x4C).CopyTo(header, 0);
        BitConverter.GetBytes(3).CopyTo(header, 0x14);   // HasLinkTargetIDList | HasLinkInfo
        var idList = new byte[] { 4, 0, 0x22, 0x22, 0, 0 };
        var info = new List<int> { 0x2D + path.Length, 0x1C, 1, 0x1C, 0x2C, 0, 0x2C + path.Length + 1, 0x10, 3, 0, 0x10 }
            .SelectMany(BitConverter.GetBytes).Concat(path).Concat(new byte[] { 0, 0 });
        // GetTempFileName gives a .tmp name, so the target is found from the bytes alone and not
        // from a .lnk extension.
        var lnk = Path.GetTempFileName();
        try
        {
            // The file is the header, then the ID list, then the LinkInfo holding the path, so the
            // reader has to step over the ID list to reach it.
            File.WriteAllBytes(lnk, header.Concat(idList).Concat(info).ToArray());
            Assert.Equal(@"C:\Tools\app.exe", Shared.Windows.Win32.ShortCut.ResolveShortcutTarget(lnk));
        }
        finally { File.Delete(lnk); }
    }
}
