// Stand-in for the services' servers: each tracked analytics event becomes one line on standard output; ad and store replies come back later.
using System;
using System.Collections.Generic;

namespace Services
{
    public static class Collector
    {
        private static readonly List<Action> pending = new List<Action>();
        private static bool hooked;

        /// <summary>
        /// Prints "[analytics] SERVICE EVENT PARAMS" (without PARAMS when empty).
        /// </summary>
        public static void Track(string service, string evt, string parameters)
        {
            string line = "[analytics] " + service + " " + evt;
            if (!string.IsNullOrEmpty(parameters))
            {
                line += " " + parameters;
            }
            Console.WriteLine(line);
        }

        /// <summary>
        /// Runs the action at the next frame-loop pass (Engine.OnFrame), never inside this call.
        /// </summary>
        internal static void Later(Action action)
        {
            if (!hooked)
            {
                hooked = true;
                StubEngine.Engine.OnFrame += RunPending;
            }
            pending.Add(action);
        }

        private static void RunPending(float scaledDelta, float unscaledDelta)
        {
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action a in due)
            {
                a();
            }
        }
    }
}
