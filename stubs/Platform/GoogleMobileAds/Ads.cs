// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): the SDK entry point and its ad kinds; no ad is ever filled.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top = 0, Bottom = 1, TopLeft = 2, TopRight = 3, BottomLeft = 4, BottomRight = 5, Center = 6 }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(0, 0);

        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public static class MobileAds
    {
        public static bool initialized { get; private set; }
        /// <summary>
        /// The app id is ignored and only the flag is set, where the SDK starts its native library
        /// with it.
        /// </summary>
        public static void Initialize(string appId) { initialized = true; }
    }

    /// <summary>What every ad kind does on LoadAd: the request goes out and comes back unfilled on the next frame.</summary>
    internal static class NoFill
    {
        public const string Message = "No fill";

        public static void Answer(object sender, Func<EventHandler<AdFailedToLoadEventArgs>> handler)
        {
            UnityEngine.EngineLoop.Post(() =>
            {
                // The event is read when the posted call runs, not when LoadAd is called, so a
                // handler added just after LoadAd still hears the failure. Unlike the SDK,
                // OnAdLoaded is never raised.
                var h = handler();
                if (h != null) h(sender, new AdFailedToLoadEventArgs { Message = Message });
            });
        }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd _instance;
        public static RewardBasedVideoAd Instance { get { return _instance ?? (_instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId) { NoFill.Answer(this, () => OnAdFailedToLoad); }
        public bool IsLoaded() { return false; }
        /// <summary>Nothing is loaded, so nothing is shown and no event follows.</summary>
        public void Show() { }
    }

    public class InterstitialAd
    {
        public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }
        public string AdUnitId { get; private set; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request) { NoFill.Answer(this, () => OnAdFailedToLoad); }
        public bool IsLoaded() { return false; }
        public void Show() { }
        public void Destroy() { }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            AdUnitId = adUnitId;
            Size = adSize;
            Position = position;
        }

        public string AdUnitId { get; private set; }
        public AdSize Size { get; private set; }
        public AdPosition Position { get; private set; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request) { NoFill.Answer(this, () => OnAdFailedToLoad); }
        public void Show() { }
        public void Hide() { }
        public void Destroy() { }
    }
}
