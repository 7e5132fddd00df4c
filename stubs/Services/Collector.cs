// Stand-in for the analytics services' servers: each tracked event becomes one line on standard output.
using System;

namespace Services
{
    public static class Collector
    {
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
    }
}
