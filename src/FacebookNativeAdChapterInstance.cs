/*
 * Handles one native ad slot inside the chapter list and reloads its ad each time the slot comes
 * into view. CheckAndLoadAd clears the old content, disposes the previous ad and requests a new
 * one for the chapter placement. AdLoaded then shows child 0, the ad panel, and hides child 1, the
 * placeholder. A load error or leaving the view swaps back to child 1. OnGUI copies the downloaded
 * sprites into the images once they arrive.
 */
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;
using ZenvirixCrossPromo;

public class FacebookNativeAdChapterInstance : MonoBehaviour
{
    private NativeAd nativeAd;

    public bool hasCoverImage;
    public Image coverImage;
    public Image iconImage;

    private bool nativeAdAlreadyLoaded = false;

    public AdChoices adChoices;

    /// <summary>
    /// True while a loaded ad is showing; it blocks repeat loads until the slot becomes invisible
    /// again.
    /// </summary>
    private bool adLoaded_canShow = false;


    void Awake()
    {
    }

    /// <summary>
    /// Takes over an ad created elsewhere; OnDestroy and the next CheckAndLoadAd dispose it.
    /// </summary>
    public void InitializeNativeAd(NativeAd newNativeAd)
    {
        this.nativeAd = newNativeAd;
    }

    void OnDestroy()
    {
        if (nativeAd)
        {
            nativeAd.Dispose();
        }
    }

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

    /// <summary>
    /// Does nothing while an ad is showing. Otherwise it resets the slot and starts a fresh
    /// request, so each visible period shows a new ad.
    /// </summary>
    public void CheckAndLoadAd()
    {
        if (!adLoaded_canShow)
        {

            nativeAdAlreadyLoaded = true;

            Debug.Log("A OVDE ONDA UDJE DEFINITIVNO");
            // Removes any NativeAdHandler so only this component controls the slot.
            if (this.GetComponent<NativeAdHandler>() != null)
            {
                Destroy(this.GetComponent<NativeAdHandler>());
            }

            if (coverImage != null)
                coverImage.sprite = null;

            if (iconImage != null)
                iconImage.sprite = null;

            this.transform.GetChild(0).Find("Button/Title").GetComponent<Text>().text = string.Empty;
            this.transform.GetChild(0).Find("Button/InstallText").GetComponent<Text>().text = string.Empty;

            adChoices.ResetNativeAd();

            // Dispose before replacing, or the previous ad would no longer be reachable.
            if (nativeAd)
            {
                nativeAd.Dispose();
            }

            nativeAd = new NativeAd(GlobalVariables.nativeAdPlacementChapter);

            nativeAd.RegisterGameObjectForImpression(gameObject, new[] { this.transform.GetChild(0).Find("Button").GetComponent<Button>() });

            nativeAd.NativeAdDidLoad = delegate () {

                Debug.Log("JEBEM TI MATER MALO!");

                // Coroutines can start only on an active object, so a slot disabled before loading
                // stays on the placeholder.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(nativeAd.LoadIconImage(nativeAd.IconImageURL));
                    StartCoroutine(nativeAd.LoadCoverImage(nativeAd.CoverImageURL));
                    StartCoroutine(nativeAd.LoadAdChoicesImage(nativeAd.AdChoicesImageURL));

                    this.transform.GetChild(0).Find("Button/Title").GetComponent<Text>().text = nativeAd.Title;
                    this.transform.GetChild(0).Find("Button/InstallText").GetComponent<Text>().text = nativeAd.CallToAction;


                    AdLoaded();

                    Debug.Log("UCITANA REKALAMA");

                }
            };



            nativeAd.NativeAdDidFailWithError = delegate (string error)
            {
                Debug.Log("Native ad failed to load with error: " + error);
                this.transform.GetChild(1).gameObject.SetActive(true);
                this.transform.GetChild(0).gameObject.SetActive(false);
            };

            nativeAd.NativeAdWillLogImpression = delegate ()
            {
                Debug.Log("Native ad logged impression.");
            };
            nativeAd.NativeAdDidClick = delegate ()
            {
                Debug.Log("Native ad clicked.");
            };

            nativeAd.LoadAd();
            Debug.Log("POZVAO GU");
        }
    }

    public void AdLoaded()
    {
        adLoaded_canShow = true;
        this.transform.GetChild(1).gameObject.SetActive(false);
        this.transform.GetChild(0).gameObject.SetActive(true);
    }

    void OnBecameVisible()
    {
        Debug.Log("SAD SE VIDI " + this.gameObject.name);
        CheckAndLoadAd();
    }

    /// <summary>
    /// Clearing the flag lets the next OnBecameVisible load a new ad; the placeholder shows
    /// meanwhile.
    /// </summary>
    void OnBecameInvisible()
    {
        Debug.Log("SAD SE VEC NE VIDI " + this.gameObject.name);
        adLoaded_canShow = false;
        this.transform.GetChild(1).gameObject.SetActive(true);
        this.transform.GetChild(0).gameObject.SetActive(false);
    }
}
