/*
 * Checks the cross-promotion feature from fetch to screen. ServeGames puts an offer-wall list, an
 * interstitial list and their pictures on the loopback proxy, and the splash scene fetches them.
 * Each test then adds the UI components the code fills (icons, names, links) and checks what they
 * show and which store links they open. Each picture is recognised by its width, read back from
 * the loaded texture. The third test serves nothing and then makes the proxy hang, to check the
 * offline fallbacks and the splash timeout.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CrossPromotionTests : GameTest
{
    const string Content = "http://www.promo-content.example/content/CrossPromotionUnity/Android/";
    /// <summary>
    /// The one shared proxy, emptied by Fresh: no pages, no requests, Hang off.
    /// </summary>
    readonly LoopbackProxy proxy = LoopbackProxy.Fresh();

    /// <summary>
    /// One game entry. The link becomes a market details URL, and one picture name serves as both
    /// icon and interstitial; interstitial entries leave the name empty.
    /// </summary>
    static string App(string tag, string link, string picture, string name = "") =>
        $"<{tag}><name>{name}</name><link>market://details?id={link}</link><icon>{picture}</icon><interstitial>{picture}</interstitial></{tag}>";

    void ServeGames()
    {
        // Three games, the middle one with this app's own id. The wall is expected to hold only
        // Dance Star and Zoo, so the entry linking to GlobalVariables.applicationID is left out.
        proxy.Page(Content + "offerwall.xml", "<xml>" + App("app", "com.dance", "dance", "Dance Star")
            + App("app", GlobalVariables.applicationID, "us", "Us") + App("app", "com.zoo", "zoo", "Zoo") + "</xml>");
        proxy.Page(Content + "interstitial.xml", "<xml>" + App("appStart", "com.dance", "start") + App("appExit", "com.zoo", "exit") + "</xml>");
        // Icons sit under icons/ and interstitials under interstitial/Portrait/. The widths 11,
        // 22, 33 and 44 are how the asserts tell which picture landed where.
        foreach (var (picture, width) in new[] { ("icons/dance", 11), ("icons/zoo", 22), ("interstitial/Portrait/start", 33), ("interstitial/Portrait/exit", 44) })
        {
            // Only a few bytes of the buffer are set, enough for the loaded texture to take its
            // width from byte 19; for example, the zoo icon comes back 22 wide.
            byte[] png = new byte[24];
            (png[0], png[1], png[19]) = (0x89, (byte)'P', (byte)width);
            proxy.Pages[Content + picture + ".png"] = png;
        }
    }

    /// <summary>The splash scene, until it goes on to the chapter list; the bar as it was left.</summary>
    static Image Splash()
    {
        Application.LoadLevel("_Splash");
        // The bar is taken while the splash is the loaded scene, so the caller can read the fill
        // it stopped at after MainScene replaces it.
        Image bar = Object.FindObjectOfType<SplashScene>().progressBar;
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainScene", 10f));
        // Both flags are required even when the fetch found nothing; the third test, with no pages
        // served, also passes through here.
        Assert.True(CrossPromotion.offerwallInitialized && CrossPromotion.interstitialInitialized);
        return bar;
    }

    static GameObject Canvas => GameObject.Find("Canvas");

    static RawImage RotatingIcon(params Texture[] offline)
    {
        // The changer gets the offline textures as its own list. One frame lets it start and set
        // its first texture.
        GameObject button = Scenes.Child(Canvas, "Menus/MainMenu/ButtonsHolder/AnimationHolder/ButtonCrossPromotion");
        RawImage icon = button.AddComponent<RawImage>();
        button.AddComponent<OfferWallIconChanger>().listOfIcons = offline;
        Host.Frame();
        return icon;
    }

    /// <summary>
    /// Reads the width now, then after one period, then after another. The tests pass a period just
    /// over a switch (3.05 or 15.05 seconds), so two pictures read A, B, A.
    /// </summary>
    static int[] Widths(RawImage icon, float period) =>
        Enumerable.Range(0, 3).Select(i => { Host.RunSeconds(i == 0 ? 0 : period); return icon.texture.width; }).ToArray();

    [Fact]
    public void TheSplashFetchesOtherGamesIntoTheOfferWallWhoseLinksOpen()
    {
        ServeGames();
        StartGame();
        // With data, the bar is left at about two thirds when the splash moves on. Without data it
        // stays at 0, as the third test shows.
        Assert.InRange(Splash().fillAmount, 0.66f, 0.67f);
        GameObject wall = Scenes.Child(Canvas, "PopUps/PopUpCrossPromotionOfferWall/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView");
        // Two slots, filled in list order by the two games left once this app is dropped.
        GameObject[] games = { Scenes.Child(wall, "Game1"), Scenes.Child(wall, "Game2") };
        foreach (GameObject game in games)
        {
            Scenes.Child(game, "Frame");
            Scenes.Child(game, "Icon").AddComponent<RawImage>();
            Scenes.Child(game, "Name").AddComponent<Text>();
            game.AddComponent<OfferWallLink>();
        }
        CrossPromotion.Instance.InitializeOfferWall(Canvas.transform);
        Assert.Equal(new[] { "Dance Star", "Zoo" }, games.Select(g => g.GetComponentInChildren<Text>().text));
        Assert.Equal(new[] { 11, 22 }, games.Select(g => g.GetComponentInChildren<RawImage>().texture.width));
        // The second slot's link opens the zoo entry's store page.
        games[1].GetComponent<OfferWallLink>().GetApp();
        Assert.Equal(new[] { "market://details?id=com.zoo" }, Application.OpenedURLs);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheInterstitialShowsTheStartThenTheExitGameAndTheIconRotatesThroughTheGames()
    {
        ServeGames();
        StartGame();
        Splash();
        GameObject picture = Scenes.Child(Canvas, "PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture");
        RawImage shown = picture.AddComponent<RawImage>();
        InterstitialLink link = picture.AddComponent<InterstitialLink>();
        // The start interstitial shows picture 33, and the link opens com.dance, the appStart
        // entry.
        CrossPromotion.Instance.InitializeStartInterstitial();
        Assert.Equal(33, shown.texture.width);
        link.GetApp();
        // The same InterstitialLink now follows the exit entry: picture 44, link com.zoo.
        CrossPromotion.Instance.InitializeExitInterstitial();
        Assert.Equal(44, shown.texture.width);
        link.GetApp();
        Assert.Equal(new[] { "market://details?id=com.dance", "market://details?id=com.zoo" }, Application.OpenedURLs);

        // With no offline textures, the icon cycles through the two fetched wall icons, skipping
        // this app's own entry.
        Assert.Equal(new[] { 11, 22, 11 }, Widths(RotatingIcon(), 3.05f));
        Assert.Empty(errors);
    }

    [Fact]
    public void WithAnErrorOrNoAnswerThereIsNoDataAndTheIconRotatesThroughItsOwn()
    {
        StartGame();
        // Every request answers 404, so the bar stays empty and neither data flag is set, yet the
        // request was still made.
        Assert.Equal(0f, Splash().fillAmount);
        Assert.Contains(proxy.Requests, r => r.EndsWith("offerwall.xml"));
        Assert.False(CrossPromotion.hasData || CrossPromotion.hasDataInterstitial);
        // Without data, the icon cycles through its own two textures.
        Assert.Equal(new[] { 1, 2, 1 }, Widths(RotatingIcon(new Texture2D(1, 1), new Texture2D(2, 2)), 3.05f));

        // Requests now get no answer. Clearing the flags makes the splash fetch again.
        proxy.Hang = true;
        CrossPromotion.offerwallInitialized = CrossPromotion.interstitialInitialized = false;
        Application.LoadLevel("_Splash");
        // At 4.9 seconds the splash still waits. By 5.1 seconds it has given up, marked the
        // internet off and moved on.
        Host.RunSeconds(4.9f);
        Assert.Equal("_Splash", Application.loadedLevelName);
        Assert.False(CrossPromotion.offerwallInitialized);
        Host.RunSeconds(0.2f);
        Assert.False(CrossPromotion.internetOn);
        Assert.Equal("MainScene", Application.loadedLevelName);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheInHouseBannerCyclesItsGamesAndOpensTheOneShown()
    {
        StartGame();
        GameObject banner = new GameObject("Banner");
        // Inactive until the lists are set, so the banner's components wake with them in place.
        banner.SetActive(false);
        RawImage icon = Scenes.Child(banner, "AnimationHolder/Icon").AddComponent<RawImage>();
        Text title = Scenes.Child(banner, "AnimationHolder/Text").AddComponent<Text>();
        ZenvirixBanner zenvirix = banner.AddComponent<ZenvirixBanner>();
        zenvirix.listOfIcons = new Texture[] { new Texture2D(1, 1), new Texture2D(2, 2) };
        zenvirix.listOfAppNames = new[] { "Dance Star", "Zoo" };
        zenvirix.listOfAppLinks = new[] { "link-dance", "link-zoo" };
        banner.SetActive(true);
        Host.Frame();
        Assert.Equal(new[] { 1, 2, 1 }, Widths(icon, 15.05f));
        // One more period brings the second game back, so the click opens the link of the game
        // shown, link-zoo.
        Host.RunSeconds(15.05f);
        zenvirix.BannerClicked();
        Assert.Equal(new[] { "link-zoo" }, Application.OpenedURLs);

        zenvirix.HideZenvirixBanner();
        // Fifteen seconds after hiding, the title is still Zoo, so the hidden banner made no
        // switch.
        Host.RunSeconds(15.05f);
        Assert.False(banner.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("Zoo", title.text);
        Assert.Empty(errors);
    }
}
