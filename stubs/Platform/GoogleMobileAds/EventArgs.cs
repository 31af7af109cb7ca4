// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): the arguments its ad events carry.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>A loaded custom native template ad; none is ever loaded here.</summary>
    public class CustomNativeTemplateAd
    {
        public string GetCustomTemplateId() { return string.Empty; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
        public CustomNativeTemplateAd nativeAd { get; set; }
    }
}
