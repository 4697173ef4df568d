// Stand-in for UnityEngine.Application, Time, Screen and UnityEngine.SceneManagement (Unity engine):
// scene loads by name through the host's builder, game time driven by the host's frames. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Raised for every message Debug writes (not while Debug.logger.logEnabled is false).
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
            => logMessageReceived?.Invoke(condition, stackTrace, type);

        public static int loadedLevel { get; private set; } = -1;
        public static string loadedLevelName { get; private set; } = "";
        public static readonly List<string> OpenedURLs = new List<string>();

        static string dataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");

        /// <summary>
        /// Unity's persistentDataPath is read-only. This one can also be set, and by default it
        /// points to a folder under the system temp directory.
        /// </summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }

        // During a frame the load happens at the end of that frame; otherwise at once.
        public static void LoadLevel(string name)
        {
            if (Engine.inFrame) Engine.pendingLoad = name;
            else DoLoad(name);
        }

        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= Host.Scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded: it is not in Host.Scenes");
                return;
            }
            LoadLevel(Host.Scenes[index]);
        }

        internal static void DoLoad(string name)
        {
            Engine.UnloadScene();
            loadedLevel = Host.Scenes.IndexOf(name);
            loadedLevelName = name;
            Host.BuildScene?.Invoke(name);
            SceneManager.RaiseLoaded(new Scene(name, loadedLevel));
        }

        /// <summary>
        /// Unity opens the URL. Here the URL is only added to OpenedURLs and printed to the
        /// console.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("[OpenURL] " + url);
        }

        internal static void ResetState()
        {
            loadedLevel = -1;
            loadedLevelName = "";
            OpenedURLs.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime => Host.FrameTime;
        public static float time => (float)Engine.time;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = -2;
        /// <summary>
        /// These are fixed defaults that can be set. Unity's Screen.width and height are read-only
        /// and report the real screen size.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Each handler's exception is logged, as Unity does, and the others still run.
        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(scene, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ResetEvents() => sceneLoaded = null;

    }
}
