using UnityEngine;

/// <summary>
/// The Loading scene between a chapter and the scene asked for in GlobalVariables.sceneToLoad. It
/// asks for the home interstitial; ZenvirixCMS.InterstitialStatus loads that scene when the ad has
/// finished or can't play.
/// </summary>
public class LoadingScene : MonoBehaviour
{
    void Start()
    {
        ZenvirixCMS.Instance.ShowInterstitial(ZenvirixCMS.INTERSTITIAL_HOME_ID);
    }
}
