/*
 * Fetches cross-promotion content at startup and hands it to the UI. checkInternetConnection
 * probes the network under a timeout and then starts two coroutines: one downloads an offer-wall
 * list and the other a start/exit interstitial pair, each parsing XML and downloading images into
 * static lists and flags. The two coroutines share one countdown timer and the workAsset field,
 * and whichever finishes second sets SplashScene.crosspromotionReady. The Initialize methods run
 * later and copy the cached entries into named popups, so they depend on the fetch having finished
 * and on the popup hierarchy matching the paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml;


public class CrossPromotion : MonoBehaviour
{
    /// <summary>
    /// Cached singleton, which Awake overwrites, so the instance that woke most recently wins.
    /// </summary>
    private static CrossPromotion instance;
    /// <summary>
    /// Seconds left in the shared countdown; it only goes down while timerExpired is false.
    /// </summary>
    private float timerTime;
    private string workAsset;

    public float timeToWait = 5.0f;
    /// <summary>
    /// Starts true so that TimerTick does nothing until SetTimer is called.
    /// </summary>
    bool timerExpired = true;

    public static bool internetOn = false;
    /// <summary>
    /// The Initialized flags mean an attempt has finished, whether or not it succeeded; hasData and
    /// hasDataInterstitial say whether content was actually loaded, and the UI code checks those.
    /// </summary>
    public static bool offerwallInitialized = false;
    public static bool interstitialInitialized = false;
    public static bool hasData = false;
    public static bool hasDataInterstitial = false;

    public struct GameOfferWall
    {
        public string appName;
        public string appLink;
        public Texture appIcon;
    }

    public struct GameInterstitial
    {
        public string appLink;
        public Texture appInterstitial;
    }

    /// <summary>
    /// Static, so entries survive scene loads; OfferWallIconChanger reads this list directly.
    /// </summary>
    public static List<GameOfferWall> ListGamesOfferWall = new List<GameOfferWall>();
    /// <summary>
    /// When filled, holds the start interstitial at index 0 and the exit one at index 1.
    /// </summary>
    public static List<GameInterstitial> ListGamesInterstitial = new List<GameInterstitial>();

    public static CrossPromotion Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CrossPromotion)) as CrossPromotion;
            }
            return instance;
        }
    }

    private void Awake()
    {
        // Assigned here as well as in the getter, so later lookups skip FindObjectOfType.
        instance = this;

        transform.name = "CrossPromotion";
        // Kept across scene loads so that the running coroutines and the flags they set are not
        // lost.
        DontDestroyOnLoad(gameObject);

        SplashScene.crosspromotionReady = true;
    }

    public void SetTimer()
    {
        timerExpired = false;
        // One timer serves every request, so calling this also restarts any wait already in
        // progress.
        timerTime = timeToWait;
    }

    /// <summary>
    /// Driven from Update, so it counts real frame time: with timeToWait 5 at 60 fps it expires
    /// after about 300 frames.
    /// </summary>
    private void TimerTick()
    {
        if (timerExpired == false)
        {
            if (timerTime > 0.0f)
            {
                timerTime -= Time.deltaTime;
            }

            if (timerTime <= 0.0f)
            {
                timerExpired = true;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        TimerTick();
    }

    public IEnumerator checkInternetConnection()
    {
        //internet setup
        SetTimer();
        WWW www = new WWW("https://www.google.com");
        // Waits until the request finishes or the timer runs out, whichever comes first.
        while (timerExpired == false && !www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        if (www.isDone)
        {
            internetOn = true;
        }
        else
        {
            internetOn = false;
        }

        // Both fetches start whatever the result; each one handles the offline case itself, so
        // both Initialized flags still get set.
        StartCoroutine(GetDataForCrossPromotionOfferWall());
        StartCoroutine(GetDataForCrossPromotionInterstitial());
    }

    IEnumerator GetDataForCrossPromotionOfferWall()
    {
        if (internetOn)
        {
            WWW www = new WWW("http://www.promo-content.example/content/CrossPromotionUnity/Android/offerwall.xml");
            // Resets the shared timer. The interstitial coroutine resets it again in the same
            // frame, because each coroutine runs up to its first yield.
            SetTimer();
            while (!www.isDone && timerExpired == false)
            {
                yield return new WaitForEndOfFrame();
            }
            // A false timerExpired means the download finished within the limit; an error or a
            // timeout leads to the no-data branch.
            if (www.error == null && www.isDone && timerExpired == false)
            {
                workAsset = www.text;

                XmlDocument xml = new XmlDocument();
                // With a null resolver, no external entities or DTDs are fetched while parsing.
                xml.XmlResolver = null;

                xml.LoadXml(workAsset);

                XmlNodeList appNodes = xml.SelectNodes("/xml/app");

                // Each app that is added moves splash progress by this share: with four app nodes
                // step is 0.25, so if one is skipped progress rises by 0.75.
                float step = 1f / appNodes.Count;

                foreach (XmlNode node in appNodes)
                {
                    // Entries whose link contains this app's applicationID are left out, so the
                    // app never lists itself.
                    if (!node.SelectSingleNode("link").InnerText.Contains(GlobalVariables.applicationID))
                    {
                        GameOfferWall AppForPromotion = new GameOfferWall();

                        AppForPromotion.appName = node.SelectSingleNode("name").InnerText;
                        AppForPromotion.appLink = node.SelectSingleNode("link").InnerText;

                        string putanja = "http://www.promo-content.example/content/CrossPromotionUnity/Android/icons/" + node.SelectSingleNode("icon").InnerText + ".png";
                        Debug.Log(putanja);

                        WWW iconTex = new WWW(System.Uri.EscapeUriString(putanja));

                        // The icon download has no timeout; the coroutine waits here until it
                        // finishes.
                        yield return iconTex;

                        AppForPromotion.appIcon = iconTex.texture;
                        
                        if (!SplashScene.splashLoadingFinished)
                        {
                            SplashScene.myProgress += step;
                        }

                        ListGamesOfferWall.Add(AppForPromotion);
                    }
                }

                offerwallInitialized = true;
                hasData = true;
            }
            else
            {
                offerwallInitialized = true;
                hasData = false;
            }
        }
        else
        {
            hasData = false;
            offerwallInitialized = true;
        }

        // The coroutine that finishes second sees the other's flag and marks the splash ready.
        if (interstitialInitialized)
        {
            SplashScene.crosspromotionReady = true;
            Debug.Log("CROSS PROMOTION READY!");
        }
    }

    IEnumerator GetDataForCrossPromotionInterstitial()
    {
        if (internetOn)
        {
            WWW www = new WWW("http://www.promo-content.example/content/CrossPromotionUnity/Android/interstitial.xml");
            SetTimer();
            while (!www.isDone && timerExpired == false)
            {
                yield return new WaitForEndOfFrame();
            }
            if (www.error == null && www.isDone && timerExpired == false)
            {
                workAsset = www.text;

                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;

                xml.LoadXml(workAsset);

                // Expects one appStart node and one appExit node under the root.
                XmlNode appStartNode = xml.SelectSingleNode("xml/appStart");
                XmlNode appExitNode = xml.SelectSingleNode("xml/appExit");

                // If either entry links to this app, the whole pair is dropped and no interstitial
                // data is kept.
                if (appStartNode.SelectSingleNode("link").InnerText.Contains(GlobalVariables.applicationID))
                {
                    hasDataInterstitial = false;
                    interstitialInitialized = true;
                }
                else if (appExitNode.SelectSingleNode("link").InnerText.Contains(GlobalVariables.applicationID))
                {
                    hasDataInterstitial = false;
                    interstitialInitialized = true;
                }
                else
                {
                    GameInterstitial appStartInterstitial = new GameInterstitial();
                    appStartInterstitial.appLink = appStartNode.SelectSingleNode("link").InnerText;
                    string putanjaStartInterstitial = "http://www.promo-content.example/content/CrossPromotionUnity/Android/interstitial/Portrait/" + appStartNode.SelectSingleNode("interstitial").InnerText + ".png";

                    WWW interstitialTexStart = new WWW(System.Uri.EscapeUriString(putanjaStartInterstitial));

                    yield return interstitialTexStart;

                    appStartInterstitial.appInterstitial = interstitialTexStart.texture;


                    GameInterstitial appExitInterstitial = new GameInterstitial();
                    appExitInterstitial.appLink = appExitNode.SelectSingleNode("link").InnerText;

                    string putanjaExitInterstitial = "http://www.promo-content.example/content/CrossPromotionUnity/Android/interstitial/Portrait/" + appExitNode.SelectSingleNode("interstitial").InnerText + ".png";

                    WWW interstitialTexExit = new WWW(System.Uri.EscapeUriString(putanjaExitInterstitial));

                    yield return interstitialTexExit;

                    appExitInterstitial.appInterstitial = interstitialTexExit.texture;

                    // The order matters: InitializeStartInterstitial reads index 0 and
                    // InitializeExitInterstitial reads index 1.
                    ListGamesInterstitial.Add(appStartInterstitial);
                    ListGamesInterstitial.Add(appExitInterstitial);

                    interstitialInitialized = true;
                    hasDataInterstitial = true;
                }
            }
            else
            {
                hasDataInterstitial = false;
                interstitialInitialized = true;
            }
        }
        else
        {
            hasDataInterstitial = false;
            interstitialInitialized = true;
        }

        if (offerwallInitialized)
        {
            SplashScene.crosspromotionReady = true;
            Debug.Log("CROSS PROMOTION READY!");
        }
    }

    /// <summary>
    /// obj must contain the offer-wall popup, and its ScrollView needs at least one child per list
    /// entry; each such child holds a RawImage at child 1, a Text at child 2 and an OfferWallLink
    /// on itself.
    /// </summary>
    public void InitializeOfferWall(Transform obj)
    {
        if (hasData)
        {
            for (int a = 0; a < ListGamesOfferWall.Count; a++)
            {
                Debug.Log("Ima " + obj.Find("PopUps/PopUpCrossPromotionOfferWall/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView").transform.GetChild(a).GetChild(1).name);
                obj.Find("PopUps/PopUpCrossPromotionOfferWall/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView").transform.GetChild(a).GetChild(1).GetComponent<RawImage>().texture = ListGamesOfferWall[a].appIcon;
                obj.Find("PopUps/PopUpCrossPromotionOfferWall/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView").transform.GetChild(a).GetChild(2).GetComponent<Text>().text = ListGamesOfferWall[a].appName;
                obj.Find("PopUps/PopUpCrossPromotionOfferWall/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView").transform.GetChild(a).GetComponent<OfferWallLink>().appLink = ListGamesOfferWall[a].appLink;
            }
        }
    }


    public void InitializeStartInterstitial()
    {
        if (hasDataInterstitial)
        {
            // Any count other than two falls back to the texture and link set on InterstitialLink.
            if (ListGamesInterstitial.Count == 2)
            {
                GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<RawImage>().texture = ListGamesInterstitial[0].appInterstitial;
                GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink>().appLink = ListGamesInterstitial[0].appLink;
            }
            else
            {
                GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<RawImage>().texture = GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink>().startInterstitial;
                GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink>().appLink = GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink>().startInterstitialLink;
            }
        }
    }

    /// <summary>
    /// Works like the start version, but uses index 1 and the exit fallbacks.
    /// </summary>
    public void InitializeExitInterstitial()
    {
        if (hasDataInterstitial)
        {
            if (ListGamesInterstitial.Count == 2)
            {
                GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<RawImage>().texture = ListGamesInterstitial[1].appInterstitial;
                GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink>().appLink = ListGamesInterstitial[1].appLink;
            }
            else
            {
                GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<RawImage>().texture = GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink>().exitInterstitial;
                GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink>().appLink = GameObject.Find("Canvas").transform.Find("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink>().exitInterstitialLink;
            }
        }
    }

}
