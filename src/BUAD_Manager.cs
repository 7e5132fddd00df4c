using Services;

/// <summary>
/// Start-up of ByteDance's SDKs: the AppLog tracking and the BU (Pangle) ads with their two
/// preloaded videos.
/// </summary>
public class BUAD_Manager
{
    const string APP_ID = "YOUR_BU_APP_ID";
    const string INSERT_VIDEO = "interstitial";
    const string REWARD_VIDEO = "rewarded";

    static BUAD_Manager instance;

    public static BUAD_Manager Instance
    {
        get
        {
            if (null == instance)
            {
                instance = new BUAD_Manager();
            }
            return instance;
        }
    }

    public void TrackSDKInit()
    {
        TTAppLog.Init(APP_ID);
    }

    public void ADSDKInit()
    {
        BUAd.Init(APP_ID);
    }

    public void PreloadInsertVideo()
    {
        BUAd.Preload(INSERT_VIDEO);
    }

    public void PreloadRewardVideo()
    {
        BUAd.Preload(REWARD_VIDEO);
    }
}
