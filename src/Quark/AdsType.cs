/*
 * Enum of twelve values numbered 0 to 11 in declared order, so inserting one renumbers those after
 * it.
 */
namespace Quark
{
    public enum AdsType
    {
        UnityVideo,
        Supersonic,
        AppLovinVideo,
        AppLovinPage,
        YumiVideo,
        YumiBanner,
        YumiPage,
        IMobileVideo,
        IMobileBanner,
        IMobilePage,
        NendBanner,
        NendPage
    }
}
