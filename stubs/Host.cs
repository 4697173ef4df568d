// Stand-in for the Unity player itself: the host (example, tests) runs frames, builds scenes and sends
// the engine's own messages through this class. Not part of Unity's API.
//
// Frame order: time += FrameTime; queued next-frame actions (native messages, ad callbacks; WWW answers
// become visible); Start (components not started yet); Update; due Invokes; due coroutines (null/value,
// WaitForSeconds, WWW and other custom yields); due animation events; OnGUI; WaitForEndOfFrame
// coroutines; pending Destroys; pending LoadLevel.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static float FrameTime = 1f / 60f;

        // The build list; index = Application.loadedLevel.
        public static List<string> Scenes = new List<string>();

        // Builds a scene's objects on LoadLevel (typically under an inactive root that it then activates).
        public static Action<string> BuildScene;

        public static void Frame() => Engine.Frame(FrameTime);

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        // Frames until that much game time has passed.
        public static void RunSeconds(float seconds)
        {
            double end = Engine.time + seconds;
            while (Engine.time + Engine.Eps < end) Frame();
        }

        // Frames until the condition is true (checked before each frame); false on timeout.
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Engine.time + maxSeconds;
            while (true)
            {
                if (condition()) return true;
                if (Engine.time + Engine.Eps >= end) return false;
                Frame();
            }
        }

        // OnApplicationPause(paused) to every MonoBehaviour on objects active in the hierarchy.
        public static void Pause(bool paused)
        {
            foreach (var mb in Engine.behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy) Reflect.Call(mb, "OnApplicationPause", paused, true);
        }

        // OnApplicationQuit to every MonoBehaviour that has woken up.
        public static void Quit()
        {
            foreach (var mb in Engine.behaviours.ToArray())
                if (!mb.destroyed && mb.awoken) Reflect.Call(mb, "OnApplicationQuit");
        }

        // An engine message to the object's MonoBehaviours, e.g. Host.Send(go, "OnBecameVisible").
        public static void Send(GameObject target, string method)
            => target.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);

        // A fresh engine, as after a restart. Settings (FrameTime, PlayerPrefs.FilePath, Resources.Root)
        // and host-side event subscribers are kept; the game's SceneManager.sceneLoaded subscribers are
        // dropped with the objects.
        public static void Reset()
        {
            Engine.Reset();
            Scenes.Clear();
            BuildScene = null;
            Application.ResetState();
            SceneManager.ResetEvents();
            AndroidNative.Reset();
            Debug.logger.logEnabled = true;
            PlayerPrefs.Unload();
            Resources.ClearCache();
        }
    }
}
