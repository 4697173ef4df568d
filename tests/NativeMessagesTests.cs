/*
 * Checks how the game reacts to native messages for banners, rewarded videos, interstitials, start
 * interstitials, fake loading and server values. Outgoing native calls are read from
 * AndroidNative.Calls. Native takes a method name followed by any number of messages and delivers
 * them to the receiver one per frame. StartIn clears the recorded calls after loading, so
 * assertions see only the calls the test itself causes.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class NativeMessagesTests : GameTest
{
    /// <summary>
    /// A frame runs after each message so it is handled before the next one; with only a method
    /// name, nothing is sent.
    /// </summary>
    static void Native(params string[] methodAndMessages)
    {
        foreach (string message in methodAndMessages.Skip(1))
        {
            AndroidNative.UnitySendMessage("ZenvirixCMS", methodAndMessages[0], message);
            Host.Frame();
        }
    }

    /// <summary>
    /// Joins the recorded calls with spaces, so expected strings list the calls in the order they
    /// were made.
    /// </summary>
    static string CallsOut => string.Join(" ", AndroidNative.Calls.Select(c => c.ToString()));

    static GameObject PopUp => MainScene.Instance.GetComponent<MenuManager>().currentPopUpMenu;

    void StartIn(string scene)
    {
        StartGame();
        Application.LoadLevel(scene);
        Host.Frame();
        AndroidNative.Calls.Clear();
    }

    [Fact]
    public void TheBannerAndTheRewardedVideoFollowTheNativeSide()
    {
        StartIn("MainScene");
        Native("BannerStatus", "Ready");
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture uses a comma as the decimal separator. The test expects "50.5" to still
        // parse as 50.5, then restores the culture right away so later code is unaffected.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Native("BannerShowned", "50.5");
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(("ShowBanner(1)", 50.5f), (CallsOut, GlobalVariables.realBannerHeight));

        // Asking for a video before the native side reports one opens PopUpVideoNotAvailable; a
        // later "Ready#4" is expected to trigger ShowVideoReward with "4".
        ZenvirixCMS.Instance.IsVideoRewardAvailable(ZenvirixCMS.WATCH_VIDEO_CHAPTER_UNLOCK_ID);
        Host.Frame();
        Assert.Equal(("PopUpVideoNotAvailable", true), (PopUp.name, PopUp.activeSelf));
        Native("VideoRewardStatus", "Ready#4");
        Assert.Equal(new[] { "4" }, NativeCalls("ShowVideoReward"));
        Assert.Empty(errors);
    }

    [Fact]
    public void TheBannerShowsOncePerRunAndNeverAfterTheAdsAreRemoved()
    {
        StartIn("MainScene");
        GlobalVariables.removeAdsBought = true;
        // With removeAdsBought set, no banner message causes a call or sets reduceComponents.
        Native("BannerStatus", "Ready", "NotReady");
        Native("BannerAvailable", "");
        Native("BannerUnavailable", "");
        Assert.Equal(("", false), (CallsOut, GlobalVariables.reduceComponents));

        Restart();
        StartIn("MainScene");
        // Two "Ready" messages still give a single ShowBanner. After that, BannerAvailable shows
        // the banner again and BannerUnavailable hides it.
        Native("BannerStatus", "Ready", "Ready", "NotReady");
        Assert.Equal(("ShowBanner(1)", true), (CallsOut, GlobalVariables.reduceComponents));
        Native("BannerAvailable", "");
        Native("BannerUnavailable", "");
        Assert.Equal("ShowBanner(1) ShowBanner(1) HideBanner()", CallsOut);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheChapterInterstitialUncoversTheChapterAndTheHomeOneLoadsTheNextScene()
    {
        UseChapter("<storyItem type='Narator'><line actor='Narator' emotion='neutral'>One.</line><line actor='Narator' emotion='neutral'>Two.</line></storyItem>");
        Play();
        Animator transition = BackgroundHandler.Instance.transitionAnimator;
        // Messages take the form status#id. Ready#9, NotReady#3 and Finished#7 leave the
        // transition untouched, but NotReady#9 turns it off. After the test plays TransitionOn,
        // Finished#12 turns it off again.
        Native("InterstitialStatus", "Ready#9", "NotReady#3", "Finished#7");
        Assert.Null(transition.GetState());
        Native("InterstitialStatus", "NotReady#9");
        Assert.Equal("TransitionOff", transition.GetState());
        transition.Play("TransitionOn");
        Native("InterstitialStatus", "Finished#12");
        Assert.Equal("TransitionOff", transition.GetState());

        // When sceneToLoad is set, Ready keeps the current scene and Finished loads MainScene.
        // NotReady also loads the named scene, as the switch back to Gameplay shows.
        GlobalVariables.sceneToLoad = "MainScene";
        Native("InterstitialStatus", "Ready#8");
        Assert.Equal("Gameplay", Application.loadedLevelName);
        Native("InterstitialStatus", "Finished#8");
        Assert.Equal("MainScene", Application.loadedLevelName);
        GlobalVariables.sceneToLoad = "Gameplay";
        Native("InterstitialStatus", "NotReady#8");
        Assert.Equal("Gameplay", Application.loadedLevelName);
        Assert.Empty(errors);
    }

    [Fact]
    public void OtherVideosStickeeStartInterstitialServerAndFakeLoadingMessages()
    {
        StartIn("MainScene");
        // Each Ready causes one ShowVideoReward with its id. NotReady and Reward open no pop-up.
        Native("VideoRewardStatus", "Ready#5", "Ready#6", "NotReady#5", "NotReady#6", "Reward#6");
        Assert.Null(PopUp);
        Native("StickeeStatus", "NotReady#3", "Ready#3");
        // An availability of "2" marks the start interstitial ready and "0" clears it; the
        // fake-loading callback leaves showFakeLoading on.
        Native("SetStartInterstitialAvailability", "2");
        Assert.True(ZenvirixCMS.startInterstitialReady);
        Native("SetStartInterstitialAvailability", "0");
        Assert.False(ZenvirixCMS.startInterstitialReady);
        Native("HideFakeLoadingCallback", "");
        Assert.True(FakeLoading.showFakeLoading);

        ZenvirixCMS cms = ZenvirixCMS.Instance;
        // The first request, sent before an option and field are chosen, adds no call. The second
        // sends getValueFromServer(10, 83). The reply and time messages add no calls.
        cms.GetValueFromServerByButton();
        cms.SetOptionIDByButton(10);
        cms.SetFieldIDByButton(83);
        cms.GetValueFromServerByButton();
        Native("ReturnedValueFromServer", "host#10#83");
        Native("CurrentTime", "2024-01-01 12:00");
        Assert.Equal("ShowVideoReward(5) ShowVideoReward(6) ShowStickeeAds(3) getValueFromServer(10, 83)", CallsOut);
        Assert.Empty(errors);
    }
}
