using System;
using System.Globalization;
using UnityEngine;
using TMPro;

/// <summary>
/// The calendar shown by the Calendar actions: a random date whose page flips to the next day. The
/// flip's clip sends AnimateNextDayInCalendar from the page, a child of this object.
/// </summary>
public class Calendar : MonoBehaviour
{
    public static bool animating;

    public TextMeshProUGUI dayText;
    public TextMeshProUGUI monthText;
    public Animator pageAnimator;

    private DateTime shownDate;

    public void RandomizeCalendar()
    {
        shownDate = new DateTime(DateTime.Now.Year, 1, 1).AddDays(UnityEngine.Random.Range(0, 365));
        ShowDate();
        pageAnimator.Play("FlipPage", 0, 0);
    }

    public void AnimateNextDay()
    {
        shownDate = shownDate.AddDays(1);
        ShowDate();
    }

    void ShowDate()
    {
        dayText.text = shownDate.Day.ToString();
        monthText.text = shownDate.ToString("MMMM", CultureInfo.InvariantCulture);
    }
}
