/*
 * Compares a stored folder record with the folder's current state and returns the differing
 * properties as a FolderUpdateElement bit set, or 0 when nothing differs. Both overloads apply the
 * same checks in the same order, one reading a DirectoryInfo and one a FileData: the name, checked
 * only when ParentID is not 0, then the attributes and the creation, last-access and last-write
 * times. Neither overload sets Size.
 */
using System;
using System.IO;

using Shared.Windows;

namespace FolderExplorer.Model;
public static class FolderItemModelExtension
{
    /// <summary>
    /// The record's three times must be non-null, because Value on an empty nullable throws
    /// InvalidOperationException. Example: changed attributes plus a newer write time yield
    /// Attributes | LastWriteTime, which is 0x12.
    /// </summary>
    public static FolderUpdateElement CompareFolderElements(this FolderItemModel folder, DirectoryInfo dirinfo)
    {
        var updateElement = (FolderUpdateElement)0;

        if (folder.ParentID != 0)
        {
            // string.Compare is case-sensitive here, so a rename that changes only letter case
            // still sets Name.
            if (string.Compare(dirinfo.Name, folder.FolderName) != 0)
            {
                updateElement |= FolderUpdateElement.Name;
            }
        }

        // The difference is zero exactly when both attribute values are numerically equal.
        if ((int)dirinfo.Attributes - (int)folder.Attributes != 0)
        {
            updateElement |= FolderUpdateElement.Attributes;
        }

        if (DateTime.Compare(dirinfo.CreationTime, folder.CreationTime!.Value) != 0)
        {
            updateElement |= FolderUpdateElement.CreationTime;
        }

        if (DateTime.Compare(dirinfo.LastAccessTime, folder.LastAccessTime!.Value) != 0)
        {
            updateElement |= FolderUpdateElement.LastAccessTime;
        }

        if (DateTime.Compare(dirinfo.LastWriteTime, folder.LastWriteTime!.Value) != 0)
        {
            updateElement |= FolderUpdateElement.LastWriteTime;
        }

        return updateElement;
    }

    public static FolderUpdateElement CompareFolderElements(this FolderItemModel folder, FileData dirinfo)
    {
        var updateElement = (FolderUpdateElement)0;

        if (folder.ParentID != 0)
        {
            if (string.Compare(dirinfo.Name, folder.FolderName) != 0)
            {
                updateElement |= FolderUpdateElement.Name;
            }
        }

        if ((int)dirinfo.Attributes - (int)folder.Attributes != 0)
        {
            updateElement |= FolderUpdateElement.Attributes;
        }

        if (DateTime.Compare(dirinfo.CreationTime, folder.CreationTime!.Value) != 0)
        {
            updateElement |= FolderUpdateElement.CreationTime;
        }

        if (DateTime.Compare(dirinfo.LastAccessTime, folder.LastAccessTime!.Value) != 0)
        {
            updateElement |= FolderUpdateElement.LastAccessTime;
        }

        if (DateTime.Compare(dirinfo.LastWriteTime, folder.LastWriteTime!.Value) != 0)
        {
            updateElement |= FolderUpdateElement.LastWriteTime;
        }

        return updateElement;
    }
}
