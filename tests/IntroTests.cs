using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class IntroTests : GameTest
{
    Image bar, blackBg;

    // The intro's own objects.
    void StartIntro()
    {
        StartGame();
        GameObject intro = new GameObject("StartInterstitialIntro");
        intro.SetActive(false);
        StartInterstitialIntro script = intro.AddComponent<StartInterstitialIntro>();
        bar = script.progressBar = Scenes.Child(intro, "ProgressBar").AddComponent<Image>();
        blackBg = script.blackBg = Scenes.Child(intro, "BlackBg").AddComponent<Image>();
        bar.fillAmount = 0;
        blackBg.enabled = false;
        intro.SetActive(true);
    }

    static void Native(string method) => AndroidNative.UnitySendMessage("ZenvirixCMS", method, "");

    [Fact]
    public void WithoutAnAdTheBarFillsWithTimeAndTheSplashLoadsAtTheTimeout()
    {
        StartIntro();
        Host.RunSeconds(4.2f);
        Assert.InRange(bar.fillAmount, 0.49f, 0.51f);
        Host.RunSeconds(3.9f);
        Assert.Equal("", Application.loadedLevelName);
        Host.RunSeconds(0.2f);
        Assert.Equal(("_Splash", 1f), (Application.loadedLevelName, bar.fillAmount));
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
        Native("HandleOnAdLoaded");
        Assert.True(Host.RunUntil(() => NativeCalls("ShowStartInterstitial").Count > 0, 1.5f));
        Assert.Equal(("", 1f, true), (Application.loadedLevelName, bar.fillAmount, blackBg.enabled));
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

        Restart();
        StartIntro();
        Native("HandleOnAdLoaded");
        Host.Frame();
        Host.Pause(true);
        Host.Pause(false);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Splash", 1.5f));
        Assert.False(blackBg.enabled);
        Assert.Empty(NativeCalls("ShowStartInterstitial"));
        Assert.Empty(errors);
    }
}
