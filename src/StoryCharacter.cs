using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One actor of the story. The object is named "Character_" + actor, while <see cref="name"/> holds the
/// actor's own name as the chapter XML writes it ("Me", "Anna"). The outfit, the hairstyle and the
/// glasses are kept per actor in PlayerPrefs, so a resumed chapter shows them as they were left.
/// </summary>
public class StoryCharacter : MonoBehaviour
{
    public new string name;

    /// <summary>
    /// Narrator, SMS, call, clock and calendar: they have no poses and no emotions.
    /// </summary>
    public bool actorIsSpecialType;
    public Vector3 scaleOnScene = Vector3.one;

    [Header("Clothes and hair:")]
    public GameObject[] outfits;
    public GameObject[] hairstyles;
    public GameObject glasses;

    [Header("Lips:")]
    public Image lips;
    public Sprite lipsHappy;
    public Sprite lipsSad;

    void Awake()
    {
        if (PlayerPrefs.HasKey("Outfit_" + name))
        {
            ShowOnly(outfits, PlayerPrefs.GetInt("Outfit_" + name));
        }
        if (PlayerPrefs.HasKey("Hair_" + name))
        {
            ShowOnly(hairstyles, PlayerPrefs.GetInt("Hair_" + name));
        }
        if (glasses != null)
        {
            glasses.SetActive(!PlayerPrefs.HasKey("GlassesOff_" + name));
        }
    }

    public void SetupOutfitForCharacter_simple2D(int index)
    {
        ShowOnly(outfits, index);
        PlayerPrefs.SetInt("Outfit_" + name, index);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The outfit's name is the one in the chapter asset's clothesSimple list for this actor.
    /// </summary>
    public void SetupOutfitForCharacter_simple2D(string outfitName)
    {
        ChapterManager chapter = StoryManager.Instance.scriptableObjectChapter.scriptableObj;
        SetupOutfitForCharacter_simple2D(chapter.GetIndexOfClothes2D(outfitName, chapter.GetIndexOfActor(name)));
    }

    public void SetupHairForCharacter_simple2D(int index)
    {
        ShowOnly(hairstyles, index);
        PlayerPrefs.SetInt("Hair_" + name, index);
        PlayerPrefs.Save();
    }

    public void SetupHairForCharacter_simple2D(string hairName)
    {
        ChapterManager chapter = StoryManager.Instance.scriptableObjectChapter.scriptableObj;
        SetupHairForCharacter_simple2D(chapter.GetIndexOfHair2D(hairName, chapter.GetIndexOfActor(name)));
    }

    /// <summary>
    /// Anima2D characters name their outfits by the objects themselves.
    /// </summary>
    public void SetupOutfitForCharacter(string outfitName)
    {
        SetupOutfitForCharacter_simple2D(IndexOfObject(outfits, outfitName));
    }

    public void SetupHairForCharacter(string hairName)
    {
        SetupHairForCharacter_simple2D(IndexOfObject(hairstyles, hairName));
    }

    /// <summary>
    /// The key is kept only while the glasses are off.
    /// </summary>
    public void ToggleGlasses(bool glassesOn)
    {
        glasses.SetActive(glassesOn);
        if (glassesOn)
        {
            PlayerPrefs.DeleteKey("GlassesOff_" + name);
        }
        else
        {
            PlayerPrefs.SetInt("GlassesOff_" + name, 1);
        }
        PlayerPrefs.Save();
    }

    public void SetupTextureForLips_HappyEmotions()
    {
        lips.sprite = lipsHappy;
    }

    public void SetupTextureForLips_SadEmotions()
    {
        lips.sprite = lipsSad;
    }

    void ShowOnly(GameObject[] items, int index)
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetActive(i == index);
        }
    }

    int IndexOfObject(GameObject[] items, string itemName)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].name.Equals(itemName))
            {
                return i;
            }
        }
        return -1;
    }
}
