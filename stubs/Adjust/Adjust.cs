// Stand-in for the Adjust SDK (com.adjust.sdk): start, pause, resume and tracked events, each printed through the collector as service "Adjust".
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    /// <summary>
    /// environment: the project's own com.adjust.sdk.AdjustEnvironment value (declared in src, so taken here
    /// as an Enum).
    /// </summary>
    public class AdjustConfig
    {
        public string appToken;

        public AdjustConfig(string appToken, Enum environment)
        {
            this.appToken = appToken;
        }
    }

    public class AdjustEvent
    {
        public string eventToken;
        internal readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void addCallbackParameter(string key, string value)
        {
            parameters.Add(new KeyValuePair<string, string>(key, value));
        }
    }

    public static class Adjust
    {
        private static AdjustConfig config;

        public static void start(AdjustConfig adjustConfig)
        {
            config = adjustConfig;
            Services.Collector.Track("Adjust", "start", "appToken=" + adjustConfig.appToken);
        }

        /// <summary>
        /// Prints "[analytics] Adjust TOKEN k=v&amp;k2=v2" (parameters in the order added); an event tracked
        /// before start is not sent.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (config == null || adjustEvent == null)
            {
                return;
            }
            var pairs = new List<string>();
            foreach (var p in adjustEvent.parameters)
            {
                pairs.Add(p.Key + "=" + p.Value);
            }
            Services.Collector.Track("Adjust", adjustEvent.eventToken, string.Join("&", pairs));
        }

        public static void onPause()
        {
            Services.Collector.Track("Adjust", "pause", null);
        }

        public static void onResume()
        {
            Services.Collector.Track("Adjust", "resume", null);
        }
    }
}
