/*
 * Bit flags marking which file properties changed, combinable in one value; None (zero) means
 * nothing changed.
 */
using System;

namespace FolderExplorer.Model
{
    [Flags]
    public enum FileUpdatedElement
    {
        None = 0,
        Name = 1 << 0,
        Attributes = 1 << 1,
        CreationTime = 1 << 2,
        LastAccessTime = 1 << 3,
        LastWriteTime = 1 << 4,
        Size = 1 << 5,
        Hash = 1 << 6,
        Sign = 1 << 7
    }
}
