namespace brivario.sdk
{
    /// <summary>
    /// One ad lifecycle event from the ad SDK. SdkController.DispatchAdEvent replaces adTag and
    /// payload with the values of the last ShowAd before the listeners see it.
    /// </summary>
    public class AdEventArg
    {
        public AdType adType;
        public AdEventType evtType = AdEventType.Unkown;
        public string evtName;
        public string sdkName;
        public string adTag;
        public object payload;
    }
}
