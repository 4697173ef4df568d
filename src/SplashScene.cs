using UnityEngine;

/// <summary>
/// The splash scene. CrossPromotion reports its progress and readiness through the statics, and the
/// splash starts its data fetch on the persistent CrossPromotion, so the fetch outlives the scene.
/// </summary>
public class SplashScene : MonoBehaviour
{
    public static bool crosspromotionReady = false;
    public static bool splashLoadingFinished = false;
    public static float myProgress = 0f;

    void Start()
    {
        CrossPromotion.Instance.StartCoroutine(CrossPromotion.Instance.checkInternetConnection());
    }
}
