/*
 * Checks the countdown timers on a minimal scene that holds one timer slot and its TimerTick. The
 * tests cover the text format, the fill bar, and the switch to the done text at zero. A pause
 * stores the remaining seconds and a wall-clock timestamp. A resume or a scene load subtracts the
 * whole seconds that have passed since then.
 */
using System;
using System.Threading;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimerTickTests : GameTest
{
    Text time;
    Image progress;
    GameObject timer, doneText;

    // A timer slot as a scene holds it: Slot/Timer/Holder/Time, Slot/Timer/ProgressBar, Slot/Text.
    void LoadTimerScene(int seconds = 90)
    {
        Host.BuildScene = name =>
        {
            GameObject root = new GameObject("Timers");
            // The root stays inactive while the component's fields are set, because Unity runs its
            // Awake and OnEnable only when the root is activated.
            root.SetActive(false);
            time = Scenes.Child(root, "Slot/Timer/Holder/Time").AddComponent<Text>();
            progress = Scenes.Child(root, "Slot/Timer/ProgressBar").AddComponent<Image>();
            // Time sits in Holder inside Timer, so two parents up is the Timer object that hides
            // when the countdown ends.
            timer = time.transform.parent.parent.gameObject;
            doneText = Scenes.Child(root, "Slot/Text");
            doneText.SetActive(false);
            TimerTick tick = root.AddComponent<TimerTick>();
            tick.totalTimesToWaitInSeconds = new[] { seconds };
            tick.playerPrefsNamesForTime = new[] { "Timer0" };
            tick.timerTexts = new[] { time };
            tick.fillAmountPresent = true;
            root.SetActive(true);
        };
        Application.LoadLevel("MainScene");
        TimerTick.timerScene = Application.loadedLevel;
        // One frame lets the new scene's component start before the test reads it.
        Host.Frame();
    }

    // The game counts whole seconds of the wall clock: the save is made early in a second, so the resume
    // that follows reads the same second even on a busy machine.
    static void SavedSecondsAgo(int seconds)
    {
        if (DateTime.Now.Millisecond > 500)
        {
            Thread.Sleep(1000 - DateTime.Now.Millisecond);
        }
        PlayerPrefs.SetString("LastDateTR", DateTime.Now.AddSeconds(-seconds).ToString());
    }

    [Fact]
    public void TheTimerCountsDownAndFillsItsBarThenShowsItsText()
    {
        LoadTimerScene();
        TimerTick.Instance.StartTicking(false);
        Assert.Equal(("01:30", 0f), (time.text, progress.fillAmount));
        Host.RunSeconds(45.5f);
        // The bar fills with the elapsed fraction: 45 of 90 seconds gives 0.5.
        Assert.Equal(("00:45", 0.5f), (time.text, progress.fillAmount));
        Assert.True(timer.activeSelf);
        Host.RunSeconds(45f);
        Assert.Equal(1f, progress.fillAmount);
        Assert.False(timer.activeSelf);
        Assert.True(doneText.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void TimersOfADayOrMoreShowTheirHours()
    {
        // The hours are not wrapped at a day: 90000 seconds shows as 25:00:00.
        LoadTimerScene(25 * 3600);
        TimerTick.Instance.StartTicking(false);
        Assert.Equal("25:00:00", time.text);
        Text countdown = Scenes.Child(new GameObject("Countdown"), "Timer/Holder/Time").AddComponent<Text>();
        // A second countdown on its own text starts from 86401 seconds and reaches 24:00:00 after
        // one tick.
        TimerTick.Instance.StartTicking(24 * 3600 + 1, countdown);
        Host.RunSeconds(1.5f);
        Assert.Equal(("24:59:59", "24:00:00"), (time.text, countdown.text));
        Assert.Empty(errors);
    }

    [Fact]
    public void APauseSavesTheTimerAndAResumeOrARestartTakesOffTheTimeAway()
    {
        LoadTimerScene();
        TimerTick.Instance.StartTicking(false);
        Host.RunSeconds(45.5f);
        Host.Pause(true);
        // The pause stores the remaining whole seconds under the slot's key.
        Assert.Equal(45, PlayerPrefs.GetInt("Timer0"));
        SavedSecondsAgo(30);
        Host.Pause(false);
        // 45 saved minus 30 away leaves 15 seconds, so the bar shows 75 of 90 seconds elapsed.
        Assert.Equal(("00:15", 1f - 15f / 90f), (time.text, progress.fillAmount));
        Host.RunSeconds(1.5f);
        Assert.Equal("00:14", time.text);

        Host.Pause(true);
        Restart();
        SavedSecondsAgo(10);
        LoadTimerScene();
        // The load reads the 14 saved seconds and takes off the 10 seconds away, leaving 4.
        Assert.Equal("00:04", time.text);
        Assert.True(timer.activeSelf);

        Host.Pause(true);
        SavedSecondsAgo(20);
        Host.Pause(false);
        // 20 seconds away is more than the 4 left. The frame lets the finished timer hide and the
        // done text show.
        Host.Frame();
        Assert.False(timer.activeSelf);
        Assert.True(doneText.activeSelf);
        Assert.Empty(errors);
    }
}
