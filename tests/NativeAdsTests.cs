/*
 * Exercises native ad placement: pop-up ads built in code, ads inserted into chapter lists, and
 * the effect of the remove-ads purchase. Tests send messages over the native bridge and advance
 * the host clock frame by frame or in seconds. Helpers build each object inactive, wire its
 * fields, then activate it, so the component's start-up code sees a complete setup. Results are
 * read through two helpers. Loads counts NativeAdHandler components, which the tests treat as load
 * attempts. Shown returns the active flags of the first two children.
 */
using System.Linq;
using AudienceNetwork;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NativeAdsTests : GameTest
{
    /// <summary>
    /// Registers the pop-up and chapter placements as one '#'-joined message, then runs a frame so
    /// it is handled before any ad exists.
    /// </summary>
    void StartWithPlacements()
    {
        StartGame();
        AndroidNative.UnitySendMessage("Managers", "IninitializeNativeAd", "popup-id#chapter-id");
        Host.Frame();
    }

    /// <summary>
    /// The object stays inactive while children and fields are assigned, so Unity defers the
    /// component's Awake until activation; with loadOnAwake set, loading starts only once
    /// everything is wired.
    /// </summary>
    static FacebookNativeAd PopUp(bool dualAd)
    {
        GameObject popUp = new GameObject("NativeAdPopUp");
        popUp.SetActive(false);
        FacebookNativeAd ad = popUp.AddComponent<FacebookNativeAd>();
        ad.title = Scenes.Child(popUp, "Ad/Title").AddComponent<Text>();
        ad.callToAction = Scenes.Child(popUp, "Ad/Install/Text").AddComponent<Text>();
        ad.iconImage = Scenes.Child(popUp, "Ad/Icon").AddComponent<Image>();
        // The promo child starts hidden so a test can see whether the ad turns it on.
        Scenes.Child(popUp, "DefaultPromo").SetActive(false);
        (ad.dualAd, ad.dualAdDefaultTitle, ad.dualAdDefaultIcon, ad.loadOnAwake) = (dualAd, "Our new story", new Sprite(), true);
        popUp.SetActive(true);
        return ad;
    }

    /// <summary>
    /// While the new holder is inactive, FindObjectOfType skips it and returns the controller
    /// already in the loaded scene, whose prefab is borrowed; a scene with that controller must be
    /// loaded first.
    /// </summary>
    static FacebookNativeAdChapterController ChapterAds(params int[] positions)
    {
        GameObject holder = new GameObject("ChapterAds");
        holder.SetActive(false);
        var controller = holder.AddComponent<FacebookNativeAdChapterController>();
        controller.nativeAdPrefab = Object.FindObjectOfType<FacebookNativeAdChapterController>().nativeAdPrefab;
        controller.positionsForNativeAd.AddRange(positions);
        holder.SetActive(true);
        return controller;
    }

    /// <summary>
    /// Reads the active flags of children 0 and 1 in sibling order, for example { false, true }
    /// when only the second is shown.
    /// </summary>
    static bool[] Shown(Component ad) => new[] { 0, 1 }.Select(i => ad.transform.GetChild(i).gameObject.activeSelf).ToArray();

    static int Loads(Component ad) => ad.GetComponents<NativeAdHandler>().Length;

    [Fact]
    public void APopupAdThatFailsShowsTheDefaultPromo()
    {
        StartWithPlacements();
        FacebookNativeAd ad = PopUp(dualAd: true);
        Host.Frame();
        // With dualAd set, a failed load hides the first child, shows the second and fills in the
        // default title, "Install" and the default icon.
        Assert.Equal(new[] { false, true }, Shown(ad));
        Assert.Equal(("Our new story", "Install"), (ad.title.text, ad.callToAction.text));
        Assert.Same(ad.dualAdDefaultIcon, ad.iconImage.sprite);
        Assert.Empty(errors);
    }

    [Fact]
    public void WithoutAPromoAFailedAdHidesAndReloadsEvery15SecondsUntilCancelled()
    {
        StartWithPlacements();
        FacebookNativeAd ad = PopUp(dualAd: false);
        Host.Frame();
        Assert.Equal(new[] { false, false }, Shown(ad));
        // Without a promo, a second load attempt follows 15 seconds later; after CancelLoading,
        // another 30 seconds add none.
        Host.RunSeconds(15f);
        Assert.Equal(2, Loads(ad));
        ad.CancelLoading();
        Host.RunSeconds(30f);
        Assert.Equal(2, Loads(ad));
    }

    [Fact]
    public void BoughtRemoveAdsLoadsNoAd()
    {
        // The purchase flag is saved before start-up, so it is already in place when the game
        // reads it.
        PlayerPrefs.SetInt("RADSForever", 1);
        StartWithPlacements();
        Application.LoadLevel("MainScene");
        FacebookNativeAd ad = PopUp(dualAd: true);
        Host.Frame();
        Assert.Equal(0, Loads(ad));
        // No handler is added, and both children keep the states PopUp gave them.
        Assert.Equal(new[] { true, false }, Shown(ad));
        Assert.Empty(ChapterAds(2, 4).nativeAdObjects);
    }

    [Fact]
    public void ChapterAdsArePlacedAtTheirIndicesAndLoadWhenSeen()
    {
        StartWithPlacements();
        Application.LoadLevel("MainScene");
        Transform[] lists = { GameObject.Find("Canvas/Chapters").transform, Scenes.Child(GameObject.Find("Canvas"), "Chapters2").transform };
        foreach (Transform list in lists)
        {
            // Makes Chapter1 through Chapter6 under each list; Range(1, 6) yields the six numbers
            // 1 to 6.
            Enumerable.Range(1, 6).ToList().ForEach(i => Scenes.Child(list.gameObject, "Chapter" + i));
        }
        var ads = ChapterAds(2, 4);
        ads.PlaceNativeAdInChapter(lists[0]);
        GlobalVariables.lastCompletedChapter = 9;
        var single = ChapterAds(1);
        single.PlaceNativeAdInChapter(lists[1]);
        // Positions 2 and 4 land at sibling indices 1 and 3. The single ad, placed after
        // lastCompletedChapter is set to 9, is expected at index 4.
        Assert.Equal(new[] { 1, 3, 7 - 3 }, ads.nativeAdObjects.Concat(single.nativeAdObjects).Select(ad => ad.transform.GetSiblingIndex()));

        var seen = ads.nativeAdObjects[0].GetComponent<FacebookNativeAdChapterInstance>();
        var unseen = ads.nativeAdObjects[1].GetComponent<FacebookNativeAdChapterInstance>();
        // The unseen ad is marked loaded before it turns invisible. It then adds no handler but
        // shows its second child at once. The seen ad starts exactly one load and shows its second
        // child only after the next frame.
        unseen.AdLoaded();
        Host.Send(seen.gameObject, "OnBecameVisible");
        Host.Send(unseen.gameObject, "OnBecameInvisible");
        Assert.Equal((1, 0), (Loads(seen), Loads(unseen)));
        Assert.Equal(new[] { false, true }, Shown(unseen));
        Host.Frame();
        Assert.Equal(new[] { false, true }, Shown(seen));
        Assert.Empty(errors);
    }

    [Fact]
    public void WhenNoChapterAdLoadsInTimeTheTransitionContinues()
    {
        StartWithPlacements();
        Application.LoadLevel("MainScene");
        // After 2.4 seconds with no chapter ad loaded, the scene must stop waiting for the player,
        // and the transition must reach its departing state once it settles.
        Host.RunSeconds(2.4f);
        Assert.False(Scenes.WaitsForPlayer());
        Settle();
        Assert.Equal("TransitionDeparting", Object.FindObjectOfType<MainScene>().transitionAnimator.GetState());
        Assert.Empty(errors);
    }
}
