/*
 * Sends game events to TTAppLog through the BaseAnalytics interface and passes app pause and
 * resume on to it. Each track call ends in TTAppLog.Track with a name and a text body. The body is
 * the plain string, the JSONObject's text, or a JSON object built from the event's parameters.
 */
using System.Collections.Generic;
using Services;
using SimpleJSON;

namespace brivario.sdk
{
    /// <summary>
    /// The Toutiao (ByteDance) AppLog service: events go to the log with their parameters as JSON.
    /// BUAD_Manager.TrackSDKInit initialises the log SDK.
    /// </summary>
    public class AnalyticsTTAppLog : BaseAnalytics
    {
        public const string SDK_NAME = "ttapplog";

        public override string SdkName
        {
            get
            {
                return SDK_NAME;
            }
        }

        public override void OnAppPaused()
        {
            TTAppLog.OnPause();
        }

        public override void OnAppResume()
        {
            TTAppLog.OnResume();
        }

        public override void TrackSimpleEvent(string name, string data)
        {
            TTAppLog.Track(name, data);
        }

        public override void TrackJsonEvent(string name, object jsonObject)
        {
            // Each parameter becomes a string field. A null jsonObject yields no parameters, so it
            // still sends an object with no fields.
            var json = new JSONObject();
            foreach (KeyValuePair<string, string> p in GetParameters(jsonObject))
            {
                json[p.Key] = p.Value;
            }
            TTAppLog.Track(name, json.ToString());
        }

        public override void TrackSimpleJsonEvent(string name, JSONObject jsonObject)
        {
            // A null jsonObject passes null as the data, the same as a simple event with no data.
            TTAppLog.Track(name, null == jsonObject ? null : jsonObject.ToString());
        }
    }
}
