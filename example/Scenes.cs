// The engine's part of the example: builds the objects that the game's scenes and prefabs hold in
// Unity, with the fields the inspector would set and the animation events the clips would send.
// The tests build their scenes here too.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Example
{
    /// <summary>
    /// Builds each scene's object tree in code. Setup points Resources at a folder and installs
    /// Build as the Host's scene builder, which picks a builder by scene name. The builders share
    /// Child, which walks a slash path and creates what is missing, and Animated, which adds an
    /// Animator, AnimEvents and a table of state events, each calling a method after a delay.
    /// Canvases are built inactive and turned on once their fields are set. WaitsForPlayer and
    /// Private read game state, private fields included, for the console driver.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Scene order for loads by index; index 0, "_Intro", is the first scene Program loads.
        /// Setup hands the Host a copy.
        /// </summary>
        public static readonly string[] BuildList = { "_Intro", "_Splash", "MainScene", "Loading", "Gameplay" };

        /// <summary>Seconds that the clips of the gameplay scene take before their events.</summary>
        public const float EmotionClip = 0.6f, SmsClip = 0.8f, EffectClip = 1f, TransitionClip = 0.5f, PopUpClip = 0.3f;

        public static void Setup(string resourcesFolder)
        {
            // Must run before any scene load, since Build is what the Host calls to fill a loaded
            // scene.
            Resources.Root = resourcesFolder;
            Host.Scenes = new List<string>(BuildList);
            Host.BuildScene = Build;
        }

        static void Build(string sceneName)
        {
            // A name not listed here builds nothing.
            switch (sceneName)
            {
                case "Gameplay":
                    BuildGameplay();
                    break;
                case "MainScene":
                    BuildMainScene();
                    break;
                case "_Intro":
                    BuildIntro();
                    break;
                case "_Splash":
                    BuildSplash();
                    break;
                case "Loading":
                    BuildCamera();
                    // The Loading scene has only a camera and the LoadingScene component.
                    new GameObject("Loading").AddComponent<LoadingScene>();
                    break;
            }
        }

        /// <summary>The first scene: the intro's bar, and the black background behind a start ad.</summary>
        static void BuildIntro()
        {
            BuildCamera();
            GameObject canvas = Root("Canvas");
            // Inactive while its fields are set, so the intro component wakes with progressBar and
            // blackBg already assigned when the canvas is turned on.
            canvas.SetActive(false);
            StartInterstitialIntro intro = canvas.AddComponent<StartInterstitialIntro>();
            intro.progressBar = Child(canvas, "ProgressBar").AddComponent<Image>();
            // The bar starts empty and the black background stays hidden until an ad starts.
            intro.progressBar.fillAmount = 0;
            intro.blackBg = Child(canvas, "BlackBg").AddComponent<Image>();
            intro.blackBg.enabled = false;
            canvas.SetActive(true);
        }

        /// <summary>The splash with its bar, and the CrossPromotion object that the scene keeps.</summary>
        static void BuildSplash()
        {
            BuildCamera();
            Root("CrossPromotion").AddComponent<CrossPromotion>();
            GameObject canvas = Root("Canvas");
            canvas.SetActive(false);
            // Same order as the intro: the bar is assigned before the canvas is turned on.
            canvas.AddComponent<SplashScene>().progressBar = Child(canvas, "ProgressBar").AddComponent<Image>();
            canvas.SetActive(true);
        }

        /// <summary>
        /// Whether the game waits for the player: a finished line, a phone to open, answers, a popup,
        /// the selfie camera, or the chapter list ready for a click; not while the chapter is being left,
        /// nor in the intro, the splash or the Loading scene.
        /// </summary>
        public static bool WaitsForPlayer()
        {
            StoryManager story = Object.FindObjectOfType<StoryManager>();
            if (story != null)
            {
                // A non-empty sceneToLoad means the chapter is being left; returning false keeps
                // Settle running frames into the next scene.
                if (GlobalVariables.sceneToLoad.Length > 0)
                {
                    return false;
                }
                MenuManager menus = story.transform.parent.GetComponent<MenuManager>();
                // A finished line counts only once the emotion clip is done; answers count only
                // when a choice button is interactable and responses are not locked.
                return (story.canTapToContinue && !Private<bool>(story, "waitForEmotion"))
                    || Private<bool>(story, "mustClickToContinueActivity")
                    || (!StoryManager.cannotClickAgainOnResponse && Object.FindObjectsOfType<ChoiceButton>().Any(b => b.GetComponent<Button>().interactable))
                    || (menus.currentPopUpMenu != null && menus.currentPopUpMenu.activeSelf)
                    || SelfieHandler.Instance.selfieScreen.activeSelf;
            }
            MainScene mainScene = Object.FindObjectOfType<MainScene>();
            // No StoryManager and no MainScene, as in the intro, splash or Loading scene, means
            // not waiting.
            return mainScene != null && !mainScene.cantClickOnChapter;
        }

        /// <summary>The objects the first scene creates and keeps across scene loads.</summary>
        public static void BuildPersistent()
        {
            // One root holds both the global variables and the notifications manager; the others
            // get a root each.
            GameObject managers = Root("Managers");
            managers.AddComponent<GlobalVariables>();
            managers.AddComponent<NotificationsManager>();
            Root("ZenvirixCMS").AddComponent<ZenvirixCMS>();
            Root("ZenvirixAndroidInApps").AddComponent<ZenvirixAndroidInApps>();
            Root("TimerTickChapters").AddComponent<TimerTickChapters>();
            Root("AssetBundleManager").AddComponent<AssetBundleManager>();

            GameObject fakeLoading = Root("FakeLoading");
            // The overlay's children come first; Child reuses the Overlay they created, and it is
            // then turned off before FakeLoading is added.
            Child(fakeLoading, "Overlay/Background");
            Child(fakeLoading, "Overlay/Spinner");
            Child(fakeLoading, "Overlay").SetActive(false);
            fakeLoading.AddComponent<FakeLoading>();

            GameObject sounds = Root("SoundManager");
            SoundManager soundManager = sounds.AddComponent<SoundManager>();
            // Each public AudioSource field of SoundManager gets a child and a clip named after
            // the field, so a new AudioSource field is filled with no change here.
            foreach (var field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
            {
                AudioSource source = Child(sounds, field.Name).AddComponent<AudioSource>();
                source.clip = new AudioClip { name = field.Name };
                field.SetValue(soundManager, source);
            }
        }

        /// <summary>
        /// The gameplay scene for GlobalVariables.currentChapterSelected, its chapter XML found in
        /// Resources as "ChapterNN_en". The canvas is built inactive and activated last, as a scene
        /// load wakes its objects.
        /// </summary>
        public static void BuildGameplay()
        {
            // Grayscale starts off, which matches the "memory" value Program presets on each scene
            // load.
            BuildCamera().AddComponent<Grayscale>().enabled = false;

            ChapterManager chapter = ScriptableObject.CreateInstance<ChapterManager>();
            // Two actors with their outfits and hairstyles; BuildCharacter creates one object per
            // item name for actors listed here.
            chapter.characterThumbnails = new[]
            {
                Actor("Me", new[] { "casual", "dress" }, new[] { "long", "bun" }),
                Actor("Anna", new[] { "uniform", "party" }, new[] { "ponytail" })
            };
            ScriptableObjectChapter chapterHolder = Root("Chapter").AddComponent<ScriptableObjectChapter>();
            chapterHolder.scriptableObj = chapter;

            GameObject canvas = Root("Canvas");
            canvas.SetActive(false);
            canvas.AddComponent<MenuManager>();
            Child(canvas, "TopBar/ButtonHome");

            BackgroundHandler background = Child(canvas, "BackgroundHandler").AddComponent<BackgroundHandler>();
            background.bgManager = chapterHolder;
            background.background = Child(canvas, "Background").AddComponent<Image>();
            // LeftToRight calls BgEffectCompleted and FadeOutFadeIn calls
            // DoActionIfHaveAnyAfterFadeIn, each EffectClip (1 s) after the state starts.
            background.bgEffectsAnimator = Animated(Child(canvas, "BgEffects"), ("LeftToRight", "BgEffectCompleted", EffectClip), ("FadeOutFadeIn", "DoActionIfHaveAnyAfterFadeIn", EffectClip));
            GameObject transition = Child(canvas, "Transition");
            // TransitionOff has two events at the same delay, BgEffectCompleted and DisableObject;
            // TransitionOn calls LoadScene after TransitionClip (0.5 s).
            background.transitionAnimator = Animated(transition, ("TransitionOn", "LoadScene", TransitionClip), ("TransitionOff", "BgEffectCompleted", TransitionClip), ("TransitionOff", "DisableObject", TransitionClip));
            transition.SetActive(false);

            GameObject story = Child(canvas, "StoryManager");
            StoryManager storyManager = story.AddComponent<StoryManager>();
            storyManager.scriptableObjectChapter = chapterHolder;
            storyManager.tutorialHolder = Child(story, "TutorialHolder");
            Child(story, "TutorialHolder/AnimationHolder/TapToContinueText").AddComponent<Text>();
            storyManager.tutorialHolder.SetActive(false);

            GameObject characters = Child(canvas, "AllCharacters");
            storyManager.allCharactersHolder = characters.transform;
            // The chapter's actors are built first, so a special actor that the XML already names
            // is not built a second time.
            foreach (string actor in ActorsOfChapter())
            {
                storyManager.listOfCharacters.Add(BuildCharacter(characters, actor, chapter));
            }
            foreach (string special in new[] { "Narator", "SMS", "Call", "Narator_Clock", "Narator_Calendar" })
            {
                // Without this check Child would return the existing object and a second
                // StoryCharacter would be added to it.
                if (characters.transform.Find("Character_" + special) == null)
                {
                    storyManager.listOfCharacters.Add(BuildCharacter(characters, special, chapter));
                }
            }

            // Each slot's animator is on the named object and the character goes in its Holder
            // child.
            storyManager.leftCharacterHolder = Slot(canvas, "LeftSlot");
            storyManager.rightCharacterHolder = Slot(canvas, "RightSlot");
            storyManager.middleCharacterHolder = Slot(canvas, "MiddleSlot");
            storyManager.leftCharacterText = Bubble(canvas, "LeftBubble");
            storyManager.rightCharacterText = Bubble(canvas, "RightBubble");
            storyManager.middleCharacterText = Bubble(canvas, "MiddleBubble");
            storyManager.leftCharacterCloudText = Bubble(canvas, "LeftCloud");
            storyManager.rightCharacterCloudText = Bubble(canvas, "RightCloud");
            storyManager.leftCharacterNameHolder = Child(canvas, "LeftBubble/NameHolder/Name").AddComponent<TextMeshProUGUI>();
            storyManager.rightCharacterNameHolder = Child(canvas, "RightBubble/NameHolder/Name").AddComponent<TextMeshProUGUI>();
            storyManager.middleCharacterNameHolder = Child(canvas, "MiddleBubble/NameHolder/Name").AddComponent<TextMeshProUGUI>();

            // Animated with no events: the animator exists but no clip calls a method.
            storyManager.transparentBackgroundAnimator = Animated(Child(canvas, "Choices/ChoicesTransparentBG"));
            storyManager.leftCharacterChoicesHolder = ChoicesHolder(canvas, "Choices/LeftChoices");
            storyManager.rightCharacterChoicesHolder = ChoicesHolder(canvas, "Choices/RightChoices");
            storyManager.middleCharacterChoicesHolder = ChoicesHolder(canvas, "Choices/MiddleChoices");

            GameObject prefabs = Root("Prefabs");
            // The templates are kept under an inactive root, so their components do not run as
            // part of the scene.
            prefabs.SetActive(false);
            storyManager.choiceAnswerPrefab = AnswerPrefab(prefabs, "ChoiceAnswer", false);
            storyManager.choiceAnswerWithThumbPrefab = AnswerPrefab(prefabs, "ChoiceAnswerWithThumb", true);
            storyManager.choiceQuestionPrefab = Child(prefabs, "ChoiceQuestion");
            Child(prefabs, "ChoiceQuestion/Text").AddComponent<TextMeshProUGUI>();
            storyManager.choiceQuestionForThumbsPrefab = Child(prefabs, "ChoiceQuestionForThumbs");
            Child(prefabs, "ChoiceQuestionForThumbs/Text").AddComponent<TextMeshProUGUI>();

            SelfieHandler selfie = Child(canvas, "Selfie").AddComponent<SelfieHandler>();
            selfie.selfieScreen = Child(canvas, "Selfie/SelfieScreen");
            // The camera screen is hidden until a selfie starts; Program's selfie command checks
            // this object.
            selfie.selfieScreen.SetActive(false);

            GameObject returnHome = PopUp(canvas, "ReturnToHomePopup");
            // Texts that the return-home popup's body holds, all as TextMeshPro components.
            foreach (string text in new[] { "HeaderHolder/Header/Title", "TextHolder/TextBody", "ButtonYES/TextYES", "ButtonNO/TextNO" })
            {
                Child(returnHome, "AnimationHolder/Body/" + text).AddComponent<TextMeshProUGUI>();
            }
            GameObject enterName = PopUp(canvas, "PopUpEnterCharacterName");
            // The empty-name error starts disabled; Observe prints it when it turns on.
            Child(enterName, "AnimationHolder/Body/TextHolder/TextError").AddComponent<TextMeshProUGUI>().enabled = false;
            Child(enterName, "AnimationHolder/Body/InputField").AddComponent<TMP_InputField>();

            // The null method makes Animated skip the event, so the canvas gets an Animator and
            // AnimEvents with no ShakeScreen event.
            Animated(canvas, ("ShakeScreen", null, 0f));
            canvas.SetActive(true);
        }

        /// <summary>The chapter selection scene, as far as the game's scripts reach it.</summary>
        public static void BuildMainScene()
        {
            BuildCamera();
            GameObject prefabs = Root("Prefabs");
            prefabs.SetActive(false);

            GameObject canvas = Root("Canvas");
            canvas.SetActive(false);
            canvas.AddComponent<MenuManager>();
            MainScene mainScene = canvas.AddComponent<MainScene>();
            // After TransitionClip the departing transition calls CanClickOnChaptersAgain; Program
            // prints the chapter summary when this state plays.
            mainScene.transitionAnimator = Animated(Child(canvas, "Transition"), ("TransitionDeparting", "CanClickOnChaptersAgain", TransitionClip));
            Child(canvas, "Chapters");
            // Both popups are built closed; Program prints their Open states as store and video
            // messages.
            PopUp(canvas, "PopUpNoInApp");
            PopUp(canvas, "PopUpVideoNotAvailable");
            FacebookNativeAdChapterController nativeAds = Child(canvas, "NativeAds").AddComponent<FacebookNativeAdChapterController>();
            nativeAds.nativeAdPrefab = NativeAdPrefab(prefabs);
            canvas.SetActive(true);
        }

        /// <summary>A chapter-list ad slot: child 0 the ad, child 1 its placeholder.</summary>
        public static GameObject NativeAdPrefab(GameObject prefabs)
        {
            GameObject slot = Child(prefabs, "NativeAdChapter");
            // Creating Ad/Button first makes Ad child 0, and the Placeholder made after it child
            // 1.
            Child(slot, "Ad/Button").AddComponent<Button>();
            Child(slot, "Ad/Button/Title").AddComponent<Text>();
            Child(slot, "Ad/Button/InstallText").AddComponent<Text>();
            Child(slot, "Placeholder");
            FacebookNativeAdChapterInstance instance = slot.AddComponent<FacebookNativeAdChapterInstance>();
            instance.iconImage = Child(slot, "Ad/Icon").AddComponent<Image>();
            instance.adChoices = Child(slot, "Ad/AdChoices").AddComponent<AudienceNetwork.AdChoices>();
            return slot;
        }

        static GameObject BuildCamera()
        {
            GameObject camera = Root("Main Camera");
            // The MainCamera tag is what Camera.main looks for; Observe reads the Grayscale effect
            // through it.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            return camera;
        }

        /// <summary>The actors named by the chapter XML's characters_en, "Name#..." entries.</summary>
        static IEnumerable<string> ActorsOfChapter()
        {
            // Pads to two digits: chapter 7 gives "07", chapter 12 gives "12".
            string number = GlobalVariables.currentChapterSelected >= 10 ? GlobalVariables.currentChapterSelected.ToString() : "0" + GlobalVariables.currentChapterSelected;
            // Loads "Chapter07_en" for chapter 7; anything but a TextAsset gives null.
            TextAsset xml = Resources.Load("Chapter" + number + "_en") as TextAsset;
            if (xml == null)
            {
                // Without the XML no actors are built, and only the special characters are added.
                return Enumerable.Empty<string>();
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml.text);
            // "Me#a,Anna#b" gives Me and Anna; an entry without '#' is kept whole, and spaces are
            // not trimmed.
            return document.SelectSingleNode("xml/characters_en").InnerText.Split(',').Select(entry => entry.Split('#')[0]);
        }

        static ChapterManager.CharacterThumbnail Actor(string actorName, string[] clothes, string[] hair)
        {
            // Each clothes and hair name becomes a ClothesItem holding only that name.
            return new ChapterManager.CharacterThumbnail
            {
                actorName = actorName,
                clothesSimple = clothes.Select(item => new ChapterManager.ClothesItem { name = item }).ToArray(),
                hairstylesSimple = hair.Select(item => new ChapterManager.ClothesItem { name = item }).ToArray()
            };
        }

        /// <summary>
        /// "Character_" + actor, hidden until it speaks. Child 0, AnimationHolder, plays the poses and
        /// emotions; the phone, the clock and the calendar are special actors.
        /// </summary>
        static StoryCharacter BuildCharacter(GameObject holder, string actor, ChapterManager chapter)
        {
            // Hidden until the story shows it.
            GameObject character = Child(holder, "Character_" + actor);
            character.SetActive(false);
            // Created first, so AnimationHolder is child 0.
            GameObject animation = Child(character, "AnimationHolder");
            StoryCharacter storyCharacter = character.AddComponent<StoryCharacter>();
            storyCharacter.name = actor;
            // Special means a name starting with "Narator" (Narator, Narator_Clock,
            // Narator_Calendar), SMS or Call.
            storyCharacter.actorIsSpecialType = actor.StartsWith("Narator") || actor == "SMS" || actor == "Call";

            if (actor == "SMS")
            {
                // WriteSMS calls FinishWaitSMSTexting after SmsClip (0.8 s).
                Animated(animation, ("WriteSMS", "FinishWaitSMSTexting", SmsClip));
                PhoneParts(animation);
                // The hidden thumb starts disabled; the visible thumb and the name come from
                // PhoneParts.
                Child(animation, "PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumbHidden").AddComponent<Image>().enabled = false;
                Child(animation, "PhoneHolder/IncomingMessageHolder/SMSBackground/Text").AddComponent<TextMeshProUGUI>();
            }
            else if (actor == "Call")
            {
                Animated(animation);
                PhoneParts(animation);
                foreach (string part in new[] { "IncomingCallHolder", "CallingHolder", "TalkingHolder" })
                {
                    // All three call states start hidden.
                    Child(animation, "PhoneHolder/TextHolder/" + part).SetActive(false);
                }
            }
            else if (actor == "Narator_Calendar")
            {
                Animated(animation);
                Calendar calendar = Child(animation, "Calendar").AddComponent<Calendar>();
                // FlipPage calls AnimateNextDayInCalendar after TransitionClip (0.5 s).
                calendar.pageAnimator = Animated(Child(animation, "Calendar/Page"), ("FlipPage", "AnimateNextDayInCalendar", TransitionClip));
                calendar.dayText = Child(animation, "Calendar/Day").AddComponent<TextMeshProUGUI>();
                calendar.monthText = Child(animation, "Calendar/Month").AddComponent<TextMeshProUGUI>();
            }
            else
            {
                // Ordinary actors play "neutral", which calls FinishWaitForEmotion after
                // EmotionClip (0.6 s).
                Animated(animation, ("neutral", "FinishWaitForEmotion", EmotionClip));
                int index = chapter.GetIndexOfActor(actor);
                // GetIndexOfActor gives a negative index for an actor missing from
                // characterThumbnails; such an actor gets no outfits, hairstyles or lips.
                if (index >= 0)
                {
                    // One child per item name under Outfits and Hairstyles, in the order of the
                    // thumbnail's lists.
                    storyCharacter.outfits = chapter.characterThumbnails[index].clothesSimple.Select(item => Child(animation, "Outfits/" + item.name)).ToArray();
                    storyCharacter.hairstyles = chapter.characterThumbnails[index].hairstylesSimple.Select(item => Child(animation, "Hairstyles/" + item.name)).ToArray();
                    storyCharacter.lips = Child(animation, "Lips").AddComponent<Image>();
                }
                if (actor == "Me")
                {
                    // Only "Me" gets a glasses object, so only Me's look can mention glasses.
                    storyCharacter.glasses = Child(animation, "Glasses");
                }
            }
            return storyCharacter;
        }

        static void PhoneParts(GameObject animation)
        {
            Child(animation, "PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumb").AddComponent<Image>();
            Child(animation, "PhoneHolder/TextHolder/CharacterThumbAndNameHolder/Name").AddComponent<TextMeshProUGUI>();
        }

        /// <summary>A character place: the slot animates, its child holds the character.</summary>
        static GameObject Slot(GameObject canvas, string slotName)
        {
            Animated(Child(canvas, slotName));
            // The slot object carries the animator, and the returned Holder child is where the
            // character goes.
            return Child(canvas, slotName + "/Holder");
        }

        /// <summary>A speech bubble or thought cloud: its animator two levels above the text.</summary>
        static TextMeshProUGUI Bubble(GameObject canvas, string bubbleName)
        {
            Animated(Child(canvas, bubbleName));
            // The animator is on the bubble's root, two levels above the returned text.
            return Child(canvas, bubbleName + "/Bubble/Text").AddComponent<TextMeshProUGUI>();
        }

        static Transform ChoicesHolder(GameObject canvas, string path)
        {
            Animated(Child(canvas, path));
            // The choices object carries the animator, and its Holder child's transform is
            // returned.
            return Child(canvas, path + "/Holder").transform;
        }

        static GameObject AnswerPrefab(GameObject prefabs, string prefabName, bool withThumb)
        {
            GameObject answer = Child(prefabs, prefabName);
            // Both answer templates get a button and a text; only the thumb version also gets a
            // thumb image.
            answer.AddComponent<Button>();
            Child(answer, "Text").AddComponent<TextMeshProUGUI>();
            if (withThumb)
            {
                Child(answer, "ThumbMask/Thumb").AddComponent<Image>();
            }
            ChoiceButton choiceButton = answer.AddComponent<ChoiceButton>();
            // The price holder and price text are set on the ChoiceButton.
            choiceButton.priceHolder = Child(answer, "PriceHolder");
            choiceButton.priceText = Child(answer, "PriceHolder/Price").AddComponent<TextMeshProUGUI>();
            return answer;
        }

        /// <summary>A popup that opens and closes through Menu; the closing clip ends with ResetObject.</summary>
        static GameObject PopUp(GameObject canvas, string popUpName)
        {
            GameObject popUp = Child(canvas, "PopUps/" + popUpName);
            // Starts closed; the IsOpen transitions play Open or Close, and Close calls
            // ResetObject after PopUpClip (0.3 s).
            popUp.SetActive(false);
            Animator animator = Animated(popUp, ("Close", "ResetObject", PopUpClip));
            animator.AddTransition("IsOpen", true, "Open");
            animator.AddTransition("IsOpen", false, "Close");
            popUp.AddComponent<Menu>();
            return popUp;
        }

        /// <summary>An Animator with AnimEvents to receive the events, and the clips' event table.</summary>
        static Animator Animated(GameObject target, params (string state, string method, float delay)[] events)
        {
            Animator animator = target.AddComponent<Animator>();
            target.AddComponent<AnimEvents>();
            // Entries with a null method are skipped, so no event is registered for them.
            foreach (var clipEvent in events.Where(e => e.method != null))
            {
                animator.AddEvent(clipEvent.state, clipEvent.method, clipEvent.delay);
            }
            return animator;
        }

        /// <summary>A private field of a game object, read the way the screen shows it.</summary>
        public static T Private<T>(object target, string field)
        {
            // Looks only for instance non-public fields on the runtime type; a misspelled name
            // makes GetField return null and the call throw.
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        static GameObject Root(string objectName)
        {
            return new GameObject(objectName);
        }

        /// <summary>The object at the path under parent, created with the missing ones on the way.</summary>
        public static GameObject Child(GameObject parent, string path)
        {
            Transform current = parent.transform;
            // Each segment is looked up among the current object's direct children, so a path
            // built earlier is reused: "LeftBubble/NameHolder/Name" shares the LeftBubble made by
            // Bubble.
            foreach (string part in path.Split('/'))
            {
                Transform next = current.Find(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    // Passing false keeps the new object's local position instead of its world
                    // position.
                    next.SetParent(current, false);
                }
                current = next;
            }
            return current.gameObject;
        }
    }
}
