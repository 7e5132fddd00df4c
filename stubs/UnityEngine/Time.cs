// Stand-in for Unity's Time: fixed frames from the host loop, scaled and unscaled.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeAsDouble;
        private static float scale = 1f;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }

        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            // There is no maximumDeltaTime cap here, unlike Unity, which limits deltaTime after a
            // long frame.
            deltaTime = frameTime * scale;
            timeAsDouble += deltaTime;
        }
    }
}
