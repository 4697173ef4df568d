/*
 * Rotating banner that shows one app at a time from three parallel serialized arrays.
 * ShowZenvirixBanner activates the first child and starts the rotation, and HideZenvirixBanner
 * stops it and deactivates that child.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ZenvirixBanner : MonoBehaviour {

    private RawImage iconHolder;

    private Text appNameText;

    public Texture[] listOfIcons;

    public string[] listOfAppNames;
    public string[] listOfAppLinks;

    private int currentAppNumber = 0;

    public float timePeriodOfChange = 15f;

    private string appLink;

    private bool visible = false;

    void Awake()
    {
        transform.name = "ZenvirixBanner";
        iconHolder = GameObject.Find("ZenvirixBanner/AnimationHolder/Icon").GetComponent<RawImage>();
        appNameText = GameObject.Find("ZenvirixBanner/AnimationHolder/Text").GetComponent<Text>();
    }

    void Start()
    {
        // visible is never set to true, so Start always shows the banner.
        if (visible)
        {
            HideZenvirixBanner();
        }
        else
        {
            ShowZenvirixBanner();
        }
    }

    IEnumerator RefreshBanner()
    {
        iconHolder.texture = listOfIcons[currentAppNumber];
        appNameText.text = listOfAppNames[currentAppNumber];
        appLink = listOfAppLinks[currentAppNumber];

        // Wraps by the length of listOfIcons, so the name and link arrays need at least that many
        // entries.
        if (currentAppNumber < listOfIcons.Length - 1)
        {
            currentAppNumber++;
            Debug.Log(("Changed " + currentAppNumber));
        }
        else
        {
            currentAppNumber = 0;
        }
        yield return new WaitForSeconds(timePeriodOfChange);
        // Restarted by name so that StopCoroutine("RefreshBanner") can stop it.
        StartCoroutine("RefreshBanner");
    }

    public void BannerClicked()
    {
        // currentAppNumber has already advanced, so this logs the next index, while appLink is
        // still the app on screen.
        Debug.Log("BannerClicked " + currentAppNumber);
        Application.OpenURL(appLink);
    }

    public void ShowZenvirixBanner()
    {
        transform.GetChild(0).gameObject.SetActive(true);

        StartCoroutine("RefreshBanner");
    }

    public void HideZenvirixBanner()
    {
        StopCoroutine("RefreshBanner");
        transform.GetChild(0).gameObject.SetActive(false);
    }
}
