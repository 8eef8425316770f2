/*
 * Carries an optional status message and an optional FolderNode to handlers of the folder
 * database's status, start and completion events; any value a constructor is not given is set to
 * null.
 */
using System;

namespace FolderExplorer
{
    public class FolderEventArgs : EventArgs
    {
        public FolderEventArgs()
        {
            Node = null;
            Message = null;
        }

        public FolderEventArgs(string message)
        {
            Message = message;
            Node = null;
        }

        public FolderEventArgs(FolderNode node)
        {
            Node = node;
            Message = null;
        }

        public FolderEventArgs(FolderNode node, string message)
        {
            Node = node;
            Message = message;
        }

        public string Message { get; set; }

        public FolderNode Node { get; set; }
    }
}
