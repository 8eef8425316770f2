/*
 * Event arguments that carry a single folder node to handlers.
 */
namespace FolderExplorer {
    public class ParseFolderEventArg : System.EventArgs {
        public FolderNode Node {
            get;
            set;
        }
    }
}
