using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the chapter's backgrounds, found in Resources under "Backgrounds/" by name. The effect
/// animator's clips end with BgEffectCompleted (LeftToRight) or DoActionIfHaveAnyAfterFadeIn
/// (FadeOutFadeIn). The transition animator covers the screen ("TransitionOn", arriving with
/// LoadScene) and uncovers it ("TransitionOff", ending with BgEffectCompleted).
/// </summary>
public class BackgroundHandler : MonoBehaviour
{
    public string currentBgName;
    public ScriptableObjectChapter bgManager;

    public Image background;
    public Animator bgEffectsAnimator;
    public Animator transitionAnimator;

    private static BackgroundHandler instance;

    public static BackgroundHandler Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(BackgroundHandler)) as BackgroundHandler;
            }

            return instance;
        }
    }

    public void SetBackground()
    {
        background.sprite = Resources.Load("Backgrounds/" + currentBgName) as Sprite;
    }

    public void FindAndSetBackground(float delay = 0f)
    {
        StartCoroutine(ChangeBackground(delay));
    }

    IEnumerator ChangeBackground(float delay)
    {
        yield return new WaitForSeconds(delay);

        SetBackground();
        switch (bgManager.scriptableObj.backgroundEffects)
        {
            case ChapterManager.BgEffects.LeftToRight:
                bgEffectsAnimator.Play("LeftToRight", 0, 0);
                break;
            case ChapterManager.BgEffects.FadeOutFadeIn:
                bgEffectsAnimator.Play("FadeOutFadeIn", 0, 0);
                break;
        }
    }

    public void TransitionON()
    {
        transitionAnimator.gameObject.SetActive(true);
        transitionAnimator.Play("TransitionOn", 0, 0);
        SoundManager.Instance.Play_TransitionSound();
    }

    /// <summary>
    /// The screen is covered: the new background goes in, and at a place for an interstitial the
    /// chapter interstitial is asked for. Its status (ready or not) comes back to InterstitialFinished.
    /// </summary>
    public void TransitionArrivalFinished()
    {
        SetBackground();
        if (StoryManager.placeForInterstitial)
        {
            ZenvirixCMS.Instance.ShowInterstitial(ZenvirixCMS.INTERSTITIAL_CHAPTER_OFFSET + GlobalVariables.currentChapterSelected);
        }
        else
        {
            InterstitialFinished();
        }
    }

    public void InterstitialFinished()
    {
        transitionAnimator.Play("TransitionOff", 0, 0);
    }

    public void TransitionOFFWithoutEffects()
    {
        transitionAnimator.gameObject.SetActive(false);
    }
}
