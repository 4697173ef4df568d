/*
 * At start the game cancels notification 1001. SetNottification forwards the id as a string, the
 * title, the text and the last integer unchanged to the native SendNotification call.
 */
using UnityEngine;
using Xunit;

public class NotificationsTests : GameTest
{
    [Fact]
    public void StartCancelsThePendingChapterNotificationAndSettingOnePassesAllItsParts()
    {
        StartGame();
        Assert.Equal(new[] { "1001" }, NativeCalls("CancelNotification"));

        Object.FindObjectOfType<NotificationsManager>().SetNottification(90, "Chapter 2", "It is here!", 7);
        NativeCall call = AndroidNative.Calls.Find(c => c.Method == "SendNotification");
        Assert.Equal(new object[] { "90", "Chapter 2", "It is here!", 7 }, call.Args);
        Assert.Empty(errors);
    }
}
