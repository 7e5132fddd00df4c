// Stand-in for Unity's player loop: the host API that runs frames, scenes, prefabs, the clock and the finger.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StubEngine
{
    /// <summary>
    /// The frame loop and the host's handles on the engine. One engine per process (or per load context).
    /// </summary>
    public static class Engine
    {
        public static float FrameTime = 1f / 30f;

        public static TimeSpan ClockOffset;

        /// <summary>
        /// (scaled dt, unscaled dt) each frame after Update and coroutines, before LateUpdate.
        /// </summary>
        public static event Action<float, float> OnFrame;

        // Time owed to (negative) or by (positive) the host's Run calls, so Run(0.05) twice makes 3 frames of 1/30 s.
        private static double runCarry;

        internal static readonly Dictionary<int, KeyValuePair<string, Action>> sceneBuilds = new Dictionary<int, KeyValuePair<string, Action>>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static GameObject prefabHolder;

        public static int FrameCount => Time.frameCount;

        public static DateTime Now => DateTime.Now + ClockOffset;

        public static void Step()
        {
            Time.BeginFrame(FrameTime);
            SceneManager.RunPending();
            Input.BeginFrame();
            Lifecycle.RunPendingStarts();
            Lifecycle.RunUpdate();
            Coroutines.ResumeAll();
            Lifecycle.RunPendingStarts();
            RaiseOnFrame();
            Lifecycle.RunPendingStarts();
            Lifecycle.RunLateUpdate();
            Lifecycle.RunOnGUI();
            Lifecycle.RunDeferredDestroys();
            Input.EndFrame();
            Lifecycle.Compact();
            Coroutines.Compact();
        }

        public static void Run(float seconds)
        {
            double want = seconds + runCarry;
            int frames = (int)Math.Ceiling(want / FrameTime - 1e-6);
            if (frames < 0)
            {
                frames = 0;
            }
            runCarry = want - frames * (double)FrameTime;
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            sceneBuilds[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        /// <summary>
        /// The prefab moves under a hidden inactive holder (no lifecycle, not found by Find*) and its own
        /// active flag is set, so clones start active. Build it deactivated so it never gets Awake.
        /// </summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            if (prefabHolder == null)
            {
                prefabHolder = new GameObject("[prefabs]", true);
                prefabHolder.activeSelfFlag = false;
            }
            foreach (MonoBehaviour b in prefab.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (b.awoken)
                {
                    Console.Error.WriteLine("[engine] prefab " + path + " was active: " + b.GetType().Name + " already got Awake; build prefabs deactivated");
                    break;
                }
            }
            prefab.transform.SetParent(prefabHolder.transform, false);
            prefab.SetActive(true);
            prefabs[path] = prefab;
        }

        public static void SetPaused(bool paused)
        {
            foreach (MonoBehaviour b in Lifecycle.Snapshot())
            {
                if (b.messages.OnApplicationPause != null && Lifecycle.IsLive(b))
                {
                    Lifecycle.Call(b, b.messages.OnApplicationPause, paused);
                }
            }
            foreach (MonoBehaviour b in Lifecycle.Snapshot())
            {
                if (b.messages.OnApplicationFocus != null && Lifecycle.IsLive(b))
                {
                    Lifecycle.Call(b, b.messages.OnApplicationFocus, !paused);
                }
            }
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in Lifecycle.Snapshot())
            {
                if (b.messages.OnApplicationQuit != null && Lifecycle.IsLive(b))
                {
                    Lifecycle.Call(b, b.messages.OnApplicationQuit);
                }
            }
            PlayerPrefs.Save();
        }

        public static void Touch(int phase, Vector2 screenPos)
        {
            Input.Enqueue(phase, screenPos);
        }

        private static void RaiseOnFrame()
        {
            Action<float, float> handlers = OnFrame;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<float, float> h in handlers.GetInvocationList())
            {
                try
                {
                    h(Time.deltaTime, Time.unscaledDeltaTime);
                }
                catch (Exception e)
                {
                    Lifecycle.Report(e);
                }
            }
        }
    }
}
