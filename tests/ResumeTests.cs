/*
 * Checks that chapter progress is saved and restored after a restart. The Nested chapter nests
 * choice branches two levels deep and includes a background, a name prompt, an outfit action on an
 * answer, and a memory that starts and ends with a background change. PlayToTheRedDress plays to
 * the first line of the innermost branch. Each test restarts the game and compares the line,
 * speaker, background, grayscale effect and outfit.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class ResumeTests : GameTest
{
    /// <summary>
    /// In a Choices item, the answers are followed by one storyItem per answer in the same order;
    /// an empty storyItem gives that answer no lines.
    /// </summary>
    const string Nested = @"
        <storyItem type='Background'>park</storyItem>
        <storyItem type='StoryLine'>
          <line actor='Anna' emotion='happy'>New here?</line>
          <line actor='Me' emotion='neutral' action='ChangePlayerName'>I am ****.</line>
        </storyItem>
        <storyItem type='Choices'>
          <line actor='Anna' emotion='happy'>Coming to the party?</line>
          <answer idResponse='0'>Yes</answer>
          <answer idResponse='1'>No</answer>
          <storyItem>
            <storyItem type='StoryLine'><line actor='Anna' emotion='happy'>Great!</line></storyItem>
            <storyItem type='Choices'>
              <line actor='Anna' emotion='neutral'>Which dress?</line>
              <answer idResponse='0' action='DressUpOutfit_dress'>The red one</answer>
              <answer idResponse='1'>None</answer>
              <storyItem>
                <storyItem type='StoryLine'>
                  <line actor='Me' emotion='sad' action='MemoryStart'>Mom had one like it.</line>
                  <line actor='Me' emotion='happy'>Red it is, ****.</line>
                  <line actor='Me' emotion='happy' action='MemoryEnd#ChangeBg_home'>Back home.</line>
                </storyItem>
              </storyItem>
              <storyItem />
            </storyItem>
            <storyItem type='StoryLine'><line actor='Anna' emotion='happy'>See you tonight.</line></storyItem>
          </storyItem>
          <storyItem />
        </storyItem>
        <storyItem type='Narator'><line actor='Narator' emotion='neutral'>Later.</line></storyItem>";

    [Fact]
    public void AReloadedSceneResumesOnTheSavedLineTwoBranchesDeepWithItsLook()
    {
        // Resuming on the second memory line restores the park background, the grayscale memory
        // effect and the dress. Play then continues out of both branches to the outer lines.
        PlayToTheRedDress();
        Tap();
        Assert.Equal("Red it is, Lily.", Said);

        Restart();
        Play();
        Assert.Equal("Red it is, Lily.", Said);
        Assert.Equal("Lily", Speaker);
        Assert.Equal("park", BackgroundHandler.Instance.background.sprite.name);
        Assert.True(Camera.main.GetComponent<Grayscale>().enabled);
        Assert.Equal(new[] { "dress" }, Me.outfits.Where(o => o.activeSelf).Select(o => o.name));
        Tap();
        Assert.Equal("Back home.", Said);
        Tap();
        Assert.Equal("See you tonight.", Said);
        Tap();
        Assert.Equal("Later.", Said);
        Assert.Empty(errors);
    }

    [Fact]
    public void LeftBranchesAndEndedMemoriesAreNotResumed()
    {
        // After the memory has ended and the inner branch is left, resuming lands on "See you
        // tonight." with grayscale off and the home background; the last outer line resumes too.
        PlayToTheRedDress();
        Tap();
        Tap();
        Tap();
        Assert.Equal("See you tonight.", Said);
        Restart();
        Play();
        Assert.Equal("See you tonight.", Said);
        Assert.False(Camera.main.GetComponent<Grayscale>().enabled);
        Assert.Equal("home", BackgroundHandler.Instance.background.sprite.name);

        Tap();
        Assert.Equal("Later.", Said);
        Restart();
        Play();
        Assert.Equal("Later.", Said);
        Assert.Empty(errors);
    }

    [Fact]
    public void AFinishedChapterStartsAgainFromItsFirstLineInDefaultClothes()
    {
        // ShowFullText plus two seconds finishes the last line and records chapter 1 as completed.
        // A new play then starts at the first line in the casual outfit.
        PlayToTheRedDress();
        Tap();
        Tap();
        Tap();
        Tap();
        Story.ShowFullText();
        Host.RunSeconds(2f);
        Assert.Equal(1, GlobalVariables.lastCompletedChapter);
        Restart();
        Play();
        Assert.Equal("New here?", Said);
        Assert.Equal(new[] { "casual" }, Me.outfits.Where(o => o.activeSelf).Select(o => o.name));
        Assert.Empty(errors);
    }

    static StoryCharacter Me => Story.listOfCharacters.First(c => c.name == "Me");

    void PlayToTheRedDress()
    {
        UseChapter(Nested);
        // Copies the background PNGs from the test output into the resource root so backgrounds
        // can load by name; the folder is created first because File.Copy needs it to exist.
        string backgrounds = Path.Combine(Resources.Root, "Backgrounds");
        Directory.CreateDirectory(backgrounds);
        foreach (string png in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Backgrounds")))
        {
            File.Copy(png, Path.Combine(backgrounds, Path.GetFileName(png)));
        }
        Play();
        Tap();
        // Confirms the name as the pop-up's button does, so **** lines later read "Lily".
        GameObject input = GameObject.Find("Canvas/PopUps/PopUpEnterCharacterName/AnimationHolder/Body/InputField");
        input.GetComponent<TMP_InputField>().text = "Lily";
        Story.PlayerNameChanged(input);
        Settle();
        // Both Answer(1) calls follow the branches that lead to "Mom had one like it.", which the
        // final assertion confirms.
        Tap();
        Tap();
        Answer(1);
        Tap();
        Tap();
        Answer(1);
        Assert.Equal("Mom had one like it.", Said);
    }

    [Fact]
    public void AChapterResumedOnAGlassesLineGoesOnWithNoOneOnScreenYet()
    {
        // Resuming on the GlassesOff line keeps the GlassesOff_Me key, and resuming on the
        // GlassesOn line has removed it; both runs must log no errors.
        UseChapter(@"
            <storyItem type='StoryLine'>
              <line actor='Anna' emotion='happy'>Hi.</line>
              <line actor='Me' emotion='neutral' action='GlassesOff'>No glasses tonight.</line>
              <line actor='Me' emotion='neutral' action='GlassesOn'>Better.</line>
            </storyItem>");
        Play();
        Tap();
        Restart();
        Play();
        Assert.Equal("No glasses tonight.", Said);
        Assert.True(PlayerPrefs.HasKey("GlassesOff_Me"));
        Restart();
        Play();
        Tap();
        Restart();
        Play();
        Assert.Equal("Better.", Said);
        Assert.False(PlayerPrefs.HasKey("GlassesOff_Me"));
        Assert.Empty(errors);
    }
}
