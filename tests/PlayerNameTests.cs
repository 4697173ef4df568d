/*
 * Covers the name pop-up opened by a ChangePlayerName line. EnterName imitates the confirm button
 * by setting the input text and passing the input object to PlayerNameChanged. The name is saved
 * under CustomPlayerName and read back on the next start.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class PlayerNameTests : GameTest
{
    const string PopUp = "Canvas/PopUps/PopUpEnterCharacterName";

    static GameObject PopUpPart(string path) => GameObject.Find(PopUp + "/AnimationHolder/Body/" + path);

    /// <summary>The player types the name and confirms it, as the popup's button does.</summary>
    static void EnterName(string name)
    {
        GameObject input = PopUpPart("InputField");
        input.GetComponent<TMP_InputField>().text = name;
        Story.PlayerNameChanged(input);
    }

    /// <summary>
    /// Tapping the first line opens the pop-up before the ChangePlayerName line appears, so Said
    /// still shows the first line.
    /// </summary>
    void PlayToTheNamePopUp()
    {
        UseChapter(@"<storyItem type='StoryLine'>
              <line actor='Anna' emotion='happy'>What's your name?</line>
              <line actor='Me' emotion='neutral' action='ChangePlayerName'>My name is...</line>
              <line actor='Anna' emotion='happy'>Nice to meet you, ****!</line></storyItem>");
        Play();
        Tap();
    }

    [Fact]
    public void TheNameIsAskedSavedAndUsedAsTheStoryGoesOn()
    {
        PlayToTheNamePopUp();
        Assert.Equal("Open", GameObject.Find(PopUp).GetComponent<Animator>().GetState());
        Assert.Equal("What's your name?", Said);

        EnterName("Lily");
        Settle();
        Assert.Equal(("My name is...", "Lily"), (Said, Speaker));
        // GameObject.Find returns only active objects, so null here means the pop-up has been
        // closed.
        Assert.Null(GameObject.Find(PopUp));
        Assert.Equal("Lily", PlayerPrefs.GetString("CustomPlayerName"));
        Tap();
        Assert.Equal("Nice to meet you, Lily!", Said);

        // After a restart, the name is loaded from saved preferences.
        Restart();
        StartGame();
        Assert.Equal("Lily", StoryManager.mainActorCustomName);
        Assert.Empty(errors);
    }

    [Fact]
    public void AnEmptyNameShowsTheErrorAndKeepsThePopUpUntilANameIsGiven()
    {
        PlayToTheNamePopUp();
        // An empty name enables the error text, keeps the pop-up open and the earlier line shown,
        // saves nothing and plays the fail sound. A later valid name hides the error.
        EnterName(string.Empty);
        Host.RunSeconds(1f);
        Assert.True(PopUpPart("TextHolder/TextError").GetComponent<TextMeshProUGUI>().enabled);
        Assert.True(GameObject.Find(PopUp).GetComponent<Menu>().IsOpen);
        Assert.Equal("What's your name?", Said);
        Assert.False(PlayerPrefs.HasKey("CustomPlayerName"));
        Assert.True(GameObject.Find("SoundManager/failSound").GetComponent<AudioSource>().isPlaying);

        EnterName("Lily");
        Assert.False(PopUpPart("TextHolder/TextError").GetComponent<TextMeshProUGUI>().enabled);
        Settle();
        Assert.Equal(("My name is...", "Lily"), (Said, Speaker));
        Assert.Empty(errors);
    }
}
