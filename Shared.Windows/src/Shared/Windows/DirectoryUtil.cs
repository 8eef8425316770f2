/*
 * Lists folder contents lazily through DirectoryInfo, with hidden and system entries included.
 * Each entry's properties are read once into an immutable FileData, so later changes on disk do
 * not show in items already read.
 */
using System.Collections.Generic;
using System.IO;

namespace Shared.Windows
{
    /// <summary>
    /// ファイルとフォルダの情報（名前、属性、サイズ、日時）
    /// </summary>
    public class FileData
    {
        public FileData(FileSystemInfo info)
        {
            Name = info.Name;
            FullName = info.FullName;
            Extension = info.Extension;
            Attributes = info.Attributes;
            CreationTime = info.CreationTime;
            LastAccessTime = info.LastAccessTime;
            LastWriteTime = info.LastWriteTime;
            // Folders and other entries that are not files have no length, so they report 0.
            Length = (info as FileInfo)?.Length ?? 0;
        }

        public string Name { get; }
        public string FullName { get; }
        public string Extension { get; }
        public FileAttributes Attributes { get; }
        public DateTime CreationTime { get; }
        public DateTime LastAccessTime { get; }
        public DateTime LastWriteTime { get; }
        public long Length { get; }
    }

    /// <summary>
    /// フォルダ内のファイルとサブフォルダを FileData として列挙する
    /// </summary>
    public static class DirectoryUtil
    {
        /// <summary>
        /// Only files matching searchPattern are returned, and subfolders are searched only for
        /// AllDirectories. Nothing is read until the result is enumerated, and each enumeration
        /// runs a new query.
        /// </summary>
        public static IEnumerable<FileData> EnumerateFilesData(string path, string searchPattern, SearchOption option)
            => new DirectoryInfo(path).EnumerateFiles(searchPattern, Options(option)).Select(f => new FileData(f));

        /// <summary>
        /// Lists only the immediate subfolders; the pattern "*" accepts every name.
        /// </summary>
        public static IEnumerable<FileData> EnumerateDirectoriesData(string path)
            => new DirectoryInfo(path).EnumerateDirectories("*", Options(SearchOption.TopDirectoryOnly)).Select(d => new FileData(d));

        // 隠し・システム属性のものも含めて列挙する（属性での選別は呼び出し側のオプションで行う）
        private static EnumerationOptions Options(SearchOption option) => new EnumerationOptions
        {
            AttributesToSkip = 0,
            RecurseSubdirectories = option == SearchOption.AllDirectories,
        };
    }
}
