/*
 * Logs the parent's name whenever this object enters or leaves the visible area.
 */
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;
using ZenvirixCrossPromo;

public class FacebookNativeAdChapterVisibility : MonoBehaviour
{
	
	void OnBecameVisible()
    {
        Debug.Log("NJANJA " + transform.parent.name);
    }

    void OnBecameInvisible()
    {
        Debug.Log("NEMA NJANJA " + transform.parent.name);
    }
}
