/*
 * Checks the effects of line actions: SMS screens, phone calls, clock and calendar, thought
 * clouds, hidden names, screen shake, outfits, hair, glasses, memories, background changes and the
 * selfie screen. Item builds a StoryLine from "actor|text|action" strings, and several actions in
 * one line are joined with '#'. Actor finds a character by its object name "Character_" plus the
 * actor, which also covers screen actors such as SMS, Call and Narator_Clock. States returns the
 * states played by the animator on the actor's first child.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class StoryActionsTests : GameTest
{
    /// <summary>
    /// Path inside the SMS actor to the thumbnail image that is shown while the sender is hidden.
    /// </summary>
    const string Thumb = "AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumbHidden";

    static StoryCharacter Actor(string actor) => Story.listOfCharacters.First(c => c.gameObject.name == "Character_" + actor);
    static System.Collections.Generic.List<string> States(string actor) => Actor(actor).transform.GetChild(0).GetComponent<Animator>().PlayedStates;
    static bool Sound(string source) => GameObject.Find("SoundManager/" + source).GetComponent<AudioSource>().isPlaying;
    /// <summary>
    /// Lists, comma-separated, which of the three call holders are active, for example
    /// "TalkingHolder"; the result is empty when none is active.
    /// </summary>
    static string CallScreen => string.Join(",", new[] { "IncomingCallHolder", "CallingHolder", "TalkingHolder" }.Where(h => Actor("Call").transform.Find("AnimationHolder/PhoneHolder/TextHolder/" + h).gameObject.activeSelf));
    /// <summary>
    /// Splits each string on '|' into actor, text and, if present, an action. For example,
    /// "Mom|Hi.|Sms" becomes a Mom line with action='Sms', while "Anna|Hi." gets no action
    /// attribute.
    /// </summary>
    static string Item(params string[] lines) => "<storyItem type='StoryLine'>" + string.Concat(lines.Select(l => l.Split('|')).Select(p =>
        "<line actor='" + p[0] + "' emotion='neutral'" + (p.Length > 2 ? " action='" + p[2] + "'" : "") + ">" + p[1] + "</line>")) + "</storyItem>";
    /// <summary>
    /// Joins the names of the active outfits and then the active hairstyles with '/', for example
    /// "casual/long".
    /// </summary>
    static string Look(string actor) => string.Join("/", Actor(actor).outfits.Concat(Actor(actor).hairstyles).Where(o => o.activeSelf).Select(o => o.name));

    [Fact]
    public void TheFirstSmsWaitsForATapThatOpensThePhone()
    {
        // The first SMS line needs a tap that shows the phone in IncomingSMS with empty text and
        // the SMS sound. A second tap plays OpenSMS and types the message.
        UseChapter(Item("Anna|Hi.", "Mom|How was your day?|Sms"));
        Play();
        Tap();
        Assert.True(Actor("SMS").gameObject.activeInHierarchy);
        Assert.Equal(new[] { "IncomingSMS" }, States("SMS"));
        Assert.Equal(string.Empty, Said);
        Assert.True(Sound("smsSound"));

        Tap();
        Assert.Equal(new[] { "IncomingSMS", "OpenSMS" }, States("SMS"));
        Assert.Equal("How was your day?", Said);
        Assert.Equal("Mother", Speaker);
        Assert.Empty(errors);
    }

    [Fact]
    public void SmsConversationTypesOnWithoutTapsUntilALineWithoutSmsClosesThePhone()
    {
        // Trace: tap one opens the phone on "Hi, honey." and tap two shows "Dinner at seven.".
        // SmsMe plays WriteSMS under the player's name. HiddenSms brings back IncomingSMS and
        // needs an extra tap, then shows "???????" with the thumbnail enabled. The next Sms line
        // names Anna and hides the thumbnail. The final line has no SMS action and deactivates the
        // phone.
        UseChapter(Item("Mom|Hi, honey.|Sms", "Mom|Dinner at seven.|Sms", "Me|OK!|SmsMe", "Anna|Guess who.|HiddenSms#HideName", "Anna|It's Anna.|Sms", "Bank|Your code: 1234.|Sms", "Me|Phew."));
        StoryManager.mainActorCustomName = "Lily";
        Play();
        Tap();
        Tap();
        Assert.Equal(("Dinner at seven.", "Mother"), (Said, Speaker));
        Tap();
        Assert.Equal(("OK!", "Lily"), (Said, Speaker));
        Assert.Equal("WriteSMS", States("SMS").Last());
        Tap();
        Assert.Equal("IncomingSMS", States("SMS").Last());
        Tap();
        Assert.Equal(("Guess who.", "???????"), (Said, Speaker));
        Assert.True(Actor("SMS").transform.Find(Thumb).GetComponent<Image>().enabled);
        Tap();
        Assert.Equal(("It's Anna.", "Anna Bell"), (Said, Speaker));
        Assert.False(Actor("SMS").transform.Find(Thumb).GetComponent<Image>().enabled);
        Tap();
        Assert.Equal(("Your code: 1234.", "Bank"), (Said, Speaker));
        Tap();
        Assert.Equal(("Phew.", "Lily"), (Said, Speaker));
        Assert.False(Actor("SMS").gameObject.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void PhoneCallsRingTalkAndDialOnTheCallScreen()
    {
        // PhoneCall shows IncomingCallHolder with the ringing sound. PhoneTalking switches to
        // TalkingHolder and stops the ringing, and later talking lines keep each speaker's own
        // name. The narrator line without a phone action deactivates the call screen. PhoneCallMe
        // shows CallingHolder with the dialing sound.
        UseChapter(Item("Narator|Evening.", "Mom|Ring, ring...|PhoneCall", "Mom|Dinner at seven.|PhoneTalking", "Me|OK, Mom.|PhoneTalking", "Operator|Please hold.|PhoneTalking", "Narator|Later.", "Me|Calling Anna...|PhoneCallMe"));
        StoryManager.mainActorCustomName = "Lily";
        Play();
        Tap();
        Assert.Equal(("Ring, ring...", "Mother", "PhoneRingStart", "IncomingCallHolder"), (Said, Speaker, States("Call").Last(), CallScreen));
        Assert.True(Sound("phoneRinging"));
        Tap();
        Assert.Equal(("Dinner at seven.", "PhoneTalking", "TalkingHolder"), (Said, States("Call").Last(), CallScreen));
        Assert.False(Sound("phoneRinging"));
        Tap();
        Assert.Equal(("OK, Mom.", "Lily"), (Said, Speaker));
        Tap();
        Assert.Equal(("Please hold.", "Operator"), (Said, Speaker));
        Tap();
        Assert.False(Actor("Call").gameObject.activeSelf);
        Tap();
        Assert.Equal(("Calling Anna...", "PhoneRingStart", "CallingHolder"), (Said, States("Call").Last(), CallScreen));
        Assert.True(Actor("Call").gameObject.activeInHierarchy && Sound("phoneDialing"));
        Assert.Empty(errors);
    }

    [Fact]
    public void ClockCalendarThoughtsHiddenNamesAndShakes()
    {
        // The Clock line shows the clock actor with ticking. The Calendar line has its text
        // finished at once, and the day shown then is sampled.
        UseChapter(Item("Narator|Monday.", "Narator|Seven o'clock.|ClockWithText", "Narator|The days fly by.|CalendarWithText", "Anna|Hmm.|Thinking", "Anna|Boo!|HideName#ShakeScreen", "Anna|It's me."));
        Play();
        Tap();
        Assert.Equal(("Seven o'clock.", "Narrator"), (Said, Speaker));
        Assert.True(Actor("Narator_Clock").gameObject.activeInHierarchy && Sound("clockTicking"));

        Story.ShowFullText();
        Calendar calendar = Actor("Narator_Calendar").GetComponentInChildren<Calendar>();
        string shown = calendar.dayText.text + " " + calendar.monthText.text + " " + DateTime.Now.Year;
        Settle();
        Host.RunSeconds(Scenes.TransitionClip);
        // After settling and one transition clip, the calendar is expected to show the sampled day
        // plus one. The year only makes the string parse. AddDays(1) carries across month ends, so
        // "31 January" becomes "1 February", and the format omits the year.
        Assert.Equal(DateTime.ParseExact(shown, "d MMMM yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("d MMMM", CultureInfo.InvariantCulture),
            calendar.dayText.text + " " + calendar.monthText.text);
        Assert.True(Actor("Narator_Calendar").gameObject.activeInHierarchy);
        Assert.False(Actor("Narator_Clock").gameObject.activeSelf || Sound("clockTicking"));

        Tap();
        // A Thinking line writes into a thought cloud. The next line, with HideName and
        // ShakeScreen, uses a normal bubble, shows "???????" and puts the canvas animator in
        // ShakeScreen.
        Assert.Contains(Scenes.Private<TextMeshProUGUI>(Story, "textForActiveCharacter"), new[] { Story.leftCharacterCloudText, Story.rightCharacterCloudText });
        Tap();
        Assert.Equal(("Boo!", "???????"), (Said, Speaker));
        Assert.Equal("ShakeScreen", GameObject.Find("Canvas").GetComponent<Animator>().GetState());
        Assert.DoesNotContain(Scenes.Private<TextMeshProUGUI>(Story, "textForActiveCharacter"), new[] { Story.leftCharacterCloudText, Story.rightCharacterCloudText });
        Tap();
        Assert.Equal("Anna Bell", Speaker);
        Assert.Empty(errors);
    }

    [Fact]
    public void ClothesHairGlassesAndFlashbackAreKeptWhenTheChapterResumes()
    {
        UseChapter(Item("Me|Hi.", "Me|New me.|DressUpOutfit_dress#DressUpHair_bun#GlassesOff#MemoryStart", "Anna|Party!|DressUpOutfit_party_Anna", "Anna|I remember.", "Me|Still me.", "Me|Back.|DressUpAll_casual#GlassesOn#MemoryEnd"));
        Play();
        // Default look before any action: casual outfit, long hair, glasses on.
        Assert.Equal(("casual/long", true), (Look("Me"), Actor("Me").glasses.activeSelf));
        Tap();
        Assert.Equal(("dress/bun", false), (Look("Me"), Actor("Me").glasses.activeSelf));
        Assert.True(PlayerPrefs.HasKey("GlassesOff_Me") && Sound("successSound"));
        Assert.True(Camera.main.GetComponent<Grayscale>().enabled);
        Tap();
        Assert.Equal("party/ponytail", Look("Anna"));
        Tap();

        Restart();
        Play();
        Assert.Equal(("I remember.", "party/ponytail"), (Said, Look("Anna")));
        Assert.True(Camera.main.GetComponent<Grayscale>().enabled);
        Tap();
        Assert.Equal(("dress/bun", false), (Look("Me"), Actor("Me").glasses.activeSelf));
        Tap();
        // DressUpAll_casual leaves exactly one active outfit. GlassesOn and MemoryEnd remove their
        // saved keys and turn grayscale off.
        Assert.Equal("casual", Actor("Me").outfits.Single(o => o.activeSelf).name);
        Assert.True(Actor("Me").glasses.activeSelf);
        Assert.False(PlayerPrefs.HasKey("GlassesOff_Me") || PlayerPrefs.HasKey("MemoryActive") || Camera.main.GetComponent<Grayscale>().enabled);
        Assert.Empty(errors);
    }

    [Fact]
    public void BackgroundsChangeBehindTransitionsAndAskForTheChapterInterstitial()
    {
        // A Background item before the first line sets the school without asking for an
        // interstitial. ChangeBg_home swaps the background behind an effect and saves CurrentBG.
        // Repeating the same background is quick. The mid-chapter park Background asks the native
        // side for interstitial "9" behind TransitionOn then TransitionOff, and the park is
        // restored after a restart.
        UseChapter("<storyItem type='Background'>school</storyItem>" + Item("Anna|Hi.", "Anna|At home.|ChangeBg_home", "Anna|Still home.|ChangeBg_home")
            + "<storyItem type='Background'>park</storyItem>" + Item("Me|The park."));
        string backgrounds = Path.Combine(Resources.Root, "Backgrounds");
        Directory.CreateDirectory(backgrounds);
        foreach (string png in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Backgrounds")))
        {
            File.Copy(png, Path.Combine(backgrounds, Path.GetFileName(png)));
        }
        Func<string> shown = () => BackgroundHandler.Instance.background.sprite.name;

        Play();
        Assert.Equal(("Hi.", "school"), (Said, shown()));
        Assert.Empty(NativeCalls("ShowInterstitial"));

        // Time comes from the host clock. Changing to a new background is expected to take at
        // least two effect clips, and repeating the current one less than a single clip.
        float start = Time.time;
        Tap();
        Assert.Equal(("At home.", "home", "home"), (Said, shown(), PlayerPrefs.GetString("CurrentBG")));
        Assert.True(Time.time - start >= 2 * Scenes.EffectClip);
        start = Time.time;
        Tap();
        Assert.True(Time.time - start < Scenes.EffectClip);

        Tap();
        Assert.Equal(("The park.", "park"), (Said, shown()));
        Assert.Equal(new[] { "9" }, NativeCalls("ShowInterstitial"));
        Assert.Equal(new[] { "TransitionOn", "TransitionOff" }, BackgroundHandler.Instance.transitionAnimator.PlayedStates);

        Restart();
        Play();
        Assert.Equal("park", shown());
        Assert.Empty(errors);
    }

    [Fact]
    public void TakingTheSelfieEndsTheSelfieScreenAndTheStoryGoesOn()
    {
        // A Selfie line with empty text opens the selfie screen with Me shown and the top bar
        // removed. TakeSelfie closes the screen, restores the bar, plays the selfie sound and
        // moves on to the next line.
        UseChapter(Item("Anna|Say cheese!", "Me||Selfie", "Me|Nice one."));
        StoryManager.mainActorCustomName = "Lily";
        Play();
        Tap();
        Assert.True(SelfieHandler.Instance.selfieScreen.activeSelf && Actor("Me").gameObject.activeInHierarchy);
        Assert.Null(GameObject.Find("Canvas/TopBar"));

        SelfieHandler.Instance.TakeSelfie();
        Settle();
        Assert.False(SelfieHandler.Instance.selfieScreen.activeSelf);
        Assert.NotNull(GameObject.Find("Canvas/TopBar"));
        Assert.Equal(("Nice one.", "Lily"), (Said, Speaker));
        Assert.True(Sound("takeSelfie"));
        Assert.Empty(errors);
    }
}
