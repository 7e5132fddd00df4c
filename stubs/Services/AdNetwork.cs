// Stand-in for the ad network behind the project's AdMobSdk: ads load at once and, shown, play to the end.
using System;
using System.Collections.Generic;

namespace Services
{
    public static class AdNetwork
    {
        private static readonly HashSet<string> loaded = new HashSet<string>();
        private static bool skipNext;

        /// <summary>
        /// kind: "rewarded" or "interstitial" (any name works); the ad is loaded at once.
        /// </summary>
        public static void Load(string kind)
        {
            loaded.Add(kind);
        }

        public static bool IsLoaded(string kind)
        {
            return loaded.Contains(kind);
        }

        /// <summary>
        /// Shows a loaded ad (used up by showing): onEvent("opening") at once, then at the next frame-loop
        /// pass (Engine.OnFrame, never inside this call) onEvent("completed") and onEvent("closed").
        /// Returns false, raising nothing, when none is loaded.
        /// </summary>
        public static bool Show(string kind, Action<string> onEvent)
        {
            if (!loaded.Remove(kind))
            {
                return false;
            }
            bool skipped = skipNext;
            skipNext = false;
            onEvent("opening");
            Collector.Later(() =>
            {
                if (!skipped)
                {
                    onEvent("completed");
                }
                onEvent("closed");
            });
            return true;
        }

        /// <summary>
        /// A test's own call: the next ad shown is closed before its end (no "completed").
        /// </summary>
        public static void SkipNextForTest()
        {
            skipNext = true;
        }
    }
}
