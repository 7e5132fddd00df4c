namespace brivario.sdk
{
    /// <summary>
    /// An ad network adapter owned by SdkController. Lifecycle calls arrive from SdkController;
    /// ad events go back through SdkController.DispatchAdEvent.
    /// </summary>
    public abstract class BaseAdSdk
    {
        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnAppPaused()
        {
        }

        public virtual void OnAppResume()
        {
        }

        /// <summary>
        /// False makes SdkController fake a completed ad instead of calling the methods below.
        /// </summary>
        public abstract bool IsSupported();

        public abstract ShowAdResult ShowAd(AdType adType, string adTag, object data);

        public abstract RequestAdResult RequestAd(AdType adType);

        public abstract bool IsAdLoaded(AdType adType);
    }
}
