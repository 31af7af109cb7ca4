using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The game's ads: rewarded videos, interstitials and a banner over Unity Ads and AdMob. Each
/// platform backend keeps one, calls Init first, then SetNetworks with the order in which the
/// networks are asked. A network is only used while it has an ad loaded; a video that can't be
/// shown reports false to its callback.
/// </summary>
public class MobileAds
{
    const string UNITY_VIDEO_PLACEMENT = "video";
    const string UNITY_REWARDED_PLACEMENT = "rewardedVideo";

    /// <summary>
    /// True from an interstitial's show until it closes, on any network.
    /// </summary>
    public static bool showingInterstitial;

    eTinyPlatform _platform;
    List<eAdNetwork> _videoNetworks = new List<eAdNetwork>();
    List<eAdNetwork> _interstitialNetworks = new List<eAdNetwork>();

    RewardBasedVideoAd _adMobVideo;
    InterstitialAd _adMobInterstitial;
    BannerView _banner;
    bool _showingBanner;

    Action<bool> _adMobVideoCallback;
    bool _adMobVideoRewarded;
    Action _interstitialCallback;

    public void Init(eTinyPlatform platform)
    {
        _platform = platform;

        Advertisement.Initialize(UnityGameId(platform));
        GoogleMobileAds.Api.MobileAds.Initialize(AdMobAppId(platform));

        _adMobVideo = RewardBasedVideoAd.Instance;
        _adMobVideo.OnAdFailedToLoad += (sender, args) => Debug.Log("[MobileAds] AdMob video failed to load: " + args.Message);
        _adMobVideo.OnAdRewarded += (sender, reward) => _adMobVideoRewarded = true;
        _adMobVideo.OnAdClosed += (sender, args) =>
        {
            // The reward event comes before the close, so the callback knows whether the video
            // was watched to the end.
            var callback = _adMobVideoCallback;
            _adMobVideoCallback = null;
            callback.SafeInvoke(_adMobVideoRewarded);
            LoadAdMobVideo();
        };
        LoadAdMobVideo();

        LoadAdMobInterstitial();
    }

    public void SetNetworks(List<eAdNetwork> videoNetworks, List<eAdNetwork> interstitialNetworks)
    {
        _videoNetworks = new List<eAdNetwork>(videoNetworks);
        _interstitialNetworks = new List<eAdNetwork>(interstitialNetworks);
    }

    public bool IsVideoReady()
    {
        return PickVideoNetwork(eAdNetwork.Auto) != eAdNetwork.Auto;
    }

    public bool IsInterstitialReady()
    {
        return IsInterstitialReady(eAdNetwork.Auto);
    }

    public bool IsInterstitialReady(eAdNetwork network)
    {
        return PickInterstitialNetwork(network) != eAdNetwork.Auto;
    }

    /// <summary>
    /// Auto takes the first network in the video list that has a video loaded. The callback gets
    /// true only for a video watched to the end.
    /// </summary>
    public void ShowVideo(Action<bool> callback, eAdNetwork network)
    {
        switch (PickVideoNetwork(network))
        {
            case eAdNetwork.Unity:
                Advertisement.Show(UNITY_REWARDED_PLACEMENT, new ShowOptions
                {
                    resultCallback = (result) => callback.SafeInvoke(result == ShowResult.Finished)
                });
                break;
            case eAdNetwork.AdMob:
                _adMobVideoCallback = callback;
                _adMobVideoRewarded = false;
                _adMobVideo.Show();
                break;
            default:
                Debug.Log("[MobileAds] No video ad is ready on " + network);
                callback.SafeInvoke(false);
                break;
        }
    }

    /// <summary>
    /// The callback runs when the interstitial closes, or at once when none could be shown.
    /// </summary>
    public void ShowInterstitial(eAdNetwork network, Action callback)
    {
        switch (PickInterstitialNetwork(network))
        {
            case eAdNetwork.Unity:
                showingInterstitial = true;
                Advertisement.Show(UNITY_VIDEO_PLACEMENT, new ShowOptions
                {
                    resultCallback = (result) =>
                    {
                        showingInterstitial = false;
                        callback.SafeInvoke();
                    }
                });
                break;
            case eAdNetwork.AdMob:
                showingInterstitial = true;
                _interstitialCallback = callback;
                _adMobInterstitial.Show();
                break;
            default:
                Debug.Log("[MobileAds] No interstitial ad is ready on " + network);
                callback.SafeInvoke();
                break;
        }
    }

    public void ShowBanner(BannerPosition position)
    {
        if (_banner != null)
        {
            _banner.Destroy();
        }
        _banner = new BannerView(AdMobBannerId(_platform), AdSize.Banner, position == BannerPosition.Top ? AdPosition.Top : AdPosition.Bottom);
        _banner.OnAdLoaded += (sender, args) =>
        {
            _showingBanner = true;
            _banner.Show();
        };
        _banner.OnAdFailedToLoad += (sender, args) =>
        {
            _showingBanner = false;
            Debug.Log("[MobileAds] Banner failed to load: " + args.Message);
        };
        _banner.LoadAd(new AdRequest.Builder().Build());
    }

    public void HideBanner()
    {
        if (_banner != null)
        {
            _banner.Hide();
        }
        _showingBanner = false;
    }

    public bool IsShowingBanner()
    {
        return _showingBanner;
    }

    eAdNetwork PickVideoNetwork(eAdNetwork network)
    {
        var candidates = network == eAdNetwork.Auto ? _videoNetworks : new List<eAdNetwork> { network };
        for (int i = 0; i < candidates.Count; i++)
        {
            if (candidates[i] == eAdNetwork.Unity && Advertisement.IsReady(UNITY_REWARDED_PLACEMENT)) return eAdNetwork.Unity;
            if (candidates[i] == eAdNetwork.AdMob && _adMobVideo != null && _adMobVideo.IsLoaded()) return eAdNetwork.AdMob;
        }
        return eAdNetwork.Auto;
    }

    eAdNetwork PickInterstitialNetwork(eAdNetwork network)
    {
        var candidates = network == eAdNetwork.Auto ? _interstitialNetworks : new List<eAdNetwork> { network };
        for (int i = 0; i < candidates.Count; i++)
        {
            if (candidates[i] == eAdNetwork.Unity && Advertisement.IsReady(UNITY_VIDEO_PLACEMENT)) return eAdNetwork.Unity;
            if (candidates[i] == eAdNetwork.AdMob && _adMobInterstitial != null && _adMobInterstitial.IsLoaded()) return eAdNetwork.AdMob;
        }
        return eAdNetwork.Auto;
    }

    void LoadAdMobVideo()
    {
        _adMobVideo.LoadAd(new AdRequest.Builder().Build(), AdMobVideoId(_platform));
    }

    void LoadAdMobInterstitial()
    {
        if (_adMobInterstitial != null)
        {
            _adMobInterstitial.Destroy();
        }
        _adMobInterstitial = new InterstitialAd(AdMobInterstitialId(_platform));
        _adMobInterstitial.OnAdFailedToLoad += (sender, args) => Debug.Log("[MobileAds] AdMob interstitial failed to load: " + args.Message);
        _adMobInterstitial.OnAdClosed += (sender, args) =>
        {
            showingInterstitial = false;
            var callback = _interstitialCallback;
            _interstitialCallback = null;
            callback.SafeInvoke();
            // An interstitial shows once; a fresh one is loaded for the next time.
            LoadAdMobInterstitial();
        };
        _adMobInterstitial.LoadAd(new AdRequest.Builder().Build());
    }

    // The ids the ad services gave this game, per store.
    static string UnityGameId(eTinyPlatform platform) { return platform == eTinyPlatform.IOS ? "unity-game-ios" : "unity-game-android"; }
    static string AdMobAppId(eTinyPlatform platform) { return platform == eTinyPlatform.IOS ? "admob-app-ios" : "admob-app-android"; }
    static string AdMobVideoId(eTinyPlatform platform) { return platform == eTinyPlatform.IOS ? "admob-video-ios" : "admob-video-android"; }
    static string AdMobInterstitialId(eTinyPlatform platform) { return platform == eTinyPlatform.IOS ? "admob-interstitial-ios" : "admob-interstitial-android"; }
    static string AdMobBannerId(eTinyPlatform platform) { return platform == eTinyPlatform.IOS ? "admob-banner-ios" : "admob-banner-android"; }
}
