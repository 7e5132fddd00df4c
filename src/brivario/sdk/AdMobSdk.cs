/*
 * Keeps a rewarded and an interstitial ad loading from the start and shows them through AdNetwork
 * under a lower-case kind name. Each network event becomes an AdEventArg for SdkController. ShowAd
 * gives the network a callback bound to the ad type, so events from a show carry that type. A
 * close is dispatched first and then the same kind is loaded again, so the next ShowAd can find it
 * ready.
 */
using Services;

namespace brivario.sdk
{
    /// <summary>
    /// The AdMob adapter over the ad network. Each ad kind is loaded ahead and loaded again after
    /// it closes; the network's events reach SdkController as AdEventArg.
    /// </summary>
    public class AdMobSdk : BaseAdSdk
    {
        const string SDK_NAME = "admob";

        public override void OnStart()
        {
            RequestAd(AdType.Rewarded);
            RequestAd(AdType.Interstitial);
        }

        public override bool IsSupported()
        {
            return true;
        }

        public override ShowAdResult ShowAd(AdType adType, string adTag, object data)
        {
            // A false return from Show is reported as NotLoaded, and no new load is asked for
            // here.
            if (!AdNetwork.Show(GetKind(adType), evtName => OnAdEvent(adType, evtName)))
            {
                return ShowAdResult.NotLoaded;
            }
            return ShowAdResult.Success;
        }

        public override RequestAdResult RequestAd(AdType adType)
        {
            // Success means only that the load was requested; IsAdLoaded tells whether it has
            // finished.
            AdNetwork.Load(GetKind(adType));
            return RequestAdResult.Success;
        }

        public override bool IsAdLoaded(AdType adType)
        {
            return AdNetwork.IsLoaded(GetKind(adType));
        }

        static string GetKind(AdType adType)
        {
            // For example, AdType.Rewarded gives "rewarded", the kind name that is passed to
            // AdNetwork.
            return adType.ToString().ToLower();
        }

        void OnAdEvent(AdType adType, string evtName)
        {
            AdEventArg adEvent = new AdEventArg();
            adEvent.adType = adType;
            adEvent.evtName = evtName;
            adEvent.sdkName = SDK_NAME;
            // Any other event name keeps evtType at Unkown but is still dispatched, with the raw
            // name in evtName.
            switch (evtName)
            {
                case "opening":
                    adEvent.evtType = AdEventType.Opening;
                    break;
                case "completed":
                    adEvent.evtType = AdEventType.Completed;
                    break;
                case "closed":
                    adEvent.evtType = AdEventType.Closed;
                    break;
            }
            DLSingleton<SdkController>.Instance.DispatchAdEvent(adEvent);

            if (AdEventType.Closed == adEvent.evtType)
            {
                RequestAd(adType);
            }
        }
    }
}
