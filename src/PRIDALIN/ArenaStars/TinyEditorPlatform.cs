/*
 * Implements the platform interface twice: an editor variant that calls editor endpoints keyed
 * only by the locally saved guid and answers most social and ad calls with fixed values, and an
 * iOS variant that also sends the social user id and passes ad calls to a MobileAds instance. Both
 * send JSON requests through TinyApiServer.SendRequest and parse the replies with JsonUtility into
 * the serializable request and response classes declared between them. Account creation and login
 * store the caller's callback in a field and finish in a private response handler, so only one
 * request of each kind should be in flight at a time. Login always goes through
 * TinyPlatform.SocialLogin first, and the iOS variant only has a social id after SocialAuthDone
 * has run.
 */
using System;
using System.Collections.Generic;
using PRIDALIN.ArenaStars;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// TinyPlatform.Initialize picks this class for any runtime that is neither Android nor iPhone;
    /// it has no social id and uses the saved guid as its identity.
    /// </summary>
    public class TinyEditorPlatform : ITinyPlatform
    {
        /// <summary>
        /// Holds the callback from the latest CreatePlayer call; a second call before the reply
        /// arrives replaces it, so only the latest caller receives the reply.
        /// </summary>
        private Action<PlayerClientData, string, string>
            _createAccountCallback;

        /// <summary>
        /// Holds the callback from the latest Login call and is read when the editor/login reply
        /// arrives; it is kept after use.
        /// </summary>
        private Action<PlayerClientData> _loginCallback;

        public eTinyPlatformType GetPlatformType()
        {
            return eTinyPlatformType.Editor;
        }

        /// <summary>
        /// Returns the guid from the local save data, or an empty string when no save data was
        /// loaded.
        /// </summary>
        public string GetPlatformId()
        {
            return TinyPlatform.saveData != null
                ? TinyPlatform.saveData.guid
                : string.Empty;
        }

        public void Initialize() { }

        /// <summary>
        /// Always reports authenticated, because no social service is involved in this variant.
        /// </summary>
        public bool Authenticated()
        {
            return true;
        }

        public void SocialAuthDone() { }

        /// <summary>
        /// Answers at once with no player and an empty guid, so callers always take the
        /// no-existing-account path here.
        /// </summary>
        public void CheckForAccount(Action<PlayerClientData, string> callback)
        {
            callback.SafeInvoke(null, string.Empty);
        }

        /// <summary>
        /// Sends the saved guid plus the chosen name, settings and tutorial id to
        /// editor/createPlayer; the outcome arrives in CreateAccountResponseCallback.
        /// </summary>
        public void CreatePlayer(CreatePlayerData data,
            Action<PlayerClientData, string, string> callback)
        {
            _createAccountCallback = callback;
            var createReq = new EditorCreateAccountRequest
            {
                guid = TinyPlatform.GetGuid(),
                name = data.name,
                settings = data.settings,
                tutorialId = data.tutorialId
            };

            TinyApiServer.SendRequest("editor/createPlayer", createReq,
                CreateAccountResponseCallback);
        }

        private void CreateAccountResponseCallback(string responseJSON)
        {
            var response =
                JsonUtility.FromJson<EditorCreateAccountResponse>(responseJSON);
            // Player data is passed only when the account is new: if the server reports
            // alreadyExists or returns any non-empty nameErrorToken, the callback gets null data,
            // but the guid and token are still passed so the caller can tell the cases apart.
            var playerData =
                response.alreadyExists ||
                !string.IsNullOrEmpty(response.nameErrorToken)
                    ? null
                    : response.playerData;
            _createAccountCallback?.Invoke(playerData, response.guid,
                response.nameErrorToken);
        }

        /// <summary>
        /// Social login runs first, and the editor/login request goes out from its callback, which
        /// TinyPlatform.SocialLogin invokes whether or not authentication succeeded.
        /// </summary>
        public void Login(Action<PlayerClientData> callback)
        {
            _loginCallback = callback;
            TinyPlatform.SocialLogin(() => { EditorLogin(); });
        }

        private void EditorLogin()
        {
            // The player is looked up by the saved guid alone; with no save data that guid is an
            // empty string.
            var loadReq = new EditorLoadPlayerRequest
            {
                guid = TinyPlatform.GetGuid()
            };
            TinyApiServer.SendRequest("editor/login", loadReq,
                OnLoadPlayerCallback);
        }

        private void OnLoadPlayerCallback(string jsonData)
        {
            EditorLoadPlayerResponse responseData =
                JsonUtility.FromJson<EditorLoadPlayerResponse>(jsonData);
            // A notFound reply becomes null, which the login callback receives as "no player".
            var playerData = responseData.notFound
                ? null
                : responseData.playerData;
            _loginCallback?.Invoke(playerData);
        }

        /// <summary>
        /// Sends only the product identifier to editor/verifyPurchase; the receipt payload is not
        /// sent. The callback gets the purchase result when the reply reports success and null
        /// otherwise.
        /// </summary>
        public void VerifyPurchasePayload(string identifier,
            string purchasePayloadJson, Action<PurchaseResult> callback)
        {
            EditorVerifyPurchaseRequest purchasePayload =
                new EditorVerifyPurchaseRequest()
                {
                    identifier = identifier
                };
            TinyApiServer.SendRequest("editor/verifyPurchase", purchasePayload,
                jsonData =>
                {
                    var response =
                        JsonUtility
                            .FromJson<EditorVerifyPurchaseResponse>(jsonData);
                    callback.SafeInvoke(response.success
                        ? response.purchaseResult
                        : null);
                });
        }

        public void ShowMoreGames()
        {
            Application.OpenURL("http://studio.example/our-games");
        }

        public void Rate() { }

        public void OpenGameURL() { }

        public void ShowLeaderboard() { }

        public void SubmitAchProgress(string achId, float normalizedProgress) { }

        /// <summary>
        /// Reports false for both values at once; nothing is linked.
        /// </summary>
        public void LinkSocialAccount(System.Action<bool, bool> onFinished)
        {
            onFinished.SafeInvoke(false, false);
        }

        public void UnlinkSocialAccount(System.Action<bool> onFinished)
        {
            onFinished.SafeInvoke(false);
        }

        public void ForceLogout() { }

        public bool Ads_Supported()
        {
            return true;
        }

        public void Ads_Init() { }

        public void Ads_SetNetworks(List<eAdNetwork> NetworkList,
            List<eAdNetwork> InterstitalList) { }

        /// <summary>
        /// Reports true at once without showing anything, just as the readiness checks below always
        /// report true.
        /// </summary>
        public void Ads_ShowVideo(Action<bool> Callback, eAdNetwork Network)
        {
            Callback.SafeInvoke(true);
        }

        public void Ads_ShowInterstitial(eAdNetwork Network, Action callback) { }

        public bool Ads_IsShowingInterstitial()
        {
            return false;
        }

        public bool Ads_IsShowingBanner()
        {
            return false;
        }

        public void Ads_ShowBanner(BannerPosition position) { }

        public void Ads_HideBanner() { }

        public bool Ads_IsVideoReady()
        {
            return true;
        }

        public bool Ads_IsInterstialReady()
        {
            return true;
        }

        public bool Ads_IsInterstialReady(eAdNetwork Network)
        {
            return true;
        }
    }

    /// <summary>
    /// Serializable messages for the ios/ endpoints. JsonUtility maps public field names directly
    /// to JSON keys, so renaming a field changes what is sent or read.
    /// </summary>
    [Serializable]
    public class IOSCheckForAccountRequest : BaseServerRequest
    {
        public string guid;
        public string gameCenterId;
    }

    [Serializable]
    public class IOSCheckForAccountResponse : BaseServerResponse
    {
        /// <summary>
        /// When foundAccount is false, CheckForAccount ignores guid and playerData.
        /// </summary>
        public bool foundAccount;
        public string guid;
        public PlayerClientData playerData;
    }

    [Serializable]
    public class IOSLoadPlayerRequest : BaseServerRequest
    {
        public string guid;
    }

    [Serializable]
    public class IOSLoadPlayerResponse : BaseServerResponse
    {
        public bool notFound;
        public PlayerClientData playerData;
    }

    [Serializable]
    public class IOSCreateAccountRequest : BaseServerRequest
    {
        public string guid;
        public string gameCenterId;
        public string name;
        public ArenaStarPlayerSettings settings;
        public long tutorialId;
    }

    [Serializable]
    public class IOSCreateAccountResponse : BaseServerResponse
    {
        public bool alreadyExists = false;
        public PlayerClientData playerData;
        public string guid;
        public string nameErrorToken;
    }

    [Serializable]
    public class IOSVerifyPurchasePayloadRequest : BaseServerRequest
    {
        /// <summary>
        /// VerifyPurchasePayload fills this from PlayerManager.playerData.id, cast to uint.
        /// </summary>
        public uint pId;
        public string payload;
    }

    [Serializable]
    public class IOSVerifyPurchasePayloadRespnse : BaseServerResponse
    {
        public PurchaseResult purchaseResult;
    }

    [Serializable]
    public class IOSPurchasePayload
    {
        public string payload;
    }

    /// <summary>
    /// Used on iPhone players. Its identity is the social user id captured in SocialAuthDone plus
    /// the saved guid, and its ad calls go to ADS.
    /// </summary>
    public class TinyIOSPlatform : ITinyPlatform
    {
        /// <summary>
        /// Created in Ads_Init. Every Ads_ method other than Ads_Init, Ads_Supported and
        /// Ads_IsShowingInterstitial dereferences it, so Ads_Init must run first, as
        /// TinyPlatform.Initialize does.
        /// </summary>
        public MobileAds ADS;
        public const string iOS_LEADERBOARD_ID = "";
        public const string iOS_APP_PAGE =
            "itms-apps://itunes.apple.com/us/app/arena-stars-rival-heroes/id1407458553";

        public const string iOS_MORE_GAMES_PAGE =
            "https://itunes.apple.com/ca/developer/sample-studio/id000000000";

        private Action<PlayerClientData, string, string>
            _createAccountCallback;

        /// <summary>
        /// Static, so it is shared by all instances. It stays empty until SocialAuthDone sees an
        /// authenticated local user and is reset to empty when it does not.
        /// </summary>
        private static string _gameCenterId = string.Empty;
        private Action<PlayerClientData> _loginCallback;

        public eTinyPlatformType GetPlatformType()
        {
            return eTinyPlatformType.IOS;
        }

        public string GetPlatformId()
        {
            return _gameCenterId;
        }

        public void Initialize() { }

        public bool Authenticated()
        {
            return Social.localUser.authenticated;
        }

        /// <summary>
        /// With no social id, no request is made and the callback gets null and an empty string.
        /// Otherwise only the social id is sent, not the saved guid; a found account yields its
        /// data and guid, and a not-found reply yields null and an empty string.
        /// </summary>
        public void CheckForAccount(Action<PlayerClientData, string> callback)
        {
            if (string.IsNullOrEmpty(_gameCenterId))
            {
                callback.SafeInvoke(null, string.Empty);
                return;
            }

            var checkReq = new IOSCheckForAccountRequest
                {gameCenterId = _gameCenterId};
            TinyApiServer.SendRequest("ios/checkForAccount", checkReq,
                jsonResponse =>
                {
                    var response =
                        JsonUtility
                            .FromJson<IOSCheckForAccountResponse>(jsonResponse);
                    // On an unsuccessful reply the callback is invoked with null data and a null guid.
                    if (response.success)
                    {
                        var playerData = response.foundAccount
                            ? response.playerData
                            : null;
                        var guid = response.foundAccount ? response.guid : string.Empty;
                        callback.SafeInvoke(playerData, guid);
                    }
                    else
                    {
                        callback.SafeInvoke(null, null);
                    }
                });
        }

        /// <summary>
        /// Sends both the saved guid and the current social id, so an account created before social
        /// auth carries an empty social id.
        /// </summary>
        public void CreatePlayer(CreatePlayerData data,
            Action<PlayerClientData, string, string> callback)
        {
            _createAccountCallback = callback;
            var createReq = new IOSCreateAccountRequest
            {
                guid = TinyPlatform.GetGuid(),
                gameCenterId = _gameCenterId,
                name = data.name,
                settings = data.settings,
                tutorialId = data.tutorialId
            };
            TinyApiServer.SendRequest("ios/createPlayer", createReq,
                CreateAccountResponseCallback);
        }

        private void CreateAccountResponseCallback(string responseJSON)
        {
            var response =
                JsonUtility.FromJson<IOSCreateAccountResponse>(responseJSON);
            // Same rule as the editor variant: player data is passed only when the account is new
            // and no name error token came back.
            var playerData =
                response.alreadyExists ||
                !string.IsNullOrEmpty(response.nameErrorToken)
                    ? null
                    : response.playerData;
            _createAccountCallback?.Invoke(playerData, response.guid,
                response.nameErrorToken);
        }

        /// <summary>
        /// TinyPlatform.SocialLogin calls this after every authentication attempt, whether it
        /// succeeded or failed, so the stored id tracks the current authentication state.
        /// </summary>
        public void SocialAuthDone()
        {
            if (Social.localUser.authenticated)
            {
                var localUser = Social.localUser;
                _gameCenterId = localUser.id;
            }
            else
            {
                _gameCenterId = string.Empty;
            }
        }

        /// <summary>
        /// Social login runs first, so SocialAuthDone has refreshed the social id before ios/login
        /// is sent; the request itself carries only the saved guid.
        /// </summary>
        public void Login(Action<PlayerClientData> callback)
        {
            _loginCallback = callback;
            TinyPlatform.SocialLogin(() => { IOSLogin(); });
        }

        private void IOSLogin()
        {
            var loadReq = new IOSLoadPlayerRequest
            {
                guid = TinyPlatform.GetGuid()
            };
            TinyApiServer.SendRequest("ios/login", loadReq,
                OnLoadPlayerCallback);
        }

        private void OnLoadPlayerCallback(string jsonData)
        {
            IOSLoadPlayerResponse responseData =
                JsonUtility.FromJson<IOSLoadPlayerResponse>(jsonData);
            var playerData = responseData.notFound
                ? null
                : responseData.playerData;
            // The callback is cleared after one use, so a repeated reply finds nothing to call.
            _loginCallback.SafeInvoke(playerData);
            _loginCallback = null;
        }

        /// <summary>
        /// PlayerManager.playerData must already be loaded, because the player id is read from it;
        /// only the payload string and that id are sent, not the identifier.
        /// </summary>
        public void VerifyPurchasePayload(string identifier,
            string purchasePayload, Action<PurchaseResult> callback)
        {
            IOSVerifyPurchasePayloadRequest req =
                new IOSVerifyPurchasePayloadRequest
                {
                    pId = (uint) PlayerManager.playerData.id,
                    payload = purchasePayload
                };

            TinyApiServer.SendRequest("ios/verifyPurchase", req, jsonResponse =>
            {
                IOSVerifyPurchasePayloadRespnse response =
                    JsonUtility
                        .FromJson<IOSVerifyPurchasePayloadRespnse>(
                            jsonResponse);
                callback.SafeInvoke(
                    response.success ? response.purchaseResult : null);
            });
        }

        private void OnVerifyPurchasePayloadCallback(string jsonData) { }

        public void ShowMoreGames()
        {
            Application.OpenURL(iOS_MORE_GAMES_PAGE);
        }

        public void Rate() { }

        public void OpenGameURL()
        {
            Application.OpenURL(iOS_APP_PAGE);
        }

        public void ShowLeaderboard() { }

        public void SubmitAchProgress(string achId, float normalizedProgress) { }
        public void LinkSocialAccount(System.Action<bool, bool> onFinished) { }

        public void UnlinkSocialAccount(System.Action<bool> onFinished) { }

        public void ForceLogout() { }

        public bool Ads_Supported()
        {
            return true;
        }

        /// <summary>
        /// Creates the ad wrapper for the iOS target; calling this again replaces the previous
        /// instance.
        /// </summary>
        public void Ads_Init()
        {
            ADS = new MobileAds();
            ADS.Init(eTinyPlatform.IOS);
            Debug.Log("[GameServices_IOS] Ads_Initialized");
        }

        public void Ads_SetNetworks(List<eAdNetwork> NetworkList,
            List<eAdNetwork> InterstitalList)
        {
            ADS.SetNetworks(NetworkList, InterstitalList);
        }

        public void Ads_ShowVideo(System.Action<bool> callback,
            eAdNetwork Network)
        {
            ADS.ShowVideo(callback, Network);
        }

        public void Ads_ShowInterstitial(eAdNetwork Network, System.Action callback)
        {
            ADS.ShowInterstitial(Network, callback);
        }

        public bool Ads_IsVideoReady()
        {
            return ADS.IsVideoReady();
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

        public bool Ads_IsInterstialReady()
        {
            return ADS.IsInterstitialReady();
        }

        public bool Ads_IsInterstialReady(eAdNetwork Network)
        {
            return ADS.IsInterstitialReady(Network);
        }

        /// <summary>
        /// Reads a static flag on MobileAds rather than ADS, so it does not depend on Ads_Init
        /// having run.
        /// </summary>
        public bool Ads_IsShowingInterstitial()
        {
            return MobileAds.showingInterstitial;
        }
    }
}
