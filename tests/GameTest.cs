using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh engine, fresh saved progress in a folder of its own and the game's statics as
/// a new start leaves them. Errors and exceptions that the engine logs from game code are collected.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string folder = Directory.CreateTempSubdirectory("game-test").FullName;
    protected readonly List<string> errors = new List<string>();

    protected GameTest()
    {
        Application.logMessageReceived += OnLog;
        PlayerPrefs.FilePath = Path.Combine(folder, "player.prefs");
        Application.persistentDataPath = folder;
        // The splash fetches the cross-promotion data: no test's request leaves this machine.
        LoopbackProxy.Fresh();
        NewStart(Path.Combine(AppContext.BaseDirectory, "Resources"));
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Host.Reset();
        Directory.Delete(folder, true);
    }

    void OnLog(string message, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            errors.Add(message + "\n" + stackTrace);
        }
    }

    /// <summary>The app starts again: a fresh engine, the progress it saved read back from its file.</summary>
    protected void Restart()
    {
        NewStart(Resources.Root);
    }

    void NewStart(string resources)
    {
        Host.Reset();
        Scenes.Setup(resources);
        GlobalVariables.lastUnlockedChapter = 1;
        GlobalVariables.lastCompletedChapter = 0;
        GlobalVariables.currentChapterSelected = -1;
        GlobalVariables.removeAdsBought = false;
        GlobalVariables.reduceComponents = true;
        GlobalVariables.realBannerHeight = 0;
        GlobalVariables.priceRemoveAds = null;
        GlobalVariables.sceneToLoad = string.Empty;
        GlobalVariables.nativeAdPlacementPopup = string.Empty;
        GlobalVariables.nativeAdPlacementChapter = string.Empty;
        GlobalVariables.naratorHasNoCharacter = true;
        GlobalVariables.pingPongCharacterPositions = true;
        GlobalVariables.characterTypeIsAnima2D = false;
        GlobalVariables.thumbsForClothesAndHair = false;
        GlobalVariables.showFullMessageOnClick = false;
        GlobalVariables._TestMode = false;
        StoryManager.mainActorCustomName = null;
        StoryManager.placeForInterstitial = false;
        StoryManager.responseSelected = false;
        StoryManager.cannotClickAgainOnResponse = false;
        LanguageManager.selectedLanguage = "en";
        MainScene.animateChapterUnlock = false;
        Calendar.animating = false;
        SoundManager.musicOn = 1;
        SoundManager.soundOn = 1;
        ZenvirixCMS.bannerReady = false;
        ZenvirixCMS.startInterstitialShown = false;
        ZenvirixCMS.startInterstitialReady = false;
        ZenvirixAndroidInApps.canBuyInApp = false;
        ZenvirixAndroidInApps.inAppsPrices = string.Empty;
        FakeLoading.showFakeLoading = false;
        FacebookNativeAd.showAnyAd = true;
        TimerTick.timerScene = -1;
        CrossPromotion.internetOn = false;
        CrossPromotion.offerwallInitialized = false;
        CrossPromotion.interstitialInitialized = false;
        CrossPromotion.hasData = false;
        CrossPromotion.hasDataInterstitial = false;
        CrossPromotion.ListGamesOfferWall.Clear();
        CrossPromotion.ListGamesInterstitial.Clear();
        SplashScene.crosspromotionReady = false;
        SplashScene.splashLoadingFinished = false;
        SplashScene.myProgress = 0f;
    }

    /// <summary>
    /// Chapter 1 becomes the given story items, with the example's actors, in a Resources folder of
    /// this test's own.
    /// </summary>
    protected void UseChapter(string storyItems)
    {
        string resources = Path.Combine(folder, "Resources");
        Directory.CreateDirectory(resources);
        File.WriteAllText(Path.Combine(resources, "Chapter01_en.xml"),
            "<xml><characters_en>Narator#n,Me#f,Anna#f,Mom#f</characters_en>"
            + "<characters_Translation>Narrator,Me,Anna Bell,Mother</characters_Translation>"
            + storyItems + "</xml>");
        Resources.Root = resources;
    }

    /// <summary>The persistent objects of the first scene, awake and started.</summary>
    protected void StartGame()
    {
        Scenes.BuildPersistent();
        Host.Frame();
    }

    /// <summary>Starts the game, opens the chapter and plays until it waits for the player.</summary>
    protected StoryManager Play(int chapter = 1)
    {
        StartGame();
        GlobalVariables.currentChapterSelected = chapter;
        Application.LoadLevel("Gameplay");
        Settle();
        return Story;
    }

    protected static StoryManager Story => UnityEngine.Object.FindObjectOfType<StoryManager>();

    /// <summary>Runs frames until the game waits for the player.</summary>
    protected static void Settle()
    {
        Assert.True(Host.RunUntil(Scenes.WaitsForPlayer, 30f), "the game never waited for the player");
    }

    /// <summary>A tap on the story, then frames until the game waits again.</summary>
    protected static void Tap()
    {
        Story.ShowFullText();
        Settle();
    }

    /// <summary>The text of the line on screen, as far as it is typed.</summary>
    protected static string Said => Scenes.Private<TextMeshProUGUI>(Story, "textForActiveCharacter").text;

    /// <summary>The name shown over the line on screen.</summary>
    protected static string Speaker => Scenes.Private<TextMeshProUGUI>(Story, "nameForActiveCharacter").text;

    /// <summary>The answers on screen (not the old ones taken off it), in the order of the chapter's script.</summary>
    protected static List<ChoiceButton> Answers =>
        Story.currentChoicesItem.answers.Select(a => UnityEngine.Object.FindObjectsOfType<ChoiceButton>().First(b => b.responseID == a.idResponse && b.transform.parent != null)).ToList();

    /// <summary>Clicks the answer with that number, 1 for the first in the script, as the player does.</summary>
    protected static void Answer(int number)
    {
        Answers[number - 1].GetComponent<Button>().onClick.Invoke();
        Settle();
    }

    protected static List<string> NativeCalls(string method) =>
        AndroidNative.Calls.Where(c => c.Method == method).Select(c => string.Join(",", c.Args)).ToList();
}
