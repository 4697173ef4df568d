/*
 * Plays a short chapter with a choice and checks what the player sees: the question, the answer
 * buttons with their prices, and the branch that follows an answer. Each test loads the Party
 * chapter with UseChapter, or a variant of it, then calls Play. It moves on with Tap, picks
 * answers with Answer or a button's onClick, reads the shown line from Said, and finally asserts
 * that errors is empty.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChoicesTests : GameTest
{
    /// <summary>
    /// The branches are the child storyItems in answer order: the first holds Anna's Great!, the
    /// second is empty. SetCondition_party on the first answer decides whether the conditional A
    /// party! line plays.
    /// </summary>
    const string Party = @"
        <storyItem type='Choices'>
          <line actor='Anna' emotion='smirking'>A party tonight, ****?</line>
          <answer idResponse='0' action='SetCondition_party'>Of course!</answer>
          <answer idResponse='1' price='20'>I'd rather study.</answer>
          <storyItem>
            <storyItem type='StoryLine'><line actor='Anna' emotion='happy'>Great!</line></storyItem>
          </storyItem>
          <storyItem />
        </storyItem>
        <storyItem type='StoryLine' condition='party'><line actor='Me' emotion='happy'>A party!</line></storyItem>
        <storyItem type='Narator'><line actor='Narator' emotion='neutral'>Later.</line></storyItem>";

    [Fact]
    public void TheAnswersShowWithPricesAndTheChosenOneRunsItsActionsAndBranch()
    {
        UseChapter(Party);
        StoryManager.mainActorCustomName = "Lily";
        Play();
        // The **** in Anna's line becomes the custom name set just before Play.
        Assert.Equal("A party tonight, Lily?", Said);
        Tap();
        Transform holder = Story.leftCharacterChoicesHolder;
        // The question also shows as the last child of the left choices holder, in its Text child.
        Assert.Equal("A party tonight, Lily?", holder.GetChild(holder.childCount - 1).Find("Text").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(new[] { "Of course!", "I'd rather study." }, Answers.Select(a => a.transform.Find("Text").GetComponent<TextMeshProUGUI>().text));
        // Only the answer with a price attribute shows its price holder.
        Assert.Equal(new[] { false, true }, Answers.Select(a => a.priceHolder.activeSelf));
        Assert.Equal("20", Answers[1].priceText.text);

        // Answer(1) takes Of course!, so its branch gives Great!, and the party condition it sets
        // lets A party! play before the narrator's line.
        Answer(1);
        Assert.Equal("Great!", Said);
        Tap();
        Assert.Equal("A party!", Said);
        Tap();
        Assert.Equal("Later.", Said);
        Assert.Empty(errors);
    }

    [Fact]
    public void AnAnswerWithAnEmptyBranchGoesOnAndASecondClickDoesNothing()
    {
        UseChapter(Party);
        Play();
        Tap();
        Button study = Answers[1].GetComponent<Button>(), party = Answers[0].GetComponent<Button>();
        // Study is clicked first and its empty branch moves straight on. The later party click
        // must not set party, or A party! would come before Later.
        study.onClick.Invoke();
        party.onClick.Invoke();
        Settle();
        Assert.Equal("Later.", Said);
        Assert.Empty(errors);
    }

    [Fact]
    public void ALaterChoiceShowsOnlyItsOwnAnswersAndTakesAClickAgain()
    {
        // The empty second branch becomes a nested three-answer choice, in which only the second
        // branch has a line.
        UseChapter(Party.Replace("<storyItem />", @"
          <storyItem>
            <storyItem type='Choices'>
              <line actor='Anna' emotion='neutral'>Math or art?</line>
              <answer idResponse='0'>Math</answer>
              <answer idResponse='1' price='5'>Art</answer>
              <answer idResponse='2'>Both</answer>
              <storyItem />
              <storyItem><storyItem type='StoryLine'><line actor='Me' emotion='happy'>Art it is.</line></storyItem></storyItem>
              <storyItem />
            </storyItem>
          </storyItem>"));
        Play();
        Tap();
        Answer(2);
        Tap();
        Host.Frame();
        // Only the nested choice's three buttons remain. The ids are sorted so the check doesn't
        // depend on the order in which the objects are found.
        Assert.Equal(new[] { 0, 1, 2 }, Object.FindObjectsOfType<ChoiceButton>().Select(b => b.responseID).OrderBy(id => id));
        Assert.Equal(new[] { false, true, false }, Answers.Select(a => a.priceHolder.activeSelf));
        // Answer(2) takes Art, whose branch is the only one with a line.
        Answer(2);
        Assert.Equal("Art it is.", Said);
        Tap();
        Assert.Equal("Later.", Said);
        Assert.Empty(errors);
    }
}
