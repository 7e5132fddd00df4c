using System.Collections.Generic;
using com.adjust.sdk;
using SimpleJSON;

namespace brivario.sdk
{
    /// <summary>
    /// The Adjust service: an event name is the Adjust event token and its parameters become
    /// callback parameters.
    /// </summary>
    public class AnalyticsAdjust : BaseAnalytics
    {
        public const string SDK_NAME = "adjust";
        const string APP_TOKEN = "YOUR_ADJUST_APP_TOKEN";

        /// <summary>
        /// Adjust starts as SdkController registers it, so events from other Start calls are sent.
        /// </summary>
        public AnalyticsAdjust()
        {
            Adjust.start(new AdjustConfig(APP_TOKEN, AdjustEnvironment.Production));
        }

        public override string SdkName
        {
            get
            {
                return SDK_NAME;
            }
        }

        public override void OnAppPaused()
        {
            Adjust.onPause();
        }

        public override void OnAppResume()
        {
            Adjust.onResume();
        }

        public override void TrackSimpleEvent(string name, string data)
        {
            var adjustEvent = new AdjustEvent(name);
            if (!string.IsNullOrEmpty(data))
            {
                adjustEvent.addCallbackParameter("data", data);
            }
            Adjust.trackEvent(adjustEvent);
        }

        public override void TrackJsonEvent(string name, object jsonObject)
        {
            var adjustEvent = new AdjustEvent(name);
            foreach (KeyValuePair<string, string> p in GetParameters(jsonObject))
            {
                adjustEvent.addCallbackParameter(p.Key, p.Value);
            }
            Adjust.trackEvent(adjustEvent);
        }

        public override void TrackSimpleJsonEvent(string name, JSONObject jsonObject)
        {
            TrackSimpleEvent(name, null == jsonObject ? null : jsonObject.ToString());
        }
    }
}
