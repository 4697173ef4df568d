/*
 * Cycles the main menu's cross-promotion button image on a fixed period. It uses the downloaded
 * offer-wall icons when CrossPromotion has data, and the serialized listOfIcons otherwise.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OfferWallIconChanger : MonoBehaviour
{

    private RawImage iconHolder;

    public Texture[] listOfIcons;
    private int currentIconNumber = 0;

    public float timePeriodOfChange = 3f;

    // Use this for initialization
    void Start()
    {
        iconHolder = GameObject.Find("Canvas/Menus/MainMenu/ButtonsHolder/AnimationHolder/ButtonCrossPromotion").GetComponent<RawImage>();

        // The source is chosen once, in Start, so data that arrives later does not switch the
        // coroutine.
        if (CrossPromotion.internetOn && CrossPromotion.hasData)
        {
            StartCoroutine("ChangeIconOnline");
        }
        else
        {
            StartCoroutine("ChangeIconOffline");
        }
    }

    IEnumerator ChangeIconOnline()
    {
        iconHolder.texture = CrossPromotion.ListGamesOfferWall[currentIconNumber].appIcon;

        // The index wraps to 0 after the last entry: with three icons the button shows 0, 1, 2, 0,
        // changing every timePeriodOfChange seconds.
        if (currentIconNumber < CrossPromotion.ListGamesOfferWall.Count - 1)
        {
            currentIconNumber++;
        }
        else
        {
            currentIconNumber = 0;
        }

        yield return new WaitForSeconds(timePeriodOfChange);
        // After the wait, each pass starts a fresh copy of itself by name instead of looping.
        StartCoroutine("ChangeIconOnline");
    }

    IEnumerator ChangeIconOffline()
    {
        iconHolder.texture = listOfIcons[currentIconNumber];

        if (currentIconNumber < listOfIcons.Length - 1)
        {
            currentIconNumber++;
        }
        else
        {
            currentIconNumber = 0;
        }

        yield return new WaitForSeconds(timePeriodOfChange);
        StartCoroutine("ChangeIconOffline");
    }

}
