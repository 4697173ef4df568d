/*
 * Holds app-wide settings and progress in static fields, and provides an object that fills some of
 * them from PlayerPrefs. Awake keeps the object across scene loads and sets the remove-ads flag.
 * Start then restores chapter progress and the player's custom name, but only for keys that exist,
 * so missing keys leave the defaults below. Other public methods turn off logging, split an
 * ad-placement message and set a test flag.
 */
using UnityEngine;
using System;

public class GlobalVariables : MonoBehaviour
{
	public static int lastUnlockedChapter = 1;
	public static int lastCompletedChapter = 0;
	public static int numberOfChaptersInAPK = 2;
	public static int numberOfChaptersDownloaded = 0;

	public static int currentChapterSelected = -1;
	public static bool characterTypeIsAnima2D = false;

	public static int speedUpTimeInSeconds = 120;
	public static bool pingPongCharacterPositions = true;
	public static bool thumbsForClothesAndHair = false;
	public static bool showFullMessageOnClick = false;
	public static bool naratorHasNoCharacter = true;
	public static bool enableComingSoonChapter = true;
	public static bool holdClickToAnswer = false;
	public static bool lastChapter = true;

	public static string sceneToLoad = string.Empty;
	public static bool removeAdsBought = false;
	public static bool allowBannerShowing = true;
	public static bool reduceComponents = true; // For low end devices
	public static float realBannerHeight = 0; // banner can have real (measured) height only if MREC/Banner is initialized for showing and all loaded.

	public static bool hasMonet = false;
	public static bool hasIAPS = false;
	public static string priceRemoveAds;

	public static string nativeAdPlacementPopup = string.Empty;
	public static string nativeAdPlacementChapter = string.Empty;

	public static bool setupCharacterNameInGameplay = false;

	public static string applicationID = "com.LoveStory.HighSchool.For.Teenage.Girls";

	public static bool _TestMode = false;

	void Awake () 
	{		
		DontDestroyOnLoad (this.gameObject);	

		// Only whether the key exists matters here; its stored value is never read.
		if(PlayerPrefs.HasKey("RADSForever"))
			removeAdsBought = true;
		else
			removeAdsBought = false;
	}

	void Start () 
	{	
		// On a fresh install none of these keys exist, so chapter 1 stays unlocked and 0 stays
		// completed.
		if(PlayerPrefs.HasKey("LastUnlockedChapter"))
			lastUnlockedChapter = PlayerPrefs.GetInt ("LastUnlockedChapter");

		if(PlayerPrefs.HasKey("LastCompletedChapter"))
			lastCompletedChapter = PlayerPrefs.GetInt ("LastCompletedChapter");

		if(PlayerPrefs.HasKey("CustomPlayerName"))
			StoryManager.mainActorCustomName = PlayerPrefs.GetString ("CustomPlayerName");
	}

	public void DisableLog()
	{
		Debug.logger.logEnabled = false;
	}

	public void IninitializeNativeAd(string message)
	{			
		// The message holds two placements joined by '#': "a#b" sets the popup placement to "a"
		// and the chapter placement to "b".
		if(!message.Equals(string.Empty))
		{
			nativeAdPlacementPopup = message.Split('#')[0];
			nativeAdPlacementChapter = message.Split('#')[1];			
		}
	}

	public void EnableTestMode()
	{
		_TestMode = true;
		Debug.Log("SETOVAN TEST MODE");
	}
}
