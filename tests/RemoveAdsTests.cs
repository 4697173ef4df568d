/*
 * Drives the in-app store receiver with native messages. Store delivers one message and runs a
 * frame. A purchase request reaches the native side only after OnInAppLoad reports that buying is
 * possible. Ownership comes either from an InAppBought message or from the price list.
 */
using UnityEngine;
using Xunit;

public class RemoveAdsTests : GameTest
{
    static void Store(string method, string message)
    {
        AndroidNative.UnitySendMessage("ZenvirixAndroidInApps", method, message);
        Host.Frame();
    }

    [Fact]
    public void BuyingRemoveAdsTakesTheAdsAwayForGood()
    {
        StartGame();
        Application.LoadLevel("MainScene");
        Host.Frame();
        GameObject nativeAd = new GameObject("NativeAdChapter");
        Object.FindObjectOfType<FacebookNativeAdChapterController>().nativeAdObjects.Add(nativeAd);

        // Before OnInAppLoad, buying opens PopUpNoInApp and sends nothing to the native side.
        ZenvirixAndroidInApps.Instance.BuyInApp("remove_ads");
        GameObject popUp = MainScene.Instance.GetComponent<MenuManager>().currentPopUpMenu;
        Assert.Equal(("PopUpNoInApp", true), (popUp.name, popUp.activeSelf));
        Assert.Empty(NativeCalls("BuyInApp"));

        Store("OnInAppLoad", "1#0");
        ZenvirixAndroidInApps.Instance.BuyInApp("remove_ads");
        Host.Frame();
        Assert.Equal(new[] { "remove_ads" }, NativeCalls("BuyInApp"));
        // Sending the request alone changes nothing. Only InAppBought for remove_ads sets the
        // flag, hides the banner, calls RemoveAds, deactivates chapter ads and persists across a
        // restart.
        Assert.False(GlobalVariables.removeAdsBought);
        Assert.False(PlayerPrefs.HasKey("RADSForever"));

        Store("InAppBought", "remove_ads#0");
        Assert.True(GlobalVariables.removeAdsBought);
        Assert.Single(NativeCalls("HideBanner"));
        Assert.Single(NativeCalls("RemoveAds"));
        Assert.False(nativeAd.activeSelf);
        Restart();
        StartGame();
        Assert.True(GlobalVariables.removeAdsBought);
        Assert.Empty(errors);
    }

    [Fact]
    public void PricesAndAPurchaseMadeBefore()
    {
        StartGame();
        Store("OnInAppLoad", "0#0");
        Assert.False(ZenvirixAndroidInApps.canBuyInApp);
        // The price list holds '!'-separated entries of id#price#owned. Here remove_ads costs
        // $1.99 and is not owned, and the raw string is stored unchanged.
        Store("InAppBought", "other#0");
        Store("PriceForAllInApps", "remove_ads#$1.99#false!other#x#false");
        Assert.Equal(("$1.99", false), (GlobalVariables.priceRemoveAds, GlobalVariables.removeAdsBought));
        Assert.Equal("remove_ads#$1.99#false!other#x#false", ZenvirixAndroidInApps.inAppsPrices);
        // PriceInApp sends id#price; only the remove_ads entry changes the stored price.
        Store("PriceInApp", "remove_ads#$2.49");
        Store("PriceInApp", "other#$5");
        Assert.Equal("$2.49", GlobalVariables.priceRemoveAds);
        Assert.False(PlayerPrefs.HasKey("RADSForever"));
        // Apart from the start-up CancelNotification, none of these messages causes a native call.
        Assert.Empty(AndroidNative.Calls.FindAll(c => c.Method != "CancelNotification"));

        // An owned flag of true on the remove_ads entry marks it bought even when it is not first,
        // and the flag survives a restart.
        Store("PriceForAllInApps", "other#x#true!remove_ads#$1.99#true");
        Assert.True(GlobalVariables.removeAdsBought);
        Restart();
        StartGame();
        Assert.True(GlobalVariables.removeAdsBought);
        Assert.Empty(errors);
    }
}
