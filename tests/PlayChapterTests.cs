using Example;
using UnityEngine;
using Xunit;

public class PlayChapterTests : GameTest
{
    [Fact]
    public void LinesAreTypedInOrderWithTranslatedNamesAndThePlayersName()
    {
        UseChapter(@"
            <storyItem type='Narator'><line actor='Narator' emotion='neutral'>A new school.</line></storyItem>
            <storyItem type='StoryLine'>
              <line actor='Anna' emotion='happy'>Hi, ****! I am Anna and this line is long enough to tap through.</line>
              <line actor='Me' emotion='neutral'>Hello.</line>
            </storyItem>");
        StoryManager.mainActorCustomName = "Lily";
        GlobalVariables.showFullMessageOnClick = true;

        Play();
        Assert.Equal("A new school.", Said);
        Assert.Equal("Narrator", Speaker);
        Assert.Same(Story.middleCharacterText, Scenes.Private<TMPro.TextMeshProUGUI>(Story, "textForActiveCharacter"));

        Story.ShowFullText();
        Host.RunSeconds(0.8f);
        Assert.StartsWith("Hi, Lily!", Said);
        Assert.NotEqual("Hi, Lily! I am Anna and this line is long enough to tap through.", Said);
        Story.ShowFullText();
        Host.RunSeconds(0.1f);
        Assert.Equal("Hi, Lily! I am Anna and this line is long enough to tap through.", Said);
        Assert.Equal("Anna Bell", Speaker);

        Settle();
        Tap();
        Assert.Equal("Hello.", Said);
        Assert.Equal("Lily", Speaker);
        Assert.Empty(errors);
    }
}
