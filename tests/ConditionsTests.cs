/*
 * Checks which narrator items play, given the condition attributes they carry and the condition
 * actions run before them. It covers the SetCondition_, ClearCondition_ and ClearConditions
 * actions, the +, # and , operators inside a condition, and conditions saved in PlayerPrefs for
 * other chapters. Line builds an item that runs an action, Item builds an item shown only under a
 * condition, and Lines gathers the lines that actually play by tapping.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ConditionsTests : GameTest
{
    [Fact]
    public void SetAndClearedConditionsShowOrSkipTheItemsThatNameThem()
    {
        // Answer(1) below takes Tea, which sets both tea and cake through the # in its action. So
        // the coffee item is skipped, ClearCondition_tea hides Tea again, and cake lasts until
        // ClearConditions hides Cake again.
        UseChapter(@"
            <storyItem type='Choices'>
              <line actor='Anna' emotion='neutral'>Tea or coffee?</line>
              <answer idResponse='0' action='SetCondition_tea#SetCondition_cake'>Tea</answer>
              <answer idResponse='1' action='SetCondition_coffee'>Coffee</answer>
              <storyItem /><storyItem />
            </storyItem>"
            + Item("tea", "Tea it is.") + Item("coffee", "Coffee it is.")
            + Line("ClearCondition_tea", "No more tea.") + Item("tea", "Tea again.") + Item("cake", "Cake.")
            + Line("ClearConditions", "All gone.") + Item("cake", "Cake again.") + Line("", "The end."));
        Play();
        Tap();
        Answer(1);
        Assert.Equal(new[] { "Tea it is.", "No more tea.", "Cake.", "All gone.", "The end." }, Lines(5));
        Assert.Empty(errors);
    }

    [Fact]
    public void PlusAndHashNeedEveryConditionACommaAnyOne()
    {
        // Only a and b are set. a+b and b#a need both and pass, a+x and x#b fail on x, x,b passes
        // on b alone, and x,y and x fail.
        UseChapter(Line("SetCondition_a#SetCondition_b", "Start.")
            + Item("a+b", "a+b") + Item("a+x", "a+x") + Item("b#a", "b#a") + Item("x#b", "x#b")
            + Item("x,b", "x,b") + Item("x,y", "x,y") + Item("x", "x") + Line("", "The end."));
        Play();
        Assert.Equal(new[] { "Start.", "a+b", "b#a", "x,b", "The end." }, Lines(5));
        Assert.Empty(errors);
    }

    [Fact]
    public void ConditionsOfUnlockedChaptersCountUnlessCleared()
    {
        UseChapter2(Item("early", "Early.") + Item("gone", "Gone.") + Item("future", "Future.") + Line("", "The end."));
        // Chapter 3 is past LastUnlockedChapter (2), so its saved future condition must not count.
        PlayerPrefs.SetString("Conditions_Chapter3", "future");
        Play(2);
        // Early. plays on chapter 1's saved early. Gone. is skipped because gone is in
        // ClearedConditions.
        Assert.Equal(new[] { "Early.", "The end." }, Lines(2));
        Assert.Empty(errors);
    }

    [Fact]
    public void AClearedConditionStaysClearedAfterANewOneIsSet()
    {
        UseChapter2(Line("SetCondition_new", "New.") + Item("new", "Set.") + Item("gone", "Gone.") + Line("", "The end."));
        Play(2);
        Tap();
        Restart();
        Play(2);
        // After the restart the replay gives Set. and then The end.: new still counts and gone is
        // still skipped.
        Assert.Equal(new[] { "Set.", "The end." }, Lines(2));
        Assert.Empty(errors);
    }

    /// <summary>
    /// Copies Chapter01_en.xml to Chapter02_en.xml so chapter 2 holds the same items. It then saves
    /// chapter 2 as unlocked, early and gone as chapter 1's conditions, and gone as cleared.
    /// </summary>
    void UseChapter2(string items)
    {
        UseChapter(items);
        File.Copy(Path.Combine(Resources.Root, "Chapter01_en.xml"), Path.Combine(Resources.Root, "Chapter02_en.xml"));
        PlayerPrefs.SetInt("LastUnlockedChapter", 2);
        PlayerPrefs.SetString("Conditions_Chapter1", "early#gone");
        PlayerPrefs.SetString("ClearedConditions", "gone");
    }

    static string Line(string action, string text) =>
        "<storyItem type='Narator'><line actor='Narator' emotion='neutral' action='" + action + "'>" + text + "</line></storyItem>";

    static string Item(string condition, string text) =>
        "<storyItem type='Narator' condition='" + condition + "'><line actor='Narator' emotion='neutral'>" + text + "</line></storyItem>";

    /// <summary>
    /// Starts from the line already shown and taps until count lines are gathered. Skipped items
    /// never show, so the list tells exactly which items played. A count of 1 or less returns only
    /// the current line.
    /// </summary>
    static List<string> Lines(int count)
    {
        List<string> said = new List<string> { Said };
        while (said.Count < count)
        {
            Tap();
            said.Add(Said);
        }
        return said;
    }
}
