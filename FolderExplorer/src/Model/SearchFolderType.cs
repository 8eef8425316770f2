/*
 * Flags choosing which folder attributes a folder search takes into account, with the same member
 * names and bit values as the file variant so one attribute mask can be tested against both. Each
 * member's EnumExtension metadata names a CheckBox control. The members differ from the file
 * variant only in their option keys, such as the Compressed entry's keys.
 */
using Shared.Extension;
using System;

namespace FolderExplorer.Model
{
    /// <summary>
    /// With no zero member, clearing every option leaves the unnamed value 0.
    /// </summary>
    [EnumExtension(Name = "{OptionSearchFolder}", DisplayName = "{OptionSearchFolderDisplayname}")]
    [Flags]
    public enum SearchFolderType
    {
        /// <summary>
        /// Nine members reuse System.IO.FileAttributes values: ReadOnly 1 &lt;&lt; 0 = 1, Hidden 1
        /// &lt;&lt; 1 = 2, System 1 &lt;&lt; 2 = 4, Archive 32, Normal 128, Compressed 2048,
        /// Offline 4096, NotContentIndexed 8192 and Encrypted 16384; bit 4, which FileAttributes
        /// uses for Directory, has no member.
        /// </summary>
        [EnumExtension(Name = "{OptionHiddenFolder}", DisplayName = "{OptionHiddenFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        Hidden = 1 << 1,
        [EnumExtension(Name = "{OptionSystemFolder}", DisplayName = "{OptionSystemFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        System = 1 << 2,
        [EnumExtension(Name = "{OptionArchiveFolder}", DisplayName = "{OptionArchiveFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        Archive = 1 << 5,
        [EnumExtension(Name = "{OptionReadOnlyFolder}", DisplayName = "{OptionReadOnlyFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        ReadOnly = 1 << 0,
        [EnumExtension(Name = "{OptionAttributeFolder}", DisplayName = "{OptionAttributeFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        Normal = 1 << 7,
        [EnumExtension(Name = "{OptionEncryptionFolder}", DisplayName = "{OptionEncryptionFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        Encrypted = 1 << 14,
        [EnumExtension(Name = "{OptionCompressedFolder}", DisplayName = "{OptionCompressedFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        Compressed = 1 << 11,
        [EnumExtension(Name = "{OptionOfflineFolder}", DisplayName = "{OptionOfflineFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        Offline = 1 << 12,
        [EnumExtension(Name = "{OptionNoIndexFolder}", DisplayName = "{OptionNoIndexFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        NotContentIndexed = 1 << 13,
        /// <summary>
        /// The last three bits, 19, 20 and 22, are the Windows Pinned, Unpinned and
        /// RecallOnDataAccess attribute constants, outside what System.IO.FileAttributes names.
        /// </summary>
        [EnumExtension(Name = "{OptionOneDriveLocalFolder}", DisplayName = "{OptionOneDriveLocalFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        Pinned = 1 << 19,
        [EnumExtension(Name = "{OptionOneDriveOfflineFolder}", DisplayName = "{OptionOneDriveOfflineFolderDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        Unpinned = 1 << 20,
        [EnumExtension(Name = "{OptionRecallOnDataAccess}", DisplayName = "{OptionRecallOnDataAccessDisplayName}", Control = typeof(System.Windows.Controls.CheckBox))]
        RecallOnDataAccess = 1 << 22
    }
}
