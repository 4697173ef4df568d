/*
 * Drives a single Audience Network native ad panel. LoadAd builds a new ad, wires its callbacks
 * and requests it, then schedules itself again every 15 seconds until CancelLoading stops the
 * loop. When the ad loads, its texts are filled in and child 0, the ad panel, is shown. On
 * failure, HideNativeAd hides child 0 and, in dual mode, shows child 1 filled with default sprites
 * and text. OnGUI keeps copying the downloaded sprites into the UI, because the image coroutines
 * finish after the load callback. The static showAnyAd flag is shared by every instance.
 */
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;
using ZenvirixCrossPromo;
using System;
using System.Collections;

[RequireComponent(typeof(CanvasRenderer))]
[RequireComponent(typeof(RectTransform))]
public class FacebookNativeAd : MonoBehaviour
{
    /// <summary>
    /// Current ad, replaced and disposed on each reload and disposed in OnDestroy.
    /// </summary>
    private NativeAd nativeAd;
    public string placementID;

    [Header("Text:")]
    public Text title;

    [Header("Images:")]
    public bool hasCoverImage;
    public Image coverImage;
    public Image iconImage;

    [Header("Buttons:")]
    public Text callToAction;
    public Button callToActionButton;

    /// <summary>
    /// Fallback content written into the UI by HideNativeAd when dualAd is set.
    /// </summary>
    [Header("")]
    public Sprite dualAdDefaultIcon;
    public Sprite dualAdDefaultCover;
    public string dualAdDefaultTitle;
    public AdChoices adChoices;
    public bool dualAd;
    public bool isVisible;


    public bool loadOnAwake;
    public static bool showMainScreen = true;
    public static bool showCategories = true;
    public static bool showMyDiary = true;
    public static bool showSelfieDiary = true;
    public static bool showDreamDiary = true;
    public static bool showFriendshipDiary = true;
    public static bool showLoveCalculator = true;
    public static bool showZodiacMatch = true;
    /// <summary>
    /// Static, so CancelLoading on one panel also blocks the load callbacks of every other panel
    /// until some panel calls LoadAd again.
    /// </summary>
    public static bool showAnyAd = true;


    void Awake()
    {
        Debug.Log("Native ad ready to load.");

        if(loadOnAwake)
        {
            LoadAd();
        }
    }

    /// <summary>
    /// Runs on every GUI event and assigns each sprite once the image coroutines started in
    /// NativeAdDidLoad have filled it in.
    /// </summary>
    void OnGUI()
    {
        if (hasCoverImage && this.nativeAd != null && this.nativeAd.CoverImage != null)
        {
            coverImage.sprite = nativeAd.CoverImage;
        }
        if (this.nativeAd != null && this.nativeAd.IconImage != null)
        {
            iconImage.sprite = nativeAd.IconImage;
        }
        if (this.nativeAd != null && this.nativeAd.AdChoicesImage != null)
        {
            adChoices.SetNativeAd(this.nativeAd);
        }
    }

    void OnDestroy()
    {
        if (nativeAd)
        {
            nativeAd.Dispose();
        }
        Debug.Log("NativeAdTest was destroyed!");
    }

    public void LoadAd()
    {
        // Re-arms the shared flag, because a previous CancelLoading may have cleared it.
        showAnyAd = true;
        if(GlobalVariables.removeAdsBought)
        {
            return;
        }

        Debug.Log("NATIVE PLACEMENT POPUP: " + GlobalVariables.nativeAdPlacementPopup);

        // An empty placement id means no placement is configured, so nothing is requested.
        if (GlobalVariables.nativeAdPlacementPopup.Equals(string.Empty))
        {
            return;
        }

        // The callbacks below capture this local. Each one keeps referring to the ad it was
        // created with, even after a later reload replaces the field and disposes that ad.
        NativeAd nativeAd = new NativeAd(GlobalVariables.nativeAdPlacementPopup);
        if (this.nativeAd)
        {
            this.nativeAd.Dispose();
        }
        this.nativeAd = nativeAd;

        this.nativeAd.RegisterGameObjectForImpression(gameObject, new[] { callToActionButton });

        // Fills the UI only when showAnyAd is still set and the object is active, since
        // StartCoroutine needs an active object.
        this.nativeAd.NativeAdDidLoad = delegate ()
        {
            if (showAnyAd)
            {
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(nativeAd.LoadIconImage(nativeAd.IconImageURL));
                    StartCoroutine(nativeAd.LoadCoverImage(nativeAd.CoverImageURL));
                    StartCoroutine(nativeAd.LoadAdChoicesImage(nativeAd.AdChoicesImageURL));
                    this.title.text = nativeAd.Title;
                    this.callToAction.text = nativeAd.CallToAction;
                    ShowNativeAd();
                }
            }
        };
        this.nativeAd.NativeAdDidFailWithError = delegate (string error)
        {
            Debug.Log("Native ad failed to load with error: " + error);
            HideNativeAd();
        };
        this.nativeAd.NativeAdWillLogImpression = delegate ()
        {
            Debug.Log("Native ad logged impression.");
        };
        this.nativeAd.NativeAdDidClick = delegate ()
        {
            Debug.Log("Native ad clicked.");
        };

        if(!GlobalVariables.removeAdsBought)
        {
            this.nativeAd.LoadAd();
            // Each call schedules the next one, so a fresh ad is requested roughly every 15
            // seconds until CancelInvoke in CancelLoading.
            Invoke("LoadAd", 15f);
        }

    }

    public void CancelLoading()
    {
        showAnyAd = false;
        CancelInvoke("LoadAd");
        // Stopping by name only works because LoadAdWithDelay starts the coroutine by the same
        // string.
        StopCoroutine("LoadAdWithDelayCoroutine");
    }

    public void ShowNativeAd()
    {
        if (!GlobalVariables.removeAdsBought)
        {
            this.transform.GetChild(0).gameObject.SetActive(true);

            // In dual mode child 1 holds the fallback, so it is hidden while the real ad shows.
            if (dualAd)
                this.transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    public void HideNativeAd()
    {
        if (!GlobalVariables.removeAdsBought)
        {
            if (dualAd)
            {
                // Nulling the ad's sprites stops OnGUI from writing them back over the default
                // sprites set below.
                if (this.nativeAd != null && this.nativeAd.IconImage != null)
                {
                    nativeAd.IconImage = null;
                }
                if (this.nativeAd != null && this.nativeAd.CoverImage != null)
                {
                    nativeAd.CoverImage = null;
                }
                this.iconImage.sprite = dualAdDefaultIcon;
                if(coverImage != null)
                    this.coverImage.sprite = dualAdDefaultCover;
                this.title.text = dualAdDefaultTitle;
                this.callToAction.text = "Install";
                this.transform.GetChild(1).gameObject.SetActive(true);
            }

            this.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void LoadAdWithDelay(float delay)
    {
        if (!GlobalVariables.removeAdsBought)
        {
            // Started by name so that CancelLoading can stop it.
            StartCoroutine("LoadAdWithDelayCoroutine", delay);
        }
    }

    private IEnumerator LoadAdWithDelayCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        LoadAd();
    }

    public void GoToMarket()
    {
    }

    private void OnDisable()
    {
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// Stops loading, hides both panels and then deactivates the whole object.
    /// </summary>
    public void RemoveAdCompletly()
    {
        CancelLoading();
        this.transform.GetChild(0).gameObject.SetActive(false);

        if (dualAd)
            this.transform.GetChild(1).gameObject.SetActive(false);

        this.gameObject.SetActive(false);
    }

    public void CancelAndDisable()
    {
        CancelLoading();

        if(this.transform.GetChild(0).gameObject.activeSelf)
            this.transform.GetChild(0).gameObject.SetActive(false);
    }
}
