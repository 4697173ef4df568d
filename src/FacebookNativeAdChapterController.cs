/*
 * Builds the native ad slots for a chapter list. Awake resets the static flags and allocates one
 * array entry per configured position. It instantiates one prefab per position, unless ads were
 * removed or no chapter placement exists. It also starts a 2.5 second timeout.
 * PlaceNativeAdInChapter later reparents those objects into the chapter list at their sibling
 * indices. If the timeout runs out while singleAdLoaded is still false, the controller sets
 * cannotLoadNativeAd and moves the scene on.
 */
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;
using ZenvirixCrossPromo;
using System;
using System.Collections;
using System.Collections.Generic;

public class FacebookNativeAdChapterController : MonoBehaviour
{
    private NativeAd[] nativeAd;
    public GameObject nativeAdPrefab;

    /// <summary>
    /// One-based chapter positions; their count also sets how many ad objects are created.
    /// </summary>
    public List<int> positionsForNativeAd;//THIS IS THE POSTION OF WHERE THE COMPONENT WILL BE PLACED AFTER THE COLO INSTANTIATED

    [HideInInspector]
    public List<GameObject> nativeAdObjects;//these are native ads instantiate

    private string[] adChoiceLink;

    public static bool singleAdLoaded = false;

    private bool singleAdPlaced = false;

    /// <summary>
    /// Static flag, cleared in Awake and set when no positions are configured or the timeout
    /// expires.
    /// </summary>
    public static bool cannotLoadNativeAd = false;

    public static bool preloadAd = false;

    /// <summary>
    /// Seconds of frame time that TimeoutCheck counts down.
    /// </summary>
    private float nativeAdTimeoutLimit = 2.5f;

    private GameObject tempSingleNativeAd = null;

    private bool enteredDidLoadOnce = false;

    void Awake()
    {
        cannotLoadNativeAd = false;
        singleAdLoaded = false;

        // With no positions there is nothing to place, so ads are marked as unloadable at once.
        if(positionsForNativeAd.Count == 0)
        {
            cannotLoadNativeAd = true;
        }

        nativeAdObjects = new List<GameObject>();
        nativeAd = new NativeAd[positionsForNativeAd.Count];
        adChoiceLink = new string[positionsForNativeAd.Count];

        TryToLoadAds();
        StartCoroutine("TimeoutCheck");
        Debug.Log("OVO U AWAKE JE OK");
    }

    void OnDestroy()
    {
        for(int i = 0;i < nativeAd.Length;i++)
        {
            if (nativeAd[i])
            {
                nativeAd[i].Dispose();
            }
        }
        
        Debug.Log("NativeAdTest was destroyed!");
    }

    /// <summary>
    /// Subtracts Time.deltaTime each frame, so the 2.5 seconds pass in game time. The loop ends
    /// early once singleAdLoaded becomes true.
    /// </summary>
    IEnumerator TimeoutCheck()
    {
        while(nativeAdTimeoutLimit > 0.0f && !singleAdLoaded)
        {
            nativeAdTimeoutLimit -= Time.deltaTime;
            yield return null;
        }

        // Acts only on a true timeout, not on a successful load.
        if(nativeAdTimeoutLimit <= 0.0f && !singleAdLoaded)
        {
            Debug.Log("ULETEO OVDE NE MOZE NATIVE AD VISE NIKAKO!!!!!!");
            cannotLoadNativeAd = true;
            if(tempSingleNativeAd != null)
            {
                tempSingleNativeAd.SetActive(false);
            }
            MainScene.Instance.TransitionDepartingAfterChapter();
        }
    }

    void TryToLoadAds()
    {
        if (GlobalVariables.removeAdsBought)
        {
            return;
        }

        Debug.Log("NATIVE PLACEMENT CHAPTER: " + GlobalVariables.nativeAdPlacementChapter);

        if (GlobalVariables.nativeAdPlacementChapter.Equals(string.Empty))
        {
            return;
        }

        // Only the GameObjects are created here; no ad is requested.
        for (int i = 0; i < positionsForNativeAd.Count;i++)
        {
            GameObject tempNativeAdObject = Instantiate(nativeAdPrefab);
            nativeAdObjects.Add(tempNativeAdObject);
        }

    }

    void LoadAdWithDelay()
    {
        Debug.Log("POZVANA REKLAMA");
        nativeAd[0].LoadAd();
    }

    public void OpenLink(int index)
    {
        Application.OpenURL(adChoiceLink[index]);
    }

    public void PlaceNativeAdInChapter(Transform parentObject)
    {
        for (int i = 0; i < nativeAdObjects.Count; i++)
        {
            nativeAdObjects[i].transform.SetParent(parentObject);
            nativeAdObjects[i].transform.localScale = Vector3.one;
            nativeAdObjects[i].transform.localPosition = Vector3.zero;

            // The highest allowed sibling index is the child count minus 2, or minus 3 when a
            // coming-soon chapter is present. The count already includes the ad objects reparented
            // so far. Example: 12 children and no coming-soon chapter give a maximum of 10.
            int correctMaxChapterValue = parentObject.childCount - 2;

            if (GlobalVariables.enableComingSoonChapter)
            {
                correctMaxChapterValue = parentObject.childCount - 3;
            }

            Debug.Log("parent object child count: " + parentObject.childCount + ", last completed chapter: " + GlobalVariables.lastCompletedChapter + ", max value: " + correctMaxChapterValue);

            if (positionsForNativeAd.Count == 1)
            {
                // A single ad follows the last completed chapter, clamped into 1..max. With a
                // maximum of 10, chapter 0 gives index 1 and chapter 15 gives index 10.
                nativeAdObjects[i].transform.SetSiblingIndex(Mathf.Clamp(GlobalVariables.lastCompletedChapter, 1, correctMaxChapterValue));
            }
            else
            {
                // Positions are one-based, so position 3 becomes sibling index 2.
                nativeAdObjects[i].transform.SetSiblingIndex(positionsForNativeAd[i] - 1);
            }

            singleAdPlaced = true;

            Debug.Log("POSTAVLJEN NATIVE AD U CHAPTERU na index: " + nativeAdObjects[i].transform.GetSiblingIndex());

        }
    }

}
