using Shared.Core;

namespace FolderExplorer
{
    /// <summary>
    /// ファイルサイズと件数
    /// </summary>
    public class FileSizeCount
    {
        /// <summary>
        /// ファイルサイズ
        /// </summary>
        public long Size = 0;

        /// <summary>
        /// 件数
        /// </summary>
        public long Count = 0;
    }
}
