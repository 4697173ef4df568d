/*
 * Checks the game's first scene, StartInterstitialIntro. Its bar fills while the start
 * interstitial may load, and it moves to _Splash at a timeout, after a shown ad, after a failed
 * load, or after a resume before the ad is shown. ZenvirixCMS's native messages are sent through
 * Native.
 */
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class IntroTests : GameTest
{
    Image bar, blackBg;

    // The game's first scene.
    void StartIntro()
    {
        StartGame();
        Application.LoadLevel(0);
        StartInterstitialIntro intro = Object.FindObjectOfType<StartInterstitialIntro>();
        (bar, blackBg) = (intro.progressBar, intro.blackBg);
    }

    static void Native(string method) => AndroidNative.UnitySendMessage("ZenvirixCMS", method, "");

    [Fact]
    public void WithoutAnAdTheBarFillsWithTimeAndTheSplashLoadsAtTheTimeout()
    {
        // The splash's fetch gets no answer, so the splash is still up when the test looks, at any machine speed.
        LoopbackProxy.Instance.Hang = true;
        StartIntro();
        // About half full at 4.2 seconds. At 8.1 seconds the intro is still up; by 8.3 seconds the
        // splash is loaded with the bar full.
        Host.RunSeconds(4.2f);
        Assert.InRange(bar.fillAmount, 0.49f, 0.51f);
        Host.RunSeconds(3.9f);
        Assert.Equal("_Intro", Application.loadedLevelName);
        Host.RunSeconds(0.2f);
        Assert.Equal(("_Splash", 1f), (Application.loadedLevelName, bar.fillAmount));
        // Leaving the intro allows the fake loading overlay and reports AppStartFinished once,
        // without showing an ad.
        Assert.True(FakeLoading.showFakeLoading);
        Assert.Empty(NativeCalls("ShowStartInterstitial"));
        Assert.Single(NativeCalls("AppStartFinished"));
        Assert.Empty(errors);
    }

    [Fact]
    public void ALoadedAdSpeedsTheBarAndTheSplashLoadsWhenTheAdCloses()
    {
        StartIntro();
        Host.RunSeconds(1f);
        // Loaded one second in, the ad is shown within 1.5 seconds. The bar jumps to full, and the
        // black background covers the screen while the intro is still up.
        Native("HandleOnAdLoaded");
        Assert.True(Host.RunUntil(() => NativeCalls("ShowStartInterstitial").Count > 0, 1.5f));
        Assert.Equal(("_Intro", 1f, true), (Application.loadedLevelName, bar.fillAmount, blackBg.enabled));
        Assert.Equal("2", NativeCalls("ShowStartInterstitial")[0]);
        Assert.True(ZenvirixCMS.startInterstitialShown);
        Host.RunFrames(1);
        Assert.Equal("_Splash", Application.loadedLevelName);
        Assert.True(FakeLoading.showFakeLoading);
        Assert.Empty(errors);
    }

    [Fact]
    public void AFailedAdOrAResumeBeforeTheAdIsShownGoesToTheSplashWithoutIt()
    {
        StartIntro();
        Native("HandleOnAdFailedToLoad");
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Splash", 1.5f));

        // Restart gives a fresh engine for the second case. The app pauses and resumes after the
        // ad loads but before it is shown.
        Restart();
        StartIntro();
        Native("HandleOnAdLoaded");
        Host.Frame();
        Host.Pause(true);
        Host.Pause(false);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Splash", 1.5f));
        // The splash loads with the black background off and no ad shown.
        Assert.False(blackBg.enabled);
        Assert.Empty(NativeCalls("ShowStartInterstitial"));
        Assert.Empty(errors);
    }
}
