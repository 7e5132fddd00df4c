/*
 * Singleton that connects one ad SDK and a set of analytics services to Unity's lifecycle. Awake
 * creates the AdMob wrapper and registers analytics by SDK name. Start runs their start hooks
 * after the runtime helper is initialised. Focus and pause callbacks are merged into one paused
 * flag, so each pause or resume is forwarded once. Ads are shown, requested and checked through
 * the current SDK, or simulated when it reports itself unsupported. Ad events reach subscribed
 * listeners on the main thread, stamped with the tag and payload of the latest ShowAd call, and
 * tracking calls go to every analytics service or to one named service.
 */
using DG.Tweening;
using brivario.sdk.adjust;
using EasyMobile.Internal;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace brivario.sdk
{
    public class SdkController : DLSingleton<SdkController>
    {
        protected override void Awake()
        {
            base.Awake();
            currAdSdk = new AdMobSdk();
            Debug.Log("SdkController.Awake use admob");

            //注册统计
            RegisterAnalytics(new AnalyticsAdjust());
            // Registration is skipped for duplicate names, so the first service registered under a
            // name stays.
            RegisterAnalytics(new AnalyticsTTAppLog()); //头条日志统计

            if (null != currAdSdk)
            {
                currAdSdk.OnAwake();
            }
            // Analytics get a resume signal at creation; isPaused_ starts false, so a later
            // unpaused callback sends no second resume.
            foreach (var x in analytics.Values)
            {
                x.OnAppResume();
            }
        }

        private void Start()
        {
            // DispatchAdEvent posts to the main thread through this helper, so it is initialised
            // before any SDK start hook can raise events.
            RuntimeHelper.InitIfNeeded();

            if (null != currAdSdk)
            {
                currAdSdk.OnStart();
            }
            foreach (var x in analytics.Values)
            {
                x.OnStart();
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Losing focus counts as a pause, so focus and pause callbacks can report the same
            // change; HandleAppPause drops the repeat.
            HandleAppPause(!hasFocus);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            HandleAppPause(pauseStatus);
        }

        void HandleAppPause(bool isPaused)
        {
            // Only a change of state is forwarded: losing focus and then pausing calls OnAppPaused
            // once, not twice.
            if (isPaused != isPaused_)
            {
                if (isPaused)
                {
                    foreach (var x in analytics.Values)
                    {
                        x.OnAppPaused();
                    }
                    if (null != currAdSdk)
                    {
                        currAdSdk.OnAppPaused();
                    }
                }
                else
                {
                    foreach (var x in analytics.Values)
                    {
                        x.OnAppResume();
                    }
                    if (null != currAdSdk)
                    {
                        currAdSdk.OnAppResume();
                    }
                }
                isPaused_ = isPaused;
                Debug.LogFormat("SdkController.HandleAppPause {0}", isPaused);
            }
        }

        void RegisterAnalytics(BaseAnalytics x)
        {
            // Null services and services with a null name are ignored.
            if (null != x &&
                null != x.SdkName &&
                !analytics.ContainsKey(x.SdkName))
            {
                analytics.Add(x.SdkName, x);
            }
        }

        /**
         *订阅广告事件
         */
        public void SubscribeAdEvent(AdEventListener listener)
        {
            // Delegates combine, so subscribing the same listener twice makes it run twice per
            // event.
            adEventListener += listener;
        }

        /**
         *取消广告事件
         */
        public void UnsubscribeEvent(AdEventListener listener)
        {
            if (null != adEventListener)
            {
                adEventListener -= listener;
            }
        }

        /**
         *显示广告
         */
        public ShowAdResult ShowAd(AdType adType,
                                   string adTag = null,
                                   object data = null)
        {
            // Cleared first, so a call with no SDK leaves no stale tag or payload from an earlier
            // ad.
            currAdTag_ = null;
            currAdPayload_ = null;
            if (null != currAdSdk)
            {
                currAdTag_ = adTag;
                currAdPayload_ = data;
                if (!currAdSdk.IsSupported())
                {
                    // An unsupported SDK still reports success: a Completed event is dispatched
                    // 0.3 seconds later, so callers follow their normal reward path.
                    SimulateAdComplete(adType, adTag, data);
                    return ShowAdResult.Success;
                }
                return currAdSdk.ShowAd(adType, adTag, data);
            }
            return ShowAdResult.Unsupport;
        }
        /**
         * 取消当前广告显示
         */
        public void CancelCurrAdShow()
        {
            // After this, events still arriving are stamped with a null tag and payload, so
            // listeners cannot match them to the cancelled ad.
            currAdTag_ = null;
            currAdPayload_ = null;
        }
        /**
         *请求广告
         */
        public RequestAdResult RequestAd(AdType adType)
        {
            if (null != currAdSdk)
            {
                if (!currAdSdk.IsSupported())
                {
                    // Reports success and, in IsAdLoaded, a loaded ad when unsupported, so callers
                    // go on to the simulated ShowAd.
                    return RequestAdResult.Success;
                }
                return currAdSdk.RequestAd(adType);
            }
            return RequestAdResult.Unsupport;
        }

        /**
         *是否已存在广告
         */
        public bool IsAdLoaded(AdType adType)
        {
            if (null != currAdSdk)
            {
                if (!currAdSdk.IsSupported())
                {
                    return true;
                }
                return currAdSdk.IsAdLoaded(adType);
            }
            return false;
        }

        /**
         *派发广告事件
         */
        public void DispatchAdEvent(AdEventArg adEvent)
        {
            // Events raised with no subscribers are dropped, not kept for later listeners.
            if (null == adEventListener)
            {
                return;
            }
            RuntimeHelper.RunOnMainThread(() =>
            {
                Debug.LogFormat(
                    "SdkController.DispatchAdEvent>> adType={0} evtType={1} evtName={2} adTag={3} sdkName={4}",
                    adEvent.adType,
                    adEvent.evtType,
                    adEvent.evtName,
                    adEvent.adTag,
                    adEvent.sdkName);
                // The stored tag and payload replace the event's own values when it runs, so the
                // event carries whatever the latest ShowAd set, or null after a cancel.
                adEvent.payload = currAdPayload_;
                adEvent.adTag = currAdTag_;
                // Every listener may have unsubscribed since the event was queued.
                if (null != adEventListener)
                {
                    adEventListener(adEvent);
                }
            });
        }

        public void TrackEvent(string name, string data, string sdkName)
        {
            Debug.LogFormat("SdkController.TrackEvent>> {0} {1} {2}", name, data, sdkName);
            // A null or empty sdkName sends the event to every service; an unknown name sends it
            // nowhere.
            if (null == sdkName || "" == sdkName)
            {
                foreach (var x in analytics.Values)
                {
                    x.TrackSimpleEvent(name, data);
                }
            }
            else
            {
                BaseAnalytics service;
                if (analytics.TryGetValue(sdkName, out service))
                {
                    service.TrackSimpleEvent(name, data);
                }
            }
        }

        //json data必须使用[System.Serializable]特性
        public void TrackEventByJson(string name, object jsonObject, string sdkName)
        {
            Debug.LogFormat("SdkController.TrackEvent>> {0} {1} {2}", name, jsonObject, sdkName);
            if (null == sdkName || "" == sdkName)
            {
                foreach (var x in analytics.Values)
                {
                    x.TrackJsonEvent(name, jsonObject);
                }
            }
            else
            {
                BaseAnalytics service;
                if (analytics.TryGetValue(sdkName, out service))
                {
                    service.TrackJsonEvent(name, jsonObject);
                }
            }
        }

        public void TrackEventBySimpleJson(string name, JSONObject jsonObject, string sdkName)
        {
            Debug.LogFormat("SdkController.TrackEvent>> {0} {1} {2}", name, jsonObject, sdkName);
            if (null == sdkName || "" == sdkName)
            {
                foreach (var x in analytics.Values)
                {
                    x.TrackSimpleJsonEvent(name, jsonObject);
                }
            }
            else
            {
                BaseAnalytics service;
                if (analytics.TryGetValue(sdkName, out service))
                {
                    service.TrackSimpleJsonEvent(name, jsonObject);
                }
            }
        }


        /// <summary>
        /// Returns the counter's value before incrementing it, so successive calls give "0", "1",
        /// "2".
        /// </summary>
        public string BuildAdTag()
        {
            int currTag = adTag_;
            ++adTag_;
            return Convert.ToString(currTag);
        }

        void SimulateAdComplete(AdType adType,
                                string adTag = null,
                                object data = null)
        {
            // The DOTween delay makes the fake result arrive asynchronously, like a real ad's.
            DOVirtual.DelayedCall(
                0.3f,
                () =>
                {
                    AdEventArg adEvt = new AdEventArg();
                    adEvt.adType = adType;
                    adEvt.adTag = adTag;
                    adEvt.payload = data;
                    // The tag and payload set here are replaced by currAdTag_ and currAdPayload_
                    // when the event is dispatched.
                    adEvt.evtType = AdEventType.Completed;
                    DispatchAdEvent(adEvt);
                });
        }

        /// <summary>
        /// Keyed by each service's SdkName and filled only through RegisterAnalytics.
        /// </summary>
        protected Dictionary<string, BaseAnalytics>     analytics = new Dictionary<string, BaseAnalytics>();
        protected AdEventListener                       adEventListener;
        protected BaseAdSdk                             currAdSdk;
        protected int                                   adTag_;
        /// <summary>
        /// Tag and payload of the latest ShowAd, stamped onto every dispatched ad event.
        /// </summary>
        protected string                                currAdTag_;
        protected object                                currAdPayload_;
        /// <summary>
        /// Last pause state forwarded to the SDKs.
        /// </summary>
        protected bool                                  isPaused_;
    }
}
