using UnityEngine;
using System;

public class NotificationsManager : MonoBehaviour 
{	
	public static string chapterUnlockedNotif = "New chapter has been unlocked!";
	/// <summary>
	/// One fixed id, so Awake can cancel the notification scheduled with it.
	/// </summary>
	public static int chapterUnlockedNotifID = 1001;

	void Awake()
	{
		// Runs on every load of this object, so a pending chapter notification is dropped.
		CancelNottificationWithID(chapterUnlockedNotifID);
	}

	/// <summary>
	/// Sets the nottification method.
	/// </summary>
	/// <param name="timeOffset">in seconds.</param>
	/// <param name="title">Title of the nottification.</param>
	/// <param name="message">Message of the nottification.</param>
	/// <param name="id">Unique ID of the nottification.</param>
	public void SetNottification(Int32 timeOffset, string title, string message, Int32 id)
	{
		// Calls a Java method on the current Unity activity; this works only on Android.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The offset in seconds goes to Java as a string and the id as an int.
				jo.Call("SendNotification",timeOffset.ToString(), title, message, id);
			}
		}
	}

	/// <summary>
	/// Sets the nottification method.
	/// </summary>
	/// <param name="time">in seconds.</param>
	/// <param name="message">Message of the nottification.</param>
	/// <param name="ID">Unique ID of the nottification.</param>
	public static void SetNotification(Int32 time, string message, Int32 ID)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// Unlike SetNottification, this call passes no title.
				jo.Call("SendNotification", time.ToString (), message, ID);
			}
		}
	}

	public void CancelAllNotifications()
	{
	}

	public static void CancelNottificationWithID(Int32 id)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("CancelNotification", id);
			}
		}
	}

	public void RegisterForLocalNottifications()
	{
	}
}
