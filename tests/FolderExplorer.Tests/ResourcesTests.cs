using Xunit;

namespace FolderExplorer.Tests;

public class ResourcesTests
{
    [Fact]
    public void KeysInBracesResolveThroughTheRegisteredResource()
    {
        _ = typeof(GlobalOptions).Assembly;
        Shared.Resources.Properties.SetResource("FolderExplorer.Properties.Resources");

        Assert.Equal("Size", Shared.Resources.Properties.GetString("{HeaderSize}"));
        Assert.Equal("Options", Shared.Resources.Properties.GetString("{OptionTitle}"));
        Assert.Equal("HeaderSize", Shared.Resources.Properties.GetString("HeaderSize"));
        Assert.Equal("{NoSuchKey}", Shared.Resources.Properties.GetString("{NoSuchKey}"));
    }
}
