namespace brivario.sdk
{
    public delegate void AdEventListener(AdEventArg adEvt);

    public enum AdEventType
    {
        /// <summary>
        /// Set to -1 so the unknown case stays apart from Loaded, which is 0.
        /// </summary>
        Unkown = -1,

        // When the SDK has finished loading the requested banner/interstitial/rewarded video
        Loaded,

        // When the banner/interstitial fails to load
        FailedToLoad,

        // When the app is opening a full screen overlay
        Opening,

        // When the rewarded video has started playing
        Started,

        // When the banner/interstitial/rewarded video has expired/when it's ended playing/when the user has closed the opened overlay
        Closed,

        // When the user has earned a reward for watching a rewarded video
        Rewarded,

        // When the user has left the app after clicking on the banner/interstitial
        LeavingApplication,
         
        // completed the video for the ad.
        Completed,

        /// <summary>
        /// Set to 1000 to leave room for more standard events before it without shifting its value.
        /// </summary>
        Extended = 1000
    }
}
