/*
 * Hands out numeric indexes for file and folder names and records each name under its index in a
 * sorted list, with a separate counter and list for files and for folders. Indexes come from an
 * atomic increment and list insertion runs under one shared lock, so concurrent callers get
 * distinct indexes.
 */
using FolderExplorer.Model;
using FolderExplorer.Properties;

using Microsoft.Win32;

using Shared;
using Shared.Core;
using Shared.WPF;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Extension;
using Shared.Data;

namespace FolderExplorer {
    public class NameMapper {
        private object lockObject;

        private long FileNameIndex;
        private long FolderNameIndex;

        public SortedList<long, string> FileMapList {
            get;
            set;
        }

        public SortedList<long, string> FolderMapList {
            get;
            set;
        }

        public NameMapper() {
            FileNameIndex = 0;
            FolderNameIndex = 0;
            lockObject = new object();
            FileMapList = new SortedList<long, string>();
            FolderMapList = new SortedList<long, string>();
        }

        public void Reset() {
            FileNameIndex = 0;
            FolderNameIndex = 0;

            FileMapList.Clear();
            FolderMapList.Clear();
        }
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public long GetFileNameIndex( string filename ) {
            // The first call after construction or Reset returns 1; every call issues a new index,
            // so a name passed twice is stored under two keys and Add never meets a duplicate key.
            long index = Interlocked.Increment( ref FileNameIndex );
            // SortedList is not thread-safe, so inserts are serialised; the same lock covers both
            // lists.
            lock ( lockObject ) {
                FileMapList.Add( index, filename );
            }
            return index;
        }

        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public long GetFolderNameIndex( string foldername ) {
            long index = Interlocked.Increment( ref FolderNameIndex );

            lock ( lockObject ) {
                FolderMapList.Add( index, foldername );
            }
            return index;
        }

    }


}
