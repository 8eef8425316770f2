/*
 * Keeps one application-wide options object and saves it to options.cfg in the local config
 * directory; Load replaces the defaults and Save writes the current values back.
 */
using FolderExplorer.Model;
using Shared.Core;
using System.Extension;
using System.IO;

namespace FolderExplorer
{
    public static class GlobalOptions
    {
        private static readonly string OptionFileName = Directories.LocalConfigDirectory + @"\options.cfg";
        public static OptionModel Options { get; set; } = new OptionModel();

        public static void Save()
        {
            Options.SaveEx(OptionFileName);
        }

        public static void Load()
        {
            if (File.Exists(OptionFileName))
            {
                // The direct cast throws if the file holds another type.
                Options = (OptionModel)ObjectExtensionJson.Load(OptionFileName);
            }
            else
            {
                Options = new OptionModel();
            }
        }
    }
}
