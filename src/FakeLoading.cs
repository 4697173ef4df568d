/*
 * Runs a persistent loading overlay, child 0, that appears when the app is paused and hides itself
 * on a timer. The lazy singleton finds the one instance, and Awake keeps it across scene loads.
 * The sceneLoaded hook puts the overlay one unit in front of the new main camera on z.
 * SetShowFakeLoading turns the pause behaviour on and resets the hide timer.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenvirixCrossPromo;
using System;

public class FakeLoading : MonoBehaviour
{
    /// <summary>
    /// Seconds the overlay stays up after a pause.
    /// </summary>
    public static int fakeLoadingRemovalTimer = 8;

    private static FakeLoading instance;

    public static bool showFakeLoading = false;

    public static FakeLoading Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(FakeLoading)) as FakeLoading;
            }

            return instance;
        }
    }

    void OnEnable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelLoaded;
    }

    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelLoaded;
    }


    /// <summary>
    /// If the overlay is not at camera z + 1, both child panels move there. Only z changes; they
    /// take the x and y of the first panel.
    /// </summary>
    void OnLevelLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if (transform.GetChild(0).GetChild(0).position.z != Camera.main.transform.position.z + 1)
        {
            Transform _fakeLoadingParent = transform.GetChild(0).GetChild(0);
            float x = transform.GetChild(0).GetChild(0).position.x;
            float y = transform.GetChild(0).GetChild(0).position.y;
            float z = Camera.main.transform.position.z;

            Vector3 _initialPos = new Vector3(x, y, z + 1.0f);

            transform.GetChild(0).GetChild(1).position = _initialPos;
            _fakeLoadingParent.position = _initialPos;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void DisableFakeLoadingPopup()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        ZenvirixCMS.Instance.CMSLoadingHidden();
    }


    /// <summary>
    /// Called with true when pausing. The timer restarts so repeated pauses don't stack hide calls.
    /// </summary>
    void OnApplicationPause(bool status)
    {
        if (status && showFakeLoading)
        {
            CancelInvoke("DisableFakeLoadingPopup");
            transform.GetChild(0).gameObject.SetActive(true);
            Invoke("DisableFakeLoadingPopup", fakeLoadingRemovalTimer);
            ZenvirixCMS.Instance.CMSLoadingStarted();
        }
    }

    public void ActivateFakeLoading(bool status)
    {
        transform.GetChild(0).gameObject.SetActive(status);
    }

    /// <summary>
    /// message gives the seconds until hiding, parsed with the invariant culture, so "2.5" hides
    /// the overlay after 2.5 seconds. An empty message hides it at once. It has an effect only
    /// while the overlay is visible.
    /// </summary>
    public void SetShowFakeLoading(string message)
    {
        if (!showFakeLoading)
        {
            showFakeLoading = true;
        }
        if (transform.GetChild(0).gameObject.activeSelf)//IF ACTIVE SET TIMER BY REQUEST
        {
            CancelInvoke("DisableFakeLoadingPopup");
            if (message.Equals(string.Empty))
            {
                DisableFakeLoadingPopup();
            }
            else
            {
                Invoke("DisableFakeLoadingPopup", float.Parse(message, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
