// Stand-in for UnityEngine's Android bridge (AndroidJavaClass/AndroidJavaObject) and for the app's
// native Android side behind UnityPlayer.currentActivity (CMS, ads, billing, notifications): it records
// every call and answers, on the next frame, only where the game waits for an answer, as a phone with
// no ad fill and no purchase would. Not the real engine or app.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal bool isActivity;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        // UnityPlayer.currentActivity is the app's native side; other statics are default values.
        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity"
                && typeof(T).IsAssignableFrom(typeof(AndroidJavaObject)))
                return (T)(object)new AndroidJavaObject("android.app.Activity") { isActivity = true };
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            if (isActivity) AndroidNative.Receive(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }


        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public sealed class NativeCall
    {
        public NativeCall(string method, object[] args) { Method = method; Args = args; }
        public string Method { get; }
        public object[] Args { get; }

        public override string ToString()
            => Method + "(" + string.Join(", ", Args.Select(a => a == null ? "null" : a.ToString())) + ")";
    }

    public static class AndroidNative
    {
        public static readonly List<NativeCall> Calls = new List<NativeCall>();
        public static event Action<NativeCall> Called;
        // The store error that BuyInApp answers: never a purchase.
        public const string StoreErrorCode = "3";

        // Delivered at the start of the next frame to GameObject.Find(objectName).
        public static void UnitySendMessage(string objectName, string method, string message)
        {
            Engine.NextFrame(() =>
            {
                var go = GameObject.Find(objectName);
                if (go is null) Debug.LogWarning("UnitySendMessage: no GameObject '" + objectName + "' for " + method);
                else go.SendMessage(method, message);
            });
        }

        internal static void Receive(string method, object[] args)
        {
            var call = new NativeCall(method, args ?? new object[0]);
            Calls.Add(call);
            Called?.Invoke(call);
            string id = call.Args.Length > 0 ? Convert.ToString(call.Args[0]) : "";
            switch (method)
            {
                case "ShowInterstitial":
                case "IsInterstitialAvailable":
                    UnitySendMessage("ZenvirixCMS", "InterstitialStatus", "NotReady#" + id);
                    break;
                case "IsVideoRewardAvailable":
                    UnitySendMessage("ZenvirixCMS", "VideoRewardStatus", "NotReady#" + id);
                    break;
                case "IsBannerAvailable":
                    UnitySendMessage("ZenvirixCMS", "BannerStatus", "NotReady");
                    break;
                case "ShowStartInterstitial":
                    UnitySendMessage("ZenvirixCMS", "HandleOnAdClosed", "");
                    break;
                case "BuyInApp":
                    UnitySendMessage("ZenvirixAndroidInApps", "InAppBought", id + "#" + StoreErrorCode);
                    break;
            }
        }

        internal static void Reset() => Calls.Clear();
    }
}
