/*
 * Holds one AudioSource per game sound and plays or stops each through its own method, gated by
 * the static musicOn and soundOn flags, where only 1 means enabled. Start restores both flags from
 * PlayerPrefs and keeps the object alive across scene loads. Other code reaches it through the
 * lazily found Instance. The mute methods act on child objects instead of the named fields and
 * leave the flags untouched.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour {
	/// <summary>
	/// Static, so every scene and caller shares one value; any number other than 1 silences the
	/// matching Play methods.
	/// </summary>
	public static int musicOn=1;
	public static int soundOn=1;
	public static bool forceTurnOff;
	
	/// <summary>
	/// Each source is assigned in the Inspector; a Play method does nothing when its source has no
	/// clip.
	/// </summary>
	public AudioSource buttonClick;
	public AudioSource gameMusic;
	public AudioSource lockedChapterClicked;
	
	public AudioSource smsSound;
	public AudioSource phoneDialing;
	public AudioSource phoneRinging;
	
	public AudioSource successSound;
	public AudioSource failSound;
	
	public AudioSource transitionSound;
	public AudioSource clockTicking;
	
	public AudioSource openChapter;
	public AudioSource openPopup;
	public AudioSource closePopup;
	
	public AudioSource takeSelfie;

    private static SoundManager instance;

    public static SoundManager Instance
    {
        get
        {
            // Found on first use and cached; this returns null if no SoundManager exists in the
            // loaded scenes.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            }

            return instance;
        }
    }

	// Use this for initialization
	void Start ()
    {
        DontDestroyOnLoad(gameObject);

        // Only the SoundOn key is checked, though both keys are read; without it both flags keep
        // their default of 1.
        if (PlayerPrefs.HasKey("SoundOn"))
        {
            musicOn = PlayerPrefs.GetInt("MusicOn");
            soundOn = PlayerPrefs.GetInt("SoundOn");
        }

        // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on while the app runs.
        Screen.sleepTimeout = -1;
	}
    
    public void Play_ButtonClick ()
    {
        if (buttonClick.clip != null && soundOn == 1)
        {
            buttonClick.Play();
        }
    }

    public void Play_GameMusic ()
    {
        if (gameMusic.clip != null && musicOn == 1)
        {
            gameMusic.Play();
        }
    }

    public void Stop_GameMusic()
    {
        // The stop is also gated by musicOn, so with music off a track that is already playing is
        // not stopped here.
        if (gameMusic.clip != null && musicOn == 1)
        {
            gameMusic.Stop();
        }
    }

    public void Play_LockedChapterClick()
    {
        if (lockedChapterClicked.clip != null && soundOn == 1)
        {
            lockedChapterClicked.Play();
        }
    }

    public void Play_SmsSound ()
    {
        if (smsSound.clip != null && soundOn == 1)
        {
            smsSound.Play();
        }
    }
    
    public void Play_PhoneDialing ()
    {
        if (phoneDialing.clip != null && soundOn == 1)
        {
            phoneDialing.Play();
        }
    }

    public void Play_PhoneRinging()
    {
        if (phoneRinging.clip != null && soundOn == 1)
        {
            phoneRinging.Play();
        }
    }
    
    public void Play_SuccessSound ()
    {
        if (successSound.clip != null && soundOn == 1)
        {
            successSound.Play();
        }
    }
    
    public void Play_FailSound ()
    {
        if (failSound.clip != null && soundOn == 1)
        {
            failSound.Play();
        }
    }
    
    public void Play_TransitionSound ()
    {
        if (transitionSound.clip != null && soundOn == 1)
        {
            transitionSound.Play();
        }
    }
    
    public void Play_ClockTicking ()
    {
        if (clockTicking.clip != null && soundOn == 1)
        {
            clockTicking.Play();
        }
    }

    public void Play_OpenChapter()
    {
        if (openChapter.clip != null && soundOn == 1)
        {
            openChapter.Play();
        }
    }

    public void Play_OpenPopup()
    {
        if (openPopup.clip != null && soundOn == 1)
        {
            openPopup.Play();
        }
    }

    public void Play_ClosePopup()
    {
        if (closePopup.clip != null && soundOn == 1)
        {
            closePopup.Play();
        }
    }
    
    public void Play_TakeSelfie ()
    {
        if (takeSelfie.clip != null && soundOn == 1)
        {
            takeSelfie.Play();
        }
    }
    
    public void CheckAndStopSounds()
    {
        // Stops the clock and phone sources only if they are playing and sound is on; all other
        // sources are left as they are.
        if (clockTicking.clip != null && soundOn == 1 && clockTicking.isPlaying)
        {
            clockTicking.Stop();
        }
        
        if (phoneDialing.clip != null && soundOn == 1 && phoneDialing.isPlaying)
        {
            phoneDialing.Stop();
        }

        if (phoneRinging.clip != null && soundOn == 1 && phoneRinging.isPlaying)
        {
            phoneRinging.Stop();
        }
    }

    /// <summary>
    /// Lowers the volume by time each frame until it reaches zero, then stops the source and
    /// restores its volume. The time value is a per-frame step, so from volume 1 with time 0.25 it
    /// takes four frames.
    /// </summary>
    IEnumerator FadeOut(AudioSource sound, float time)
    {
        float originalVolume = sound.volume;

        while (sound.volume != 0f)
        {
            sound.volume = Mathf.MoveTowards(sound.volume, 0f, time);
            yield return null;
        }

        sound.Stop();
        sound.volume = originalVolume;
    }

    public void MuteAllSounds()
    {
        // Walks direct children only and sets mute, which silences playback without stopping it;
        // the musicOn and soundOn flags are not changed.
        foreach (Transform child in transform)
        {
            child.GetComponent<AudioSource>().mute = true;
        }
    }

    public void UnmuteAllSounds()
    {
        foreach (Transform child in transform)
        {
            child.GetComponent<AudioSource>().mute = false;
        }
    }
}
