using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The splash scene. CrossPromotion reports its progress and readiness through the statics, and the
/// splash starts its data fetch on the persistent CrossPromotion, so the fetch outlives the scene.
/// The bar follows the progress; when the fetch started here is ready, the chapter list loads.
/// </summary>
public class SplashScene : MonoBehaviour
{
    public static bool crosspromotionReady = false;
    public static bool splashLoadingFinished = false;
    public static float myProgress = 0f;

    public Image progressBar;

    void Start()
    {
        // CrossPromotion.Awake reports ready before any fetch: the splash waits for its own.
        crosspromotionReady = false;
        splashLoadingFinished = false;
        myProgress = 0f;
        CrossPromotion.Instance.StartCoroutine(CrossPromotion.Instance.checkInternetConnection());
    }

    void Update()
    {
        progressBar.fillAmount = myProgress;
        if (crosspromotionReady && !splashLoadingFinished)
        {
            splashLoadingFinished = true;
            Application.LoadLevel("MainScene");
        }
    }
}
