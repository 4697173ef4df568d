using System;
using UnityEngine;

/// <summary>
/// The chapter asset: its XML in every language, the presentation flags that StoryManager copies into
/// GlobalVariables, and the actors' thumbnails with their simple 2D clothes and hairstyles.
/// </summary>
public class ChapterManager : ScriptableObject
{
    public enum BgEffects
    {
        LeftToRight,
        FadeOutFadeIn
    }

    [Serializable]
    public class ClothesItem
    {
        public string name;
        public Sprite thumbnail;
    }

    [Serializable]
    public class CharacterThumbnail
    {
        public string actorName;
        public Sprite thumbnail;
        public ClothesItem[] clothesSimple;
        public ClothesItem[] hairstylesSimple;
    }

    public bool naratorHasNoCharacter = true;
    public bool pingPongCharacterPositions = true;
    public bool characterTypeIsAnima2D = false;
    public bool thumbsForClothesAndHair = false;

    public CharacterThumbnail[] characterThumbnails;

    public TextAsset chapter_en;
    public TextAsset chapter_br;
    public TextAsset chapter_de;
    public TextAsset chapter_es;
    public TextAsset chapter_fr;
    public TextAsset chapter_id;
    public TextAsset chapter_it;
    public TextAsset chapter_pt;
    public TextAsset chapter_ru;
    public TextAsset chapter_sr;
    public TextAsset chapter_tr;

    public BgEffects backgroundEffects = BgEffects.LeftToRight;

    /// <summary>
    /// Looks the chapter up in Resources as "ChapterNN_lang", NN being the selected chapter with two
    /// digits. Returns null when there is none, so the caller falls back to the fields above.
    /// </summary>
    public TextAsset FindChapterXML(string language)
    {
        string chapterName = GlobalVariables.currentChapterSelected >= 10 ? "Chapter" + GlobalVariables.currentChapterSelected : "Chapter0" + GlobalVariables.currentChapterSelected;
        return Resources.Load(chapterName + "_" + language) as TextAsset;
    }

    public int GetIndexOfActor(string actorName)
    {
        for (int i = 0; i < characterThumbnails.Length; i++)
        {
            if (characterThumbnails[i].actorName.Equals(actorName))
            {
                return i;
            }
        }
        return -1;
    }

    public int GetIndexOfClothes2D(string clothesName, int actorIndex)
    {
        return GetIndexOfItem(characterThumbnails[actorIndex].clothesSimple, clothesName);
    }

    public int GetIndexOfHair2D(string hairName, int actorIndex)
    {
        return GetIndexOfItem(characterThumbnails[actorIndex].hairstylesSimple, hairName);
    }

    int GetIndexOfItem(ClothesItem[] items, string itemName)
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
