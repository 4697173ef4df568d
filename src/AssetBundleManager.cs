using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads chapter bundles from the content server and keeps the global presentation flags that a
/// chapter's own flags replace while it is played.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// Known chapter bundles, keyed "chapterNN", to their download address.
    /// </summary>
    public Dictionary<string, string> ChapterData = new Dictionary<string, string>();

    private bool naratorHasNoCharacter;
    private bool pingPongCharacterPositions;
    private bool characterTypeIsAnima2D;
    private bool thumbsForClothesAndHair;

    private static AssetBundleManager instance;

    public static AssetBundleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(AssetBundleManager)) as AssetBundleManager;
            }

            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        naratorHasNoCharacter = GlobalVariables.naratorHasNoCharacter;
        pingPongCharacterPositions = GlobalVariables.pingPongCharacterPositions;
        characterTypeIsAnima2D = GlobalVariables.characterTypeIsAnima2D;
        thumbsForClothesAndHair = GlobalVariables.thumbsForClothesAndHair;
    }

    /// <summary>
    /// Runs on this kept object, so the download goes on after the gameplay scene is left.
    /// </summary>
    public void ChapterDownlodOnlyFromGameplay(string chapterName, int chapterNumber)
    {
        StartCoroutine(DownloadChapter(chapterName, chapterNumber));
    }

    IEnumerator DownloadChapter(string chapterName, int chapterNumber)
    {
        WWW www = new WWW(ChapterData[chapterName]);
        yield return www;

        if (www.error == null)
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, chapterName), www.bytes);
            PlayerPrefs.SetInt("DownloadedChapter" + chapterNumber, 1);
            PlayerPrefs.Save();
            Debug.Log("DOWNLOADED " + chapterName);
        }
        else
        {
            Debug.Log("DOWNLOAD OF " + chapterName + " FAILED: " + www.error);
        }
    }

    public void LoadGlobalSettingsAfterGameplay()
    {
        GlobalVariables.naratorHasNoCharacter = naratorHasNoCharacter;
        GlobalVariables.pingPongCharacterPositions = pingPongCharacterPositions;
        GlobalVariables.characterTypeIsAnima2D = characterTypeIsAnima2D;
        GlobalVariables.thumbsForClothesAndHair = thumbsForClothesAndHair;
    }
}
