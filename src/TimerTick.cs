/*
 * Runs several countdown timers side by side, each identified by an index into matching arrays of
 * totals, remaining seconds, PlayerPrefs keys, Text labels, coroutine handles and progress values.
 * StartTicking launches a Ticking coroutine per index, which updates the label and an optional
 * progress bar once a second and calls TimerDone at zero. SaveParameters runs on pause and quit,
 * stores each remaining time and a LastDateTR timestamp, and stops the coroutines. Start and
 * resume subtract the time elapsed since that stamp, then either continue or finish each timer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class TimerTick : MonoBehaviour {  
    /// <summary>
    /// Seconds left per index; 0 marks a finished timer, which StopTicking and resume skip.
    /// </summary>
    private int[] remainingTimesInSeconds;
    public int[] totalTimesToWaitInSeconds;

    public string[] playerPrefsNamesForTime;
    public Text[] timerTexts;

    /// <summary>
    /// Kept so StopTicking can hand the same enumerator back to StopCoroutine.
    /// </summary>
    private IEnumerator[] coroutines;

    public bool fillAmountPresent;
    /// <summary>
    /// Progress per index, from 0 at the start to 1 at the end; Awake allocates it only when
    /// fillAmountPresent is set.
    /// </summary>
    [HideInInspector]
    public float[] fillAmounts;

    private static TimerTick instance;

    /// <summary>
    /// Has no hour field, so Ticking prefixes hours separately.
    /// </summary>
    string format = "mm:ss";

    /// <summary>
    /// Build index of the scene that holds the timer UI; lookups of labels and progress bars happen
    /// only while that scene is loaded, and -1 matches no scene.
    /// </summary>
    public static int timerScene = -1;
    
    public static TimerTick Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(TimerTick)) as TimerTick;
            }

            return instance;
        }
    }

    void Awake ()
    {
        if (totalTimesToWaitInSeconds != null)
        {
            coroutines = new IEnumerator[totalTimesToWaitInSeconds.Length];

            if (totalTimesToWaitInSeconds.Length > 0)
            {
                remainingTimesInSeconds = new int[totalTimesToWaitInSeconds.Length];

                // Empty name or text arrays are replaced with arrays of nulls of the right length,
                // so that indexing by timer stays in range.
                if (playerPrefsNamesForTime.Length == 0)
                {
                    playerPrefsNamesForTime = new string[totalTimesToWaitInSeconds.Length];
                }

                if (timerTexts.Length == 0)
                {
                    timerTexts = new Text[totalTimesToWaitInSeconds.Length];
                }
            
                if(fillAmountPresent)
                {
                    fillAmounts = new float[totalTimesToWaitInSeconds.Length];
                }
            }
        }
    }

	// Use this for initialization
	void Start ()
    {
        // With no saved timestamp, nothing is restored and no timer starts here.
        if (PlayerPrefs.HasKey("LastDateTR"))
        {
            for (int i = 0; i < totalTimesToWaitInSeconds.Length; i++)
            {
                int lastRemainingTimeInSeconds = PlayerPrefs.GetInt(playerPrefsNamesForTime[i]);
                Debug.Log (i + ": vrednost last time: " + lastRemainingTimeInSeconds);
                // A saved 0, or a missing key, which reads as 0, means the timer had finished.
                if (lastRemainingTimeInSeconds > 0)
                {
                    DateTime lastDate = DateTime.Parse(PlayerPrefs.GetString("LastDateTR"));
                    // Round-tripping Now through a string gives it the same text resolution as the
                    // saved LastDateTR value.
                    DateTime newDateTime = DateTime.Parse(DateTime.Now.ToString());
                    
                    TimeSpan difference = newDateTime - lastDate;
                    
                    // Example: with a total of 600, a saved value of 400 and 100 seconds since the
                    // stamp, remaining becomes 300 and the timer resumes. If the saved value is
                    // below the elapsed time, the result is zero or negative, and Ticking ends on
                    // its next frame.
                    int timeLapsed = (int)difference.TotalSeconds;
                    timeLapsed = Mathf.Clamp(timeLapsed, 0, totalTimesToWaitInSeconds[i]);
                    
                    lastRemainingTimeInSeconds = Mathf.Clamp(lastRemainingTimeInSeconds, 0, totalTimesToWaitInSeconds[i]);

                    if (timeLapsed >= totalTimesToWaitInSeconds[i])
                    {
                        TimerDone(i);
                    }
                    else
                    {
                        remainingTimesInSeconds[i] = lastRemainingTimeInSeconds - timeLapsed;
                        
                        StartTicking(true, i);
                    }
                }
                else
                {
                    TimerDone(i);
                }
            }
        }
	}
    
    public void InitializeText (int index, Text text)
    {
        timerTexts[index] = text;
    }

    /// <summary>
    /// Only the totals, remaining and coroutine arrays are rebuilt, and remaining starts all zero;
    /// names, texts and fill amounts keep their lengths and must already match times.
    /// </summary>
    public void InitializeTimers(int[] times)
    {
        remainingTimesInSeconds = new int[times.Length];

        totalTimesToWaitInSeconds = new int[times.Length];

        for (int i = 0; i < times.Length; i++)
        {
            totalTimesToWaitInSeconds[i] = times[i];
        }

        coroutines = new IEnumerator[totalTimesToWaitInSeconds.Length];
    }

    /// <summary>
    /// An index of -1 resets every timer to its total; no coroutine is started or stopped.
    /// </summary>
    public void ResetTimers(int index = -1)
    {
        if (index == -1)
        {
            for (int i = 0; i < remainingTimesInSeconds.Length; i++)
            {
                remainingTimesInSeconds[i] = totalTimesToWaitInSeconds[i];
            }
        }
        else {
            remainingTimesInSeconds[index] = totalTimesToWaitInSeconds[index];
        }
    }

    /// <summary>
    /// With continueTicking false the timer restarts from its full total and its fill is cleared;
    /// with true it resumes from the current remaining value. An index of -1 applies this to every
    /// timer.
    /// </summary>
    public void StartTicking (bool continueTicking, int index = -1)
    {
        if (index == -1)
        {
            for (int i = 0; i < totalTimesToWaitInSeconds.Length; i++)
            {
                if (!continueTicking)
                {
                    remainingTimesInSeconds[i] = totalTimesToWaitInSeconds[i];

                    if(fillAmountPresent)
                    {
                        fillAmounts[i] = 0.0f;
                    }
                }

                coroutines[i] = Ticking(i);
                StartCoroutine(coroutines[i]);
            }
        }
        else {
            if (!continueTicking)
            {
                remainingTimesInSeconds[index] = totalTimesToWaitInSeconds[index];

                if(fillAmountPresent)
                {
                    fillAmounts[index] = 0.0f;
                }
            }

            coroutines[index] = Ticking(index);
            StartCoroutine(coroutines[index]);
        }
    }

    public void StartTicking (int remainingTimeInSeconds, Text timer)
    {
        StartCoroutine(Ticking(remainingTimeInSeconds, timer));
    }

    public void StopTicking(int index = -1)
    {
        if (index == -1)
        {
            for (int i = 0; i < coroutines.Length; i++)
            {
                // Timers at 0 are skipped because their coroutine has already run to completion.
                if (remainingTimesInSeconds[i] > 0)
                {
                    StopCoroutine(coroutines[i]);
                }
            }
        }
        else {

            if (remainingTimesInSeconds[index] > 0)
            {
                StopCoroutine(coroutines[index]);
            }
        }
    }
    
    public IEnumerator Ticking(int index)
    {
        if (remainingTimesInSeconds[index] > 0)
        {
            DateTime time = new DateTime();
            // Example: 3725 seconds splits into 1 hour, 2 minutes and 5 seconds and shows as
            // 1:02:05; the parts are then counted down by hand, in step with the remaining count.
            int hours = remainingTimesInSeconds[index] / 3600;
            int minutes = (remainingTimesInSeconds[index] / 60) - hours * 60;
            int seconds = remainingTimesInSeconds[index] % 60;
            string timerString = string.Empty;

            Image progress = null;
            
            // The bar is the ProgressBar child of the label's grandparent; the loop looks it up
            // again if the scene changes later.
            if (fillAmountPresent && Application.loadedLevel == timerScene)
            {   
                progress = timerTexts[index].transform.parent.parent.Find("ProgressBar").GetComponent<Image>();
            }

            while (remainingTimesInSeconds[index] > 0)
            {
                timerString = hours > 0 ? hours + ":" : string.Empty;
                time = new DateTime().Add(new TimeSpan(hours, minutes, seconds));

                if (timerTexts[index] != null)
                {
                    timerTexts[index].text = timerString + time.ToString(format);
                }

                if (fillAmountPresent)
                {
                    // Example: 150 of 600 seconds left gives 1 - 0.25 = 0.75.
                    fillAmounts[index] = 1.0f - ((float)remainingTimesInSeconds[index] / totalTimesToWaitInSeconds[index]);

                    if (Application.loadedLevel == timerScene)
                    {
                        if (progress == null)
                        {
                            progress = timerTexts[index].transform.parent.parent.Find("ProgressBar").GetComponent<Image>();
                        }

                        progress.fillAmount = fillAmounts[index];
                    }
                }
                
                // The label is written before each wait, so the full time shows at once and the
                // last value written is 00:01.
                yield return new WaitForSeconds(1.0f);
                
                seconds--;
                remainingTimesInSeconds[index]--;
                
                // Example: 60 seconds starts as 1 minute and 0 seconds; after one tick the seconds
                // reach -1 and wrap to 59, the minutes drop to 0, and the label shows 00:59.
                if (seconds < 0)
                {
                    seconds = 59;
                    minutes--;
                }
                
                if (minutes < 0)
                {
                    minutes = 59;
                    hours--;
                }
            }

            if (fillAmountPresent && Application.loadedLevel == timerScene)
            {
                progress.fillAmount = 1.0f;
            }
        }
        else
        {
            // A timer already at zero or below still waits one frame before TimerDone.
            yield return null;
        }
        
        TimerDone(index);
    }
    
    public IEnumerator Ticking (int remainingTimeInSeconds, Text timer)
    {
        // Unlike the indexed overload, this one waits before each update, so the label keeps its
        // old text for the first second. It touches no shared arrays, and StopTicking cannot stop
        // it.
        DateTime time = new DateTime();
        int minutes = (remainingTimeInSeconds / 60) % 60;
        int hours = remainingTimeInSeconds / 3600;
        int seconds = remainingTimeInSeconds % 60;
        string timerString = string.Empty;
        
        while (remainingTimeInSeconds > 0)
        {
            yield return new WaitForSeconds(1.0f);
            
            seconds--;
            remainingTimeInSeconds--;
            
            if (seconds < 0)
            {
                seconds = 59;
                minutes--;
            }
            
            if (minutes < 0)
            {
                minutes = 59;
                hours--;
            }
            
            timerString = hours > 0 ? hours + ":" : string.Empty;
            time = new DateTime().Add(new TimeSpan(hours, minutes, seconds));
            
            timer.text = timerString + time.ToString(format);
        }
        
        TimerDone(timer);
    }
    
    private void TimerDone (Text timer)
    {
        // Hides the label's grandparent object.
        timer.transform.parent.parent.gameObject.SetActive(false);
    }

    public void TimerDone(int index)
    {
        Debug.Log("TIMER DONE: " + index);

        remainingTimesInSeconds[index] = 0;

        // The remaining value is zeroed in every scene. The UI swap, which hides the timer group
        // and shows its sibling Text, happens only in the timer scene and never for index 2.
        if (timerScene == Application.loadedLevel && index != 2)
        {
            timerTexts[index].transform.parent.parent.gameObject.SetActive(false);
            timerTexts[index].transform.parent.parent.parent.Find("Text").gameObject.SetActive(true);
        }
    }
    
    public void SaveParameters()
    {
        // Loops over the name array, so that array must not be longer than
        // remainingTimesInSeconds.
        for (int i = 0; i < playerPrefsNamesForTime.Length; i++)
        {
            PlayerPrefs.SetInt(playerPrefsNamesForTime[i], remainingTimesInSeconds[i]);
        }

        PlayerPrefs.SetString("LastDateTR", DateTime.Now.ToString());
        PlayerPrefs.Save();

        // Stopping after the save leaves no countdown running while paused; resume starts new ones
        // from the saved values.
        StopTicking();
    }

    void OnApplicationPause(bool status)
    {
        //status==true then APPLICATION IS ON PAUSE
        if (status)
        {
            SaveParameters();
        }
        else
        {
            // Resume recomputes only the timers still above 0. It takes the remaining value saved
            // in PlayerPrefs, not the one in memory, and subtracts the time since the pause stamp.
            for (int i = 0; i < remainingTimesInSeconds.Length; i++)
            {
                if (remainingTimesInSeconds[i] > 0)
                {
                    DateTime lastDate = DateTime.Parse(PlayerPrefs.GetString("LastDateTR"));
                    DateTime newDateTime = DateTime.Parse(DateTime.Now.ToString());

                    TimeSpan difference = newDateTime - lastDate;

                    int timeLapsed = (int)difference.TotalSeconds;
                    
                    timeLapsed = Mathf.Clamp(timeLapsed, 0, totalTimesToWaitInSeconds[i]);

                    if (timeLapsed >= totalTimesToWaitInSeconds[i])
                    {
                        TimerDone(i);
                    }
                    else
                    {
                        int remainingTime = PlayerPrefs.GetInt(playerPrefsNamesForTime[i]);

                        remainingTime = Mathf.Clamp(remainingTime, 0, totalTimesToWaitInSeconds[i]);
                        
                        remainingTimesInSeconds[i] = remainingTime - timeLapsed;

                        StartTicking(true, i);
                    }
                }
            }
        }
   }
    
   void OnApplicationQuit()
   {
        SaveParameters();
    }
}
