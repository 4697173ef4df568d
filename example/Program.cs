// The start: does the engine's part for the game's scripts (stand-in engine in stubs/), plays a
// chapter from standard input and prints what the player would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Example
{
    /// <summary>
    /// Runs the game's scripts from a console. Main reads its options and sends HttpClient's
    /// default proxy to a loopback port that has just been freed. It then sets up the scenes, hooks
    /// native calls, scene loads and animator states to console output, loads scene 0 and opens the
    /// chapter asked for. Each line from standard input goes to Run, which acts on the current
    /// scene's StoryManager, MenuManager or chapter list. Settle then runs frames until
    /// Scenes.WaitsForPlayer reports that the game waits again. Observe and OnStatePlayed print
    /// what changed; Observe checks each value against the shown dictionary so that a value
    /// repeated over many frames prints once.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed once before the first scene loads, and again for any command that Run does not
        /// know.
        /// </summary>
        const string Help = "Commands: Enter or tap | 1, 2, ... an answer | name <your name> | selfie | home, then yes or no | delete (the progress)"
            + " | in the chapter list: chapter <number>, video, remove-ads | native <object> <method> [message] | pause | resume | wait <seconds> | quit";

        /// <summary>
        /// Last printed value for each Observe key, such as "background" or "look Me". It is
        /// emptied on every scene load, and "memory" is then preset to "off", so a new scene prints
        /// the flashback line only when grayscale is on.
        /// </summary>
        static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
        /// <summary>
        /// Whether canTapToContinue was true at the last Observe; a line prints only when that flag
        /// goes from false to true, not on every frame it stays true.
        /// </summary>
        static bool lineDone;

        /// <summary>
        /// Returns 2 after printing usage for any argument it does not know, and 0 after quit or at
        /// the end of standard input.
        /// </summary>
        public static int Main(string[] args)
        {
            int chapter = 1;
            int wait = 0;
            bool log = false;
            // The default prefs file sits in the working directory; --prefs below replaces it
            // because the arguments are read after this line.
            PlayerPrefs.FilePath = Path.Combine(Environment.CurrentDirectory, "example.prefs");
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    // args[++i] takes the next argument as the value, so "--chapter 3" sets 3; a
                    // missing value throws IndexOutOfRangeException and a non-number throws
                    // FormatException from int.Parse.
                    case "--chapter": chapter = int.Parse(args[++i]); break;
                    case "--wait": wait = int.Parse(args[++i]); break;
                    case "--prefs": PlayerPrefs.FilePath = args[++i]; break;
                    case "--log": log = true; break;
                    default:
                        Console.WriteLine("Usage: [--chapter N] [--wait SECONDS before the next chapter unlocks] [--prefs FILE] [--log]");
                        return 2;
                }
            }

            // The player log (stderr) stays quiet, as GlobalVariables.DisableLog leaves a release build.
            Debug.logger.logEnabled = log;
            // No request leaves this machine: the game's web addresses go to a local port where nothing
            // answers, as on a phone with no network.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            // Binding port 0 lets the system pick a free port; its number is read from
            // LocalEndpoint before Stop, so the proxy points at a port with no listener.
            closed.Start();
            HttpClient.DefaultProxy = new WebProxy("http://localhost:" + ((IPEndPoint)closed.LocalEndpoint).Port);
            closed.Stop();
            // Must come before any scene loads, since it registers the builder that every load
            // uses.
            Scenes.Setup(Path.Combine(AppContext.BaseDirectory, "Resources"));
            AndroidNative.Called += call => Console.WriteLine("[Native] " + call);
            // Runs on every scene load, before the first Observe in the new scene.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Console.WriteLine("[Scene] " + scene.name);
                shown.Clear();
                shown["memory"] = "off";
            };
            Animator.StatePlayed += OnStatePlayed;

            // The objects that outlive scene loads are built and given one frame before scene 0
            // loads and before TimerTickChapters.Instance is used below.
            Scenes.BuildPersistent();
            Host.Frame();
            if (wait > 0)
            {
                // Replaces the countdown for the chapter after the last unlocked one; with
                // lastUnlockedChapter 3 and --wait 30, entry 4 becomes 30 seconds.
                TimerTickChapters.Instance.totalTimesInSeconds[GlobalVariables.lastUnlockedChapter + 1] = wait;
            }
            Console.WriteLine(Help);
            // Index 0 of Scenes.BuildList, the intro; Settle then runs frames through the intro
            // and splash until the chapter list waits for a click or a minute of game time passes.
            Application.LoadLevel(0);
            Settle();
            // Goes through the same checks as a typed command, so a locked chapter or a chapter
            // list not yet reached prints a message instead.
            Run("chapter " + chapter);
            Settle();

            string command;
            // A null from ReadLine (end of input) ends the loop the same way as quit.
            while ((command = Console.ReadLine()) != null)
            {
                // Trimming lets " quit " match, and a line of spaces becomes "", which Run treats
                // as a tap.
                command = command.Trim();
                if (command == "quit")
                {
                    break;
                }
                Run(command);
                Settle();
            }
            Host.Quit();
            // Saved after Host.Quit, so the file holds whatever PlayerPrefs contains once quitting
            // has run.
            PlayerPrefs.Save();
            Console.WriteLine("Progress saved. Bye!");
            return 0;
        }

        static void Run(string command)
        {
            // At most two parts: the verb and the rest of the line untouched, so "name Mary Ann"
            // gives the name "Mary Ann".
            string[] words = command.Split(' ', 2);
            StoryManager story = UnityEngine.Object.FindObjectOfType<StoryManager>();
            // The MenuManager sits on the StoryManager's parent, the gameplay canvas; outside a
            // chapter both are null, which the cases below check.
            MenuManager menus = story != null ? story.transform.parent.GetComponent<MenuManager>() : null;
            int answer;
            switch (words[0])
            {
                // An empty line comes here as "", so Enter alone taps.
                case "":
                case "tap":
                    if (story == null) { Console.WriteLine("There is no story to tap here."); return; }
                    story.ShowFullText();
                    break;
                case "name":
                    // GameObject.Find returns only active objects, so this is null unless the name
                    // popup is open.
                    GameObject input = GameObject.Find("Canvas/PopUps/PopUpEnterCharacterName/AnimationHolder/Body/InputField");
                    if (input == null) { Console.WriteLine("The name popup is not open."); return; }
                    // With no name given the field becomes empty; Observe can then show the
                    // popup's empty-name error.
                    input.GetComponent<TMP_InputField>().text = words.Length > 1 ? words[1].Trim() : string.Empty;
                    story.PlayerNameChanged(input);
                    break;
                case "selfie":
                    if (story == null || !SelfieHandler.Instance.selfieScreen.activeSelf) { Console.WriteLine("There is no camera up."); return; }
                    SelfieHandler.Instance.TakeSelfie();
                    break;
                case "chapter":
                    // Being in the chapter list means no StoryManager and a MainScene instance.
                    if (story != null || MainScene.Instance == null) { Console.WriteLine("Chapters open from the chapter list."); return; }
                    // answer holds the chapter number here; 0, negatives and non-numbers print the
                    // usage.
                    if (!int.TryParse(words.Length > 1 ? words[1] : string.Empty, out answer) || answer < 1) { Console.WriteLine("chapter <number>"); return; }
                    // A chapter above the last unlocked one is refused: with 3 unlocked, "chapter
                    // 4" prints that it is locked.
                    if (answer > GlobalVariables.lastUnlockedChapter) { Console.WriteLine("Chapter " + answer + " is locked."); return; }
                    // Set before the load, because the gameplay scene builder reads it to pick the
                    // chapter XML and actors.
                    GlobalVariables.currentChapterSelected = answer;
                    Application.LoadLevel("Gameplay");
                    break;
                case "video":
                case "remove-ads":
                    if (story != null || MainScene.Instance == null) { Console.WriteLine("That button is in the chapter list."); return; }
                    if (words[0] == "video")
                    {
                        // Asks whether a reward video for a chapter unlock is available; any popup
                        // that follows is printed by OnStatePlayed.
                        ZenvirixCMS.Instance.IsVideoRewardAvailable(ZenvirixCMS.WATCH_VIDEO_CHAPTER_UNLOCK_ID);
                    }
                    else
                    {
                        ZenvirixAndroidInApps.Instance.BuyInApp("remove_ads");
                    }
                    break;
                case "delete":
                    if (story == null) { Console.WriteLine("The delete-progress button is in a chapter."); return; }
                    story.DeleteAll();
                    break;
                case "home":
                    if (menus == null) { Console.WriteLine("You are home already."); return; }
                    menus.ShowPopUpMenu("ReturnToHomePopup");
                    break;
                case "yes":
                case "no":
                    // yes and no apply only while the return-home popup is the current popup;
                    // menus is non-null here, so story is too.
                    if (menus == null || menus.currentPopUpMenu == null || menus.currentPopUpMenu.name != "ReturnToHomePopup") { Console.WriteLine("Nothing asks that."); return; }
                    // The popup closes before the chapter is left, whichever answer was given.
                    menus.ClosePopUpMenu("ReturnToHomePopup");
                    if (words[0] == "yes")
                    {
                        story.ReturnToMainScene();
                    }
                    break;
                case "native":
                    // At most three parts: object, method and the rest as the message, so the
                    // message may contain spaces.
                    string[] parts = (words.Length > 1 ? words[1] : string.Empty).Split(' ', 3);
                    if (parts.Length < 2) { Console.WriteLine("native <object> <method> [message]"); return; }
                    // Only the store reports a purchase, and the store here never sells.
                    if (parts[1] == "InAppBought" || parts[1] == "PriceForAllInApps") { Console.WriteLine("Only the store reports purchases."); return; }
                    AndroidNative.UnitySendMessage(parts[0], parts[1], parts.Length > 2 ? parts[2] : string.Empty);
                    // One frame right away lets the receiver act before Settle runs.
                    Host.Frame();
                    break;
                case "pause":
                    Host.Pause(true);
                    break;
                case "resume":
                    Host.Pause(false);
                    break;
                case "wait":
                    // One second by default; the loop steps by Host.FrameTime, so with 0.02 s
                    // frames "wait 1" runs about 50 frames. Unlike Settle it does not stop when
                    // the game waits, so timers keep running.
                    float seconds = words.Length > 1 ? float.Parse(words[1]) : 1f;
                    for (float t = 0; t < seconds; t += Host.FrameTime)
                    {
                        Frame();
                    }
                    break;
                default:
                    // Numbers are 1-based positions in the current question's answers; anything
                    // out of range, or any number outside a choice, prints the help.
                    if (int.TryParse(words[0], out answer) && story != null && story.currentChoicesItem != null && answer >= 1 && answer <= story.currentChoicesItem.answers.Count)
                    {
                        // The position is turned into the answer's response id, and the button is
                        // found by that id instead of by its place on screen.
                        int response = story.currentChoicesItem.answers[answer - 1].idResponse;
                        // Only an interactable button counts, so answers already disabled are not
                        // clicked again.
                        ChoiceButton button = UnityEngine.Object.FindObjectsOfType<ChoiceButton>().FirstOrDefault(b => b.responseID == response && b.GetComponent<Button>().interactable);
                        if (button == null) { Console.WriteLine("No such answer on screen."); return; }
                        // Invoking onClick acts as a tap on that button.
                        button.GetComponent<Button>().onClick.Invoke();
                    }
                    else
                    {
                        Console.WriteLine(Help);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs a frame, so that the native side's answers arrive, then frames until the game waits for
        /// the player, at most a minute of game time.
        /// </summary>
        static void Settle()
        {
            // Prints the command's immediate effect before any frame runs.
            Observe();
            // The t == 0 test makes at least one frame run even when the game already waits; the
            // 60 s cap bounds the loop, at most 3000 frames for 0.02 s frames.
            for (float t = 0; t < 60f && (t == 0 || !Scenes.WaitsForPlayer()); t += Host.FrameTime)
            {
                Frame();
            }
        }

        /// <summary>
        /// Each frame is followed by a look at the screen, so changes print in the frame they
        /// happen.
        /// </summary>
        static void Frame()
        {
            Host.Frame();
            Observe();
        }

        /// <summary>Prints what changed on screen.</summary>
        static void Observe()
        {
            // Outside a chapter only the chapter list reports, with the last unlocked chapter; the
            // intro, splash and Loading scenes print nothing.
            StoryManager story = UnityEngine.Object.FindObjectOfType<StoryManager>();
            if (story == null)
            {
                if (UnityEngine.Object.FindObjectOfType<MainScene>() != null)
                {
                    Show("unlocked", GlobalVariables.lastUnlockedChapter.ToString(), "[Chapters] chapter {0} is open");
                }
                return;
            }
            // A line prints once, on the frame canTapToContinue turns true.
            if (story.canTapToContinue && !lineDone)
            {
                PrintLine(story);
            }
            lineDone = story.canTapToContinue;

            Image background = BackgroundHandler.Instance.background;
            // A background without a sprite gives null, which updates the stored value but prints
            // nothing.
            Show("background", background.sprite != null ? background.sprite.name : null, "[Background] {0}");
            // The flashback state is the enabled flag of the Grayscale effect on the camera tagged
            // MainCamera.
            Show("memory", Camera.main.GetComponent<Grayscale>().enabled ? "on" : "off", "[Memory] flashback {0}");
            Show("selfie", SelfieHandler.Instance.selfieScreen.activeSelf ? "up" : null, "[Selfie] Smile! Type  selfie  to take the picture.");
            // Found only while the name popup is active, as GameObject.Find skips inactive
            // objects.
            GameObject nameError = GameObject.Find("Canvas/PopUps/PopUpEnterCharacterName/AnimationHolder/Body/TextHolder/TextError");
            Show("nameError", nameError != null && nameError.GetComponent<TextMeshProUGUI>().enabled ? "shown" : null, "[Popup] The name can't be empty.");
            GameObject calendar = GameObject.Find("Canvas/MiddleSlot/Holder/Character_Narator_Calendar/AnimationHolder/Calendar");
            // The calendar path exists only in an active calendar character, so the date prints
            // only while that narrator is on screen.
            if (calendar != null)
            {
                Calendar page = calendar.GetComponent<Calendar>();
                Show("calendar", page.dayText.text + " " + page.monthText.text, "[Calendar] {0}");
            }
            // Only characters with outfits report a look, that is, those built with outfit
            // objects.
            foreach (StoryCharacter character in story.listOfCharacters)
            {
                if (character.outfits.Length > 0)
                {
                    Show("look " + character.name, Look(character), "[Look] " + character.name + ": {0}");
                }
            }
        }

        static void PrintLine(StoryManager story)
        {
            // Private fields are read by name through reflection, so these strings must match the
            // StoryManager's field names.
            TextMeshProUGUI text = Scenes.Private<TextMeshProUGUI>(story, "textForActiveCharacter");
            TextMeshProUGUI speaker = Scenes.Private<TextMeshProUGUI>(story, "nameForActiveCharacter");
            // For a question the text is the question line; otherwise it is the line before
            // currentStoryLineIndex, the one on screen.
            StoryManager.Line line = story.currentStoryItemType == "Choices" ? story.currentChoicesItem.question : story.currentStoryLineItem.lines[story.currentStoryLineIndex - 1];
            // An empty text prints as "..." so the speaker's line is never blank.
            string said = text.text.Length > 0 ? text.text : "...";
            // The tests run in order: SMS first, then a call, then narrators, then the middle
            // bubble, then the side bubbles and clouds.
            if (Scenes.Private<bool>(story, "smsActive"))
            {
                Console.WriteLine("[SMS] " + speaker.text + ": " + said);
            }
            else if (Scenes.Private<int>(story, "phoneCallActive") > 0)
            {
                Console.WriteLine("[Call] " + speaker.text + ": " + said);
            }
            else if (story.activeCharacter.name.StartsWith("Character_Narator_"))
            {
                // The tag is the part after the prefix: "Character_Narator_Clock" prints as
                // "[Clock]"; plain "Character_Narator" lacks the trailing underscore and falls
                // through.
                Console.WriteLine("[" + story.activeCharacter.name.Substring("Character_Narator_".Length) + "] " + said);
            }
            else if (text == story.middleCharacterText)
            {
                Console.WriteLine(speaker.text + ": " + said);
            }
            else
            {
                // Clouds print "thinking"; side bubbles print the line's emotion, as in "Anna
                // (happy): ...".
                bool thinking = text == story.leftCharacterCloudText || text == story.rightCharacterCloudText;
                Console.WriteLine(speaker.text + " (" + (thinking ? "thinking" : line.emotion) + "): " + said);
            }
            if (story.currentStoryItemType == "Choices")
            {
                Console.WriteLine("  (tap to see the answers)");
            }
        }

        /// <summary>
        /// Receives each played animator state by name; states not listed here print nothing.
        /// </summary>
        static void OnStatePlayed(Animator animator, string state)
        {
            StoryManager story = UnityEngine.Object.FindObjectOfType<StoryManager>();
            switch (state)
            {
                case "ShowChoices":
                    List<StoryManager.Answer> answers = story.currentChoicesItem.answers;
                    for (int i = 0; i < answers.Count; i++)
                    {
                        // Numbered from 1 to match the numbers Run accepts; the price is added
                        // only when it is not empty.
                        Console.WriteLine("  " + (i + 1) + ") " + answers[i].text + (answers[i].price.Length > 0 ? "  [price: " + answers[i].price + "]" : string.Empty));
                    }
                    break;
                case "Open":
                    // Popups are told apart by their object name, as given when the scenes build
                    // them.
                    if (animator.name == "PopUpEnterCharacterName")
                    {
                        Console.WriteLine("[Popup] What's your name? Type  name <your name>");
                    }
                    else if (animator.name == "ReturnToHomePopup")
                    {
                        Console.WriteLine("[Popup] " + LanguageManager.exitChapter + ": " + LanguageManager.areYouSureReturnToChapterSelection + " (yes / no)");
                    }
                    else if (animator.name == "PopUpVideoNotAvailable")
                    {
                        Console.WriteLine("[Popup] No video is available right now.");
                    }
                    else if (animator.name == "PopUpNoInApp")
                    {
                        Console.WriteLine("[Popup] The store isn't available.");
                    }
                    else
                    {
                        Console.WriteLine("[Popup] " + animator.name);
                    }
                    break;
                case "Close":
                    Console.WriteLine("[Popup] closed");
                    break;
                case "LeftToRight":
                    Console.WriteLine("[Effect] the background slides in");
                    break;
                case "FadeOutFadeIn":
                    Console.WriteLine("[Effect] the background fades");
                    break;
                case "TransitionOn":
                    Console.WriteLine("[Transition] the screen goes dark");
                    break;
                case "TransitionOff":
                    Console.WriteLine("[Transition] the screen lights up");
                    break;
                case "IncomingSMS":
                    Console.WriteLine("[SMS] A new message! Tap to open the phone.");
                    break;
                case "PhoneRingStart":
                    Console.WriteLine("[Call] The phone rings...");
                    break;
                case "ShakeScreen":
                    Console.WriteLine("[Effect] the screen shakes");
                    break;
                case "TransitionDeparting":
                    // Also shows the pending unlock and its remaining seconds when PlayerPrefs
                    // holds ChapterToUnlock.
                    Console.WriteLine("[Chapters] unlocked up to " + GlobalVariables.lastUnlockedChapter + ", completed " + GlobalVariables.lastCompletedChapter
                        + (PlayerPrefs.HasKey("ChapterToUnlock") ? "; chapter " + PlayerPrefs.GetInt("ChapterToUnlock") + " unlocks in " + PlayerPrefs.GetInt("ChapterUnlockRemainingTime") + " s" : string.Empty));
                    break;
            }
        }

        static string Look(StoryCharacter character)
        {
            // Counts the active outfit and hairstyle objects among the character's own.
            GameObject[] outfit = character.outfits.Where(o => o.activeSelf).ToArray();
            GameObject[] hair = character.hairstyles.Where(h => h.activeSelf).ToArray();
            // Anything but exactly one of each, as during a change, gives null, and Show then
            // prints nothing.
            if (outfit.Length != 1 || hair.Length != 1)
            {
                return null;
            }
            // The glasses part appears only for characters with a glasses object: "casual, long
            // hair, no glasses".
            return outfit[0].name + ", " + hair[0].name + " hair" + (character.glasses == null ? string.Empty : character.glasses.activeSelf ? ", glasses" : ", no glasses");
        }

        /// <summary>Prints the value when it differs from the one shown last; null shows nothing.</summary>
        static void Show(string key, string value, string format)
        {
            string last;
            // A missing key leaves last null, so a first null value prints nothing and a first
            // real value prints.
            shown.TryGetValue(key, out last);
            if (value != last)
            {
                // Stored even when null, so a value that goes away and comes back prints again:
                // selfie up, gone, up prints twice.
                shown[key] = value;
                if (value != null)
                {
                    Console.WriteLine(format, value);
                }
            }
        }
    }
}
