/*
 * Enums naming ad formats and the result codes for showing or requesting ads, where Success is
 * zero.
 */
namespace brivario.sdk
{
    public enum AdType
    {
        Banner,
        Interstitial,
        Rewarded
    }

    public enum ShowAdResult
    {
        Success = 0,
        NotLoaded = 1,
        Unkown = 3,
        Unsupport = 500
    }

    public enum RequestAdResult
    {
        Success = 0,
        NotInited = 1,
        Unsupport = 500
    }
}
