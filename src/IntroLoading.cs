using UnityEngine;
using UnityEngine.UI;
using ZenvirixCrossPromo;

public class IntroLoading : MonoBehaviour
{
    /// <summary>
    /// Needs a scene named _Splash in the build settings.
    /// </summary>
    public void LoadSpashScreen()
    {
        Application.LoadLevel("_Splash");
    }
}
