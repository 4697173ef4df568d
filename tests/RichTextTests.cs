/*
 * Checks the string helpers that wrap text in rich-text tags; chained calls nest, so Bold followed
 * by Italics puts the italic tags outermost.
 */
using Xunit;

public class RichTextTests : GameTest
{
    [Fact]
    public void LogTextIsWrappedInRichTextTags()
    {
        Assert.Equal("<color=darkblue>Hi</color>", "Hi".Colored(Colors.darkblue));
        Assert.Equal("<color=#00ff00>Hi</color>", "Hi".Colored("#00ff00"));
        Assert.Equal("<size=14>Hi</size>", "Hi".Sized(14));
        Assert.Equal("<i><b>Hi</b></i>", "Hi".Bold().Italics());
    }
}
