/*
 * Plays short chapters and checks typing, speaker names, player-name substitution, speaker
 * placement and bubbles for empty lines. Place and Bubble read the private textForActiveCharacter
 * field to learn which text element and bubble animator are active.
 */
using System.Collections.Generic;
using Example;
using TMPro;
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
        // Each **** in a line becomes this name, and lines by Me show it as the speaker.
        StoryManager.mainActorCustomName = "Lily";
        // With this flag, ShowFullText during typing moves on or completes the line. At 0.8
        // seconds the long line is expected to be only partly typed, and a second call finishes it
        // within 0.1 seconds.
        GlobalVariables.showFullMessageOnClick = true;

        Play();
        Assert.Equal("A new school.", Said);
        // Actor names are translated for display: Narator shows as "Narrator" and Anna as "Anna
        // Bell".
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

    [Fact]
    public void SpeakersTakeTurnsLeftAndRightAndThoughtsGoToACloud()
    {
        // Expected trace: Anna stays on the left for two lines and Me takes the right. The
        // Thinking line goes to the right cloud, and the narrator sits in the middle. After the
        // narrator, Me takes the left and Anna the right, so sides are not fixed per actor.
        UseChapter("<storyItem type='StoryLine'>" + L("Anna", "A1") + L("Anna", "A2") + L("Me", "M1") + L("Me", "M2", "Thinking")
            + L("Me", "M3") + L("Anna", "A3") + L("Narator", "N1") + L("Me", "M4") + L("Anna", "A4") + "</storyItem>");
        Play();
        List<string> places = new List<string> { Place() };
        // Eight taps after the first line give nine samples, one per line.
        for (int i = 1; i < 9; i++)
        {
            Tap();
            places.Add(Place());
        }
        Assert.Equal(new[] { "Left LeftBubble: A1", "Left LeftBubble: A2", "Right RightBubble: M1", "Right RightCloud: M2", "Right RightBubble: M3",
            "Left LeftBubble: A3", "Middle MiddleBubble: N1", "Left LeftBubble: M4", "Right RightBubble: A4" }, places);
        Assert.Empty(errors);
    }

    [Fact]
    public void AnEmptyLineShowsOnlyTheTapButtonAndTheNextLineItsBubble()
    {
        // An empty line puts the bubble animator into ShowOnlyTapButton, and the next non-empty
        // line returns it to ShowText.
        UseChapter("<storyItem type='StoryLine'>" + L("Anna", "Hi.") + L("Anna", "") + L("Anna", "Still here.") + L("Me", "") + L("Me", "Back.") + "</storyItem>");
        Play();
        List<string> states = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            Tap();
            states.Add(Bubble.GetState());
        }
        Assert.Equal(new[] { "ShowOnlyTapButton", "ShowText", "ShowOnlyTapButton", "ShowText" }, states);
        Assert.Equal("Back.", Said);
        Assert.Empty(errors);
    }

    /// <summary>
    /// The action attribute is always written, as an empty string by default.
    /// </summary>
    static string L(string actor, string text, string action = "") =>
        "<line actor='" + actor + "' emotion='neutral' action='" + action + "'>" + text + "</line>";

    /// <summary>
    /// The bubble's animator sits two levels above the active text element.
    /// </summary>
    static Animator Bubble => Scenes.Private<TextMeshProUGUI>(Story, "textForActiveCharacter").transform.parent.parent.GetComponent<Animator>();

    static string Place()
    {
        StoryManager s = Story;
        TextMeshProUGUI text = Scenes.Private<TextMeshProUGUI>(s, "textForActiveCharacter");
        // Compares the active character's parent with the left and right holders; any other parent
        // counts as Middle.
        string slot = s.activeCharacter.parent == s.leftCharacterHolder.transform ? "Left" : s.activeCharacter.parent == s.rightCharacterHolder.transform ? "Right" : "Middle";
        return slot + " " + Bubble.name + ": " + text.text;
    }
}
