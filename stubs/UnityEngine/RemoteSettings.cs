// Stand-in for Unity's RemoteSettings: the "server" is a file of key=value lines named by REMOTE_SETTINGS_FILE.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        /// <summary>
        /// (wasUpdatedFromServer, settingsChanged, serverResponse)
        /// </summary>
        public static event Action<bool, bool, int> Completed;

        private static Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// Reads the file at once and raises Completed before returning. Without the file it
        /// completes as not updated from the server and keeps the values it had.
        /// </summary>
        public static void ForceUpdate()
        {
            string path = Environment.GetEnvironmentVariable("REMOTE_SETTINGS_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Completed?.Invoke(false, false, 0);
                return;
            }
            var read = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.TrimStart().StartsWith("#"))
                {
                    read[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            bool changed = read.Count != values.Count;
            foreach (var pair in read)
            {
                changed |= !values.TryGetValue(pair.Key, out string old) || old != pair.Value;
            }
            values = read;
            Completed?.Invoke(true, changed, 200);
        }

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }
    }
}
