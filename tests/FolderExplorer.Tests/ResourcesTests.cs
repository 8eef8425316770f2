/*
 * Checks that Shared.Resources.Properties resolves {Key} strings through a resource registered by
 * name, and that Shared embeds the colour list as lines of "#AARRGGBB,Name".
 */
using Xunit;

namespace FolderExplorer.Tests;

public class ResourcesTests
{
    [Fact]
    public void KeysInBracesResolveThroughTheRegisteredResource()
    {
        // Touching the type loads the FolderExplorer assembly before its resource is registered by
        // name.
        _ = typeof(GlobalOptions).Assembly;
        Shared.Resources.Properties.SetResource("FolderExplorer.Properties.Resources");

        Assert.Equal("Size", Shared.Resources.Properties.GetString("{HeaderSize}"));
        Assert.Equal("Options", Shared.Resources.Properties.GetString("{OptionTitle}"));
        // Without braces the text is returned as it is; an unknown key in braces also comes back
        // unchanged.
        Assert.Equal("HeaderSize", Shared.Resources.Properties.GetString("HeaderSize"));
        Assert.Equal("{NoSuchKey}", Shared.Resources.Properties.GetString("{NoSuchKey}"));
    }

    [Fact]
    public void TheColourListThatPropertyDialogReadsIsEmbeddedInShared()
    {
        using var stream = typeof(Shared.Colors).Assembly.GetManifestResourceStream("Shared.Resources.colors_all.txt");
        Assert.NotNull(stream);
        // The trailing newline is trimmed first so that the split leaves no empty last line to
        // fail the pattern.
        var lines = new StreamReader(stream).ReadToEnd().TrimEnd('\n').Split('\n');
        Assert.NotEmpty(lines);
        Assert.All(lines, line => Assert.Matches("^#[0-9A-F]{8},[A-Za-z]+$", line));
    }
}
