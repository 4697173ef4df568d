/*
 * Stores one offer-wall entry's link, set by CrossPromotion.InitializeOfferWall, and opens it on
 * GetApp.
 */
using UnityEngine;

public class OfferWallLink : MonoBehaviour
{
    [SerializeField]
    public string appLink;

    public void GetApp()
    {
        Application.OpenURL(appLink);
    }
}
