using UnityEngine;

/// <summary>
/// The chapter selection scene. Its popups open through the MenuManager on the same object. The
/// departing transition's clip ends with CanClickOnChaptersAgain.
/// </summary>
public class MainScene : MonoBehaviour
{
    public static bool animateChapterUnlock = false;

    public bool cantClickOnChapter = true;
    public Animator transitionAnimator;

    private static MainScene instance;

    public static MainScene Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(MainScene)) as MainScene;
            }

            return instance;
        }
    }

    /// <summary>
    /// Uncovers the chapter list after a chapter; a chapter unlocked by it is animated once.
    /// </summary>
    public void TransitionDepartingAfterChapter()
    {
        transitionAnimator.Play("TransitionDeparting", 0, 0);
        if (animateChapterUnlock)
        {
            animateChapterUnlock = false;
            PlayerPrefs.DeleteKey("MustAnimateChapterUnlock");
            PlayerPrefs.Save();
            Debug.Log("Chapter unlocked: " + GlobalVariables.lastUnlockedChapter);
        }
    }

    /// <summary>
    /// The ads on screen go: the banner is hidden and the native ads are removed.
    /// </summary>
    public void RemoveAdsBought()
    {
        ZenvirixCMS.Instance.HideBanner();
        foreach (FacebookNativeAd nativeAd in FindObjectsOfType<FacebookNativeAd>())
        {
            nativeAd.RemoveAdCompletly();
        }
        foreach (FacebookNativeAdChapterController controller in FindObjectsOfType<FacebookNativeAdChapterController>())
        {
            foreach (GameObject nativeAdObject in controller.nativeAdObjects)
            {
                nativeAdObject.SetActive(false);
            }
        }
    }

    public void ShowNoInAppPopup()
    {
        GetComponent<MenuManager>().ShowPopUpMenu("PopUpNoInApp");
    }

    public void VideoNotAvailablePopup()
    {
        GetComponent<MenuManager>().ShowPopUpMenu("PopUpVideoNotAvailable");
    }
}
