/*
 * Holds two layers. TinyPlugin is a static bridge to the native Android plugin class and a native
 * notification controller. TinyPlatform is a static facade that loads the local save file, picks
 * the platform implementation for the running device, and passes account, purchase, social and ad
 * calls on to it. TinyPlatform.Initialize must run before most facade calls, since several of them
 * use platform without a null check. The save data and the bundle cache live as files under the
 * persistent data path, and permission replies arrive asynchronously through HandleJavaMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;

public static class TinyPlugin
{
    public enum AndroidPermission
    {
        ACCESS_COARSE_LOCATION,
        ACCESS_FINE_LOCATION,
        ADD_VOICEMAIL,
        BODY_SENSORS,
        CALL_PHONE,
        CAMERA,
        GET_ACCOUNTS,
        PROCESS_OUTGOING_CALLS,
        READ_CALENDAR,
        READ_CALL_LOG,
        READ_CONTACTS,
        READ_EXTERNAL_STORAGE,
        READ_PHONE_STATE,
        READ_SMS,
        RECEIVE_MMS,
        RECEIVE_SMS,
        RECEIVE_WAP_PUSH,
        RECORD_AUDIO,
        SEND_SMS,
        USE_SIP,
        WRITE_CALENDAR,
        WRITE_CALL_LOG,
        WRITE_CONTACTS,
        WRITE_EXTERNAL_STORAGE
    }

    public const string PackageName = "zalrirel.tinylib.Plugin";
    
    /// <summary>
    /// Set by InitAndroidUtils. GetInternalPath, GetExternalPath, IsPermitted and RequestPermission
    /// all call through it, so InitAndroidUtils must run first.
    /// </summary>
    static AndroidJavaClass TinyPluginClass;

    public static void InitAndroidUtils()
    {
        TinyPluginClass = new AndroidJavaClass(PackageName);
        if (TinyPluginClass == null)
        {
            Debug.LogError("[TinyPlugin] ==> TinyPlugin -> InitAndroidUtils() TinyPluginClass Was Not Found! zalrirelstudios.tinylib.Plugin");
        }
    }

    public static string GetInternalPath()
    {
        string result = TinyPluginClass.CallStatic<string>("GetInternalPath");
        return result;
    }

    public static string GetExternalPath()
    {
        string result = TinyPluginClass.CallStatic<string>("GetExternalPath");
        return result;
    }

    #region Permission.

    /// <summary>
    /// Only one permission request can wait at a time: a new RequestPermission overwrites these
    /// fields, and any reply clears all three, so each callback fires at most once.
    /// </summary>
    static Action onAllowPermissionCallback;
    static Action onDenyPermissionCallback;
    static Action onDenyPermissionAndNeverAskAgainCallback;

    /// <summary>
    /// Receives the plugin's reply string; anything other than the three known replies is logged
    /// and otherwise ignored.
    /// </summary>
    public static void HandleJavaMessage(string message)
    {
        Debug.Log("[TinyPlugin] HandleJavaMessage(string " + message + ")");
        switch (message)
        {
            case "OnPermissionAllow":
                OnAllowPermission();
                break;
            case "OnPermissionDeny":
                OnDenyPermission();
                break;
            case "OnPermissionDenyAndNeverAskAgain":
                OnDenyPermissionAndNeverAskAgain();
                break;
        }
    }

    public static bool IsPermitted(AndroidPermission permission)
    {
        Debug.Log("[TinyPlugin] --Checking Permission");
        return TinyPluginClass.CallStatic<bool>("HasPermission", GetPermittionStr(permission));
    }

    public static void RequestPermission(AndroidPermission permission, Action onAllow = null, Action onDeny = null, Action onDenyAndNeverAskAgain = null, string title = "Requesting Permission", string reason = "Reason")
    {
        onAllowPermissionCallback = onAllow;
        onDenyPermissionCallback = onDeny;
        onDenyPermissionAndNeverAskAgainCallback = onDenyAndNeverAskAgain;

        TinyPluginClass.CallStatic("RequestPermission", GetPermittionStr(permission), title, reason);
    }

    /// <summary>
    /// Builds the permission name from the enum name, for example CAMERA becomes
    /// android.permission.CAMERA, so enum members must match the platform's constant names exactly.
    /// </summary>
    static string GetPermittionStr(AndroidPermission permittion)
    {
        return "android.permission." + permittion.ToString();
    }

    #region JavaToUnityMessages

    static void OnAllowPermission()
    {
        if (onAllowPermissionCallback != null)
            onAllowPermissionCallback();
        ResetAllCallBacks();
    }

    static void OnDenyPermission()
    {
        if (onDenyPermissionCallback != null)
            onDenyPermissionCallback();
        ResetAllCallBacks();
    }

    static void OnDenyPermissionAndNeverAskAgain()
    {
        if (onDenyPermissionAndNeverAskAgainCallback != null)
            onDenyPermissionAndNeverAskAgainCallback();
        ResetAllCallBacks();
    }

    static void ResetAllCallBacks()
    {
        onAllowPermissionCallback = null;
        onDenyPermissionCallback = null;
        onDenyPermissionAndNeverAskAgainCallback = null;
    }
    #endregion
    #endregion

    #region Android Notifications

    const string Android_Notif_FullClassName = "com.hippogames.simpleandroidnotifications.Controller";

    /// <summary>
    /// Opens and disposes the native controller class on every call. The delay is converted to
    /// whole milliseconds, for example 2.5 seconds becomes 2500; the message is passed in two
    /// argument positions and the flags are passed as 1 or 0.
    /// </summary>
    public static void Android_Notif_Schedule(int Id, float DelayInSeconds, string Title, string Message, string SmallIcon = "icon", string LargeIcon = "app_icon")
    {
        using (AndroidJavaClass NotificationControler = new AndroidJavaClass(Android_Notif_FullClassName))
        {
            bool Vibrate = true;
            bool Light = true;
            bool Sound = true;
            string package = TinyPlugin.PackageName;

            long TimeOffsetInMilliseconds = (long)(DelayInSeconds * 1000);
            NotificationControler.CallStatic("SetNotification", Id, TimeOffsetInMilliseconds, Title, Message, Message, Vibrate ? 1 : 0, Light ? 1 : 0, Sound ? 1 : 0, LargeIcon, SmallIcon, ColotToInt(Color.white), package);
        }
    }

    public static void Android_Notif_Cancel(int id)
    {
        using (AndroidJavaClass NotificationControler = new AndroidJavaClass(Android_Notif_FullClassName))
        {
            NotificationControler.CallStatic("CancelNotification", id);
        }
    }

    public static void Android_Notif_Clear()
    {
        using (AndroidJavaClass NotificationControler = new AndroidJavaClass(Android_Notif_FullClassName))
        {
            NotificationControler.CallStatic("CancelAllNotifications");
        }
    }

    /// <summary>
    /// Packs the 8-bit red, green and blue channels into one int and drops alpha; white gives
    /// 255&lt;&lt;16 + 255&lt;&lt;8 + 255 = 16777215 (0xFFFFFF).
    /// </summary>
    public static int ColotToInt(Color C)
    {
        int intColor;
        Color32 color = C;
        intColor = (color.r << 0x10) + (color.g << 8) + (color.b << 0);
        return intColor;
    }

    #endregion
}

namespace PRIDALIN.ArenaStars
{
    [Serializable]
    public class TinyPlatformData
    {
        public string guid;
        public bool linked;
        /// <summary>
        /// NonSerialized, so it is never written to the save file and is false after loading.
        /// </summary>
        [NonSerialized] public bool isNew;
    }

    [Serializable]
    public class CreatePlayerData
    {
        public string name;
        public ArenaStarPlayerSettings settings;
        public long tutorialId;
    }

    /// <summary>
    /// VerifyReceipt parses the receipt JSON string into this class. The field names must match the
    /// JSON keys, and only Payload is read.
    /// </summary>
    [Serializable]
    public class PurchaseReceipt
    {
        public string Store;
        public string TransacitonID;
        public string Payload;
    }

    [Serializable]
    public class PurchaseResult
    {
        public bool success;

        public RewardData[] rewardData;
        public PlayerOfferData[] offerData;
        public PlayerPackageData[] packageData;
        public PlayerPurchaseData[] purchaseData;
    }

    public class TinyPlatform
    {
        #region Main Components

        public static ITinyPlatform platform;

        public static TinyPlatformData saveData;

        public static BundleCache bundleCache;

        /// <summary>
        /// Returns an empty string when no save data is loaded, and that empty value is what the
        /// login and create requests then send.
        /// </summary>
        public static string GetGuid()
        {
            return saveData != null ? saveData.guid : string.Empty;
        }

        /// <summary>
        /// Loads the cache file if it exists; otherwise creates an empty cache and writes it out at
        /// once. Init runs in both cases.
        /// </summary>
        public static void InitBundleCache()
        {
            var path = GetBundleCacheFileLocation();
            if (File.Exists(path))
            {
                bundleCache = TinyUtils.LoadDataFile<BundleCache>(path);
            }
            else
            {
                bundleCache = new BundleCache();
                TinyUtils.SaveDataFile(path, bundleCache);
            }
            bundleCache.Init();
        }

        public static void SaveBundleCache()
        {
            var path = GetBundleCacheFileLocation();
            TinyUtils.SaveDataFile(path, bundleCache);
        }

        /// <summary>
        /// Order matters here. Save data is loaded before any platform call that reads the guid.
        /// The implementation is chosen from Application.platform, and every runtime other than
        /// Android and iPhone gets the editor variant. Ads_Init must come before Ads_SetNetworks
        /// because the iOS variant creates its ad object there. The same Unity and AdMob list
        /// serves both videos and interstitials.
        /// </summary>
        public static void Initialize()
        {
            // Load local data on device.
            saveData = TinyUtils.LoadDataFile<TinyPlatformData>(GetSaveFileLocation());

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    platform = new TinyAndroidPlatform();
                    break;
                case RuntimePlatform.IPhonePlayer:
                    platform = new TinyIOSPlatform();
                    break;
                default:
                    platform = new TinyEditorPlatform();
                    break;
            }

            //Initialize the live platform.
            platform.Initialize();
            platform.Ads_Init();
            var list = new List<eAdNetwork>() {eAdNetwork.Unity, eAdNetwork.AdMob};
            platform.Ads_SetNetworks(list, list);
        }

        /// <summary>
        /// SocialAuthDone and the callback run whether authentication succeeds or fails, and
        /// success is not passed to the callback; if the user is already authenticated, both run
        /// synchronously.
        /// </summary>
        public static void SocialLogin(Action callback = null)
        {
            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate((bool success) =>
                {
                    platform.SocialAuthDone();
                    callback.SafeInvoke();
                });
            }
            else
            {
                //Login Already done.
                platform.SocialAuthDone();
                callback.SafeInvoke();
            }
        }

        private static string GetSaveFileLocation()
        {
            return Application.persistentDataPath + "/save.dat";
        }

        private static string GetBundleCacheFileLocation()
        {
            return Application.persistentDataPath + "/bundleCache.dat";
        }

        /// <summary>
        /// Replaces the in-memory save data and writes it straight to disk.
        /// </summary>
        public static void CreateNewSaveFile(string guid, bool linked)
        {
            saveData = new TinyPlatformData();
            saveData.guid = guid;
            saveData.linked = linked;
            SaveDataFileToDisk();
        }

        public static void SaveDataFileToDisk()
        {
            TinyUtils.SaveDataFile(GetSaveFileLocation(), saveData);
        }

        #endregion

        #region Main Callable Platform Calls

        public static eTinyPlatformType GetPlatformType()
        {
            // Returns Unknown when no platform has been chosen yet.
            return platform != null
                ? platform.GetPlatformType()
                : eTinyPlatformType.Unknown;
        }

        public static string GetPlatformId()
        {
            return platform.GetPlatformId();
        }

        public static void CheckForAccount(Action<PlayerClientData, string> callback)
        {
            platform.CheckForAccount(callback);
        }

        public static void CreatePlayer(CreatePlayerData data,
            Action<PlayerClientData, string, string> callback)
        {
            platform.CreatePlayer(data, callback);
        }

        public static void Login(Action<PlayerClientData> callback)
        {
            platform.Login(callback);
        }

        public static bool Authenticated()
        {
            return platform.Authenticated();
        }

        public static void LinkSocial(Action<bool, bool> onFinished)
        {
            platform.LinkSocialAccount(onFinished);
        }

        public static void UnLinkSocial(Action<bool> onFinished)
        {
            platform.UnlinkSocialAccount(onFinished);
        }

        public static void ForceLogout()
        {
            platform.ForceLogout();
        }

        /// <summary>
        /// The receipt is trimmed and parsed as PurchaseReceipt JSON, and only its Payload is
        /// passed on. A null, empty or whitespace-only receipt sends nothing, and the callback is
        /// not invoked.
        /// </summary>
        public static void VerifyReceipt(string identifier, string receipt,
            Action<PurchaseResult> callback)
        {
            //We need to verify the payload with the received
            if (receipt != null)
                receipt = receipt.Trim();

            if (!string.IsNullOrEmpty(receipt))
            {
                PurchaseReceipt receiptObj =
                    JsonUtility.FromJson<PurchaseReceipt>(receipt);
                platform.VerifyPurchasePayload(identifier, receiptObj.Payload,
                    callback);
            }
        }

        /// <summary>
        /// These four UI calls do nothing before Initialize, whereas the calls above need platform
        /// to be set.
        /// </summary>
        public static void ShowMoreGames()
        {
            if (platform != null)
                platform.ShowMoreGames();
        }

        public static void Rate()
        {
            if (platform != null)
                platform.Rate();
        }

        public static void OpenGameURL()
        {
            if (platform != null)
                platform.OpenGameURL();
        }

        public static void ShowLeaderboard()
        {
            if (platform != null)
                platform.ShowLeaderboard();
        }

        public static void SubmitAchProgress(string achId, float normalizedProgress)
        {
            platform.SubmitAchProgress(achId, normalizedProgress);
        }

        #endregion
    }
}
