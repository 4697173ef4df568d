using UnityEngine;

/// <summary>
/// The selfie screen. Taking the selfie closes it and lets the story go on.
/// </summary>
public class SelfieHandler : MonoBehaviour
{
    public GameObject selfieScreen;

    private static SelfieHandler instance;

    public static SelfieHandler Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SelfieHandler)) as SelfieHandler;
            }

            return instance;
        }
    }

    public void PrepareForSelfieMode()
    {
        selfieScreen.SetActive(true);
    }

    public void TakeSelfie()
    {
        SoundManager.Instance.Play_TakeSelfie();
        selfieScreen.SetActive(false);
        StoryManager.Instance.SelfieDone();
    }
}
