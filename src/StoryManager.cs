/*
 * Plays a branching story chapter read from XML. Awake loads the chapter for the selected
 * language, restores the saved cursor, choice path and conditions from PlayerPrefs, then starts
 * the first story item after a delay. LoadStoryItem skips items whose condition fails and turns
 * StoryLine/Narator and Choices items into Line and Answer objects; ShowNextLine runs each line's
 * actions, places the speaker and types the text. Taps reach ShowFullText, which finishes typing,
 * advances or builds answer buttons, and HandleResponse enters the chosen branch, tracked by two
 * parallel stacks of indexes and nodes. Steps that wait on animations are parked in doAction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using UnityEngine;
using System.Linq;
using TMPro;
using UnityEngine.UI;

public class StoryManager : MonoBehaviour
{
    /// <summary>
    /// Signature of the parked follow-up step held in doAction; it takes and returns nothing, so
    /// TypeTextAction and ShowNextLineAfterAction both fit.
    /// </summary>
    private delegate void ActionDelegate();
    public ScriptableObjectChapter scriptableObjectChapter;
    /// <summary>
    /// Multiplier on the frame time that TypeText waits after each visible character; at 60 fps
    /// that is about 3 / 60 = 0.05 s per letter.
    /// </summary>
    private float typingTextDuration = 3.0f;

    /// <summary>
    /// Pool parent for every character object, each looked up as "Character_" + actor name; an
    /// outgoing speaker is disabled and reparented back here, and the chosen one is borrowed into a
    /// position holder.
    /// </summary>
    public Transform allCharactersHolder;

    [Space(10)]
    public GameObject leftCharacterHolder;
    /// <summary>
    /// Position holders that SetupCharacter reparents the active character under; the Animator on
    /// each holder's parent plays "Show" and "Hide" for that whole side.
    /// </summary>
    public GameObject rightCharacterHolder;
    public GameObject middleCharacterHolder;

    [Space(10)]
    public TextMeshProUGUI leftCharacterText;
    /// <summary>
    /// Speech text fields per side; the Animator two levels up (parent.parent) drives the bubble
    /// with "ShowText", "HideText", "ShowOnlyTapButton" and "HideOnlyTapButton".
    /// </summary>
    public TextMeshProUGUI rightCharacterText;
    public TextMeshProUGUI middleCharacterText;

    [Space(10)]
    public TextMeshProUGUI leftCharacterNameHolder;
    /// <summary>
    /// Name labels per side; SetupCharacter points nameForActiveCharacter at one of these unless
    /// SMS mode redirects it into the phone UI.
    /// </summary>
    public TextMeshProUGUI rightCharacterNameHolder;
    public TextMeshProUGUI middleCharacterNameHolder;

    [Space(10)]
    public Transform leftCharacterChoicesHolder;
    /// <summary>
    /// Answer containers per side, chosen only for Choices items; their parent animates
    /// "ShowChoices"/"HideChoices", and a child named "ChoicesTransparentBG" two levels up dims the
    /// scene.
    /// </summary>
    public Transform rightCharacterChoicesHolder;
    public Transform middleCharacterChoicesHolder;

    [Space(10)]
    public TextMeshProUGUI leftCharacterCloudText;
    /// <summary>
    /// Thought-cloud text used instead of the speech text while the Thinking action is on; only
    /// left and right have one, the middle side always uses middleCharacterText.
    /// </summary>
    public TextMeshProUGUI rightCharacterCloudText;

    [Space(10)]
    [HideInInspector] public int lastMessageType_left;
    [HideInInspector] public int lastMessageType_right;
    /// <summary>
    /// True when the bubble has to play its show animation for the current line, because its kind
    /// or side changed.
    /// </summary>
    private bool shouldAnimateMessageType = true;
    /// <summary>
    /// True when the speaker differs from the previous line; it triggers the holder's "Show"
    /// animation, a side flip in ping-pong mode and an emotion reset.
    /// </summary>
    private bool shouldAnimateCharacter = true;

    private bool firstAppearanceOfAnyCharacter = true;

    /// <summary>
    /// Serializable so name/sprite pairs can be edited in the Inspector.
    /// </summary>
    [Serializable]
    public class PhoneThumbnail
    {
        public string name;
        public Sprite thumbnail;
    }

    /// <summary>
    /// Whole chapter document; top-level items are xml/storyItem, and a Choices item holds one
    /// storyItem per response id whose own storyItem children form the branch.
    /// </summary>
    public XmlDocument xml;

    /// <summary>
    /// Position of the current item among its siblings, the storyItem children of the top stack
    /// node's parent; saved to PlayerPrefs after each load.
    /// </summary>
    [HideInInspector] public int currentStoryItemIndex;
    /// <summary>
    /// Index of the next line to show in the current item: TypeText increments it after a line
    /// finishes, so while a line is on screen it already points one past it. For a Choices item it
    /// goes from 0 to 1 once the question is typed, which is the state ShowFullText waits for.
    /// </summary>
    [HideInInspector] public int currentStoryLineIndex;
    /// <summary>
    /// Either "StoryLine" (also used for Narator items) or "Choices"; Background items leave it
    /// unchanged.
    /// </summary>
    [HideInInspector] public string currentStoryItemType;

    /// <summary>
    /// Parallel stacks with one entry per nesting depth; the last entries are the item now playing.
    /// Example: choosing response 2 on top-level item 5 and playing that branch's item 0 gives
    /// indexes [5, 0] and nodes [storyItem 5, storyItem 5 / storyItem 2 / storyItem 0].
    /// </summary>
    [HideInInspector] public List<int> currentStoryItemIndexList;
    [HideInInspector] public List<XmlNode> currentStoryItemNodeList;

    /// <summary>
    /// Reused between items; its lines list is the same object as temporaryStoryLines, so clearing
    /// that list at the next LoadStoryItem also empties these lines.
    /// </summary>
    public StoryLine currentStoryLineItem = null;
    /// <summary>
    /// Reused between Choices items; answers refers to temporaryAnswers, which is cleared and
    /// refilled for each Choices item.
    /// </summary>
    public Choices currentChoicesItem = null;

    /// <summary>
    /// Set by a tap while typing runs; TypeText then leaves its loop, shows the whole text and
    /// resets the flag.
    /// </summary>
    public bool showFullMessage = false;
    /// <summary>
    /// Becomes true when a line has fully typed or a nesting level was popped; ShowFullText
    /// requires it before advancing and clears it at once, so one tap advances only once.
    /// </summary>
    public bool canTapToContinue = false;
    public List<StoryCharacter> listOfCharacters;

    public GameObject choiceAnswerPrefab;
    public GameObject choiceAnswerWithThumbPrefab;
    public GameObject choiceQuestionPrefab;
    public GameObject choiceQuestionForThumbsPrefab;

    public Animator transparentBackgroundAnimator;

    public int selectedChoiceResponseID;

    /// <summary>
    /// Static so other scripts can read and set it. While it is true, HandleActions keeps SMS or
    /// call mode running even if the line lacks Sms or PhoneCall; it is reset to false whenever
    /// answer buttons are built and when a response is handled.
    /// </summary>
    public static bool responseSelected;

    /// <summary>
    /// Reset to false in Awake and each time the answer buttons are shown.
    /// </summary>
    public static bool cannotClickAgainOnResponse = false;

    /// <summary>
    /// Character object currently on screen; actions such as Sms, PhoneCall, Clock or Calendar
    /// replace it before SetupCharacter runs.
    /// </summary>
    [HideInInspector] public Transform activeCharacter;

    List<Line> temporaryStoryLines;
    List<string> temporaryActions;
    List<Answer> temporaryAnswers;

    /// <summary>
    /// Set by the Thinking action and cleared at the start of every ShowNextLine, so a thought
    /// bubble lasts for one line.
    /// </summary>
    bool activeCharacterIsThinking = false;
    /// <summary>
    /// Tells SetupCharacter that an action already picked activeCharacter, so it must not look one
    /// up by the line's actor; SetupCharacter clears it when done.
    /// </summary>
    private bool characterSetWithAction = false;

    /// <summary>
    /// Set by ChangeBg, Selfie and ChangePlayerName; ShowNextLine then skips character setup, parks
    /// ShowNextLineAfterAction in doAction and clears the flag.
    /// </summary>
    [HideInInspector] public bool animationForActionIsActive;
    /// <summary>
    /// True while the SMS phone stands in for the speaker; it forces the middle position and
    /// redirects the text and name fields into the phone UI.
    /// </summary>
    private bool smsActive;
    /// <summary>
    /// Set by the first Sms or HiddenSms; the next tap in ShowFullText opens the message and runs
    /// the parked step instead of advancing.
    /// </summary>
    private bool mustClickToContinueActivity = false;
    private bool textObjectOverridenWithAction = false;
    /// <summary>
    /// Makes SetupCharacter play "WriteSMS" again when a later message comes from a different
    /// sender than the last one.
    /// </summary>
    private bool animateCharacterSMS;
    /// <summary>
    /// Animation for the first message of an SMS run: 1 plays "IncomingSMS", 2 plays "WriteSMS";
    /// SetupCharacter resets it to 0 after playing.
    /// </summary>
    private int firstSMStype;

    /// <summary>
    /// The line currently being shown; actions read its actor and emotion, and the parked typing
    /// steps type it later.
    /// </summary>
    private Line temporaryLineForVariousPurposes;

    /// <summary>
    /// Phone call state: 0 none, 1 ringing or dialing, 2 talking. SetupCharacter plays
    /// "PhoneRingStart" for 1 and "PhoneTalking" for 2.
    /// </summary>
    private int phoneCallActive = 0;
    /// <summary>
    /// True until the first LoadStoryItem finishes; while true, the restored line index is kept and
    /// the saved characterPosition is used instead of Left.
    /// </summary>
    private bool firstLoad = true;
    /// <summary>
    /// Shown in place of the speaker's name for lines with the HideName action.
    /// </summary>
    string hiddenName = "???????";

    /// <summary>
    /// Forces the holder's "Show" animation at the next SetupCharacter, after a background change
    /// or selfie hid the character.
    /// </summary>
    private bool animateCharacterOverride = false;
    /// <summary>
    /// Set when an empty line showed only the tap button; the next line with text forces "ShowText"
    /// so the bubble comes back.
    /// </summary>
    private bool animateMessageOverride = false;

    private List<int> listOfIndexesForNestedChoices;
    /// <summary>
    /// Blocks taps in ShowFullText while an emotion change is pending; cleared by
    /// FinishWaitForEmotion, or at once when no emotion change is needed.
    /// </summary>
    private bool waitForEmotion = false;
    /// <summary>
    /// Holds off typing until the SMS animation has played; SetupSMSparams clears it and starts
    /// typing.
    /// </summary>
    private bool waitForAnimateSMStexting = false;

    /// <summary>
    /// Set by HideName and cleared at the next ShowNextLine, so it covers one line.
    /// </summary>
    private bool activeCharacterHideName = false;
    /// <summary>
    /// True while the hidden-sender thumbnail overlay is visible; the next Sms or SmsMe hides it
    /// again.
    /// </summary>
    private bool hiddenSMSactive;

    /// <summary>
    /// In ping-pong mode, lets the first non-narrator line take the requested position instead of
    /// flipping from the default one.
    /// </summary>
    private bool dontChangeCharacterPositionFirstTime = true;

    /// <summary>
    /// Stored in PlayerPrefs as an int (Left 0, Right 1, Middle 2), so reordering the members
    /// changes which side a saved game resumes on.
    /// </summary>
    enum Positions
    {
        Left,
        Right,
        Middle
    }

    /// <summary>
    /// Parked follow-up step; run and cleared by DoActionIfHaveAny, or by ShowFullText when an SMS
    /// or call waits for a tap.
    /// </summary>
    ActionDelegate doAction;

    private Positions characterPosition;
    
    /// <summary>
    /// Holder the active character sits under; its parent's Animator hides and shows the whole
    /// side.
    /// </summary>
    private Transform objectForCharacterPosition;
    /// <summary>
    /// Answer container on the side of the current Choices question.
    /// </summary>
    private Transform activeChoiceHolder;
    /// <summary>
    /// Text field the current line is typed into; set to null after a background change, so later
    /// uses check it first.
    /// </summary>
    private TextMeshProUGUI textForActiveCharacter;
    private TextMeshProUGUI nameForActiveCharacter;

    /// <summary>
    /// Delay before the first item starts; Awake sets it after LoadXML, replacing any value
    /// LoadProgress assigned.
    /// </summary>
    private float initialDelay;

    //Conditions
    public List<string> listOfConditionsGlobal;
    /// <summary>
    /// Condition lists: global holds the conditions saved for chapters 1 to lastUnlockedChapter,
    /// minus cleared ones, plus those set during play, and item conditions are tested against it;
    /// current chapter holds this chapter's own set, written back under "Conditions_Chapter" +
    /// chapter; cleared holds names removed by ClearCondition.
    /// </summary>
    public List<string> listOfConditionsCurrentChapter;
    public List<string> listOfClearedConditions;

    public GameObject tutorialHolder;

    /// <summary>
    /// Only used to build the Resources path of the shortened test chapter, e.g. chapter 3 gives
    /// "Chapter03_en shortened".
    /// </summary>
    public static string fileName = "Chapter";
    /// <summary>
    /// Player-chosen name; replaces "****" in texts and is shown as the name of actor "Me".
    /// </summary>
    public static string mainActorCustomName;

    /// <summary>
    /// The integer value of each member is sent to the "Emotion" animator parameter (neutral 0
    /// through happy 8), so the order must match the animator.
    /// </summary>
    enum ListOfEmotions { neutral, confused, angry, annoyed, sad, smirking, worried, surprised, happy }
    ListOfEmotions currentEmotion;

    /// <summary>
    /// Parallel arrays from the chapter XML: actorNames[i] is the name used in lines and
    /// actorTranslations[i] the name displayed for it.
    /// </summary>
    private string[] actorNames;
    private string[] actorTranslations;

    /// <summary>
    /// Set after a Background item and cleared by the next StoryLine or Choices item.
    /// </summary>
    public static bool placeForInterstitial;

    private static StoryManager instance;
    /// <summary>
    /// Finds the scene's StoryManager on first access and caches it.
    /// </summary>
    public static StoryManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(StoryManager)) as StoryManager;
            }
            return instance;
        }
    }

    /// <summary>
    /// Order matters: the chapter flags are copied before LoadXML, and LoadXML calls LoadProgress,
    /// so the delay check below already sees the restored cursor and choice path.
    /// </summary>
    void Awake()
    {
        Debug.Log("CURENT STORY ITEM: " + currentStoryItemIndex + ", CURENT SROY LINE: " + currentStoryLineIndex);
        Debug.Log("UCITAO GAMPEPLAY");
        RefreshGlobalVariables();
        placeForInterstitial = false;
        currentStoryItemIndexList = new List<int>();
        currentStoryItemNodeList = new List<XmlNode>();
        LoadXML();
        showFullMessage = false;
        canTapToContinue = false;
        responseSelected = false;
        cannotClickAgainOnResponse = false;

        // -1 marks both sides as having no visible bubble, so the first SetupMessageType does not
        // try to hide one.
        lastMessageType_left = lastMessageType_right = -1;
        
        selectedChoiceResponseID = -1;

        temporaryStoryLines = new List<Line>();
        GlobalVariables.sceneToLoad = string.Empty;
        BackgroundHandler.Instance.TransitionOFFWithoutEffects();

        if(currentStoryItemIndex == 0 && currentStoryLineIndex == 0 && currentStoryItemIndexList.Count < 2)
        {
            initialDelay = 0.25f;
        }
        else
        {
            initialDelay = 1f;
        }

        // The coroutine dresses the characters at once and loads the item only after its wait;
        // RefreshTexts and the grayscale restore below run in this same Awake.
        StartCoroutine(LoadFirstStoryItem(initialDelay));
        
        RefreshTexts();
        // Restores the grayscale memory effect when a MemoryStart was saved without its MemoryEnd.
        if(PlayerPrefs.HasKey("MemoryActive") && Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>() != null)
        {
            Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = true;
        }
    }

    /// <summary>
    /// Copies the chapter's settings into static flags read by SetupCharacter, ExecuteActions and
    /// the answer buttons.
    /// </summary>
    private void RefreshGlobalVariables()
    {
        GlobalVariables.naratorHasNoCharacter = scriptableObjectChapter.scriptableObj.naratorHasNoCharacter;
        GlobalVariables.pingPongCharacterPositions = scriptableObjectChapter.scriptableObj.pingPongCharacterPositions;
        GlobalVariables.characterTypeIsAnima2D = scriptableObjectChapter.scriptableObj.characterTypeIsAnima2D;
        GlobalVariables.thumbsForClothesAndHair = scriptableObjectChapter.scriptableObj.thumbsForClothesAndHair;
    }

    /// <summary>
    /// Resets every actor listed in characterThumbnails to outfit 0 and hair 0 and removes its
    /// saved GlassesOff key; each listed actor needs a "Character_" + actorName child under
    /// allCharactersHolder.
    /// </summary>
    void DressUpAllCharactersToDefault()
    {
        for (int i = 0; i < scriptableObjectChapter.scriptableObj.characterThumbnails.Length; i++)
        {
            Debug.Log("scriptableObjectChapter.scriptableObj.characterThumbnails[i].actorName: " + scriptableObjectChapter.scriptableObj.characterThumbnails[i].actorName);
            allCharactersHolder.Find("Character_" + scriptableObjectChapter.scriptableObj.characterThumbnails[i].actorName).GetComponent<StoryCharacter>().SetupOutfitForCharacter_simple2D(0);
            allCharactersHolder.Find("Character_" + scriptableObjectChapter.scriptableObj.characterThumbnails[i].actorName).GetComponent<StoryCharacter>().SetupHairForCharacter_simple2D(0);
            if (PlayerPrefs.HasKey("GlassesOff_" + scriptableObjectChapter.scriptableObj.characterThumbnails[i].actorName))
            {
                PlayerPrefs.DeleteKey("GlassesOff_" + scriptableObjectChapter.scriptableObj.characterThumbnails[i].actorName);
            }
        }
    }

    /// <summary>
    /// Restores the cursor, the side and the background, then rebuilds the condition lists from
    /// per-chapter PlayerPrefs strings separated by '#'.
    /// </summary>
    void LoadProgress()
    {
        listOfConditionsGlobal = new List<string>();
        listOfConditionsCurrentChapter = new List<string>();
        // The line index is read in the same branch, so both keys are expected to be saved and
        // deleted together, as SavePrefsStoryItem and EndChapter do.
        if (PlayerPrefs.HasKey("CurrentStoryItemIndex"))
        {
            currentStoryItemIndex = PlayerPrefs.GetInt("CurrentStoryItemIndex");
            currentStoryLineIndex = PlayerPrefs.GetInt("CurrentStoryLineIndex");
            characterPosition = (Positions) PlayerPrefs.GetInt("CurrentCharacterPosition");
            initialDelay = 0.75f;
            Debug.Log("CURRENT STORY ITEM INDEX: " + currentStoryItemIndex + ", CURRENT STORY LINE INDEX: " + currentStoryLineIndex);
        }
        else
        {
            currentStoryItemIndex = 0;
            currentStoryLineIndex = 0;
        }
        if (PlayerPrefs.HasKey("CurrentBG"))
        {
            BackgroundHandler.Instance.currentBgName = PlayerPrefs.GetString("CurrentBG");
            BackgroundHandler.Instance.SetBackground();
        }

        //Conditions Storing
        for (int j = 1; j <= GlobalVariables.lastUnlockedChapter; j++)
        {
            // Example: chapter 1 saved "a#b", chapter 2 saved "b#c", current chapter 2 gives
            // global [a, b, c] and current [b, c]; duplicates are skipped.
            if (PlayerPrefs.HasKey("Conditions_Chapter" + j))
            {
                string[] tempConditions = PlayerPrefs.GetString("Conditions_Chapter" + j).Split('#');

                for (int i = 0; i < tempConditions.Length; i++)
                {
                    if (!listOfConditionsGlobal.Contains(tempConditions[i]))
                    {
                        listOfConditionsGlobal.Add(tempConditions[i]);
                    }
                    if (j == GlobalVariables.currentChapterSelected && !listOfConditionsCurrentChapter.Contains(tempConditions[i]))
                    {
                        listOfConditionsCurrentChapter.Add(tempConditions[i]);
                    }
                }
            }
        }

        // Cleared names are taken out of the global list only, so a cleared "a" turns the
        // example's global list into [b, c] while chapter 1's saved string keeps "a".
        if (PlayerPrefs.HasKey("ClearedConditions"))
        {
            string[] tempClearedConditions = PlayerPrefs.GetString("ClearedConditions").Split('#');
            listOfClearedConditions = tempClearedConditions.ToList();

            for (int i = 0; i < tempClearedConditions.Length; i++)
            {
                if (listOfConditionsGlobal.Contains(tempClearedConditions[i]))
                {
                    listOfConditionsGlobal.Remove(tempClearedConditions[i]);
                }
            }
        }

        //Conditions Checking Globally
        for (int i = 0; i < listOfConditionsGlobal.Count; i++)
        {
            Debug.Log("SONDITIONANNA: " + listOfConditionsGlobal[i]);
        }
    }

    /// <summary>
    /// Saves the flat cursor; the nested choice path lives in the separate ResponseArray keys.
    /// </summary>
    void SavePrefsStoryItem()
    {
        PlayerPrefs.SetInt("CurrentStoryItemIndex", currentStoryItemIndex);
        PlayerPrefs.SetInt("CurrentStoryLineIndex", currentStoryLineIndex);
        PlayerPrefs.SetInt("CurrentCharacterPosition", (int)characterPosition);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Appends one level of the choice path as two '#' strings kept in step: the chosen response id
    /// and the index of the Choices item it was chosen on. Example: response 2 on item 5 gives "2"
    /// and "5"; then response 1 on branch item 3 gives "2#1" and "5#3".
    /// </summary>
    void SaveNestedNodeResponse(int responseID, int majorStoryItemIndex)
    {
        string newResponseArray;
        string newNestedIndexArray;
        if (PlayerPrefs.HasKey("ResponseArray"))
        {
            newResponseArray = PlayerPrefs.GetString("ResponseArray") + "#" + responseID;
            newNestedIndexArray = PlayerPrefs.GetString("NestedChoiceIndexArray") + "#" + majorStoryItemIndex;
        }
        else
        {
            newResponseArray = responseID.ToString();
            newNestedIndexArray = majorStoryItemIndex.ToString();
        }
        PlayerPrefs.SetString("ResponseArray", newResponseArray);
        PlayerPrefs.SetString("NestedChoiceIndexArray", newNestedIndexArray);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Drops the last level from both strings: "2#1" with "5#3" becomes "2" with "5"; a single
    /// level deletes both keys.
    /// </summary>
    void RemoveLastNestedNodeResponse()
    {
        if (PlayerPrefs.HasKey("ResponseArray"))
        {
            string[] responseArray = PlayerPrefs.GetString("ResponseArray").Split('#');
            string[] nestedArray = PlayerPrefs.GetString("NestedChoiceIndexArray").Split('#');
            if (responseArray.Length == 1)
            {
                PlayerPrefs.DeleteKey("ResponseArray");
                PlayerPrefs.DeleteKey("NestedChoiceIndexArray");
                PlayerPrefs.Save();
            }
            else
            {
                string newResponseArray = responseArray[0];
                string newNestedArray = nestedArray[0];
                // Copies entries 1 to Length - 2, so the last entry is left out.
                for (int i = 1; i < responseArray.Length - 1; i++)
                {
                    newResponseArray += "#" + responseArray[i];
                    newNestedArray += "#" + nestedArray[i];
                }
                PlayerPrefs.SetString("ResponseArray", newResponseArray);
                PlayerPrefs.SetString("NestedChoiceIndexArray", newNestedArray);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// First asks the chapter asset for the selected language's XML; if that returns null, picks
    /// the matching per-language field, and falls back to English for unknown codes or an empty
    /// field.
    /// </summary>
    TextAsset GetChapter()
    {
        Debug.Log("SELECTED LANGUAGE: " + LanguageManager.selectedLanguage);
        TextAsset textAsset = scriptableObjectChapter.scriptableObj.FindChapterXML(LanguageManager.selectedLanguage);

        Debug.Log("RETURENE TEXT ASSET: " + textAsset);
        Debug.Log("RETURENE TEXT ASSET NAME: " + (textAsset != null ? textAsset.name : string.Empty));
        if (textAsset != null)
        {
            Debug.Log("USAO JE OVDE I TO JE OK");
            return textAsset;
        }

        switch (LanguageManager.selectedLanguage)
        {
            case "en":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_en;
                break;
            case "br":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_br;
                break;
            case "de":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_de;
                break;
            case "es":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_es;
                break;
            case "fr":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_fr;
                break;
            case "id":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_id;
                break;
            case "it":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_it;
                break;
            case "pt":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_pt;
                break;
            case "ru":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_ru;
                Debug.Log("USAO JE U RUSKI: ");
                break;
            case "sr":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_sr;
                break;
            case "tr":
                textAsset = scriptableObjectChapter.scriptableObj.chapter_tr;
                break;
            default:
                textAsset = scriptableObjectChapter.scriptableObj.chapter_en;
                Debug.Log("USAO JE U DEFAULT: ");
                break;
        }
        if (textAsset == null)
        {
            Debug.Log("USAO JE OVDE JER JE NULL");
            textAsset = scriptableObjectChapter.scriptableObj.chapter_en;
        }
        return textAsset;
    }
    /// <summary>
    /// Parses the chapter, restores progress, rebuilds the stacks down to the saved depth, and
    /// reads the actor name tables.
    /// </summary>
    void LoadXML()
    {
        TextAsset txtAsset = null;
        // Test mode first tries a shortened English chapter from Resources/shortened and falls
        // back to the normal asset when none exists.
        if (GlobalVariables._TestMode)
        {
            fileName = GlobalVariables.currentChapterSelected >= 10 ? "Chapter" + GlobalVariables.currentChapterSelected + "_en shortened" : "Chapter0" + GlobalVariables.currentChapterSelected + "_en shortened";
            TextAsset shortenedAsset = Resources.Load("shortened/" + fileName) as TextAsset;
            Debug.Log("UDJE OVDE - fileName: " + fileName + ", textAsset: " + shortenedAsset);
            if (shortenedAsset == null)
            {
                shortenedAsset = GetChapter();
            }
            txtAsset = shortenedAsset;
        }
        else
        {
            Debug.Log("current chapter selected: " + GlobalVariables.currentChapterSelected);
            // Chapter numbers under 10 get a leading zero: 7 gives "Chapter07", 12 gives
            // "Chapter12".
            fileName = GlobalVariables.currentChapterSelected >= 10 ? "Chapter" + GlobalVariables.currentChapterSelected : "Chapter0" + GlobalVariables.currentChapterSelected;
            txtAsset = GetChapter();
        }
        xml = new XmlDocument();
        xml.LoadXml(txtAsset.text);
        Debug.Log("TEXTASSET TEXT:" + txtAsset.text);
        // Must run after the document is parsed and before the stacks are built, because it sets
        // currentStoryItemIndex used below.
        LoadProgress();

        listOfIndexesForNestedChoices = new List<int>();
        if (PlayerPrefs.HasKey("ResponseArray"))
        {
            Debug.Log("IMA RESPONSE ARRAY PREFS");
            // Rebuilds the nested path. Example: ResponseArray "2#1", NestedChoiceIndexArray
            // "5#3", saved item index 4: push 5 and top item 5; step 0 takes item 5's storyItem 2,
            // then its child 3; step 1 takes that node's storyItem 1, then its child 4, giving
            // indexes [5, 3, 4].
            int majorStoryIndex = int.Parse(PlayerPrefs.GetString("NestedChoiceIndexArray").Split('#')[0]);
            currentStoryItemIndexList.Add(majorStoryIndex);
            currentStoryItemNodeList.Add(xml.SelectNodes("xml/storyItem").Item(majorStoryIndex));
            Debug.Log("MAJOR STORY: " + majorStoryIndex);
            Debug.Log("NESTED CHOICE INDEX ARRAY: " + PlayerPrefs.GetString("NestedChoiceIndexArray"));
            Debug.Log("RESPONSE ARRAY: " + PlayerPrefs.GetString("ResponseArray"));
            Debug.Log("CURRENT STORY ITEM INDEX: " + currentStoryItemIndex);
            string[] responseArray = PlayerPrefs.GetString("ResponseArray").Split('#');
            string[] nestedArray = PlayerPrefs.GetString("NestedChoiceIndexArray").Split('#');

            for (int i = 0; i < responseArray.Length; i++)
            {
                Debug.Log("RESPONSES LENGHT: " + responseArray.Length + ", node list lenght: " + currentStoryItemNodeList.Count);
                // Each level's index is the next saved Choices position, except the deepest, which
                // is the saved flat cursor.
                int nodeToAddIndex = i == responseArray.Length - 1 ? currentStoryItemIndex : int.Parse(nestedArray[i + 1]);
                Debug.Log("NESTE DELEMENT : " + nodeToAddIndex);
                Debug.Log("BUTANJE: " + currentStoryItemNodeList[currentStoryItemNodeList.Count - 1].SelectNodes("storyItem").Item(int.Parse(responseArray[i])).SelectNodes("storyItem").Item(nodeToAddIndex).SelectNodes("line").Item(0).InnerXml);
                currentStoryItemNodeList.Add(currentStoryItemNodeList[currentStoryItemNodeList.Count - 1].SelectNodes("storyItem").Item(int.Parse(responseArray[i])).SelectNodes("storyItem").Item(nodeToAddIndex));
                currentStoryItemIndexList.Add(nodeToAddIndex);
            }
            Debug.Log("MAJOR STORY ITEM INDEX: " + majorStoryIndex + ", responses lenght: " + responseArray.Length);
        }
        else
        {
            Debug.Log("OVDE JE TREBALO DA UDJE");
            // Without a saved choice path the stacks hold just the top-level item.
            currentStoryItemIndexList.Add(currentStoryItemIndex);
            currentStoryItemNodeList.Add(xml.SelectNodes("xml/storyItem").Item(currentStoryItemIndex));
        }
        // Names are comma-separated and each is cut at its first '#': "A#x,B" gives [A, B].
        string[] temporaryArray = xml.SelectSingleNode("xml/characters_en").InnerText.Split(',');
        actorNames = new string[temporaryArray.Length];
        for (int i = 0; i < temporaryArray.Length; i++)
        {
            actorNames[i] = temporaryArray[i].Split('#')[0];
        }

        // Must list translations in the same order as characters_en, since the index from
        // GetIndexOfActorName is used for both arrays.
        actorTranslations = xml.SelectSingleNode("xml/characters_Translation").InnerText.Split(',');
    }

    /// <summary>
    /// Exact, case-sensitive match; returns -1 when absent, and callers then show the raw actor
    /// name.
    /// </summary>
    int GetIndexOfActorName(string actorName)
    {
        for (int i = 0; i < actorNames.Length; i++)
        {
            if (actorName.Equals(actorNames[i]))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Reads the item type from the XML to choose the wait: 0.2 s for a Background item, the given
    /// delay otherwise. Default clothes are applied only on a fresh start without a choice path.
    /// </summary>
    IEnumerator LoadFirstStoryItem(float initialDelay)
    {
        if(currentStoryItemIndex == 0 && currentStoryLineIndex == 0 && !PlayerPrefs.HasKey("ResponseArray"))
        {
            Debug.Log("DOBRO BRE STO NE RADI");
            DressUpAllCharactersToDefault();
        }
        else
        {
            Debug.Log("KOJI TI JE KURAC PEDERU JEDAN");
        }
        Debug.Log("current story item node list: " + currentStoryItemNodeList.Count + ", " + currentStoryItemIndex);
        XmlNode currentStoryItemNode = currentStoryItemNodeList[currentStoryItemNodeList.Count - 1].ParentNode.SelectNodes("storyItem").Item(currentStoryItemIndex);
        if (currentStoryItemNode.Attributes["type"].Value.Equals("Background"))
        {
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            yield return new WaitForSeconds(initialDelay);
        }
        LoadStoryItem(currentStoryItemIndex);
    }
    
    /// <summary>
    /// Loads the item at storyItemIndex among the siblings of the current level, tests its
    /// condition, and turns it into the current line or question; skipped items return early
    /// without saving the cursor.
    /// </summary>
    public void LoadStoryItem(int storyItemIndex)
    {
        Debug.Log("&&&&&&&&& ULAZ!!!! &&&&&&&&&&");
        // On the first load the restored line index is kept, so a saved chapter resumes mid-item.
        if(!firstLoad)
        {
            currentStoryLineIndex = 0;
        }
        if(temporaryStoryLines.Count > 0)
        {
            temporaryStoryLines.Clear();
        }
        // Items are found through ParentNode, and the top stack entry is replaced by the sibling
        // being loaded.
        XmlNode currentStoryItemNode = currentStoryItemNodeList[currentStoryItemNodeList.Count - 1].ParentNode.SelectNodes("storyItem").Item(storyItemIndex);
        currentStoryItemNodeList[currentStoryItemNodeList.Count - 1] = currentStoryItemNode;
        // CHECK CONDITION
        if (currentStoryItemNode.Attributes["condition"] != null)
        {
            // Condition syntax is checked in this order: '+' or '#' means every name must be set,
            // ',' means at least one, otherwise the single name must be set. "a+b" needs both,
            // "a,b" either; "a+b,c" splits on '+' only, so "b,c" is looked up as one name.
            if (currentStoryItemNode.Attributes["condition"].Value.Contains("+"))
            {
                Debug.Log("Ima vise conditiona, value je: " + currentStoryItemNode.Attributes["condition"].Value);
                string[] textRows = currentStoryItemNode.Attributes["condition"].Value.Split('+');

                for (int i = 0; i < textRows.Length; i++)
                {
                    if (!listOfConditionsGlobal.Contains(textRows[i]))
                    {
                        Debug.Log(textRows[i] + " condition nije setovan, ne moze da se izvrsi storyItem");
                        // SkipStoryItem moves on recursively, and the return stops this call
                        // before the cursor is saved.
                        SkipStoryItem();
                        return;
                    }
                }
                Debug.Log("SVI CONDITIONI SU U LISTI MOZE DA SE IZVRSI STORYITEM");
            }
            else if (currentStoryItemNode.Attributes["condition"].Value.Contains("#"))
            {
                Debug.Log("Ima vise conditiona, value je: " + currentStoryItemNode.Attributes["condition"].Value);
                string[] textRows = currentStoryItemNode.Attributes["condition"].Value.Split('#');

                for (int i = 0; i < textRows.Length; i++)
                {
                    if (!listOfConditionsGlobal.Contains(textRows[i]))
                    {
                        Debug.Log(textRows[i] + " condition nije setovan, ne moze da se izvrsi storyItem");
                        SkipStoryItem();
                        return;
                    }
                }
                Debug.Log("SVI CONDITIONI SU U LISTI MOZE DA SE IZVRSI STORYITEM");
            }
            else if (currentStoryItemNode.Attributes["condition"].Value.Contains(","))
            {
                bool canExecuteStoryItem = false;
                string[] textRows = currentStoryItemNode.Attributes["condition"].Value.Split(',');

                for (int i = 0; i < textRows.Length; i++)
                {
                    if (listOfConditionsGlobal.Contains(textRows[i]))
                    {
                        Debug.Log("POSTOJI MAKAR JEDAN CONDITION SETOVAN, MOZE DA SE IZVRSI STORYITEM");
                        canExecuteStoryItem = true;

                        break;
                    }
                }
                if (!canExecuteStoryItem)
                {
                    Debug.Log("NIJE SETOVAN NIJEDAN CONDITION IZ LISTE, TREBA DA SE PRESKOCI STORYITEM");
                    SkipStoryItem();
                    return;
                }
            }
            else
            {
                if (!listOfConditionsGlobal.Contains(currentStoryItemNode.Attributes["condition"].Value))
                {
                    SkipStoryItem();
                    return;
                }
                Debug.Log("USAO JE U CONDITION: " + currentStoryItemNode.Attributes["condition"].Value);
            }
        }
        canTapToContinue = false;
        if (currentStoryItemNode.Attributes["type"].Value.Equals("Background"))
        {
            // The first child's text is the background name; it is also saved so a resumed chapter
            // shows it.
            BackgroundHandler.Instance.currentBgName = currentStoryItemNode.ChildNodes.Item(0).Value;
            PlayerPrefs.SetString("CurrentBG", BackgroundHandler.Instance.currentBgName);
            PlayerPrefs.Save();
            BackgroundHandler.Instance.bgManager.scriptableObj.backgroundEffects = ChapterManager.BgEffects.LeftToRight;
            // The first load sets the background directly; later ones run the transition, hide the
            // current text and character, and force both to animate in with the next line.
            if (firstLoad)
            {
                placeForInterstitial = true;
                BackgroundHandler.Instance.FindAndSetBackground();
            }
            else
            {
                placeForInterstitial = true;
                BackgroundHandler.Instance.TransitionON();
                if (textForActiveCharacter != null && !textForActiveCharacter.text.Equals(string.Empty) && textForActiveCharacter.transform.parent.parent.GetComponent<Animator>() != null)
                {
                    textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideText", 0, 0);
                }
                if (objectForCharacterPosition != null)
                {
                    objectForCharacterPosition.parent.GetComponent<Animator>().Play("Hide", 0, 0);
                }
                animateCharacterOverride = true;
                // Reset to -1 and null so SetupMessageType and later checks do not try to hide a
                // bubble that is already gone.
                lastMessageType_left = lastMessageType_right = -1;
                textForActiveCharacter = null;
            }
        }
        else if (currentStoryItemNode.Attributes["type"].Value.Equals("StoryLine") || currentStoryItemNode.Attributes["type"].Value.Equals("Narator"))
        {
            if(placeForInterstitial)
            {
                placeForInterstitial = false;
            }
            currentStoryItemType = "StoryLine";

            // Every child becomes a Line and needs actor and emotion attributes; escaped angle
            // brackets are turned back into rich-text tags, which TypeText inserts without delay.
            int storyLineChildNodesCount = currentStoryItemNode.ChildNodes.Count;
            Line line;
            for (int i = 0; i < storyLineChildNodesCount; i++)
            {
                XmlNode templateXmlNode = currentStoryItemNode.ChildNodes.Item(i);
                if (templateXmlNode.Attributes["action"] != null)
                {
                    line = new Line(templateXmlNode.Attributes["actor"].Value, templateXmlNode.Attributes["emotion"].Value, templateXmlNode.InnerXml.Replace("&lt;", "<").Replace("&gt;", ">"), templateXmlNode.Attributes["action"].Value);
                }
                else
                {
                    line = new Line(templateXmlNode.Attributes["actor"].Value, templateXmlNode.Attributes["emotion"].Value, templateXmlNode.InnerXml.Replace("&lt;", "<").Replace("&gt;", ">"), string.Empty);
                }
                temporaryStoryLines.Add(line);
            }
            if (currentStoryLineItem == null)
            {
                currentStoryLineItem = new StoryLine(temporaryStoryLines);
            }
            else
            {
                currentStoryLineItem.AssignNewList(temporaryStoryLines);
            }
            // On a resumed load this is the saved line inside the item, not necessarily the first.
            temporaryLineForVariousPurposes = currentStoryLineItem.lines[currentStoryLineIndex];
            ShowNextLine(currentStoryLineItem.lines[currentStoryLineIndex]);
        }
        else if (currentStoryItemNode.Attributes["type"].Value.Equals("Choices"))
        {
            if (placeForInterstitial)
            {
                placeForInterstitial = false;
            }
            currentStoryItemType = "Choices";

            Line question;

            // The first child is the question; unlike StoryLine lines, its inner XML is used
            // without the &lt;/&gt; replacement.
            XmlNode questionTemplateXmlNode = currentStoryItemNode.ChildNodes.Item(0);
            if (questionTemplateXmlNode.Attributes["action"] != null)
            {
                question = new Line(questionTemplateXmlNode.Attributes["actor"].Value, questionTemplateXmlNode.Attributes["emotion"].Value, questionTemplateXmlNode.InnerXml, questionTemplateXmlNode.Attributes["action"].Value);
            }
            else
            {
                question = new Line(questionTemplateXmlNode.Attributes["actor"].Value, questionTemplateXmlNode.Attributes["emotion"].Value, questionTemplateXmlNode.InnerXml, string.Empty);
            }
            if (temporaryAnswers == null)
            {
                temporaryAnswers = new List<Answer>();
            }
            else
            {
                temporaryAnswers.Clear();
            }

            XmlNodeList choiceTemporaryAnswers = currentStoryItemNode.SelectNodes("answer");
            int answerChildNodesCount = choiceTemporaryAnswers.Count;
            for (int i = 0; i < answerChildNodesCount; i++)
            {
                XmlNode templateAnswerXmlNode = choiceTemporaryAnswers.Item(i);
                // idResponse is parsed as an int and later selects the branch; price and action
                // default to empty, and a thumbnail is loaded from Resources/Thumbnails only when
                // one is named.
                Answer temporaryAnswer = new Answer(int.Parse(templateAnswerXmlNode.Attributes["idResponse"].Value), templateAnswerXmlNode.InnerXml, templateAnswerXmlNode.Attributes["price"] == null ? string.Empty : templateAnswerXmlNode.Attributes["price"].Value,
                    templateAnswerXmlNode.Attributes["thumbnail"] == null ? null : (Sprite)Resources.Load("Thumbnails/" + templateAnswerXmlNode.Attributes["thumbnail"].Value),
                    templateAnswerXmlNode.Attributes["action"] == null ? string.Empty : templateAnswerXmlNode.Attributes["action"].Value);

                temporaryAnswers.Add(temporaryAnswer);
            }
            if (currentChoicesItem == null)
            {
                currentChoicesItem = new Choices(question, temporaryAnswers);
            }
            else
            {
                currentChoicesItem.question = question;
                currentChoicesItem.answers = temporaryAnswers;
            }
            
            temporaryLineForVariousPurposes = question;

            ShowNextLine(question);
        }

        // Saved after the item is set up, so a restart resumes here.
        SavePrefsStoryItem();
        if (firstLoad)
        {
            firstLoad = false;
        }
    }



    /// <summary>
    /// Order matters: HandleActions may swap the character or set SMS, call, thinking or wait flags
    /// that SetupCharacter and the typing choice read.
    /// </summary>
    void ShowNextLine(Line line)
    {
        // Flags from the previous line's actions are cleared before this line's actions run.
        if (activeCharacterIsThinking)
        {
            activeCharacterIsThinking = false;
        }
        if (activeCharacterHideName)
        {
            activeCharacterHideName = false;
        }
        SoundManager.Instance.CheckAndStopSounds();

        HandleActions(line.action);

        if (!animationForActionIsActive)
        {
            // Only the first line after loading uses the saved side; later lines ask for Left, and
            // ping-pong mode may still move them.
            if(firstLoad)
            {
                SetupCharacter(line, characterPosition);
            }
            else
            {
                SetupCharacter(line, Positions.Left);
            }
            
            // An SMS waiting for a tap or for its animation parks the typing instead; an already
            // parked step is not replaced.
            if (!mustClickToContinueActivity && !waitForAnimateSMStexting)
            {
                StartCoroutine(TypeText(line));
            }
            else
            {
                temporaryLineForVariousPurposes = line;
                // dodeli Delegat, ali omogući istovremeno postepeno kucanje slova nakon što se odigra animacija za akciju
                if (doAction == null)
                {
                    doAction = TypeTextAction;
                }
            }
        }
        else
        {
            // The action's animation owns the screen, so the whole setup waits until
            // DoActionIfHaveAny runs it.
            doAction = ShowNextLineAfterAction;
            animationForActionIsActive = false;
        }
    }

    /// <summary>
    /// Runs the parked step once and clears it; a second call does nothing.
    /// </summary>
    public void DoActionIfHaveAny()
    {
        if(doAction != null)
        {
            doAction.Invoke();
            doAction = null;
        }
    }

    /// <summary>
    /// Second half of ShowNextLine, run later with the stored line once the action's animation is
    /// done.
    /// </summary>
    void ShowNextLineAfterAction()
    {
        if (firstLoad)
        {
            SetupCharacter(temporaryLineForVariousPurposes, characterPosition);
        }
        else
        {
            SetupCharacter(temporaryLineForVariousPurposes, Positions.Left);
        }
        
        if (!mustClickToContinueActivity && !waitForAnimateSMStexting)
        {
            StartCoroutine(TypeText(temporaryLineForVariousPurposes));
        }
        else
        {
            // dodeli Delegat, ali omogući istovremeno postepeno kucanje slova nakon što se odigra animacija za akciju
            doAction = TypeTextAction;
        }
    }


    /// <summary>
    /// Does nothing while the SMS animation is still pending; SetupSMSparams starts the typing
    /// then.
    /// </summary>
    void TypeTextAction()
    {
        if (!waitForAnimateSMStexting)
        {
            StartCoroutine(TypeText(temporaryLineForVariousPurposes));
        }
    }

    /// <summary>
    /// Places the speaker of line: swaps characters when the actor changed, picks the side, sets
    /// the text and name fields, plays SMS, call and show animations, and schedules the emotion
    /// change. The position argument is only used outside ping-pong mode or on its first use there.
    /// </summary>
    void SetupCharacter(Line line, Positions position = Positions.Left)
    {


        Debug.Log("STORYITEM INDEX: " + currentStoryItemIndex + ", STORYLINE INDEX: " + currentStoryLineIndex);
        Debug.Log("LAJN!!!! : " + line.text);


        if (activeCharacter != null)
        {
            // Speaker change is detected by the StoryCharacter name, which SMS and call handling
            // overwrite with the sender.
            if (!activeCharacter.GetComponent<StoryCharacter>().name.Equals(line.actor))
            {
                if(!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                {
                    // The pose is reset and applied at once with Update(0), so the character shows
                    // its default pose the next time it is enabled.
                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                }
                activeCharacter.gameObject.SetActive(false);
                activeCharacter.SetParent(allCharactersHolder);
                // When an action chose the character, that object stays the active character even
                // though it was just disabled; it is enabled again further down.
                if (!characterSetWithAction)
                {
                    activeCharacter = allCharactersHolder.Find("Character_" + line.actor);
                }
                if (objectForCharacterPosition != null)
                {
                    objectForCharacterPosition.parent.GetComponent<Animator>().Play("Hide", 0, 0);
                }
                shouldAnimateCharacter = true;
            }
            else
            {
                shouldAnimateCharacter = false;
            }
        }
        else
        {
            activeCharacter = allCharactersHolder.Find("Character_" + line.actor);
            shouldAnimateCharacter = true;
        }
        // Actors without their own object are shown as the narrator.
        if (activeCharacter == null)
            activeCharacter = allCharactersHolder.Find("Character_Narator");

        // Narrator-type objects and SMS always sit in the middle.
        if (activeCharacter.GetComponent<StoryCharacter>().name.Contains("Narator") || smsActive)
        {
            characterPosition = Positions.Middle;
        }
        else
        {
            if (GlobalVariables.pingPongCharacterPositions)
            {
                if (!dontChangeCharacterPositionFirstTime)
                {
                    // Ping-pong flips side only when the speaker changed, and comes out of the
                    // middle to Left. Example: A on Left, then B goes Right, B again stays Right,
                    // then A goes Left.
                    if (characterPosition == Positions.Left && shouldAnimateCharacter)
                    {
                        characterPosition = Positions.Right;
                    }
                    else if (characterPosition == Positions.Right && shouldAnimateCharacter)
                    {
                        characterPosition = Positions.Left;
                    }
                    else if (characterPosition == Positions.Middle)
                    {
                        characterPosition = Positions.Left;
                    }
                }
                else
                {
                    dontChangeCharacterPositionFirstTime = false;
                    characterPosition = position;
                }
            }
            else
            {
                characterPosition = position;
            }
        }
        switch (characterPosition)
        {
            case Positions.Left:
                objectForCharacterPosition = leftCharacterHolder.transform;
                if (currentStoryItemType.Equals("Choices"))
                {
                    activeChoiceHolder = leftCharacterChoicesHolder;
                }
                nameForActiveCharacter = leftCharacterNameHolder;
                // Using one side marks the other as 0, so a later switch back always counts as a
                // new bubble.
                lastMessageType_left = SetupMessageType(lastMessageType_left, leftCharacterCloudText, leftCharacterText);
                lastMessageType_right = 0;
                break;
            case Positions.Right:
                objectForCharacterPosition = rightCharacterHolder.transform;
                if (currentStoryItemType.Equals("Choices"))
                {
                    activeChoiceHolder = rightCharacterChoicesHolder;
                }
                nameForActiveCharacter = rightCharacterNameHolder;
                lastMessageType_right = SetupMessageType(lastMessageType_right, rightCharacterCloudText, rightCharacterText);
                lastMessageType_left = 0;
                break;
            case Positions.Middle:
                objectForCharacterPosition = middleCharacterHolder.transform;
                if (currentStoryItemType.Equals("Choices"))
                {
                    activeChoiceHolder = middleCharacterChoicesHolder;
                }
                // A middle line by the same speaker after another middle line keeps the bubble;
                // otherwise the previous bubble is hidden and the middle one animates.
                if(lastMessageType_left == 0 && lastMessageType_right == 0 && !shouldAnimateCharacter)
                {
                    shouldAnimateMessageType = false;
                }
                else
                {
                    lastMessageType_left = lastMessageType_right = 0;
                    shouldAnimateMessageType = true;
                    if (textForActiveCharacter != null && !textForActiveCharacter.text.Equals(string.Empty) && textForActiveCharacter.transform.parent.parent.GetComponent<Animator>() != null)
                    {
                        textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideText", 0, 0);
                    }
                }
                nameForActiveCharacter = middleCharacterNameHolder;
                textForActiveCharacter = middleCharacterText;
                break;
        }
            activeCharacter.SetParent(objectForCharacterPosition);
            // Scale comes from the character's own scaleOnScene, and the anchor is zeroed inside
            // the holder.
            activeCharacter.localScale = activeCharacter.GetComponent<StoryCharacter>().scaleOnScene;
            activeCharacter.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        if (!activeCharacter.gameObject.activeSelf)
        {
            // The narrator stays hidden when the chapter says the narrator has no character.
            if(!activeCharacter.GetComponent<StoryCharacter>().name.Equals("Narator") || !GlobalVariables.naratorHasNoCharacter)
            {
                activeCharacter.gameObject.SetActive(true);
            }
        }

        if (smsActive)
        {
            // In SMS mode text and name go into the phone UI of the SMS object instead of the side
            // fields.
            textForActiveCharacter = activeCharacter.Find("AnimationHolder/PhoneHolder/IncomingMessageHolder/SMSBackground/Text").GetComponent<TextMeshProUGUI>();
            nameForActiveCharacter = activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/Name").GetComponent<TextMeshProUGUI>();
            if (animateCharacterSMS)
            {
                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Play("WriteSMS", 0, 0);
            }
            else
            {
                // With no animation to play the SMS wait is released here, so ShowNextLine can
                // type at once.
                if (firstSMStype == 1)
                {
                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Play("IncomingSMS", 0, 0);
                    firstSMStype = 0;
                }
                else if (firstSMStype == 2)
                {
                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Play("WriteSMS", 0, 0);
                    firstSMStype = 0;
                }
                else
                {
                    waitForAnimateSMStexting = false;
                }
            }
        }
        else
        {
            // Outside SMS, an active call writes the caller's name into the phone UI and stores it
            // as the StoryCharacter name for the next change check.
            if (phoneCallActive > 0)
            {
                if(activeCharacterHideName)
                {
                    activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/Name").GetComponent<TextMeshProUGUI>().text = hiddenName;
                }
                else if (line.actor.Equals("Me"))
                {
                    activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/Name").GetComponent<TextMeshProUGUI>().text = mainActorCustomName;
                }
                else
                {
                    activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/Name").GetComponent<TextMeshProUGUI>().text = GetIndexOfActorName(temporaryLineForVariousPurposes.actor) != -1 ? actorTranslations[GetIndexOfActorName(temporaryLineForVariousPurposes.actor)] : temporaryLineForVariousPurposes.actor;
                }
                activeCharacter.GetComponent<StoryCharacter>().name = temporaryLineForVariousPurposes.actor;
                if (phoneCallActive == 1)
                {
                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Play("PhoneRingStart", 0, 0);
                }
                else if (phoneCallActive == 2)
                {
                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Play("PhoneTalking", 0, 0);
                }
            }
        }

        // While the SMS animation is pending the name is written later by SetupSMSparams.
        if(!waitForAnimateSMStexting)
        {
            if(activeCharacterHideName)
            {
                nameForActiveCharacter.text = hiddenName;
            }
            else if(line.actor.Equals("Me"))
            {
                nameForActiveCharacter.text = mainActorCustomName;
            }
            else
            {
                nameForActiveCharacter.text = GetIndexOfActorName(line.actor) != -1 ? actorTranslations[GetIndexOfActorName(line.actor)] : line.actor;
            }
        }

        if (animateCharacterOverride)
        {
            animateCharacterOverride = false;
            shouldAnimateCharacter = true;
            objectForCharacterPosition.parent.GetComponent<Animator>().Play("Show", 0, 0);
        }
        else
        {
            if (shouldAnimateCharacter)
            {
                objectForCharacterPosition.parent.GetComponent<Animator>().Play("Show", 0, 0);
            }
        }
        Debug.Log("ANIMATE MESSAGE OVERRIDE: " + animateMessageOverride + ", should animate message type: " + shouldAnimateMessageType + ", should animate character: " + shouldAnimateCharacter);
        // A line with text after a tap-only line always brings the bubble back.
        if (animateMessageOverride && line.text.Length > 0)
        {
            animateMessageOverride = false;
            if (textForActiveCharacter.transform.parent.parent.GetComponent<Animator>() != null)
            {
                textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("ShowText", 0, 0);
            }
        }
        else
        {
            if ((shouldAnimateMessageType || shouldAnimateCharacter) && !smsActive)
            {
                Debug.Log("DUZINA TEKSTA JE: " + line.text.Length);
                // An empty line shows only the tap button and sets the override so the next
                // non-empty line shows the bubble.
                if (line.text.Length > 0)
                {
                    Debug.Log("POZvAO SHOW TEXt jEr Je DUZINA VECA OD 0");
                    textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("ShowText", 0, 0);
                }
                else
                {
                    Debug.Log("TREBA DA GA NE PRIKAZE");
                    textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("ShowOnlyTapButton", 0, 0);
                    animateMessageOverride = true;
                }
            }
            else if (!shouldAnimateCharacter && line.text.Length == 0)
            {
                Debug.Log("SKLANJAM TEXT POLJE!!!!!");
                textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideText", 0, 0);
                textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("ShowOnlyTapButton", 0, 0);
                animateMessageOverride = true;
            }
        }

        Debug.Log("--------------------------------------"); 

        // Regular characters only; the transform name check also covers the clock and calendar
        // narrator objects. The face goes to neutral at once and the new emotion follows after
        // 0.45 s, and taps stay blocked until FinishWaitForEmotion.
        if (!activeCharacter.name.Contains("Narator") && !smsActive && phoneCallActive == 0)
        {
            if(!currentEmotion.ToString().Equals(line.emotion.ToLowerInvariant()) || shouldAnimateCharacter)
            {
                waitForEmotion = true;
                activeCharacter.GetChild(0).GetComponent<Animator>().SetInteger("Emotion", 0);
                activeCharacter.GetChild(0).GetComponent<Animator>().Play("neutral", 1, 0);
                
                currentEmotion = GetEmotionID(line.emotion.ToLowerInvariant());
                Invoke("SetNewEmotion", 0.45f);
            }
            else
            {
                waitForEmotion = false;
            }
        }
        else
        {
            waitForEmotion = false;
        }
        if(characterSetWithAction)
        {
            characterSetWithAction = false;
        }

        // A fresh SMS object still named "SMS" takes the actor of the line at the current index as
        // its sender name.
        if(smsActive && activeCharacter.GetComponent<StoryCharacter>().name.Equals("SMS"))
        {
            activeCharacter.GetComponent<StoryCharacter>().name = currentStoryLineItem.lines[currentStoryLineIndex].actor;
        }
    }

    /// <summary>
    /// Invoked by name 0.45 s, or 0.25 s for a selfie, after the reset to neutral.
    /// </summary>
    void SetNewEmotion()
    {
        activeCharacter.GetChild(0).GetComponent<Animator>().SetInteger("Emotion", (int)currentEmotion);
    }

    /// <summary>
    /// Public so the emotion wait can be released from outside this class.
    /// </summary>
    public void FinishWaitForEmotion()
    {
        waitForEmotion = false;
    }

    /// <summary>
    /// Ends the SMS wait: writes the sender name and thumbnail, then types the stored line.
    /// </summary>
    public void SetupSMSparams()
    {
        waitForAnimateSMStexting = false;
        if (activeCharacterHideName)
        {
            nameForActiveCharacter.text = hiddenName;
        }
        else if (temporaryLineForVariousPurposes.actor.Equals("Me"))
        {
            nameForActiveCharacter.text = mainActorCustomName;
        }
        else
        {
            nameForActiveCharacter.text = GetIndexOfActorName(temporaryLineForVariousPurposes.actor) != -1 ? actorTranslations[GetIndexOfActorName(temporaryLineForVariousPurposes.actor)] : temporaryLineForVariousPurposes.actor;
        }
        activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumb").GetComponent<Image>().sprite = FindThumbnail(temporaryLineForVariousPurposes.actor);
        StartCoroutine(TypeText(temporaryLineForVariousPurposes));
    }

    /// <summary>
    /// Case-sensitive; callers pass lower-case names, and unknown names give neutral.
    /// </summary>
    ListOfEmotions GetEmotionID(string emotion)
    {
        ListOfEmotions listOfEmotions = ListOfEmotions.neutral;

        switch (emotion)
        {
            case "confused":
                listOfEmotions = ListOfEmotions.confused;
                break;
            case "angry":
                listOfEmotions = ListOfEmotions.angry;
                break;
            case "annoyed":
                listOfEmotions = ListOfEmotions.annoyed;
                break;
            case "sad":
                listOfEmotions = ListOfEmotions.sad;
                break;
            case "smirking":
                listOfEmotions = ListOfEmotions.smirking;
                break;
            case "worried":
                listOfEmotions = ListOfEmotions.worried;
                break;
            case "surprised":
                listOfEmotions = ListOfEmotions.surprised;
                break;
            case "happy":
                listOfEmotions = ListOfEmotions.happy;
                break;
            case "neutral":
                listOfEmotions = ListOfEmotions.neutral;
                break;
        }

        return listOfEmotions;
    }


    /// <summary>
    /// Returns the new bubble kind for one side (2 thought, 1 speech), points
    /// textForActiveCharacter at the matching field and sets shouldAnimateMessageType. Example: the
    /// side last showed speech (1) and this line is Thinking, so the speech bubble is hidden, 2 is
    /// returned and the cloud animates; a second thought keeps it.
    /// </summary>
    int SetupMessageType(int lastMessageType, TextMeshProUGUI characterCloudText, TextMeshProUGUI characterText)
    {
        if (activeCharacterIsThinking)
        {
            if (lastMessageType != 2)
            {
                // Hide text whhen the previous character was end the talker was the same as current -> other pos/type
                if (lastMessageType != -1 && !textForActiveCharacter.text.Equals(string.Empty) && textForActiveCharacter.transform.parent.parent.GetComponent<Animator>() != null)
                {
                        // Still refers to the previous line's field; the -1 test comes first, so
                        // after a reset, where that field may be null, the hide is skipped.
                        textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideText", 0, 0);
                }
                lastMessageType = 2;
                shouldAnimateMessageType = true;
            }
            else
            {
                shouldAnimateMessageType = false;
            }
            textForActiveCharacter = characterCloudText;
        }
        else
        {
            if (lastMessageType != 1)
            {
                // Hide text whhen the previous character was end the talker was the same as current -> other pos/type
                if (lastMessageType != -1 && !textForActiveCharacter.text.Equals(string.Empty) && textForActiveCharacter.transform.parent.parent.GetComponent<Animator>() != null)

                {
                    textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideText", 0, 0);
                }
                lastMessageType = 1;
                shouldAnimateMessageType = true;
            }
            else
            {
                shouldAnimateMessageType = false;
            }
            textForActiveCharacter = characterText;
        }
        return lastMessageType;
    }

    /// <summary>
    /// Splits the action string on '#'. Before running the actions it ends SMS or call mode when
    /// the line no longer asks for it, unless a response is being handled; only the first matching
    /// exit in the chain applies.
    /// </summary>
    void HandleActions(string action)
    {
        if (!action.Equals(string.Empty))
        {
            if (temporaryActions != null)
            {
                temporaryActions.Clear();
            }
            temporaryActions = action.Split('#').ToList();
            if (!temporaryActions.Contains("Sms") && smsActive && activeCharacter != null)
            {
                if (!responseSelected)
                {
                    // Renaming to "SMS" marks the phone as having no sender, which the next Sms
                    // action reads to decide whether to animate.
                    activeCharacter.GetComponent<StoryCharacter>().name = "SMS";
                    smsActive = false;
                }
            }
            else if (!temporaryActions.Contains("PhoneCall") && !temporaryActions.Contains("PhoneTalking") && phoneCallActive > 0)
            {
                if (!responseSelected)
                {
                    activeCharacter.GetComponent<StoryCharacter>().name = "Call";
                    phoneCallActive = 0;
                }
            }
            else if (!temporaryActions.Contains("PhoneCall") && Calendar.animating)
            {
                Calendar.animating = false;
            }
            ExecuteActions();
        }
        else
        {
            // A line with no actions at all ends SMS or call mode the same way.
            if (smsActive && activeCharacter != null)
            {
                if (!responseSelected)
                {
                    activeCharacter.GetComponent<StoryCharacter>().name = "SMS";
                    smsActive = false;
                }
            }
            else if(phoneCallActive > 0)
            {
                if (!responseSelected)
                {
                    activeCharacter.GetComponent<StoryCharacter>().name = "Call";
                    phoneCallActive = 0;
                }
            }
            else if (temporaryActions != null && !temporaryActions.Contains("PhoneCall") && Calendar.animating)
            {
                // Here temporaryActions still holds the previous line's actions.
                Calendar.animating = false;
            }
        }
    }

    /// <summary>
    /// Runs each token of the current action list in order; the token's text before the first '_'
    /// selects the case.
    /// </summary>
    void ExecuteActions()
    {
        string actionName = string.Empty;
        string actionDetails = string.Empty;
        for (int i = 0; i < temporaryActions.Count; i++)
        {
            if (temporaryActions[i].Contains("_"))
            {
                actionName = temporaryActions[i].Split('_')[0];
                // With one '_' the details are the second part; with more, everything after the
                // first '_'. "SetCondition_x" gives "x", "DressUpOutfit_2_X" gives "2_X". A token
                // without '_' leaves the details of an earlier token.
                actionDetails = temporaryActions[i].Split('_').Length == 2 ? temporaryActions[i].Split('_')[1] : temporaryActions[i].Substring(temporaryActions[i].IndexOf('_') + 1);
            }
            else
            {
                actionName = temporaryActions[i];
            }
            if (actionName != null)
            {
                switch (actionName) 
                {
                    case "SetCondition":
                        AddCondition(actionDetails);
                        break;
                    case "ClearConditions":
                        ClearAllConditions();
                        break;
                    case "ClearCondition":
                        RemoveCondition(actionDetails);
                        break;
                    case "ChangeBg":
                        // Only a different background triggers the fade; the flag makes
                        // ShowNextLine wait for the transition before showing the line.
                        if (!BackgroundHandler.Instance.currentBgName.Equals(actionDetails))
                        {
                            animationForActionIsActive = true;
                            
                            BackgroundHandler.Instance.currentBgName = actionDetails;
                            PlayerPrefs.SetString("CurrentBG", BackgroundHandler.Instance.currentBgName);
                            PlayerPrefs.Save();
                            BackgroundHandler.Instance.bgManager.scriptableObj.backgroundEffects = ChapterManager.BgEffects.FadeOutFadeIn;
                            BackgroundHandler.Instance.FindAndSetBackground(1f);
                            if (textForActiveCharacter != null && !textForActiveCharacter.text.Equals(string.Empty) && textForActiveCharacter.transform.parent.parent.GetComponent<Animator>() != null)
                            {
                                textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideText", 0, 0);
                            }
                            if (objectForCharacterPosition != null)
                            {
                                objectForCharacterPosition.parent.GetComponent<Animator>().Play("Hide", 0, 0);
                            }
                            animateCharacterOverride = true;
                            lastMessageType_left = lastMessageType_right = -1;
                            textForActiveCharacter = null;
                        }
                        break;
                    case "ClockOnly":
                        characterSetWithAction = true;

                        if (activeCharacter != null)
                        {
                            if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                            {
                                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                            }
                            activeCharacter.gameObject.SetActive(false);
                            activeCharacter.parent = allCharactersHolder;
                            // The current line's actor is overwritten with the outgoing speaker's
                            // name, which SetupCharacter then compares and displays; lines are
                            // rebuilt for the next item, so this lasts for this item only.
                            currentStoryLineItem.lines[currentStoryLineIndex].actor = activeCharacter.GetComponent<StoryCharacter>().name;
                        }
                        activeCharacter = allCharactersHolder.Find("Character_Narator_Clock");
                        SoundManager.Instance.Play_ClockTicking();
                        break;
                    case "ClockWithText":
                        characterSetWithAction = true;

                        if (activeCharacter != null)
                        {
                            if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                            {
                                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                            }
                            activeCharacter.gameObject.SetActive(false);
                            activeCharacter.SetParent(allCharactersHolder);
                            currentStoryLineItem.lines[currentStoryLineIndex].actor = activeCharacter.GetComponent<StoryCharacter>().name;
                        }
                        activeCharacter = allCharactersHolder.Find("Character_Narator_Clock");
                        SoundManager.Instance.Play_ClockTicking();
                        break;
                    case "CalendarOnly":
                        characterSetWithAction = true;

                        if (activeCharacter != null)
                        {
                            if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                            {
                                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                            }
                            activeCharacter.gameObject.SetActive(false);
                            activeCharacter.parent = allCharactersHolder;
                            currentStoryLineItem.lines[currentStoryLineIndex].actor = activeCharacter.GetComponent<StoryCharacter>().name;
                        }
                        activeCharacter = allCharactersHolder.Find("Character_Narator_Calendar");
                        // The calendar is randomized once per animating run; HandleActions may
                        // clear the flag when a later line has no PhoneCall.
                        if (!Calendar.animating)
                        {
                            Calendar.animating = true;
                            activeCharacter.GetChild(0).GetChild(0).GetComponent<Calendar>().RandomizeCalendar();
                        }
                        break;
                    case "CalendarWithText":
                        characterSetWithAction = true;

                        if (activeCharacter != null)
                        {
                            if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                            {
                                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                            }
                            activeCharacter.gameObject.SetActive(false);
                            activeCharacter.parent = allCharactersHolder;
                            currentStoryLineItem.lines[currentStoryLineIndex].actor = activeCharacter.GetComponent<StoryCharacter>().name;
                        }
                        activeCharacter = allCharactersHolder.Find("Character_Narator_Calendar");
                        if (!Calendar.animating)
                        {
                            Calendar.animating = true;
                            activeCharacter.GetChild(0).GetChild(0).GetComponent<Calendar>().RandomizeCalendar();
                        }
                        break;
                    case "Sms":
                        // The first Sms swaps in the phone, waits for a tap to open it, and shows
                        // the incoming animation; later ones in the same run wait for the write
                        // animation and SetupSMSparams.
                        if (!smsActive)
                        {
                            if (activeCharacter != null)
                            {
                                if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                                {
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                                }
                                activeCharacter.gameObject.SetActive(false);
                                activeCharacter.SetParent(allCharactersHolder);
                            }
                            activeCharacter = allCharactersHolder.Find("Character_SMS");
                            mustClickToContinueActivity = true;
                            smsActive = true;
                            characterSetWithAction = true;
                            textObjectOverridenWithAction = true;
                            animateCharacterSMS = false;
                            activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumb").GetComponent<Image>().sprite = FindThumbnail(temporaryLineForVariousPurposes.actor);
                            firstSMStype = 1;
                            SoundManager.Instance.Play_SmsSound();
                        }
                        else
                        {
                            waitForAnimateSMStexting = true;
                            characterSetWithAction = true;
                            // A new sender only animates if the phone already had a real sender,
                            // not the "SMS" placeholder.
                            if (!activeCharacter.GetComponent<StoryCharacter>().name.Equals(temporaryLineForVariousPurposes.actor) && !activeCharacter.GetComponent<StoryCharacter>().name.Equals("SMS"))
                            {
                                animateCharacterSMS = true;
                            }
                            else
                            {
                                animateCharacterSMS = false;
                            }
                            activeCharacter.GetComponent<StoryCharacter>().name = temporaryLineForVariousPurposes.actor;
                            if (!waitForAnimateSMStexting)
                            {
                                activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumb").GetComponent<Image>().sprite = FindThumbnail(temporaryLineForVariousPurposes.actor);
                            }
                        }
                        // A visible Sms or SmsMe after a HiddenSms removes the hidden-sender
                        // overlay.
                        if (hiddenSMSactive)
                        {
                            hiddenSMSactive = false;

                            if (activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumbHidden") != null)
                            {
                                activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumbHidden").GetComponent<Image>().enabled = false;
                            }
                        }
                        break;
                    case "SmsMe":
                        // An outgoing first message needs no tap: typing waits for the "WriteSMS"
                        // animation and SetupSMSparams instead.
                        if (!smsActive)
                        {
                            waitForAnimateSMStexting = true;
                            if (activeCharacter != null)
                            {
                                if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                                {
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                                }
                                activeCharacter.gameObject.SetActive(false);
                                activeCharacter.parent = allCharactersHolder;
                            }
                            activeCharacter = allCharactersHolder.Find("Character_SMS");
                            smsActive = true;
                            characterSetWithAction = true;
                            textObjectOverridenWithAction = true;
                            animateCharacterSMS = false;
                            if (!waitForAnimateSMStexting)
                            {
                                activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumb").GetComponent<Image>().sprite = FindThumbnail(temporaryLineForVariousPurposes.actor);
                            }
                            firstSMStype = 2;
                        }
                        else
                        {
                            waitForAnimateSMStexting = true;
                            characterSetWithAction = true;
                            if (!activeCharacter.GetComponent<StoryCharacter>().name.Equals(temporaryLineForVariousPurposes.actor) && !activeCharacter.GetComponent<StoryCharacter>().name.Equals("SMS"))
                            {
                                animateCharacterSMS = true;
                            }
                            else
                            {
                                animateCharacterSMS = false;
                            }
                            activeCharacter.GetComponent<StoryCharacter>().name = temporaryLineForVariousPurposes.actor;
                            if (!waitForAnimateSMStexting)
                            {
                                activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumb").GetComponent<Image>().sprite = FindThumbnail(temporaryLineForVariousPurposes.actor);
                            }
                        }
                        if (hiddenSMSactive)
                        {
                            hiddenSMSactive = false;

                            if (activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumbHidden") != null)
                            {
                                activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumbHidden").GetComponent<Image>().enabled = false;
                            }
                        }
                        break;
                    case "Selfie":
                        animationForActionIsActive = true;
                        // Hides the first child of this object's parent and the bubble, then
                        // centers the line's own actor for the selfie; SelfieDone restores them
                        // and continues.
                        transform.parent.GetChild(0).gameObject.SetActive(false);
                        if (textForActiveCharacter != null)
                        {
                            textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideText", 0, 0);
                        }
                        if (activeCharacter != null)
                        {
                            activeCharacter.parent = allCharactersHolder;
                        }
                        lastMessageType_left = lastMessageType_right = -1;
                        activeCharacter = allCharactersHolder.Find("Character_" + temporaryLineForVariousPurposes.actor);
                        if (!activeCharacter.gameObject.activeSelf)
                        {
                            activeCharacter.gameObject.SetActive(true);
                        }

                        activeCharacter.GetChild(0).GetComponent<Animator>().SetInteger("Emotion", 0);
                        activeCharacter.GetChild(0).GetComponent<Animator>().Play("neutral", 1, 0);

                        currentEmotion = GetEmotionID(temporaryLineForVariousPurposes.emotion.ToLowerInvariant());
                        Invoke("SetNewEmotion", 0.25f);
                        characterSetWithAction = true;
                        StartCoroutine(PositionForSelfie());
                        break;
                    case "PhoneCall":
                        // Only the first PhoneCall of a call swaps in the phone and shows the
                        // incoming screen; the ringing sound plays for every PhoneCall token.
                        if (phoneCallActive == 0)
                        {
                            if (activeCharacter != null)
                            {
                                if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                                {
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                                }
                                activeCharacter.gameObject.SetActive(false);
                                activeCharacter.parent = allCharactersHolder;
                            }
                            activeCharacter = allCharactersHolder.Find("Character_Call");
                            phoneCallActive = 1;
                            if (!activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/IncomingCallHolder").gameObject.activeSelf)
                            {
                                if (activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CallingHolder").gameObject.activeSelf)
                                {
                                    activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CallingHolder").gameObject.SetActive(false);
                                }
                                if (activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/TalkingHolder").gameObject.activeSelf)
                                {
                                    activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/TalkingHolder").gameObject.SetActive(false);
                                }
                                activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/IncomingCallHolder").gameObject.SetActive(true);
                            }
                            activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumb").GetComponent<Image>().sprite = FindThumbnail(temporaryLineForVariousPurposes.actor);
                        }
                        characterSetWithAction = true;
                        SoundManager.Instance.Play_PhoneRinging();
                        break;
                    case "PhoneCallMe":
                        if (phoneCallActive == 0)
                        {
                            if (activeCharacter != null)
                            {
                                if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                                {
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                                }
                                activeCharacter.gameObject.SetActive(false);
                                activeCharacter.SetParent(allCharactersHolder);
                            }
                            activeCharacter = allCharactersHolder.Find("Character_Call");
                            phoneCallActive = 1;
                            // Same as PhoneCall but shows the outgoing screen and plays the
                            // dialing sound.
                            if (!activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CallingHolder").gameObject.activeSelf)
                            {
                                if (activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/IncomingCallHolder").gameObject.activeSelf)
                                {
                                    activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/IncomingCallHolder").gameObject.SetActive(false);
                                }
                                if (activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/TalkingHolder").gameObject.activeSelf)
                                {
                                    activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/TalkingHolder").gameObject.SetActive(false);
                                }
                                activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CallingHolder").gameObject.SetActive(true);
                            }
                            activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumb").GetComponent<Image>().sprite = FindThumbnail(temporaryLineForVariousPurposes.actor);
                        }
                        characterSetWithAction = true;
                        SoundManager.Instance.Play_PhoneDialing();
                        break;
                    case "PhoneTalking":
                        // Talking can start from no call, where the phone is swapped in here, or
                        // from ringing; from state 2 only the thumbnail is refreshed.
                        if (phoneCallActive == 1 || phoneCallActive == 0)
                        {
                            if (phoneCallActive == 0)
                            {
                                if (activeCharacter != null)
                                {
                                    if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                                    {
                                        activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                        activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                                    }
                                    activeCharacter.gameObject.SetActive(false);
                                    activeCharacter.parent = allCharactersHolder;
                                }
                                activeCharacter = allCharactersHolder.Find("Character_Call");
                                if (textForActiveCharacter != null)
                                {
                                    textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideText", 0, 0);
                                }
                            }
                            if (!activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/TalkingHolder").gameObject.activeSelf)
                            {
                                if (activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CallingHolder").gameObject.activeSelf)
                                {
                                    activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CallingHolder").gameObject.SetActive(false);
                                }
                                if (activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/IncomingCallHolder").gameObject.activeSelf)
                                {
                                    activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/IncomingCallHolder").gameObject.SetActive(false);
                                }
                                activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/TalkingHolder").gameObject.SetActive(true);
                            }
                            lastMessageType_left = lastMessageType_right = -1;
                        }
                        phoneCallActive = 2;
                        characterSetWithAction = true;
                        activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumb").GetComponent<Image>().sprite = FindThumbnail(temporaryLineForVariousPurposes.actor);

                        break;
                    case "Thinking":
                        activeCharacterIsThinking = true;
                        break;
                    case "DressUpOutfit":
                        // Details are value or value_actor; without an actor the change goes to
                        // "Me". The active character gets the change with a success sound, any
                        // other pooled one changes silently.
                        string[] newOutfitData = actionDetails.Split('_');
                        string actorNameOutfit = (newOutfitData.Length == 2) ? newOutfitData[1] : "Me";
                        if (activeCharacter != null && activeCharacter.GetComponent<StoryCharacter>().name.Equals(actorNameOutfit))
                        {
                            if (GlobalVariables.characterTypeIsAnima2D)
                            {
                                activeCharacter.GetComponent<StoryCharacter>().SetupOutfitForCharacter(newOutfitData[0]);
                            }
                            else
                            {
                                activeCharacter.GetComponent<StoryCharacter>().SetupOutfitForCharacter_simple2D(newOutfitData[0]);
                            }
                            SoundManager.Instance.Play_SuccessSound();
                        }
                        else
                        {
                            if (GlobalVariables.characterTypeIsAnima2D)
                            {
                                allCharactersHolder.Find("Character_" + actorNameOutfit).GetComponent<StoryCharacter>().SetupOutfitForCharacter(newOutfitData[0]);
                            }
                            else
                            {
                                allCharactersHolder.Find("Character_" + actorNameOutfit).GetComponent<StoryCharacter>().SetupOutfitForCharacter_simple2D(newOutfitData[0]);
                            }
                        }
                        break;
                    case "DressUpHair":
                        string[] newHairData = actionDetails.Split('_');
                        string actorNameHair = (newHairData.Length == 2) ? newHairData[1] : "Me";
                        if (activeCharacter != null && activeCharacter.GetComponent<StoryCharacter>().name.Equals(actorNameHair))
                        {
                            if (GlobalVariables.characterTypeIsAnima2D)
                            {
                                activeCharacter.GetComponent<StoryCharacter>().SetupHairForCharacter(newHairData[0]);
                            }
                            else
                            {
                                activeCharacter.GetComponent<StoryCharacter>().SetupHairForCharacter_simple2D(newHairData[0]);
                            }
                            SoundManager.Instance.Play_SuccessSound();
                        }
                        else
                        {
                            if(GlobalVariables.characterTypeIsAnima2D)
                            {
                                allCharactersHolder.Find("Character_" + actorNameHair).GetComponent<StoryCharacter>().SetupHairForCharacter(newHairData[0]);
                            }
                            else
                            {
                                allCharactersHolder.Find("Character_" + actorNameHair).GetComponent<StoryCharacter>().SetupHairForCharacter_simple2D(newHairData[0]);
                            }
                        }
                        break;
                    case "DressUpAll":
                        string[] newClothesHairData = actionDetails.Split('_');
                        string actorNameClothesHair = (newClothesHairData.Length == 2) ? newClothesHairData[1] : "Me";
                        if (activeCharacter != null && activeCharacter.GetComponent<StoryCharacter>().name.Equals(actorNameClothesHair))
                        {
                            if (GlobalVariables.characterTypeIsAnima2D)
                            {
                                activeCharacter.GetComponent<StoryCharacter>().SetupOutfitForCharacter(newClothesHairData[0]);
                                activeCharacter.GetComponent<StoryCharacter>().SetupHairForCharacter(newClothesHairData[0]);
                            }
                            else
                            {
                                activeCharacter.GetComponent<StoryCharacter>().SetupOutfitForCharacter_simple2D(newClothesHairData[0]);
                                activeCharacter.GetComponent<StoryCharacter>().SetupHairForCharacter_simple2D(newClothesHairData[0]);
                            }
                            SoundManager.Instance.Play_SuccessSound();
                        }
                        else
                        {
                            if (GlobalVariables.characterTypeIsAnima2D)
                            {
                                allCharactersHolder.Find("Character_" + actorNameClothesHair).GetComponent<StoryCharacter>().SetupOutfitForCharacter(newClothesHairData[0]);
                                allCharactersHolder.Find("Character_" + actorNameClothesHair).GetComponent<StoryCharacter>().SetupHairForCharacter(newClothesHairData[0]);
                            }
                            else
                            {
                                allCharactersHolder.Find("Character_" + actorNameClothesHair).GetComponent<StoryCharacter>().SetupOutfitForCharacter_simple2D(newClothesHairData[0]);
                                allCharactersHolder.Find("Character_" + actorNameClothesHair).GetComponent<StoryCharacter>().SetupHairForCharacter_simple2D(newClothesHairData[0]);
                            }
                        }
                        break;
                    case "HideName":
                        activeCharacterHideName = true;
                        break;
                    case "MemoryStart":
                        // The saved key lets Awake restore the grayscale effect after a restart.
                        if (Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>() != null)
                        {
                            Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = true;
                            PlayerPrefs.SetInt("MemoryActive", 1);
                            PlayerPrefs.Save();
                        }
                        break;
                    case "MemoryEnd":
                        if (Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>() != null)
                        {
                            Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = false;
                            PlayerPrefs.DeleteKey("MemoryActive");
                            PlayerPrefs.Save();
                        }
                        break;
                    case "HiddenSms":
                        // Like Sms, but without a thumbnail and with the hidden overlay shown
                        // until a later Sms or SmsMe.
                        if (!smsActive)
                        {
                            if (activeCharacter != null)
                            {
                                if (!activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                                {
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().CrossFade("DefaultPose", 0f);
                                    activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Update(0f);
                                }
                                activeCharacter.gameObject.SetActive(false);
                                activeCharacter.SetParent(allCharactersHolder);
                            }
                            activeCharacter = allCharactersHolder.Find("Character_SMS");
                            mustClickToContinueActivity = true;
                            smsActive = true;
                            characterSetWithAction = true;
                            textObjectOverridenWithAction = true;
                            animateCharacterSMS = false;
                            firstSMStype = 1;
                            SoundManager.Instance.Play_SmsSound();
                        }
                        else
                        {
                            waitForAnimateSMStexting = true;
                            characterSetWithAction = true;
                            if (!activeCharacter.GetComponent<StoryCharacter>().name.Equals(temporaryLineForVariousPurposes.actor) && !activeCharacter.GetComponent<StoryCharacter>().name.Equals("SMS"))
                            {
                                animateCharacterSMS = true;
                            }
                            else
                            {
                                animateCharacterSMS = false;
                            }
                            activeCharacter.GetComponent<StoryCharacter>().name = temporaryLineForVariousPurposes.actor;
                        }
                        if (activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumbHidden") != null)
                        {
                            activeCharacter.Find("AnimationHolder/PhoneHolder/TextHolder/CharacterThumbAndNameHolder/ThumbMask/CharacterThumbHidden").GetComponent<Image>().enabled = true;
                        }
                        hiddenSMSactive = true;
                        break;
                    case "ShakeScreen":
                        if (transform.parent.GetComponent<Animator>() != null)
                        {
                            transform.parent.GetComponent<Animator>().Play("ShakeScreen", 0, 0);
                        }

                        break;
                    case "ChangePlayerName":
                        // Only when the popup exists; the line then waits until PlayerNameChanged
                        // runs the parked step.
                        if (transform.parent.Find("PopUps/PopUpEnterCharacterName") != null)
                        {
                            animationForActionIsActive = true;
                            transform.parent.GetComponent<MenuManager>().ShowPopUpMenu("PopUpEnterCharacterName");
                        }
                        break;
                    case "GlassesOff":
                        // Glasses actions always target "Me", either the on-screen object or the
                        // pooled one.
                        if (activeCharacter != null && activeCharacter.GetComponent<StoryCharacter>().name.Equals("Me"))
                        {
                            Debug.Log("±!±±!±!±!!±±!± NE RAZUMEM 1");
                            activeCharacter.GetComponent<StoryCharacter>().ToggleGlasses(false);
                        }
                        else
                        {
                            Debug.Log("±!±±!±!±!!±±!± NE RAZUMEM 2");
                            allCharactersHolder.Find("Character_Me").GetComponent<StoryCharacter>().ToggleGlasses(false);
                        }
                        break;
                    case "GlassesOn":
                        if (activeCharacter != null && activeCharacter.GetComponent<StoryCharacter>().name.Equals("Me"))
                        {
                            activeCharacter.GetComponent<StoryCharacter>().ToggleGlasses(true);
                        }
                        else
                        {
                            allCharactersHolder.Find("Character_Me").GetComponent<StoryCharacter>().ToggleGlasses(true);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Types the line into the current text field one visible character per wait, then sets the
    /// full text, advances the line index and allows a tap.
    /// </summary>
    IEnumerator TypeText(Line line)
    {
        // The name placeholder is replaced in the Line itself, so typing it again needs no second
        // replacement.
        line.text = line.text.Replace("****", mainActorCustomName);
        textForActiveCharacter.text = string.Empty;
        bool dontShowCharacter = false;
        string invisibleText = string.Empty;

        // Layer 2 of the character's animator is turned on during typing and off when it ends or
        // is cut short; thought lines and special actors skip it.
        if(!activeCharacterIsThinking && activeCharacter.GetChild(0).GetComponent<Animator>() != null && !activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
        {
            activeCharacter.GetChild(0).GetComponent<Animator>().SetLayerWeight(2, 1);
        }
        for (int i = 0; i < line.text.Length; i++)
        {
            if (!showFullMessage)
            {
                // Rich-text tags are collected and appended whole when '>' arrives, so they never
                // show half-typed and cost no delay. Example: "Hi <b>yo</b>" types H, i, space,
                // then "<b>" at once, y, o, then "</b>".
                if(line.text[i] == '<')
                {
                    dontShowCharacter = true;
                }
                else if (line.text[i] == '>')
                {
                    invisibleText += line.text[i];
                    textForActiveCharacter.text += invisibleText;
                    invisibleText = string.Empty;
                    dontShowCharacter = false;
                    continue;
                }
                if (!dontShowCharacter)
                {
                    textForActiveCharacter.text += line.text[i];
                    // The wait per visible character is Time.deltaTime times typingTextDuration,
                    // taken when each wait starts.
                    yield return new WaitForSeconds(Time.deltaTime * typingTextDuration);
                }
                else
                {
                    invisibleText += line.text[i];
                }
            }
            else
            {
                if(!activeCharacterIsThinking && activeCharacter.GetChild(0).GetComponent<Animator>() != null && !activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
                {
                    activeCharacter.GetChild(0).GetComponent<Animator>().SetLayerWeight(2, 0);
                }
                break;
            }
        }
        if(!activeCharacterIsThinking && activeCharacter.GetChild(0).GetComponent<Animator>() != null && !activeCharacter.GetComponent<StoryCharacter>().actorIsSpecialType)
        {
            activeCharacter.GetChild(0).GetComponent<Animator>().SetLayerWeight(2, 0);
        }
        textForActiveCharacter.text = line.text;
        showFullMessage = false;
        currentStoryLineIndex++;
        canTapToContinue = true;
        // Shows the tap hint if no tap comes within 5 s; ShowFullText cancels or hides it.
        Invoke("ShowTutorial", 5f);
        yield return null;
    }

    /// <summary>
    /// Handles every tap. In SMS or call wait mode it opens the message and runs the parked step;
    /// when a line is done it advances or shows answers; while typing it asks TypeText to finish if
    /// the game allows it.
    /// </summary>
    public void ShowFullText()
    {
        Debug.Log("!!!!!!!!---------> USAO U SHOW FULL TEXT");
        if (!mustClickToContinueActivity)
        {
            Debug.Log("!!!!!!!!---------> OVO OK: can tap to continue: " + canTapToContinue + ", wait for emotion: " + waitForEmotion);
            if (canTapToContinue && !waitForEmotion)
            {
                Debug.Log("!!!!!!!!---------> MOZE DA SE NASTAVI");
                canTapToContinue = false;

                // Hides the hint if it is shown, otherwise cancels its pending timer.
                if (tutorialHolder.activeSelf)
                {
                    tutorialHolder.SetActive(false);
                }
                else
                {
                    CancelInvoke("ShowTutorial");
                }
                switch (currentStoryItemType)
                {
                    case "StoryLine":
                        Debug.Log("!!!!!!!!---------> CURRENT STORYITEM INDEX: " + currentStoryItemIndex + ", CURRENT STORYLINE INDEX: " + currentStoryLineIndex + ", LINES COUNT: " + currentStoryLineItem.lines.Count);
                        // The index already points past the shown line, so reaching Count means
                        // the item is finished.
                        if (currentStoryLineIndex >= currentStoryLineItem.lines.Count)
                        {
                            Debug.Log("current story item index: " + currentStoryItemIndex + ", current story line index: " + currentStoryLineIndex + ", current storyline intem count: " + currentStoryLineItem.lines.Count);
                            // Order of moves: next sibling at this level, else pop one nesting
                            // level, else end the chapter.
                            if (currentStoryItemIndex < currentStoryItemNodeList[currentStoryItemNodeList.Count - 1].ParentNode.SelectNodes("storyItem").Count - 1)
                            {
                                Debug.Log("USAO OVDE");
                                currentStoryItemIndexList[currentStoryItemIndexList.Count - 1] += 1;
                                currentStoryItemIndex = currentStoryItemIndexList[currentStoryItemIndexList.Count - 1];
                                LoadStoryItem(currentStoryItemIndex);
                            }
                            else if (currentStoryItemNodeList.Count > 1)
                            {
                                Debug.Log("USAO OVDE DOLE NEKAKO");
                                // Popping returns to the Choices item of the parent level; the
                                // line index still counts as finished, so the recursive call moves
                                // on to the item after it.
                                currentStoryItemNodeList.RemoveAt(currentStoryItemNodeList.Count - 1);
                                currentStoryItemIndexList.RemoveAt(currentStoryItemIndexList.Count - 1);
                                RemoveLastNestedNodeResponse();
                                currentStoryItemIndex = currentStoryItemIndexList[currentStoryItemIndexList.Count - 1];
                                canTapToContinue = true;
                                ShowFullText();
                            }
                            else
                            {
                                //Kraj, vrati na izbor epizoda odjednom
                                EndChapter();
                            }
                        }
                        else
                        {
                            Debug.Log("!!!!!!!!---------> IMA JOS LINIJA U StoRyITEM - current story line index: " + currentStoryLineIndex);
                            temporaryLineForVariousPurposes = currentStoryLineItem.lines[currentStoryLineIndex];
                            Debug.Log("!!!!!!!!---------> TEMPORARY LINE JE : " + temporaryLineForVariousPurposes.text);
                            ShowNextLine(currentStoryLineItem.lines[currentStoryLineIndex]);
                            SavePrefsStoryItem();
                        }
                        SoundManager.Instance.Play_ButtonClick();
                        break;
                    case "Choices":
                        // Answers are built only after the question finished typing (index 1).
                        if (currentStoryLineIndex == 1)
                        {
                            if (activeChoiceHolder.childCount > 0)
                            {
                                Destroy(activeChoiceHolder.GetChild(activeChoiceHolder.childCount - 1).gameObject);
                            }
                            GameObject temporaryGameObject;
                            // Children are detached before Destroy because Destroy takes effect at
                            // the end of the frame; detaching removes them from childCount at once
                            // for the building loop below.
                            for (int i = (activeChoiceHolder.childCount - 1); i >= 0; i--)
                            {
                                temporaryGameObject = activeChoiceHolder.GetChild(i).gameObject;
                                temporaryGameObject.transform.parent = null;
                                Destroy(temporaryGameObject);
                            }
                            for (int i = 0; i < currentChoicesItem.answers.Count; i++)
                            {
                                if (i > activeChoiceHolder.childCount - 2)
                                {
                                    GameObject newAnswer;
                                    // With dress-up thumbnails enabled, a DressUp answer uses the
                                    // thumbnail prefab and its picture.
                                    if (GlobalVariables.thumbsForClothesAndHair && currentChoicesItem.answers[i].action.Contains("DressUp"))
                                    {
                                        newAnswer = Instantiate(choiceAnswerWithThumbPrefab, activeChoiceHolder) as GameObject;
                                        SetDressUpThumbnails(newAnswer.transform.Find("ThumbMask").GetChild(0).GetComponent<Image>(), currentChoicesItem.answers[i].action);
                                    }
                                    else
                                    {
                                        newAnswer = Instantiate(choiceAnswerPrefab, activeChoiceHolder) as GameObject;
                                    }
                                    newAnswer.transform.localScale = Vector3.one;
                                    newAnswer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                                    newAnswer.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = currentChoicesItem.answers[i].text;
                                    newAnswer.GetComponent<ChoiceButton>().responseID = currentChoicesItem.answers[i].idResponse;
                                    newAnswer.GetComponent<ChoiceButton>().SetPrice(currentChoicesItem.answers[i].price);
                                    responseSelected = false;
                                    // Each new answer is moved to the front, so the sibling order
                                    // ends up reversed from the XML and the question added next
                                    // comes last.
                                    newAnswer.transform.SetAsFirstSibling();
                                }
                                else
                                {
                                    if (GlobalVariables.thumbsForClothesAndHair && currentChoicesItem.answers[i].action.Contains("DressUp"))
                                    {
                                        SetDressUpThumbnails(activeChoiceHolder.GetChild(i).Find("ThumbMask").GetChild(0).GetComponent<Image>(), currentChoicesItem.answers[i].action);
                                    }
                                    activeChoiceHolder.GetChild(i).Find("Text").GetComponent<TextMeshProUGUI>().text = currentChoicesItem.answers[i].text;
                                    activeChoiceHolder.GetChild(i).GetComponent<ChoiceButton>().responseID = currentChoicesItem.answers[i].idResponse;
                                    activeChoiceHolder.GetChild(i).GetComponent<ChoiceButton>().SetPrice(currentChoicesItem.answers[i].price);
                                    if (!activeChoiceHolder.GetChild(i).GetComponent<Button>().interactable)
                                    {
                                        activeChoiceHolder.GetChild(i).GetComponent<Button>().interactable = true;
                                    }
                                    responseSelected = false;
                                    activeChoiceHolder.GetChild(i).SetAsFirstSibling();
                                }
                            }
                            // The question is repeated above the answers only if it had text.
                            if (textForActiveCharacter.text.Length > 0)
                            {
                                GameObject newQuestion;
                                if(GlobalVariables.thumbsForClothesAndHair && currentChoicesItem.answers[0].action.Contains("DressUp"))
                                {
                                    newQuestion = Instantiate(choiceQuestionForThumbsPrefab, activeChoiceHolder) as GameObject;
                                }
                                else
                                {
                                    newQuestion = Instantiate(choiceQuestionPrefab, activeChoiceHolder) as GameObject;
                                }
                                newQuestion.transform.localScale = Vector3.one;
                                newQuestion.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                                newQuestion.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = currentChoicesItem.question.text.Replace("****", mainActorCustomName);
                            }
                            activeChoiceHolder.parent.parent.Find("ChoicesTransparentBG").GetComponent<Animator>().Play("BGShow", 0, 0);

                            if (textForActiveCharacter.text.Length > 0)
                            {
                                if (!smsActive)
                                {
                                    textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideText", 0, 0);
                                }
                            }
                            else
                            {
                                if (!smsActive)
                                {
                                    textForActiveCharacter.transform.parent.parent.GetComponent<Animator>().Play("HideOnlyTapButton", 0, 0);
                                }
                            }

                            activeChoiceHolder.parent.GetComponent<Animator>().Play("ShowChoices", 0, 0);
                            // Re-arms answer clicks for the new set.
                            cannotClickAgainOnResponse = false;
                        }
                        break;
                }
            }
            else
            {
                Debug.Log("!!!!!!!!---------> USAO U OVAJ ELESE");
                if (!showFullMessage && GlobalVariables.showFullMessageOnClick && !waitForEmotion)
                {
                    showFullMessage = true;
                    Debug.Log("!!!!!!!!---------> SETOVAO FULL MESAGE NA TRUE");
                }
            }
        }
        else
        {
            // The tap here only opens the SMS or continues the call, and doAction is invoked
            // directly.
            mustClickToContinueActivity = false;
            if (smsActive)
            {
                activeCharacter.Find("AnimationHolder").GetComponent<Animator>().Play("OpenSMS", 0, 0);
                doAction();
                doAction = null;
            }
            else if (phoneCallActive > 0)
            {
                doAction();
                doAction = null;
            }
        }
    }

    /// <summary>
    /// Advances past the current item without showing it, in the same order as ShowFullText: next
    /// sibling, else pop a level and repeat, else end the chapter. Example: the last item of a
    /// branch at depth 2 pops to depth 1 at the Choices item, then tries that item's next sibling.
    /// </summary>
    public void SkipStoryItem()
    {
            if(currentStoryItemIndex < currentStoryItemNodeList[currentStoryItemNodeList.Count - 1].ParentNode.SelectNodes("storyItem").Count - 1)
            {
                currentStoryItemIndexList[currentStoryItemIndexList.Count - 1] += 1;
                currentStoryItemIndex = currentStoryItemIndexList[currentStoryItemIndexList.Count - 1];
                LoadStoryItem(currentStoryItemIndex);
            }
            else if(currentStoryItemNodeList.Count > 1)
            {
                currentStoryItemNodeList.RemoveAt(currentStoryItemNodeList.Count - 1);
                currentStoryItemIndexList.RemoveAt(currentStoryItemIndexList.Count - 1);
                RemoveLastNestedNodeResponse();
                currentStoryItemIndex = currentStoryItemIndexList[currentStoryItemIndexList.Count - 1];
                canTapToContinue = true;
                Debug.Log("ZNACI ULETEO JE OVDE DEFINITIVNO I SETOVAO MI OVO NA TRUE");
                SkipStoryItem();
            }
            else
            {
                //Kraj, vrati na izbor epizoda odjednom
                EndChapter();
            }
    }

    /// <summary>
    /// Runs the chosen answer's actions, hides the answers and either enters the branch stored
    /// under that response or moves past the Choices item.
    /// </summary>
    public void HandleResponse(int responseID)
    {
        // Only the first answer with this id runs its actions.
        for (int i = 0; i < currentChoicesItem.answers.Count; i++)
        {
            if (currentChoicesItem.answers[i].idResponse == responseID)
            {
                HandleActions(currentChoicesItem.answers[i].action);
                break;
            }
        }
        activeChoiceHolder.parent.parent.Find("ChoicesTransparentBG").GetComponent<Animator>().Play("BGHide", 0, 0);
        activeChoiceHolder.parent.GetComponent<Animator>().Play("HideChoices", 0, 0);
        // responseID indexes the Choices item's storyItem children, not the answer order; a branch
        // without storyItem children just moves on.
        if (currentStoryItemNodeList[currentStoryItemNodeList.Count - 1].SelectNodes("storyItem").Item(responseID).SelectNodes("storyItem").Count > 0)
        {
            // Saved before the index is reset, so the path records the Choices item's own
            // position.
            SaveNestedNodeResponse(responseID, currentStoryItemIndex);
            currentStoryItemIndex = 0;
            currentStoryItemIndexList.Add(currentStoryItemIndex);
            XmlNode temporaryNodeItem = currentStoryItemNodeList[currentStoryItemNodeList.Count - 1].SelectNodes("storyItem").Item(responseID).SelectNodes("storyItem").Item(currentStoryItemIndex);
            currentStoryItemNodeList.Add(temporaryNodeItem);
            responseSelected = false;
            lastMessageType_left = lastMessageType_right = -1;
            LoadStoryItem(currentStoryItemIndex);
        }
        else
        {
            lastMessageType_left = lastMessageType_right = -1;
            responseSelected = false;
            SkipStoryItem();
        }
        SoundManager.Instance.Play_ButtonClick();
    }

    /// <summary>
    /// New names go into both lists and leave the cleared list; the strings are set with SetString,
    /// with no Save call here.
    /// </summary>
    void AddCondition(string newCondition)
    {
        if (!listOfConditionsGlobal.Contains(newCondition))
        {
            listOfConditionsGlobal.Add(newCondition);
            listOfConditionsCurrentChapter.Add(newCondition);

            if (listOfClearedConditions.Contains(newCondition))
            {
                listOfClearedConditions.Remove(newCondition);
            }

            PlayerPrefs.SetString("Conditions_Chapter" + GlobalVariables.currentChapterSelected, string.Join("#", listOfConditionsCurrentChapter.ToArray()));
            PlayerPrefs.SetString("ClearedConditions", string.Join("#", listOfClearedConditions.ToArray()));
        }
    }

    /// <summary>
    /// Removes from both lists and records the name as cleared, so LoadProgress drops it even if
    /// another chapter's saved string still holds it.
    /// </summary>
    void RemoveCondition(string conditionToRemove)
    {
        if (listOfConditionsGlobal.Contains(conditionToRemove))
        {
            listOfConditionsGlobal.Remove(conditionToRemove);
            listOfConditionsCurrentChapter.Remove(conditionToRemove);
            if (!listOfClearedConditions.Contains(conditionToRemove))
            {
                listOfClearedConditions.Add(conditionToRemove);
            }
            PlayerPrefs.SetString("Conditions_Chapter" + GlobalVariables.currentChapterSelected, string.Join("#", listOfConditionsCurrentChapter.ToArray()));
            PlayerPrefs.SetString("ClearedConditions", string.Join("#", listOfClearedConditions.ToArray()));
        }
    }

    /// <summary>
    /// Wipes every chapter's saved conditions up to lastUnlockedChapter; the cleared list is left
    /// as it is.
    /// </summary>
    void ClearAllConditions()
    {
        listOfConditionsGlobal.Clear();
        listOfConditionsCurrentChapter.Clear();
        for (int i = 1; i <= GlobalVariables.lastUnlockedChapter; i++)
        {
            if (PlayerPrefs.HasKey("Conditions_Chapter" + i))
            {
                PlayerPrefs.DeleteKey("Conditions_Chapter" + i);
            }
        }
    }

    /// <summary>
    /// Returns the first thumbnail whose actorName matches exactly, or null.
    /// </summary>
    Sprite FindThumbnail(string nameForSearch)
    {
        for (int i = 0; i < scriptableObjectChapter.scriptableObj.characterThumbnails.Length; i++)
        {
            if (scriptableObjectChapter.scriptableObj.characterThumbnails[i].actorName.Equals(nameForSearch))
            {
                return scriptableObjectChapter.scriptableObj.characterThumbnails[i].thumbnail;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the first '#' token containing "DressUp" and reads its value and optional actor, "Me"
    /// by default; "DressUpOutfit_2_X" uses outfit "2" of X. "Outfit" is tested before "Hair" on
    /// the whole action string, and in Anima2D mode the sprite is left unchanged.
    /// </summary>
    void SetDressUpThumbnails(Image image, string actionDetails)
    {
        if (actionDetails.Contains("Outfit"))
        {
            if (scriptableObjectChapter.scriptableObj.characterTypeIsAnima2D)
            {
            }
            else
            {
                string[] parameters = actionDetails.Split('#');
                string selectedParameter = String.Empty;
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].Contains("DressUp"))
                    {
                        selectedParameter = parameters[i];
                        break;
                    }
                }
                string actorNameClothesHair = (selectedParameter.Split('_').Length > 2) ? selectedParameter.Split('_')[2] : "Me";
                image.sprite = FindClothesThumbs_Simple2D(selectedParameter.Split('_')[1], actorNameClothesHair);
            }
        }
        else if (actionDetails.Contains("Hair"))
        {
            if (scriptableObjectChapter.scriptableObj.characterTypeIsAnima2D)
            {

            }
            else
            {
                string[] parameters = actionDetails.Split('#');
                string selectedParameter = String.Empty;
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].Contains("DressUp"))
                    {
                        selectedParameter = parameters[i];
                        break;
                    }
                }
                string actorNameClothesHair = (selectedParameter.Split('_').Length > 2) ? selectedParameter.Split('_')[2] : "Me";
                image.sprite = FindHairstylesThumbs_Simple2D(selectedParameter.Split('_')[1], actorNameClothesHair);
            }
        }
    }

    /// <summary>
    /// Null when the actor or the outfit is not listed.
    /// </summary>
    Sprite FindClothesThumbs_Simple2D(string nameForSearch, string actorName)
    {
        int indexActor = scriptableObjectChapter.scriptableObj.GetIndexOfActor(actorName);
        if (indexActor >= 0)
        {
            
            int indexOutfit = scriptableObjectChapter.scriptableObj.GetIndexOfClothes2D(nameForSearch, indexActor);
            if (indexOutfit >= 0)
            {
                return scriptableObjectChapter.scriptableObj.characterThumbnails[indexActor].clothesSimple[indexOutfit].thumbnail;
            }
        }
        return null;

    }

    Sprite FindHairstylesThumbs_Simple2D(string nameForSearch, string actorName)
    {
        int indexActor = scriptableObjectChapter.scriptableObj.GetIndexOfActor(actorName);
        if (indexActor >= 0)
        {
            int indexHair = scriptableObjectChapter.scriptableObj.GetIndexOfHair2D(nameForSearch, indexActor);
            if (indexHair >= 0)
            {
                return scriptableObjectChapter.scriptableObj.characterThumbnails[indexActor].hairstylesSimple[indexHair].thumbnail;
            }
        }
        return null;
    }

    /// <summary>
    /// Slides the actor toward x = 0 each frame with a growing lerp factor until within 1 unit;
    /// from x = 300 the first frame lerps by 0.2 to 240. Then hides the text and name panels and
    /// hands over to selfie mode.
    /// </summary>
    IEnumerator PositionForSelfie()
    {
        float xPos = activeCharacter.GetComponent<RectTransform>().anchoredPosition.x;
        for (float i = 0.2f; Mathf.Abs(xPos) > 1f; i += Time.deltaTime)
        {
            xPos = Mathf.Lerp(xPos, 0f, i);
            activeCharacter.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, 0f);
            yield return Time.deltaTime;
        }
        if (textForActiveCharacter != null)
        {
            textForActiveCharacter.transform.parent.gameObject.SetActive(false);
        }
        if (nameForActiveCharacter != null)
        {
            nameForActiveCharacter.transform.parent.gameObject.SetActive(false);
        }
        activeCharacter.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        SelfieHandler.Instance.PrepareForSelfieMode();
    }

    /// <summary>
    /// Restores what Selfie hid, counts the selfie line as shown, allows a tap and calls
    /// ShowFullText to move on at once.
    /// </summary>
    public void SelfieDone()
    {

        transform.parent.GetChild(0).gameObject.SetActive(true);
        if (textForActiveCharacter != null)
        {
            textForActiveCharacter.transform.parent.gameObject.SetActive(true);
        }
        if (nameForActiveCharacter != null)
        {
            nameForActiveCharacter.transform.parent.gameObject.SetActive(true);
        }
        animationForActionIsActive = false;
        currentStoryLineIndex++;
        canTapToContinue = true;
        activeCharacter.gameObject.SetActive(true);
        Instance.activeCharacter.GetChild(0).GetComponent<Animator>().Play("PoseIdle",0,0);
        animateCharacterOverride = true;
        ShowFullText();
    }

    void ShowTutorial()
    {
        tutorialHolder.SetActive(true);
    }

    /// <summary>
    /// An empty name shows the error text and keeps the popup open; otherwise the name is saved and
    /// the parked line resumes after 0.35 s.
    /// </summary>
    public void PlayerNameChanged(GameObject inputField)
    {
        string tempName = inputField.GetComponent<TMP_InputField>().text;
        if(tempName.Length == 0)
        {
            transform.parent.GetComponent<MenuManager>().currentPopUpMenu.transform.Find("AnimationHolder/Body/TextHolder/TextError").GetComponent<TextMeshProUGUI>().enabled = true;
            SoundManager.Instance.Play_FailSound();
        }
        else
        {

            transform.parent.GetComponent<MenuManager>().currentPopUpMenu.transform.Find("AnimationHolder/Body/TextHolder/TextError").GetComponent<TextMeshProUGUI>().enabled = false;
            mainActorCustomName = inputField.GetComponent<TMP_InputField>().text;
            transform.parent.GetComponent<MenuManager>().ClosePopUpMenu("PopUpEnterCharacterName");
            PlayerPrefs.SetString("CustomPlayerName", mainActorCustomName);
            PlayerPrefs.Save();
            Invoke("DoActionIfHaveAny",0.35f);
        }
    }

    /// <summary>
    /// Records completion. Only the last unlocked chapter unlocks the next: if the next chapter has a
    /// wait time, a timer starts; otherwise it unlocks at once and the unlock animation is flagged.
    /// The saved cursor is cleared so the chapter restarts from the beginning. The chapter two ahead
    /// is fetched in the background when it is known and not yet downloaded.
    /// </summary>
    void EndChapter()
    {
        GlobalVariables.lastCompletedChapter = GlobalVariables.currentChapterSelected;
        PlayerPrefs.SetInt("LastCompletedChapter", GlobalVariables.lastCompletedChapter);
        Debug.Log("THE END...of chapter");
        if (GlobalVariables.currentChapterSelected == GlobalVariables.lastUnlockedChapter && TimerTickChapters.Instance.totalTimesInSeconds.ContainsKey(GlobalVariables.lastUnlockedChapter + 1) && TimerTickChapters.Instance.totalTimesInSeconds[GlobalVariables.lastUnlockedChapter + 1] > 0)
        {
            Debug.Log("DA LI OVDI: " + TimerTickChapters.Instance.totalTimesInSeconds[GlobalVariables.lastUnlockedChapter + 1] + " sekundi, " + (GlobalVariables.lastUnlockedChapter + 1) + " chapter");
            TimerTickChapters.Instance.AddTime(TimerTickChapters.Instance.totalTimesInSeconds[GlobalVariables.lastUnlockedChapter + 1], GlobalVariables.lastUnlockedChapter + 1);
        }
        else if (GlobalVariables.currentChapterSelected == GlobalVariables.lastUnlockedChapter)
        {
            Debug.Log("ILI OVDI?");
            GlobalVariables.lastUnlockedChapter++;
            PlayerPrefs.SetInt("LastUnlockedChapter", GlobalVariables.lastUnlockedChapter);
            MainScene.animateChapterUnlock = true;
            PlayerPrefs.SetInt("MustAnimateChapterUnlock", 1);
        }
        // ResponseArray keys need no deleting here: the chapter only ends at the top level, after
        // every nested level was popped and its entry removed. Conditions and CurrentBG stay
        // saved.
        PlayerPrefs.DeleteKey("CurrentStoryItemIndex");
        PlayerPrefs.DeleteKey("CurrentStoryLineIndex");
        PlayerPrefs.Save();
        GlobalVariables.sceneToLoad = "MainScene";
        BackgroundHandler.Instance.TransitionON();
        AssetBundleManager.Instance.LoadGlobalSettingsAfterGameplay();
        SoundManager.Instance.CheckAndStopSounds();
        // Example: finishing chapter 8 prefetches "chapter10", finishing chapter 7 prefetches
        // "chapter09", and only if the bundle data lists it.
        if(!PlayerPrefs.HasKey("DownloadedChapter" + (GlobalVariables.currentChapterSelected + 2)))
        {
            string nextChapter = (GlobalVariables.currentChapterSelected + 2) >= 10 ? "chapter" + (GlobalVariables.currentChapterSelected + 2) : "chapter0" + (GlobalVariables.currentChapterSelected + 2);
            if(AssetBundleManager.Instance.ChapterData.ContainsKey(nextChapter))
            {
                AssetBundleManager.Instance.ChapterDownlodOnlyFromGameplay(nextChapter, GlobalVariables.currentChapterSelected + 2);
            }
        }
        Debug.Log("===============================================================");
        Debug.Log("===============================================================");
    }

    /// <summary>
    /// Leaves without recording completion; the saved cursor stays, so the chapter resumes where it
    /// was left.
    /// </summary>
    public void ReturnToMainScene()
    {
        MainScene.animateChapterUnlock = false;
        GlobalVariables.sceneToLoad = "MainScene";
        BackgroundHandler.Instance.TransitionON();
        AssetBundleManager.Instance.LoadGlobalSettingsAfterGameplay();
        SoundManager.Instance.CheckAndStopSounds();
    }

    /// <summary>
    /// Fills the exit popup and tap hint with localized strings; the listed child paths must exist.
    /// </summary>
    void RefreshTexts()
    {
        Transform popupBody = transform.parent.Find("PopUps/ReturnToHomePopup/AnimationHolder/Body");
        popupBody.Find("HeaderHolder/Header/Title").GetComponent<TextMeshProUGUI>().text = LanguageManager.exitChapter;
        popupBody.Find("TextHolder/TextBody").GetComponent<TextMeshProUGUI>().text = LanguageManager.areYouSureReturnToChapterSelection;
        popupBody.Find("ButtonYES/TextYES").GetComponent<TextMeshProUGUI>().text = LanguageManager.yes;
        popupBody.Find("ButtonNO/TextNO").GetComponent<TextMeshProUGUI>().text = LanguageManager.no;
        transform.Find("TutorialHolder/AnimationHolder/TapToContinueText").GetComponent<Text>().text = LanguageManager.tapToContinue;
    }

    public void PlaySoundButtonClick()
    {
        SoundManager.Instance.Play_ButtonClick();
    }

    /// <summary>
    /// Wipes all saved progress and reloads the first scene.
    /// </summary>
    public void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
        Application.LoadLevel(0);
    }





    /// <summary>
    /// Holds the lines of one StoryLine item; the list constructor and AssignNewList keep the
    /// caller's list without copying it.
    /// </summary>
    public class StoryLine
    {
        public List<Line> lines;
        public StoryLine()
        {
            lines = new List<Line>();
        }

        public StoryLine(List<Line> newLines)
        {
            lines = newLines;
        }

        public void ClearAllLines()
        {
            lines.Clear();
        }
        public void AssignNewList(List<Line> newLines)
        {
            lines = newLines;
        }

    }

    /// <summary>
    /// A question with its answers; the answers list is kept as passed.
    /// </summary>
    public class Choices
    {
        public Line question;
        public List<Answer> answers;

        public Choices(Line newQuestion, List<Answer> newAnswers)
        {
            question = newQuestion;
            answers = newAnswers;
        }

        public void ClearAllAnswers()
        {
            answers.Clear();
        }
    }

    /// <summary>
    /// One line of a story item; TypeText rewrites text in place, and the Clock and Calendar
    /// actions may rewrite actor.
    /// </summary>
    public class Line
    {
        public string actor;
        public string emotion;
        public string action;
        public string text;

        public Line(string newActor, string newEmotion, string newText, string newAction = "")
        {
            actor = newActor;
            emotion = newEmotion;
            action = newAction;
            text = newText;
        }
    }

    /// <summary>
    /// Data for one answer button; idResponse picks the branch in HandleResponse, and action runs
    /// when the answer is chosen.
    /// </summary>
    public class Answer
    {
        public int idResponse;
        public string text;
        public string price;
        public Sprite thumbnail;
        public string action;

        public Answer(int newIdResponse, string newText, string newPrice = "", Sprite newThumbnail = null, string newAction = "")
        {
            idResponse = newIdResponse;
            text = newText;
            price = newPrice;
            thumbnail = newThumbnail;
            action = newAction;
        }
    }
}
