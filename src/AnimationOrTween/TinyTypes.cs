using System;
using UnityEngine;
/// <summary>
/// Mainly used for editor
/// </summary>
public enum eTinyBuildTarget
{
    Android,
    iOS,
    Windows64,
    Windows32,
    Linux,
    Mac
}
/// <summary>
/// count is the number of bundle types and must stay last.
/// </summary>
[Serializable]
public enum eAssetBundleType
{
    music = 0,
    soundfx = 1,
    voicecallouts = 2,
    fx = 3,
    count = 4
}

public enum eAssetState
{
    Unloaded = 0,
    Loading = 1,
    Loaded = 2
}

public enum eTinyDataMessageSeverity
{
    Info,
    Warning,
    Error
}
public enum eUIGridType { Lines = 0, Pixels }

//PRESETS
#region Conditions
public enum eConditionAppending
{
    AND = 0, OR
}
/// <summary>
/// Values are explicit, so keep each number when adding entries.
/// </summary>
public enum eConditionComparison
{
    Equalto = 0, LessThan = 1, LessThanOrEqualTo = 2, GreaterThanOrEqualTo = 3, GreaterThan = 4, NotEqualTo = 5
}
#endregion

#region UI
/// <summary>
/// Values are powers of two so they can be combined with bitwise OR.
/// </summary>
public enum eDisplay
{
    None = 0,
    Bitmask = 1,
    MultiLine = 2,
    EnumList = 4,
    ResPath = 8
}
/// <summary>
/// None is -1, so valid positions run 0 to 8 and COUNT is 9.
/// </summary>
public enum eUIPosition
{
    None = -1
    , BottomRight = 0
    , BottomLeft = 1
    , BottomCenter = 2
    , TopRight = 3
    , TopLeft = 4
    , TopCenter = 5
    , MidLeft = 6
    , MidRight = 7
    , Center = 8
    , COUNT
}
#endregion

#region Analytics
/// <summary>
/// Store platform the game runs on
/// </summary>
public enum eTinyPlatform
{
    /// <summary>
    /// Count is the number of platforms, 5, and must stay last.
    /// </summary>
    Steam = 0

    , MAS

    , Google
    , IOS
    , Xiaomi

    , Count
}
#endregion

//Animation Or Tween
namespace AnimationOrTween
{
    /// <summary>
    /// The sign gives the playback direction.
    /// </summary>
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1, }
    public enum EnableCondition { DoNothing = 0, EnableThenPlay = 1, IgnoreDisabledState = 2, }
    public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1, }
}

//AdMob
namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown = 0,
        Male,
        Female
    }

    /// <summary>
    /// Native ad's ads type.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Custom template ad.
        /// </summary>
        CustomTemplate
    }
}

//Google Play Game
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public enum Gravity
    {
        /// <summary>
        /// Values are handed to the platform as they are, so keep each number.
        /// </summary>
        TOP = 48,
        /**
         * Constant for the bottom of the Google Play services banner.
         * Corresponds to Gravity.BOTTOM {@link android.view.Gravity#BOTTOM}.
         */
        BOTTOM = 80,
        /**
         * Constant for the left of the Google Play services banner.
         * Corresponds to Gravity.LEFT {@link android.view.Gravity#LEFT}.
         */
        LEFT = 3,
        /**
         * Constant for the right of the Google Play services banner.
         * Correspnds to Gravity.RIGHT {@link android.view.Gravity#RIGHT}
         */
        RIGHT = 5,
        /**
         * Constant for the center of the screen, horizontally.  Corresponds to
         * Gravity.CENTER_HORIZONTAL {@link android.view.Gravity#CENTER_HORIZONTAL}.
         */
        CENTER_HORIZONTAL = 1,
    }
}
