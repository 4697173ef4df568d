using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StartInterstitialIntro : MonoBehaviour 
{  
	public Image progressBar;
	public Image blackBg;

	public static float normalStep;
	public static float speedupStep;
	public static float step;
	public static float timeout = 8f;
	private bool stopTimer;

	private bool speedUp;
	private bool interstitialCalled;

	private static StartInterstitialIntro instance;

	public static StartInterstitialIntro Instance
	{
		get
		{
			if(instance == null)
				instance = FindObjectOfType(typeof(StartInterstitialIntro)) as StartInterstitialIntro;
			return instance;
		}
	}

	void Start()
	{
		speedupStep = 0.017f;
		StartCoroutine("StartProgressBar");
	}

	IEnumerator StartProgressBar()
	{
		yield return new WaitForSeconds(0.2f);

		float currentTime = Time.time;

		while ((Time.time - currentTime <= timeout) && (stopTimer == false))
		{
			if (!speedUp)
			{
				// Fill follows elapsed time, so 4 of the 8 timeout seconds gives 0.5. After
				// SpeedUp, step holds speedupStep instead and is added each frame.
				step = (Time.time - currentTime) / timeout; // Determining how much the progress bar should move with every frame, thus that it is progressing duration long
				progressBar.fillAmount = step;
			}
			else 
			{
				progressBar.fillAmount += step;
			}

			// Image clamps fillAmount to 1, so sped-up adding reaches exactly 1 and ends the loop
			// before the timeout.
			if(progressBar.fillAmount == 1)
				stopTimer = true;
			
			yield return null; // wait one frame and then go the next iteration of the loop
		}

		// The loop can also end on timeout with the bar short of full.
		progressBar.fillAmount = 1;

		HandleStartInterstitial();
	}

	public void SpeedUp()
	{
		speedUp = true;
		step = speedupStep;
	}

	void HandleStartInterstitial()
	{
		if(ZenvirixCMS.Instance.adLoaded)
		{
			// Tells OnApplicationPause that the ad was shown here, so adLoaded stays as it is.
			interstitialCalled = true;
			blackBg.enabled = true;
			ZenvirixCMS.Instance.ShowStartInterstitial(ZenvirixCMS.START_INTERSTITIAL_ID);
		}
		else
		{
			ZenvirixCMS.Instance.CMSLoadingHidden();
			EnableFakeLoadingAndLoadSplash();
		}
	}

	public void EnableFakeLoadingAndLoadSplash()
	{
		FakeLoading.showFakeLoading = true;
		ZenvirixCMS.Instance.AppStartFinished();
		ZenvirixCMS.Instance.CMSLoadingHidden();
		Application.LoadLevel("_Splash");		
	}

	// Getting out from ad in background on the Start start interstitial
	void OnApplicationPause(bool status)
	{
		if(status == false)
		{
			// On resume before the ad was shown here, clearing adLoaded sends
			// HandleStartInterstitial to the splash path.
			if(ZenvirixCMS.Instance.adLoaded && interstitialCalled == false)
				ZenvirixCMS.Instance.adLoaded = false; // In case that second ad is served on startInterstitial then at least be sure not to display it again after timeout in case it is loaded.
		}
	}
}
