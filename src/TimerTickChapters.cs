using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wait before a chapter unlocks. The wait is kept in PlayerPrefs with the moment it was saved,
/// so the time spent away, in the background or closed, counts as in TimerTick. When it ends the
/// chapter unlocks as StoryManager.EndChapter unlocks one without a wait.
/// </summary>
public class TimerTickChapters : MonoBehaviour
{
    /// <summary>
    /// Chapter number to the seconds it waits before it unlocks.
    /// </summary>
    public Dictionary<int, int> totalTimesInSeconds = new Dictionary<int, int>();

    private int chapterToUnlock;
    private int remainingTimeInSeconds;

    private static TimerTickChapters instance;

    public static TimerTickChapters Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(TimerTickChapters)) as TimerTickChapters;
            }

            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        ContinueSavedWait();
    }

    public void AddTime(int seconds, int chapter)
    {
        StopCoroutine("Ticking");
        chapterToUnlock = chapter;
        remainingTimeInSeconds = seconds;
        SaveWait();
        NotificationsManager.SetNotification(remainingTimeInSeconds, NotificationsManager.chapterUnlockedNotif, NotificationsManager.chapterUnlockedNotifID);
        StartCoroutine("Ticking");
    }

    /// <summary>
    /// The reward of the rewarded video: the wait is shorter by GlobalVariables.speedUpTimeInSeconds.
    /// </summary>
    public void SpeedUpUnlock()
    {
        if (chapterToUnlock == 0)
        {
            return;
        }
        remainingTimeInSeconds -= GlobalVariables.speedUpTimeInSeconds;
        if (remainingTimeInSeconds > 0)
        {
            SaveWait();
            NotificationsManager.SetNotification(remainingTimeInSeconds, NotificationsManager.chapterUnlockedNotif, NotificationsManager.chapterUnlockedNotifID);
        }
        else
        {
            StopCoroutine("Ticking");
            UnlockChapter();
        }
    }

    IEnumerator Ticking()
    {
        while (remainingTimeInSeconds > 0)
        {
            yield return new WaitForSeconds(1.0f);
            remainingTimeInSeconds--;
        }
        UnlockChapter();
    }

    void UnlockChapter()
    {
        Debug.Log("CHAPTER UNLOCKED: " + chapterToUnlock);
        GlobalVariables.lastUnlockedChapter = chapterToUnlock;
        PlayerPrefs.SetInt("LastUnlockedChapter", GlobalVariables.lastUnlockedChapter);
        MainScene.animateChapterUnlock = true;
        PlayerPrefs.SetInt("MustAnimateChapterUnlock", 1);
        PlayerPrefs.DeleteKey("ChapterToUnlock");
        PlayerPrefs.DeleteKey("ChapterUnlockRemainingTime");
        PlayerPrefs.DeleteKey("ChapterUnlockSavedAt");
        PlayerPrefs.Save();
        NotificationsManager.CancelNottificationWithID(NotificationsManager.chapterUnlockedNotifID);
        chapterToUnlock = 0;
    }

    void SaveWait()
    {
        PlayerPrefs.SetInt("ChapterToUnlock", chapterToUnlock);
        PlayerPrefs.SetInt("ChapterUnlockRemainingTime", remainingTimeInSeconds);
        PlayerPrefs.SetString("ChapterUnlockSavedAt", DateTime.Now.Ticks.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Takes the time away off the saved wait, and unlocks or ticks on. The notification that
    /// NotificationsManager cancels at start is scheduled again for what is left.
    /// </summary>
    void ContinueSavedWait()
    {
        if (!PlayerPrefs.HasKey("ChapterToUnlock"))
        {
            return;
        }
        StopCoroutine("Ticking");
        chapterToUnlock = PlayerPrefs.GetInt("ChapterToUnlock");
        TimeSpan timeAway = DateTime.Now - new DateTime(long.Parse(PlayerPrefs.GetString("ChapterUnlockSavedAt")));
        remainingTimeInSeconds = PlayerPrefs.GetInt("ChapterUnlockRemainingTime") - (int)timeAway.TotalSeconds;
        if (remainingTimeInSeconds > 0)
        {
            SaveWait();
            NotificationsManager.SetNotification(remainingTimeInSeconds, NotificationsManager.chapterUnlockedNotif, NotificationsManager.chapterUnlockedNotifID);
            StartCoroutine("Ticking");
        }
        else
        {
            UnlockChapter();
        }
    }

    void OnApplicationPause(bool status)
    {
        if (chapterToUnlock == 0)
        {
            return;
        }
        if (status)
        {
            SaveWait();
        }
        else
        {
            ContinueSavedWait();
        }
    }

    void OnApplicationQuit()
    {
        if (chapterToUnlock != 0)
        {
            SaveWait();
        }
    }
}
