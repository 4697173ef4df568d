/*
 * Connects the game to a native Android layer that handles ads, server values and permissions.
 * Outgoing requests go through the public methods, each of which takes the current activity from
 * UnityPlayer and invokes a Java method of the same name with string arguments. Replies come back
 * as Unity messages to this GameObject, and most of them pack fields into one string joined by
 * '#'. The reply handlers update static flags in this class and in GlobalVariables, show the ad
 * that was just reported ready, load scenes, or notify other singletons such as MainScene,
 * BackgroundHandler, FakeLoading and StartInterstitialIntro. Because of this, a "Ready" reply
 * usually leads straight into a matching Show call.
 */
using UnityEngine;



public class ZenvirixCMS : MonoBehaviour {
	/// <summary>
	/// Both fields hold IDs as decimal text for GetValueFromServerByButton. They are null until
	/// SetOptionIDByButton and SetFieldIDByButton have each run once.
	/// </summary>
	private string optionID; // ** Ne diraj ove dve promenljive *1
	private string fieldID;  // **

	public static bool CMSinitialized=false;
	private static ZenvirixCMS instance;

	/// <summary>
	/// BannerStatus sets this on the first "Ready". While it stays true, later "Ready" messages are
	/// skipped, so the banner is not shown twice.
	/// </summary>
	public static bool bannerReady = false;
	public static bool startInterstitialShown = false;
	public static bool startInterstitialReady = false;

	/// <summary>
	/// These IDs are sent to native code as decimal text, for example 4 becomes "4". They come back
	/// after the '#' in status replies, as in "Ready#4".
	/// </summary>
	public const int BANNER_ID = 1;
	public const int START_INTERSTITIAL_ID = 2;
	public const int EXIT_INTERSTITIAL_ID = 3;
	public const int WATCH_VIDEO_CHAPTER_UNLOCK_ID = 4;
	public const int WATCH_VIDEO_ADD_VALUE_ID = 5;
	public const int WATCH_VIDEO_CHOICE_ID = 6;
	public const int INTERSTITIAL_END_MINI_GAME_ID = 7;
	public const int INTERSTITIAL_HOME_ID = 8;
	public const int INTERSTITIAL_CHAPTER_OFFSET = 8;

	/// <summary>
	/// Finds the component lazily in the loaded scenes and caches it. Awake does not set the cache.
	/// Returns null while no ZenvirixCMS exists.
	/// </summary>
	public static ZenvirixCMS Instance
	{
		get 
		{
			if (instance == null) {
				instance = FindObjectOfType (typeof(ZenvirixCMS)) as ZenvirixCMS;
			}
			
			return instance;
		}
	}

	void Awake () 
	{
		// Native messages are addressed to a GameObject by name, so the object is renamed to
		// "ZenvirixCMS". Renaming the class or this object stops every callback below from
		// arriving.
		gameObject.name = GetType().Name;
		// Keeps the object, and therefore the name that native messages target, alive through the
		// Application.LoadLevel calls in InterstitialStatus.
		DontDestroyOnLoad( gameObject );
	}

	public static bool cameraGranted=true;

	void Start () {
	}

	/// <summary>
	/// Only logs. It expects "true" or "false" and treats any other text as a malformed message.
	/// </summary>
	void OnCMSReady(string msg)
	{
		switch (msg) 
		{
			case "true":
				Debug.Log("CMS je inicijalizovan :)");
				break;
			case "false":
				Debug.Log("Doslo je do greske, CMS jos uvek nije inicijalizovan!");
				break;
			default:
				Debug.Log("GRESKA. Lose prosledjena poruka f-ji OnCMSReady");
				break;
		}
	}

	void ShowMessage(string msg)
	{
		Debug.Log("showMessage " + msg);
	}

	/// <summary>
	/// Expects "value#optionID#fieldID", for example "x#10#83". With fewer than two '#' separators,
	/// the pieces indexing throws IndexOutOfRangeException. Only option 10 with field 83 is
	/// recognised, and it is only logged.
	/// </summary>
	void ReturnedValueFromServer(string msg)
	{
		// parse the received string
		string [] pieces = msg.Split('#');	

		string readValue = pieces [0];
		string optionID_onReturning= pieces [1];
		string fieldID_onReturning = pieces [2];

		switch (optionID_onReturning) 
		{
			case "10": // value is from our own Common file (option id 10)
				switch(fieldID_onReturning)
				{
					case "83": // richmedia host
						Debug.Log("Procitana vrednost sa servera je: "+readValue + " , za optionID: "+optionID_onReturning + " , za fieldID: "+fieldID_onReturning);
						break;
					default:
						Debug.Log ("GRESKA. Lose prosledjena field_ID f-ji ReturnedValueFromServer iz Native dela");
						break;
				}
				break;
			default:
				Debug.Log("GRESKA. Lose prosledjena option_ID f-ji ReturnedValueFromServer iz Native dela");
				break;
		}
	}

	/// <summary>
	/// Handles the banner readiness reply. "Ready" takes effect only the first time: it shows
	/// banner BANNER_ID unless removeAdsBought is set or allowBannerShowing is false, and it sets
	/// reduceComponents either way.
	/// </summary>
	void BannerStatus(string message)
	{
		switch (message)
		{
			case "Ready":
				if(!bannerReady){
					Debug.Log("BANNER READY");
							bannerReady=true;
							if((GlobalVariables.removeAdsBought==false) && (GlobalVariables.allowBannerShowing == true))
							{
								ShowBanner(BANNER_ID);
							}
							GlobalVariables.reduceComponents=true;
				}
				break;
			// reduceComponents ends up as the inverse of removeAdsBought. For example, when
			// removeAdsBought is false, reduceComponents becomes true.
			case "NotReady":
				if(GlobalVariables.removeAdsBought==false)
					GlobalVariables.reduceComponents=true;
				else
					GlobalVariables.reduceComponents=false;
				Debug.Log("BANNER UNAVAILABLE");
				break;
			default:
				Debug.Log("GRESKA. Lose prosledjena poruka f-ji BannerStatus");
				break;
		}
	}

	/// <summary>
	/// Does nothing while scene index 0 is loaded. Elsewhere it shows BANNER_ID only when ads are
	/// not removed and banner showing is allowed. The string argument is ignored.
	/// </summary>
	void BannerAvailable(string empty)
	{
		if(Application.loadedLevel!=0) // razara mi default u unity-u, pa da ne trcim uvek za tim
		{
			if(GlobalVariables.removeAdsBought==false)
			{
				Debug.Log("AVAJILABL DOBAAAR");
				if(GlobalVariables.allowBannerShowing == true)
				{
					ShowBanner(BANNER_ID);
				}
			}
		}
	}

	/// <summary>
	/// Mirror of BannerAvailable: outside scene index 0, and only when ads are not removed, it asks
	/// native code to hide the banner.
	/// </summary>
	void BannerUnavailable(string empty)
	{
		if(Application.loadedLevel != 0) // razara mi u unity-u .getbehavior, on hvata netacnu neku poruku, pa da se ne trcim uvek za tim
		{
			if(GlobalVariables.removeAdsBought==false)
			{
				Debug.Log ("---- UNAVAJILABL DOBAAAR");
				HideBanner();
			}
		}
	}

	// ovo ide sa android dela
	public void BannerShowned(string msg)
	{
		// Height arrives as text with a dot for decimals, for example "50" or "50.5", whatever the
		// device's culture; other text throws.
		GlobalVariables.realBannerHeight = float.Parse (msg, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Expects "status#id", for example "Reward#4". The id must be numeric, or int.Parse throws
	/// FormatException. A "Ready" reply immediately calls ShowVideoReward with the same ID, so
	/// IsVideoRewardAvailable(4) followed by "Ready#4" plays the video straight away.
	/// </summary>
	void VideoRewardStatus(string fullMessage)
	{
		string [] pieces = fullMessage.Split('#');	
		
		string message = pieces [0];
		string idOfRewardedAd=pieces[1];


		switch (int.Parse(idOfRewardedAd)) 
		{
		// Only this ID acts on the outcome. "NotReady" opens the unavailable popup and "Reward"
		// calls TimerTickChapters.SpeedUpUnlock. IDs 5 and 6 only play on "Ready" and log their
		// other statuses.
		case WATCH_VIDEO_CHAPTER_UNLOCK_ID:
			switch(message)
			{
			case "Ready":
				Debug.Log("VIDEO IS READY ID " + idOfRewardedAd);
				ShowVideoReward(WATCH_VIDEO_CHAPTER_UNLOCK_ID);
				break;
			case "NotReady":
				Debug.Log("VIDEO IS NOT READY ID " + idOfRewardedAd);
				MainScene.Instance.VideoNotAvailablePopup();
				break;
			case "Started":
				Debug.Log("VIDEO AD STARTED");
				break;
			case "Ended":
				Debug.Log("VIDEO AD ENDED");
				break;
			case "Reward":
				Debug.Log ("CE DOBIJES REWARD");
				TimerTickChapters.Instance.SpeedUpUnlock();
				break;
			default:
				Debug.Log("Losa poruka prosledjena VideoADAlert-u za ID: " + idOfRewardedAd);
				break;
			}
			break;
		case WATCH_VIDEO_ADD_VALUE_ID:
			switch(message)
			{
			case "Ready":
				Debug.Log("VIDEO IS READY ID " + idOfRewardedAd);
				ShowVideoReward(WATCH_VIDEO_ADD_VALUE_ID);
				break;
			case "NotReady":
				Debug.Log("VIDEO IS NOT READY ID " + idOfRewardedAd);
				break;
			case "Started":
				Debug.Log("VIDEO AD STARTED");
				break;
			case "Ended":
				Debug.Log("VIDEO AD ENDED");
				break;
			case "Reward":
				Debug.Log ("CE DOBIJES REWARD");
				break;
			default:
				Debug.Log("Losa poruka prosledjena VideoADAlert-u za ID: " + idOfRewardedAd);
				break;
			}
			break;
		case WATCH_VIDEO_CHOICE_ID:
			switch(message)
			{
			case "Ready":
				Debug.Log("VIDEO IS READY ID " + idOfRewardedAd);
				ShowVideoReward(WATCH_VIDEO_CHOICE_ID);
				break;
			case "NotReady":
				Debug.Log("VIDEO IS NOT READY ID " + idOfRewardedAd);
				break;
			case "Started":
				Debug.Log("VIDEO AD STARTED");
				break;
			case "Ended":
				Debug.Log("VIDEO AD ENDED");
				break;
			case "Reward":
				Debug.Log ("CE DOBIJES REWARD");
				break;
			default:
				Debug.Log("Losa poruka prosledjena VideoADAlert-u za ID: " + idOfRewardedAd);
				break;
			}
			break;
		default:
			Debug.Log("Lose prosledjen ID "+ idOfRewardedAd + " VideoADAlert-u");
			break;
		}
	}
	
	/// <summary>
	/// Splits "status#id" and only logs the result. It needs at least one '#', or indexing
	/// pieces[1] throws.
	/// </summary>
	void ADstatus(string fullMessage)
	{
		string [] pieces = fullMessage.Split('#');	
		
		string message = pieces [0];
		string adID=pieces[1];
		
		switch (message)
		{
			case "Ready":
				Debug.Log("Reklama sa ID: " + adID + " je spremna");
				break;
			case "NotReady":
				Debug.Log("Reklama sa ID: " + adID + " nije spremna");
				break;
			default:
				Debug.Log("GRESKA. Lose prosledjena poruka f-ji ADstatus");
				break;
		}
	}
	
	/// <summary>
	/// Expects "status#id" with a numeric id. "Ready" does nothing in either branch, so the game
	/// waits for "Finished".
	/// </summary>
	void InterstitialStatus(string fullMessage)
	{
		string [] pieces = fullMessage.Split('#');	
		
		string message = pieces [0];
		string interstitialID=pieces[1];

		int parsedInterstitialID =  int.Parse(interstitialID);
		// Any ID above INTERSTITIAL_HOME_ID is folded into -1 so that one branch covers all of
		// them. For example, "Finished#12" becomes -1 and calls
		// BackgroundHandler.InterstitialFinished. IDs 1 to 7 match no case, so only the "real id"
		// line is logged.
		if (parsedInterstitialID > INTERSTITIAL_HOME_ID) {
			parsedInterstitialID = -1;		
		}

		Debug.Log ("real id: " + parsedInterstitialID);

		switch (parsedInterstitialID)
		{
		case INTERSTITIAL_HOME_ID:
			switch(message)
			{
			case "Ready":
				break;
			// "NotReady" and "Finished" both load GlobalVariables.sceneToLoad, so navigation
			// continues whether or not the ad was shown.
			case "NotReady":
				Application.LoadLevel(GlobalVariables.sceneToLoad);
				break;
			case "Finished":
				Application.LoadLevel(GlobalVariables.sceneToLoad);
				break;
			default:
				Debug.Log("GRESKA. Lose prosledjena poruka f-ji InterstitialStatus");
				break;
			}
			break;
		case -1:
			switch(message)
			{
			case "Ready":
				break;
			case "NotReady":
				Debug.Log("CHAPTER INSTERSTITIAL NOT READY");
				BackgroundHandler.Instance.InterstitialFinished();
				break;
			case "Finished":
				Debug.Log("CHAPTER INSTERSTITIAL FINISHED");
				BackgroundHandler.Instance.InterstitialFinished();
				break;
			default:
				Debug.Log("GRESKA. Lose prosledjena poruka f-ji InterstitialStatus");
				break;
			}	
			break;
		}
	}
	
	/// <summary>
	/// On "Ready" it shows the ad with the same numeric ID that was reported. The ID must parse as
	/// an int.
	/// </summary>
	void StickeeStatus(string fullMessage)
	{
		string [] pieces = fullMessage.Split('#');	
		
		string message = pieces [0];
		string stickeeID=pieces[1];
		
		switch (message)
		{
			case "Ready":
				Debug.Log("StickeeAd sa ID-jem: " + stickeeID+ " je dostupan");
				ShowStickeeAds(int.Parse(stickeeID));
				break;
			case "NotReady":
				Debug.Log("StickeeAd sa ID-jem: " + stickeeID + " nije dostupan");
				break;
			default:
				Debug.Log("GRESKA. Lose prosledjena poruka f-ji InterstitialStatus");
				break;
		}
	}
	
	void CurrentTime(string date)
	{
		Debug.Log ("Trenutno vreme na serveru je: " + date);
	}



// ISPOD SU POZIVI ZA NATIVE ANDROID

	public void IsBannerAvailable( int ID)
	{
		// Every outgoing bridge method uses this pattern: take UnityPlayer.currentActivity, call a
		// Java method by name, and pass ints as decimal strings. Any exception is caught and only
		// logged, so the caller gets no return value and no error. Results arrive later through
		// the message handlers above.
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("IsBannerAvailable", new object[]{ID.ToString()});								
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android! upravo ovde");
		}
	}
	
	public void ShowBanner(int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("ShowBanner", new object[]{ID.ToString()});
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void HideBanner()
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("HideBanner");
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}

	public void IsInterstitialAvailable( int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("IsInterstitialAvailable", new object[]{ID.ToString()});
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void ShowInterstitial(int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("ShowInterstitial", new object[]{ID.ToString()});
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void ShowStartInterstitial( int ID)
	{
		// The flag is set before the native call and does not depend on whether that call
		// succeeds.
		startInterstitialShown = true;
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("ShowStartInterstitial", new object[]{ID.ToString()});
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void ShowExitInterstitial( int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("ShowExitInterstitial", new object[]{ID.ToString()});
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void IsVideoRewardAvailable( int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("IsVideoRewardAvailable", new object[]{ID.ToString()});
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void ShowVideoReward(int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("ShowVideoReward", new object[]{ID.ToString()});
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void ShowStickeeAds(int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("ShowStickeeAds", new object[]{ID.ToString()});
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void HideStickeeAds(int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("HideStickeeAds", new object[]{ID.ToString()});
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void IsStickeeAdsAvailable( int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){

					jo.Call("IsStickeeAdsAvailable", new object[]{ID.ToString()});
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
		
	/// <summary>
	/// The reply is expected through CurrentTime, which only logs it.
	/// </summary>
	public void GetCurrentTimeFromServer()
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("GetCurrentTimeFromServer");
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void GetValueFromServer(int serverOptionID, int serverFieldID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					// The Java method name starts with a lowercase "g", unlike the other calls.
					// Option and field IDs go out as text, and ReturnedValueFromServer handles
					// "value#option#field" replies.
					jo.Call("getValueFromServer", new object[]{serverOptionID.ToString(),serverFieldID.ToString()});
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	
	// poziva se iz Unity UI , In-Editor, da bi se zadali ti podaci
	public void GetValueFromServerByButton()
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					// Uses the IDs stored by the two setters below. If either setter has not run,
					// the field is null, calling ToString throws, and the catch only logs it.
					jo.Call("getValueFromServer", new object[]{optionID.ToString(),fieldID.ToString()});
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	/// <summary>
	/// Stores the option ID as text, for example 10 becomes "10", for the button-driven request.
	/// </summary>
	public void SetOptionIDByButton(int option_ID)
	{
		optionID = option_ID.ToString ();
	}
	
	public void SetFieldIDByButton(int field_ID)
	{
		fieldID = field_ID.ToString ();
	}	
	
	/// <summary>
	/// The status reply is handled by ADstatus, which only logs it.
	/// </summary>
	public void IsADreadyForActionForID(int ID)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("IsADreadyForActionForID", new object[]{ID.ToString()});
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}

	/// <summary>
	/// Passes the permission name through unchanged. This one only checks the permission, while
	/// CheckAndRequestPermission below may also prompt the user.
	/// </summary>
	public void CheckForPermission(string permission)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("CheckPermission", new object[]{permission});
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}
	
	public void CheckAndRequestPermission(string permission)
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("CheckAndRequestPermission", new object[]{permission});
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}


	/// <summary>
	/// This call and CMSLoadingHidden take no arguments. They only signal native code, and no reply
	/// handler is wired to them here.
	/// </summary>
	public void CMSLoadingStarted()
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("CMSLoadingStarted");
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}

	public void CMSLoadingHidden()
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("CMSLoadingHidden");
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}

	// ovo se zove sa android dela, treba ovde da se kaci na objekat koji treba da se ugasi
	public void HideFakeLoadingCallback(string message)
	{
        // Forwards the native message unchanged to FakeLoading.SetShowFakeLoading, which must
        // already have an Instance in the scene.
        FakeLoading.Instance.SetShowFakeLoading(message);
	}

	public void SetStartInterstitialAvailability(string message)
	{
		// Any positive integer marks the start interstitial as ready; "0" or a negative value
		// clears it. Non-numeric text throws FormatException.
		if(int.Parse(message) > 0)
		{
			startInterstitialReady=true;
			Debug.Log("START INTERSTITIAL ID JE: " + START_INTERSTITIAL_ID);
		}
		else
		{
			startInterstitialReady=false;
			Debug.Log("START INTERSTITIAL ID Nema promena");
		}
	}

	public void StartInterstitialBeforeSplashFinished()
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){     
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("StartInterstitialBeforeSplashFinished");
				}                    
			}            
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}

	/// <summary>
	/// Set only by HandleOnAdLoaded, so it stays false when the load fails.
	/// </summary>
	public bool adLoaded=false;

	/// <summary>
	/// A load and a failed load both call StartInterstitialIntro.SpeedUp, so the intro moves on
	/// either way. Only a successful load records adLoaded.
	/// </summary>
	public void HandleOnAdLoaded(string message)
	{
		adLoaded = true;
		StartInterstitialIntro.Instance.SpeedUp();
	}

	public void HandleOnAdFailedToLoad(string message)
	{
		StartInterstitialIntro.Instance.SpeedUp();
	}

	/// <summary>
	/// When the ad closes, the intro switches to fake loading and loads the splash scene.
	/// StartInterstitialIntro.Instance must exist at that moment.
	/// </summary>
	public void HandleOnAdClosed(string message)
	{
		StartInterstitialIntro.Instance.EnableFakeLoadingAndLoadSplash();		
	}

	/// <summary>
	/// Takes no arguments and only notifies native code. No reply handler for it appears in this
	/// class.
	/// </summary>
	public void AppStartFinished()
	{
		try
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")){
					
					jo.Call("AppStartFinished");
				}
			}
		}
		catch
		{
			Debug.Log("Error Contacting Android!");
		}
	}

}
