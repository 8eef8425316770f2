/*
 * Flags for how an item changed; Same (zero) means unchanged.
 */
using System;

namespace FolderExplorer.Model
{
    [Flags]
    public enum UpdateStatus
    {
        Same = 0,
        Updated = 1 << 0,
        Added = 1 << 1,
        Deleted = 1 << 2
    }
}
