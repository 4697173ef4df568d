/*
 * Checks the FakeLoading overlay, the first child of the FakeLoading object. A pause shows it only
 * while showFakeLoading is set, and the native side is told with CMSLoadingStarted and
 * CMSLoadingHidden. The overlay is hidden when its timer runs out or at the end named by a native
 * callback, and each scene load moves it in front of the camera.
 */
using UnityEngine;
using Xunit;

public class FakeLoadingTests : GameTest
{
    static Transform Overlay => GameObject.Find("FakeLoading").transform.GetChild(0);

    /// <summary>
    /// Sent as the native side would send it; one frame lets the game handle it.
    /// </summary>
    static void HideCallback(string seconds)
    {
        AndroidNative.UnitySendMessage("ZenvirixCMS", "HideFakeLoadingCallback", seconds);
        Host.Frame();
    }

    [Fact]
    public void APauseShowsTheOverlayUntilTheTimerHidesIt()
    {
        StartGame();
        FakeLoading.showFakeLoading = true;
        Host.Pause(true);
        Assert.True(Overlay.gameObject.activeSelf);
        Assert.Single(NativeCalls("CMSLoadingStarted"));
        Host.Pause(false);
        // The overlay is hidden between 7.9 and 8.1 seconds after the resume.
        Host.RunSeconds(7.9f);
        Assert.True(Overlay.gameObject.activeSelf);
        Host.RunSeconds(0.2f);
        Assert.False(Overlay.gameObject.activeSelf);
        Assert.Single(NativeCalls("CMSLoadingHidden"));
        Assert.Empty(errors);
    }

    [Fact]
    public void TheOverlayShowsOnlyOnceAllowedAndAnotherPauseOrTheCallbackSetsItsEnd()
    {
        StartGame();
        // While not allowed, a pause shows nothing. The callback then allows the overlay, and no
        // hide is reported.
        Host.Pause(true);
        Assert.False(Overlay.gameObject.activeSelf);
        HideCallback("2");
        Host.RunSeconds(2.1f);
        Assert.True(FakeLoading.showFakeLoading);
        Assert.Empty(NativeCalls("CMSLoadingHidden"));

        Host.Pause(true);
        Host.RunSeconds(5f);
        Host.Pause(true);
        // Ten seconds after the first pause the overlay is still up, so the second pause restarted
        // its timer.
        Host.RunSeconds(5f);
        Assert.True(Overlay.gameObject.activeSelf);
        // The callback's two seconds replace the timer's end: the overlay hides between 1.9 and
        // 2.1 seconds later.
        HideCallback("2");
        Host.RunSeconds(1.9f);
        Assert.True(Overlay.gameObject.activeSelf);
        Host.RunSeconds(0.2f);
        Assert.False(Overlay.gameObject.activeSelf);

        Host.Pause(true);
        // An empty value hides the overlay at once. After eight more seconds only two hides have
        // been reported in all.
        HideCallback("");
        Assert.False(Overlay.gameObject.activeSelf);
        Host.RunSeconds(8f);
        Assert.Equal(2, NativeCalls("CMSLoadingHidden").Count);
        Assert.Empty(errors);
    }

    [Fact]
    public void ASceneLoadPutsTheOverlayInFrontOfTheCamera()
    {
        StartGame();
        Overlay.GetChild(0).position = new Vector3(3, 4, 0);
        Application.LoadLevel("MainScene");
        // The x and y set on the child are kept, and only z changes to -9; the second child also
        // gets z -9.
        Assert.Equal(new Vector3(3, 4, -9), Overlay.GetChild(0).position);
        Assert.Equal(-9, Overlay.GetChild(1).position.z);
        Assert.Empty(errors);
    }
}
