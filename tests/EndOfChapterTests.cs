/*
 * Checks what finishing chapter 1 does. It covers the saved progress keys, the unlock of chapter 2
 * or a timed wait for it with a native notification, and the route through Loading back to
 * MainScene. It also checks the home interstitial and the download of the chapter after next into
 * persistent storage. The constructor makes chapter 1 two lines long, so PlayToTheEnd ends it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class EndOfChapterTests : GameTest
{
    const string Chapter3 = "http://content.test/bundles/chapter03";

    static readonly string[] ThroughLoading = { "Gameplay", "Loading", "MainScene" };

    static string Bundle3 => Path.Combine(Application.persistentDataPath, "chapter03");

    /// <summary>Frames until the chapter list waits for the player; the scenes on the way.</summary>
    static List<string> RunToMainScene()
    {
        List<string> scenes = new List<string> { Application.loadedLevelName };
        Assert.True(Host.RunUntil(() =>
        {
            // A scene is recorded only when it changes, so each visit appears once.
            if (scenes.Last() != Application.loadedLevelName) scenes.Add(Application.loadedLevelName);
            // Loaded is not enough; the test also waits until the scene is waiting for the player.
            return Application.loadedLevelName == "MainScene" && Scenes.WaitsForPlayer();
        }, 30f));
        return scenes;
    }

    /// <summary>From the first line, the taps to the chapter's end.</summary>
    static void PlayToTheEnd()
    {
        // Tap moves to the second line. The last ShowFullText has no Settle after it, because the
        // chapter's end leaves Gameplay.
        Tap();
        Story.ShowFullText();
    }

    public EndOfChapterTests()
    {
        UseChapter(@"<storyItem type='StoryLine'>
              <line actor='Anna' emotion='happy'>One.</line>
              <line actor='Anna' emotion='happy'>Two.</line></storyItem>");
    }

    [Fact]
    public void TheEndIsSavedUnlocksTheNextChapterAndGoesHomeWhileTheChapterTwoAheadDownloads()
    {
        LoopbackProxy.Fresh().Page(Chapter3, "bundle 3");
        Play();
        // Chapter 3 becomes a known chapter with the proxied URL before the end is reached.
        AssetBundleManager.Instance.ChapterData["chapter03"] = Chapter3;
        PlayToTheEnd();
        // Completed 1, unlocked 2, and the chapter list is told to animate the unlock; the saved
        // place in the chapter is removed.
        Assert.Equal((1, 2, true), (PlayerPrefs.GetInt("LastCompletedChapter"), PlayerPrefs.GetInt("LastUnlockedChapter"), MainScene.animateChapterUnlock));
        Assert.False(PlayerPrefs.HasKey("CurrentStoryItemIndex") || PlayerPrefs.HasKey("CurrentStoryLineIndex"));
        Assert.Equal(ThroughLoading, RunToMainScene());
        Assert.Equal(new[] { ZenvirixCMS.INTERSTITIAL_HOME_ID.ToString() }, NativeCalls("ShowInterstitial"));
        // The download finishes after MainScene is up. The key is set only once the served bytes
        // are on disk under persistentDataPath.
        Assert.True(Host.RunUntil(() => PlayerPrefs.HasKey("DownloadedChapter3"), 10f));
        Assert.Equal("bundle 3", File.ReadAllText(Bundle3));
        Assert.Empty(errors);
    }

    [Fact]
    public void AWaitForTheNextChapterStartsWithItsNotificationInsteadOfTheUnlock()
    {
        Play();
        // A 600-second timer on chapter 2 makes the end wait. Nothing is unlocked or saved as
        // unlocked, ChapterToUnlock keeps 2, and a notification is sent with the 600 seconds.
        TimerTickChapters.Instance.totalTimesInSeconds[2] = 600;
        PlayToTheEnd();
        Assert.Equal((1, 1, false), (GlobalVariables.lastCompletedChapter, GlobalVariables.lastUnlockedChapter, MainScene.animateChapterUnlock));
        Assert.False(PlayerPrefs.HasKey("LastUnlockedChapter"));
        Assert.Equal(2, PlayerPrefs.GetInt("ChapterToUnlock"));
        Assert.Equal(new[] { "600," + NotificationsManager.chapterUnlockedNotif + ",1001" }, NativeCalls("SendNotification"));
        Assert.Equal(ThroughLoading, RunToMainScene());
        Assert.Empty(errors);
    }

    [Fact]
    public void ReplayingAnEarlierChapterNeitherUnlocksNorWaitsForAnother()
    {
        // Chapter 2 is already unlocked, so finishing chapter 1 is a replay. The timer on chapter
        // 3 starts no wait, and the second run, with the timer back at 0, still leaves the unlock
        // at 2.
        PlayerPrefs.SetInt("LastUnlockedChapter", 2);
        Play();
        TimerTickChapters.Instance.totalTimesInSeconds[3] = 600;
        PlayToTheEnd();
        RunToMainScene();
        TimerTickChapters.Instance.totalTimesInSeconds[3] = 0;
        GlobalVariables.currentChapterSelected = 1;
        Application.LoadLevel("Gameplay");
        Settle();
        PlayToTheEnd();
        Assert.Equal((1, 2, false), (PlayerPrefs.GetInt("LastCompletedChapter"), PlayerPrefs.GetInt("LastUnlockedChapter"), MainScene.animateChapterUnlock));
        Assert.False(PlayerPrefs.HasKey("ChapterToUnlock"));
        Assert.Empty(errors);
    }

    [Fact]
    public void OnlyAKnownChapterNotYetDownloadedIsFetchedAndAFailedFetchIsNotRecorded()
    {
        // Nothing is paged, so the fetch gets 404; the request is made, but neither the key nor
        // the file appears.
        LoopbackProxy proxy = LoopbackProxy.Fresh();
        Play();
        AssetBundleManager.Instance.ChapterData["chapter03"] = Chapter3;
        PlayToTheEnd();
        RunToMainScene();
        Assert.Equal(new[] { "GET " + Chapter3 }, proxy.Requests);
        Assert.False(PlayerPrefs.HasKey("DownloadedChapter3") || File.Exists(Bundle3));

        proxy.Page(Chapter3, "bundle 3");
        // Now the page exists, but the key says chapter 3 is downloaded, so no second request is
        // made.
        PlayerPrefs.SetInt("DownloadedChapter3", 1);
        GlobalVariables.currentChapterSelected = 1;
        Application.LoadLevel("Gameplay");
        Settle();
        // The replay starts on line one because the finished chapter's place was cleared.
        Assert.Equal("One.", Said);
        PlayToTheEnd();
        RunToMainScene();
        Assert.Single(proxy.Requests);
        Assert.Empty(errors);
    }

    [Fact]
    public void ReturningHomeKeepsThePlaceWithoutUnlockingAndDeleteAllForgetsEverything()
    {
        Play();
        Tap();
        // Leaving mid-chapter saves neither an unlock nor a completion, but it keeps the place:
        // the replay resumes at the second line.
        Story.ReturnToMainScene();
        Assert.Equal(ThroughLoading, RunToMainScene());
        Assert.Equal((1, 0, false), (GlobalVariables.lastUnlockedChapter, GlobalVariables.lastCompletedChapter, MainScene.animateChapterUnlock));
        Assert.False(PlayerPrefs.HasKey("LastUnlockedChapter") || PlayerPrefs.HasKey("LastCompletedChapter"));

        GlobalVariables.currentChapterSelected = 1;
        Application.LoadLevel("Gameplay");
        Settle();
        Assert.Equal("Two.", Said);
        Assert.Empty(errors);

        // DeleteAll removes the place and appearance keys and restarts the app from _Intro.
        Story.DeleteAll();
        Assert.False(new[] { "CurrentStoryItemIndex", "CurrentStoryLineIndex", "Outfit_Me", "Hair_Anna" }.Any(PlayerPrefs.HasKey));
        Assert.Equal(new[] { "_Intro", "_Splash", "MainScene" }, RunToMainScene());
        Assert.Empty(errors);
    }
}
