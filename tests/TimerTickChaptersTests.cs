/*
 * Checks the timed unlock of the next chapter against the game, using a fake Android bridge and a
 * driven clock. Finishing a chapter starts a wait and sends a notice with the remaining seconds.
 * When the wait runs out, the chapter unlocks and the notice is cancelled. The time away across a
 * pause or a restart is measured from a saved timestamp. Rewarded videos shorten the wait.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TimerTickChaptersTests : GameTest
{
    /// <summary>
    /// A sent notice carries the remaining seconds, the message and the id 1001, and a cancel names
    /// only that id, so Sent + 5 + Notice reads "SendNotification:5,New chapter has been
    /// unlocked!,1001".
    /// </summary>
    const string Sent = "SendNotification:", Notice = ",New chapter has been unlocked!,1001", Cancelled = "CancelNotification:1001";

    static string[] Notifications => AndroidNative.Calls.Where(c => c.Method.EndsWith("Notification"))
        .Select(c => c.Method + ":" + string.Join(",", c.Args)).ToArray();

    /// <summary>
    /// Stores the save moment as DateTime ticks set back by the given seconds, so the next resume
    /// or start counts that much time away.
    /// </summary>
    static void SavedSecondsAgo(int seconds) =>
        PlayerPrefs.SetString("ChapterUnlockSavedAt", DateTime.Now.AddSeconds(-seconds).Ticks.ToString());

    static void Reward()
    {
        AndroidNative.UnitySendMessage("ZenvirixCMS", "VideoRewardStatus", "Reward#4");
        // The frame lets the game handle the reward message before the test checks its effect.
        Host.Frame();
    }

    [Fact]
    public void TheNextChapterUnlocksWhenTheWaitAfterTheChapterEnds()
    {
        UseChapter("<storyItem type='Narator'><line actor='Narator' emotion='neutral'>The end.</line></storyItem>");
        Play();
        // Chapter 2 now waits 5 seconds after chapter 1 ends, so it is still locked at 4.5 s and
        // unlocked at 5.5 s.
        TimerTickChapters.Instance.totalTimesInSeconds[2] = 5;
        Story.ShowFullText();
        Assert.Equal(1, GlobalVariables.lastCompletedChapter);
        Assert.Equal(Sent + 5 + Notice, Notifications.Last());
        Host.RunSeconds(4.5f);
        Assert.Equal(1, GlobalVariables.lastUnlockedChapter);
        Host.RunSeconds(1f);
        Assert.Equal((2, 2, true), (GlobalVariables.lastUnlockedChapter, PlayerPrefs.GetInt("LastUnlockedChapter"), MainScene.animateChapterUnlock));
        Assert.Equal(Cancelled, Notifications.Last());
        Assert.Empty(errors);
    }

    [Fact]
    public void TheTimeAwayCountsAcrossAPauseAndARestart()
    {
        StartGame();
        TimerTickChapters.Instance.AddTime(600, 2);
        Host.Pause(true);
        SavedSecondsAgo(300);
        Host.Pause(false);
        Assert.Equal(Sent + 300 + Notice, Notifications.Last());

        Restart();
        SavedSecondsAgo(290);
        StartGame();
        // The time away is taken off the 300 saved seconds, leaving 10. Startup cancels the old
        // notice before it sends the new one.
        Assert.Equal(new[] { Cancelled, Sent + 10 + Notice }, Notifications);
        Host.RunSeconds(9.5f);
        Assert.Equal(1, GlobalVariables.lastUnlockedChapter);
        Host.RunSeconds(1f);
        Assert.Equal(2, GlobalVariables.lastUnlockedChapter);

        TimerTickChapters.Instance.AddTime(600, 3);
        Restart();
        // 601 seconds away is more than the 600 second wait, so chapter 3 unlocks during startup
        // and its pending key is removed.
        SavedSecondsAgo(601);
        StartGame();
        Assert.Equal((3, 3, false), (GlobalVariables.lastUnlockedChapter, PlayerPrefs.GetInt("LastUnlockedChapter"), PlayerPrefs.HasKey("ChapterToUnlock")));
        Assert.Equal(Cancelled, Notifications.Last());
        Assert.Empty(errors);
    }

    [Fact]
    public void EachRewardedVideoCutsTheWaitUntilTheChapterUnlocks()
    {
        StartGame();
        Reward();
        // With no wait running, a reward unlocks nothing.
        Assert.Equal(1, GlobalVariables.lastUnlockedChapter);

        TimerTickChapters.Instance.AddTime(300, 2);
        Reward();
        // Each reward takes 120 seconds off the wait: 300 drops to 180, then to 60, and the third
        // reward ends the wait.
        Assert.Equal(Sent + 180 + Notice, Notifications.Last());
        Assert.Equal(180, PlayerPrefs.GetInt("ChapterUnlockRemainingTime"));
        Reward();
        Reward();
        Assert.Equal(2, GlobalVariables.lastUnlockedChapter);
        Assert.Equal(Cancelled, Notifications.Last());
        // Running on keeps chapter 2 as the last unlocked chapter, so the shortened wait does not
        // fire a second unlock.
        Host.RunSeconds(2f);
        Assert.Equal(2, GlobalVariables.lastUnlockedChapter);
        Assert.Empty(errors);
    }
}
