/*
 * Choice of ad network: Unity, AdMob, or Auto.
 */
using GoogleMobileAds;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

public enum eAdNetwork
{
    Unity,
    AdMob,
    Auto
}
