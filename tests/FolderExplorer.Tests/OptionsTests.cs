/*
 * Saves a set of options through GlobalOptions, clears them, loads them back from the options.cfg
 * file in the local config directory and compares them; the file is deleted in finally.
 */
using FolderExplorer.Model;
using Shared.Core;
using Xunit;

namespace FolderExplorer.Tests;

public class OptionsTests
{
    [Fact]
    public void OptionsSavedAndLoadedBack()
    {
        var file = Directories.LocalConfigDirectory + @"\options.cfg";
        try
        {
            GlobalOptions.Options = new OptionModel
            {
                ThreadCount = 5,
                CheckErrors = true,
                AnonymizeFileName = true,
                MaxFileLength = 100,
                InvalidCharacters = "#",
                CompareElements = CompareElement.Size | CompareElement.Hash,
                HashArgorithm = HashMethod.SHA256,
                SearchFileType = SearchFileType.Hidden,
            };
            GlobalOptions.Save();
            // Options are cleared so that the values checked below can only have come from the
            // file.
            GlobalOptions.Options = null;
            GlobalOptions.Load();

            var o = GlobalOptions.Options;
            // AnonymizeFolderName was never set, so false shows that an unset option also comes
            // back as it was.
            Assert.Equal((5, true, true, false, 100), (o.ThreadCount, o.CheckErrors, o.AnonymizeFileName, o.AnonymizeFolderName, o.MaxFileLength));
            // InvalidCharacterArray is derived from the InvalidCharacters string, here "#" giving
            // one char.
            Assert.Equal(new[] { '#' }, o.InvalidCharacterArray);
            Assert.Equal((CompareElement.Size | CompareElement.Hash, HashMethod.SHA256, SearchFileType.Hidden), (o.CompareElements, o.HashArgorithm, o.SearchFileType));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
