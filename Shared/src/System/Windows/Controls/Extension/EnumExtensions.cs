/*
 * Choices for arranging controls in a layout and for what kind of text a string holds.
 */
using System.Windows.Controls;

namespace System.Windows.Controls.Extension
{
    public enum LayoutOrientation
    {
        Vertical,
        Horizontal,
        Box,
    }
    public enum StringType
    {
        Plain,
        FileName,
        FolderName,
    }
}
