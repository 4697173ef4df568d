/*
 * Holds the interstitial popup's link and fallback art; GetApp opens whichever appLink
 * CrossPromotion last assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class InterstitialLink : MonoBehaviour
{
    public string appLink;
    public Texture startInterstitial;
    public Texture exitInterstitial;

    public string startInterstitialLink;
    public string exitInterstitialLink;

    public void GetApp()
    {
        Application.OpenURL(appLink);
    }
}
