/*
 * Checks global state. Saved preferences are read into GlobalVariables and StoryManager when the
 * game starts. Messages to the Managers object set ad placements, logging and test mode, and test
 * mode plays a shortened chapter file when one exists.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class GlobalStateTests : GameTest
{
    [Fact]
    public void SavedStateIsReadAtStartAndTheNativeSideSetsPlacementsAndLogging()
    {
        // A value set before start is overwritten by what is saved, which is false when nothing is
        // saved.
        GlobalVariables.removeAdsBought = true;
        StartGame();
        Assert.False(GlobalVariables.removeAdsBought);
        Assert.Equal((1, 0, null), (GlobalVariables.lastUnlockedChapter, GlobalVariables.lastCompletedChapter, StoryManager.mainActorCustomName));

        PlayerPrefs.SetInt("RADSForever", 1);
        PlayerPrefs.SetInt("LastUnlockedChapter", 4);
        PlayerPrefs.SetInt("LastCompletedChapter", 3);
        PlayerPrefs.SetString("CustomPlayerName", "Lily");
        // Saving writes the file that Restart reads back.
        PlayerPrefs.Save();
        Restart();
        StartGame();
        Assert.True(GlobalVariables.removeAdsBought);
        Assert.Equal((4, 3, "Lily"), (GlobalVariables.lastUnlockedChapter, GlobalVariables.lastCompletedChapter, StoryManager.mainActorCustomName));

        // The empty value logs no exception. The second value splits at '#' into the popup
        // placement, then the chapter placement.
        AndroidNative.UnitySendMessage("Managers", "IninitializeNativeAd", "");
        AndroidNative.UnitySendMessage("Managers", "IninitializeNativeAd", "pop-1#chap-2");
        AndroidNative.UnitySendMessage("Managers", "DisableLog", "");
        Host.Frame();
        Assert.Equal(("pop-1", "chap-2"), (GlobalVariables.nativeAdPlacementPopup, GlobalVariables.nativeAdPlacementChapter));
        Assert.False(Debug.logger.logEnabled);
        Assert.Empty(errors);
    }

    [Fact]
    public void TestModePlaysTheShortenedChapterWhenThereIsOne()
    {
        UseChapter("<storyItem type='Narator'><line actor='Narator' emotion='neutral'>The whole chapter.</line></storyItem>");
        string shortened = Path.Combine(Resources.Root, "shortened");
        Directory.CreateDirectory(shortened);
        // The copy lives in a "shortened" folder, with " shortened" in its file name, and differs
        // only in its text.
        File.WriteAllText(Path.Combine(shortened, "Chapter01_en shortened.xml"), File.ReadAllText(Path.Combine(Resources.Root, "Chapter01_en.xml")).Replace("The whole chapter.", "Short."));

        AndroidNative.UnitySendMessage("Managers", "EnableTestMode", "");
        Play();
        Assert.Equal("Short.", Said);

        // Without the folder, test mode stays on but plays the whole chapter.
        Directory.Delete(shortened, true);
        Restart();
        AndroidNative.UnitySendMessage("Managers", "EnableTestMode", "");
        Play();
        Assert.True(GlobalVariables._TestMode);
        Assert.Equal("The whole chapter.", Said);
        Assert.Empty(errors);
    }
}
