// Stand-in for EasyMobile's RuntimeHelper (EasyMobile.Internal): actions queued for the main thread run at the next pass of the frame loop (Engine.OnFrame).
using System;
using System.Collections.Generic;

namespace EasyMobile.Internal
{
    public static class RuntimeHelper
    {
        private static readonly Queue<Action> queue = new Queue<Action>();
        private static bool initialized;

        /// <summary>
        /// Hooks the frame loop; until then queued actions wait.
        /// </summary>
        public static void InitIfNeeded()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            StubEngine.Engine.OnFrame += RunQueued;
        }

        public static void RunOnMainThread(Action action)
        {
            queue.Enqueue(action);
        }

        private static void RunQueued(float scaledDelta, float unscaledDelta)
        {
            int count = queue.Count;
            for (int i = 0; i < count; i++)
            {
                queue.Dequeue()();
            }
        }
    }
}
