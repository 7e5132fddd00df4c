// Stand-in for ByteDance's AppLog (Toutiao log statistics) and BU (Pangle) ad SDKs: start-up, pause, resume, events and preloads, printed through the collector as services "TTAppLog" and "BUAD".
namespace Services
{
    public static class TTAppLog
    {
        public static void Init(string appId)
        {
            Collector.Track("TTAppLog", "init", "appId=" + appId);
        }

        /// <summary>
        /// parameters: the event's data as the caller writes it (e.g. JSON).
        /// </summary>
        public static void Track(string evt, string parameters)
        {
            Collector.Track("TTAppLog", evt, parameters);
        }

        public static void OnPause()
        {
            Collector.Track("TTAppLog", "pause", null);
        }

        public static void OnResume()
        {
            Collector.Track("TTAppLog", "resume", null);
        }
    }

    public static class BUAd
    {
        public static void Init(string appId)
        {
            Collector.Track("BUAD", "init", "appId=" + appId);
        }

        /// <summary>
        /// kind: "interstitial" or "rewarded".
        /// </summary>
        public static void Preload(string kind)
        {
            Collector.Track("BUAD", "preload", kind);
        }
    }
}
