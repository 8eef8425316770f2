using System.Runtime.InteropServices;
using System.Text;

namespace FolderExplorer
{
    internal static class NativeMethods
    {
        /// <summary>
        /// The program that opens a file; a result above 32 means success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int FindExecutable(string lpFile, string lpDirectory, StringBuilder lpResult);
    }
}
