/*
 * Thin handlers that turn moments in an animation into game-state changes: each one clears a flag,
 * advances the story, toggles an object or hands off to a component on the parent, so the
 * animation decides when these steps happen.
 */
using UnityEngine;

public class AnimEvents : MonoBehaviour {

    private void AnimationForActionFinished()
    {
        StoryManager.Instance.animationForActionIsActive = false;
    }

    private void AnimateNextDayInCalendar()
    {
        // Needs a Calendar on the direct parent, because no reference to it is held here.
        transform.parent.GetComponent<Calendar>().AnimateNextDay();
    }

    private void BgEffectCompleted()
    {
        StoryManager.Instance.SkipStoryItem();
    }

    private void DoActionIfHaveAnyAfterFadeIn()
    {
        StoryManager.Instance.DoActionIfHaveAny();
    }

    private void DisableObject()
    {
        gameObject.SetActive(false);
    }

	private void DisableChildObject (int index)
	{
		// The index must be within this object's child count, and only that child is disabled.
		transform.GetChild(index).gameObject.SetActive(false);
	}

    private void FinishWaitForEmotion()
    {
        StoryManager.Instance.FinishWaitForEmotion();
    }

    private void FinishWaitSMSTexting()
    {
        Debug.Log("EVO I ANIM EVENTS");
        StoryManager.Instance.SetupSMSparams();
    }

    private void SetupTextureForLips_HappyEmotions()
    {
        transform.parent.GetComponent<StoryCharacter>().SetupTextureForLips_HappyEmotions();
    }

    private void SetupTextureForLips_SadEmotions()
    {
        transform.parent.GetComponent<StoryCharacter>().SetupTextureForLips_SadEmotions();
    }

    public void LoadingTurnOffObject()
    {
        transform.parent.gameObject.SetActive(false);
    }

    public void LoadScene()
    {
        // A non-empty GlobalVariables.sceneToLoad means a scene switch is pending, so the
        // "Loading" scene is opened; otherwise the arrival transition is reported as finished.
        if (!GlobalVariables.sceneToLoad.Equals(string.Empty))
        {
            Application.LoadLevel("Loading");
        }
        else
        {
            BackgroundHandler.Instance.TransitionArrivalFinished();
        }
    }

    public void CanClickOnChaptersAgain()
    {
        MainScene.Instance.cantClickOnChapter = false;
    }


}
