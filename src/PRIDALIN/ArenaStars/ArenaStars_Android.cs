/*
 * Connects the game to Google Play Games on Android and to the game server's android endpoints.
 * Initialize activates the Play Games platform. SocialAuthDone then stores the signed-in user's id
 * in _googlePlayerId, which CheckForAccount, CreatePlayer, LinkSocialAccount and
 * UnlinkSocialAccount read. Each server call fills one of the serializable request classes, sends
 * it through TinyApiServer.SendRequest, and parses the JSON reply with JsonUtility into the
 * matching response class before calling back. Login and CreatePlayer keep their callbacks in
 * fields and answer through named handlers, while the other calls use lambdas, and the ADS region
 * forwards to a MobileAds instance that Ads_Init creates.
 */
using System;
using System.Collections.Generic;


using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
namespace PRIDALIN.ArenaStars
{
  /// <summary>
  /// Asks the server to tie the Play Games id to the account named by guid; JsonUtility serializes
  /// public fields by name, so these field names are the JSON keys sent.
  /// </summary>
  [Serializable]
  public class AndroidLinkAccountRequest : AuthenticatedServerRequest
  {
    public string guid;
    public string googlePlayId;
  }

  [Serializable]
  public class AndroidLinkAccountResponse : BaseServerResponse
  {
    /// <summary>
    /// True when the server reports the Play Games id as already in use; LinkSocialAccount passes
    /// it on as the second callback value.
    /// </summary>
    public bool platformIdInUse;
  }

  [Serializable]
  public class AndroidUnlinkAccountRequest : AuthenticatedServerRequest
  {
    public string guid;
    public string googlePlayId;
  }

  [Serializable]
  public class AndroidUnlinkAccountResponse : BaseServerResponse
  {
  }

  [Serializable]
  public class AndroidCheckForAccountRequest : BaseServerRequest
  {
    public string googlePlayId;
  }

  [Serializable]
  public class AndroidCheckForAccountResponse : BaseServerResponse
  {
    /// <summary>
    /// CheckForAccount reads guid and playerData only when this is true.
    /// </summary>
    public bool foundAccount;
    public string guid;
    public PlayerClientData playerData;
  }

  [Serializable]
  public class AndroidLoadPlayerRequest : BaseServerRequest
  {
    public string guid;
  }

  [Serializable]
  public class AndroidLoadPlayerResponse : BaseServerResponse
  {
    public bool notFound;
    public PlayerClientData playerData;
  }

  [Serializable]
  public class AndroidCreateAccountRequest : BaseServerRequest
  {
    public string guid;
    public string googlePlayId;
    public string name;
    public ArenaStarPlayerSettings settings;

    public long tutorialId;
  }

  [Serializable]
  public class AndroidCreateAccountResponse : BaseServerResponse
  {
    /// <summary>
    /// CreateAccountResponseCallback drops playerData when this is true or when nameErrorToken is
    /// non-empty.
    /// </summary>
    public bool alreadyExists;
    public PlayerClientData playerData;
    public string guid;
    public string nameErrorToken;
  }

  [Serializable]
  public class AndroidVerifyPurchasePayloadRequest : BaseServerRequest
  {
    public uint pId;
    public string json;
    public string signature;
  }

  [Serializable]
  public class AndroidVerifyPurchasePayloadResponse : BaseServerResponse
  {
    public PurchaseResult purchaseResult;
  }

  /// <summary>
  /// Shape of the JSON string given to VerifyPurchasePayload; its json and signature are forwarded
  /// unchanged to the server.
  /// </summary>
  [Serializable]
  public class AndroidPurchasePayload
  {
    public string json;
    public string signature;
  }

  public class TinyAndroidPlatform : ITinyPlatform
  {
    public const string ANDROID_LEADERBOARD_ID = "";
    public const string ANDROID_APP_PAGE = "market://details?id=com.example.arena";
    public const string ANDROID_MORE_GAMES_PAGE = "https://play.google.com/store/apps/developer?id=Example+Studio";
    
	private Action<PurchaseResult> _purchaseCallback;
    /// <summary>
    /// Play Games user id written by SocialAuthDone; null until that runs and empty while the user
    /// is not authenticated.
    /// </summary>
    private string _googlePlayerId;

    /// <summary>
    /// Kept in fields so the named response handlers can reach them; a second call before the reply
    /// arrives replaces the stored callback, and the reply then goes to the newer one.
    /// </summary>
    private Action<PlayerClientData, string, string> _createAccountCallback;
    private Action<PlayerClientData> _loginCallback;

    public MobileAds ADS;

    public eTinyPlatformType GetPlatformType()
    {
      return eTinyPlatformType.Android;
    }

    public string GetPlatformId()
    {
      return _googlePlayerId;
    }

    public void Initialize()
    {
      // Activate makes PlayGamesPlatform the implementation behind Unity's Social API, which
      // Authenticated and SocialAuthDone then query.
      var config = new PlayGamesClientConfiguration.Builder().Build();
      PlayGamesPlatform.InitializeInstance(config);
      PlayGamesPlatform.Activate();
    }

    public bool Authenticated()
    {
      return Social.localUser.authenticated;
    }

    public void CheckForAccount(Action<PlayerClientData, string> callback)
    {
      // With no Play Games id there is nothing to look up, so the callback gets null data and an
      // empty guid and no request is sent.
      if (_googlePlayerId.IsNullOrEmpty())
      {
        callback.SafeInvoke(null, string.Empty);
        return;
      }

      var request = new AndroidCheckForAccountRequest { googlePlayId = _googlePlayerId };
      TinyApiServer.SendRequest("android/checkForAccount", request, (jsonResponse) =>
      {
        var response = JsonUtility.FromJson<AndroidCheckForAccountResponse>(jsonResponse);
        // On failure the callback is invoked with null data and a null guid.
        if (response.success)
        {
          // A successful reply with no account also gives null data, but with an empty guid rather
          // than null, so callers can tell it apart from a failure.
          var playerData = response.foundAccount ? response.playerData : null;
          var guid = response.foundAccount ? response.guid : string.Empty;
          callback.SafeInvoke(playerData, guid);
        }
        else
        {
          callback.SafeInvoke(null, null);
        }
      });
    }

    public void CreatePlayer(CreatePlayerData data, Action<PlayerClientData, string, string> callback)
    {
      _createAccountCallback = callback;

      // The guid comes from TinyPlatform and the Play Games id is whatever SocialAuthDone last
      // stored, which may be empty.
      var request = new AndroidCreateAccountRequest
      {
        guid = TinyPlatform.GetGuid(),
        googlePlayId = _googlePlayerId,
        name = data.name,
        settings = data.settings,
        tutorialId = data.tutorialId
      };

      TinyApiServer.SendRequest("android/createPlayer", request, CreateAccountResponseCallback);
    }

    private void CreateAccountResponseCallback(string responseJSON)
    {
      var response = JsonUtility.FromJson<AndroidCreateAccountResponse>(responseJSON);

      // Example: alreadyExists false with an empty nameErrorToken passes playerData on; a
      // non-empty token gives null data, while guid and token still reach the callback.
      var playerData = response.alreadyExists || !response.nameErrorToken.IsNullOrEmpty() ? null : response.playerData;
      if (_createAccountCallback != null) { _createAccountCallback(playerData, response.guid, response.nameErrorToken); }
    }

    /// <summary>
    /// Run this after social authentication finishes so that _googlePlayerId matches the current
    /// user; a signed-out user leaves it empty, which makes CheckForAccount and LinkSocialAccount
    /// stop early.
    /// </summary>
    public void SocialAuthDone()
    {
      if (Social.localUser.authenticated)
      {
        ILocalUser local = Social.localUser;
        _googlePlayerId = local.id;
      }
      else
      {
        _googlePlayerId = string.Empty;
      }
    }

    public void Login(Action<PlayerClientData> callback)
    {
      _loginCallback = callback;

      // The server login runs only inside the SocialLogin completion, and it sends the guid rather
      // than the Play Games id.
      TinyPlatform.SocialLogin(() =>
      {
        AndroidLogin();
      });
    }

    private void AndroidLogin()
    {
      var request = new AndroidLoadPlayerRequest { guid = TinyPlatform.GetGuid() };
      TinyApiServer.SendRequest("android/login", request, OnLoadPlayerCallback);
    }

    private void OnLoadPlayerCallback(string jsonData)
    {
      var response = JsonUtility.FromJson<AndroidLoadPlayerResponse>(jsonData);
      // notFound becomes null player data for the login callback.
      var playerData = response.notFound ? null : response.playerData;
      if (_loginCallback != null) { _loginCallback(playerData); }
    }

    public void VerifyPurchasePayload(string identifier, string purchasePayloadJson, Action<PurchaseResult> callback)
    {
      // The incoming payload is itself JSON that holds the store's json and signature strings.
      AndroidPurchasePayload androidPayload = JsonUtility.FromJson<AndroidPurchasePayload>(purchasePayloadJson);

      var request = new AndroidVerifyPurchasePayloadRequest
      {
        pId = PlayerManager.playerData.id,
        json = androidPayload.json,
        signature = androidPayload.signature
      };

      TinyApiServer.SendRequest("android/verifyPurchase", request, (string jsonData) =>
      {
        var response = JsonUtility.FromJson<AndroidVerifyPurchasePayloadResponse>(jsonData);
        // A failed verification reaches the callback as null.
        var purchaseResult = response.success ? response.purchaseResult : null;
        callback.SafeInvoke(purchaseResult);
      });
    }

    public void ShowMoreGames()
    {
      Application.OpenURL(ANDROID_MORE_GAMES_PAGE);
    }

    public void Rate()
    {
      Application.OpenURL(ANDROID_APP_PAGE);
    }

    public void OpenGameURL()
    {
      Application.OpenURL(ANDROID_APP_PAGE);
    }

    public void ShowLeaderboard()
    {
    }

    public void SubmitAchProgress(string achId, float normalizedProgress)
    {
    }

    public void LinkSocialAccount(Action<bool, bool> onFinished)
    {
      TinyPlatform.SocialLogin(() =>
      {
        // This check runs after SocialLogin completes, so a user who did not sign in gets (false,
        // false) and no request is sent.
        if (_googlePlayerId.IsNullOrEmpty())
        {
          onFinished(false, false);
          return;
        }

        var request = new AndroidLinkAccountRequest { guid = TinyPlatform.GetGuid(), googlePlayId = _googlePlayerId };
        TinyApiServer.SendRequest("android/linkAccount", request, (string jsonResponse) =>
        {
          var response = JsonUtility.FromJson<AndroidLinkAccountResponse>(jsonResponse);
          onFinished(response.success, response.platformIdInUse);
        });
      });
    }

    public void UnlinkSocialAccount(Action<bool> onFinished)
    {
      // onFinished runs only when the user is authenticated; otherwise nothing is sent and no
      // callback runs.
      if (Authenticated())
      {
        var request = new AndroidUnlinkAccountRequest { guid = TinyPlatform.GetGuid(), googlePlayId = _googlePlayerId };
        TinyApiServer.SendRequest("android/unlinkAccount", request, (string jsonResponse) =>
        {
          var response = JsonUtility.FromJson<AndroidUnlinkAccountResponse>(jsonResponse);
          onFinished(response.success);
        });
      }
    }

    public void ForceLogout()
    {
      // Signing out is skipped when no user is authenticated.
      if (Authenticated())
      {
        PlayGamesPlatform.Instance.SignOut();
      }
    }

    #region ADS

    public bool Ads_Supported()
    {
      return true;
    }

    /// <summary>
    /// Must run before any other Ads_* call that uses ADS, since ADS is only created here; calling
    /// it again replaces the instance.
    /// </summary>
    public void Ads_Init()
    {
      ADS = new MobileAds();
      ADS.Init(eTinyPlatform.Google);

      Debug.Log("[GameServices_Google] Ads_Initialized");
    }

    public void Ads_SetNetworks(List<eAdNetwork> NetworkList, List<eAdNetwork> InterstitalList)
    {
      ADS.SetNetworks(NetworkList, InterstitalList);
    }

    public void Ads_ShowVideo(Action<bool> callback, eAdNetwork Network)
    {
      ADS.ShowVideo(callback, Network);
    }

    public void Ads_ShowInterstitial(eAdNetwork Network, Action callback)
    {
      ADS.ShowInterstitial(Network, callback);
    }

    public bool Ads_IsVideoReady()
    {
      return ADS.IsVideoReady();
    }

    public bool Ads_IsInterstialReady()
    {
      return ADS.IsInterstitialReady();
    }

    public bool Ads_IsInterstialReady(eAdNetwork Network)
    {
      return ADS.IsInterstitialReady(Network);
    }

    public bool Ads_IsShowingInterstitial()
    {
      // Reads a static flag on MobileAds, so it does not depend on Ads_Init having run.
      return MobileAds.showingInterstitial;
    }

    public void Ads_ShowBanner(BannerPosition position)
    {
      ADS.ShowBanner(position);
    }

    public void Ads_HideBanner()
    {
      ADS.HideBanner();
    }

    public bool Ads_IsShowingBanner()
    {
      return ADS.IsShowingBanner();
    }
    #endregion
  }
}
