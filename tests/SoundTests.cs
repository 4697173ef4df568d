/*
 * Covers the sound manager: ringing tied to phone-call lines, playback gated by the saved SoundOn
 * and MusicOn settings, selective stopping, and muting of every source.
 */
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
    static SoundManager Sounds => SoundManager.Instance;

    [Fact]
    public void ThePhoneRingsOnTheCallLineAndStopsOnTheNext()
    {
        UseChapter(@"<storyItem type='StoryLine'>
            <line actor='Mom' emotion='neutral' action='PhoneCall'>Ring, ring...</line>
            <line actor='Mom' emotion='neutral' action='PhoneTalking'>Dinner is at seven.</line></storyItem>");
        Play();
        // The PhoneCall line starts the ringing, and the following PhoneTalking line stops it.
        Assert.True(Sounds.phoneRinging.isPlaying);
        Tap();
        Assert.Equal("Dinner is at seven.", Said);
        Assert.False(Sounds.phoneRinging.isPlaying);
        Assert.Empty(errors);
    }

    [Fact]
    public void SoundsAndMusicPlayOnlyWhenTheSavedSettingIsOn()
    {
        // Settings are read at start-up, so they are saved first. Sound set to 0 blocks effects
        // while music set to 1 still plays; the second half saves, restarts and swaps the two.
        PlayerPrefs.SetInt("SoundOn", 0);
        PlayerPrefs.SetInt("MusicOn", 1);
        StartGame();
        Sounds.Play_ButtonClick();
        Sounds.Play_PhoneRinging();
        Sounds.Play_GameMusic();
        Assert.False(Sounds.buttonClick.isPlaying || Sounds.phoneRinging.isPlaying);
        Assert.True(Sounds.gameMusic.isPlaying);

        PlayerPrefs.SetInt("SoundOn", 1);
        PlayerPrefs.SetInt("MusicOn", 0);
        PlayerPrefs.Save();
        Restart();
        StartGame();
        Sounds.Play_ButtonClick();
        Sounds.Play_GameMusic();
        Assert.True(Sounds.buttonClick.isPlaying);
        Assert.False(Sounds.gameMusic.isPlaying);
    }

    [Fact]
    public void StoppingEndsOnlyRingingDialingAndTickingAndMuteReachesEverySound()
    {
        StartGame();
        Sounds.Play_PhoneRinging();
        Sounds.Play_PhoneDialing();
        Sounds.Play_ClockTicking();
        Sounds.Play_SmsSound();
        // CheckAndStopSounds stops ringing, dialing and ticking but leaves the SMS sound playing.
        Sounds.CheckAndStopSounds();
        Assert.False(Sounds.phoneRinging.isPlaying || Sounds.phoneDialing.isPlaying || Sounds.clockTicking.isPlaying);
        Assert.True(Sounds.smsSound.isPlaying);

        // The sources are collected before muting. Muting is expected to reach each child
        // AudioSource, and unmuting to clear all of them.
        AudioSource[] all = Sounds.GetComponentsInChildren<AudioSource>();
        Sounds.MuteAllSounds();
        Assert.All(all, source => Assert.True(source.mute));
        Sounds.UnmuteAllSounds();
        Assert.DoesNotContain(all, source => source.mute);
    }
}
