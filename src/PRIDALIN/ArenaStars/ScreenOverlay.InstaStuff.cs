/*
 * Binds the overlay's widgets by name, sets up its flash effects and its slide-in, slide-out
 * elements, and runs the overlay's small animations. Awake must run first: it binds every field,
 * registers one OverlayElement per OverlayElementType bit in totalElements and wires four buttons.
 * ShowElementBits then starts each element's slide to match a mask and returns a wait coroutine;
 * _transitionId makes sure only the newest wait clears inScreenTransition. Scrolling text, the
 * fade sprite, the currency count-up and the level bar each keep one running coroutine or value in
 * fields here, and a new call replaces or continues from it rather than stacking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// ScreenOverlay's bound half: the widgets InstaFinder binds by name, the overlay elements that
	/// slide in and out by OverlayElementType bit, and the HUD state the other half works on.
	/// </summary>
	public partial class ScreenOverlay
	{
		#region instafind
		/// <summary>
		/// Awake fills each of these fields from the dictionary under the key spelled exactly as
		/// the field's own name. Renaming a field therefore also means renaming its key string in
		/// Awake.
		/// </summary>
		[System.NonSerialized] public Transform ScreenOverlay_Transform;
		[System.NonSerialized] public UIPanel ScreenOverlay_UIPanel;
		[System.NonSerialized] public Transform TopRight_Transform;
		[System.NonSerialized] public Transform Center_Transform;
		[System.NonSerialized] public Transform Currencies_Transform;
		[System.NonSerialized] public Transform softCurConainer_Transform;
		[System.NonSerialized] public Transform softCurIcon_Transform;
		[System.NonSerialized] public TinyButton softCurIcon_TinyButton;
		[System.NonSerialized] public UILabel softCurVal_UILabel;
		[System.NonSerialized] public UIWidget hardCurContainer_UIWidget;
		[System.NonSerialized] public Transform hardCurIcon_Transform;
		[System.NonSerialized] public TinyButton hardCurIcon_TinyButton;
		[System.NonSerialized] public UILabel hardCurVal_UILabel;
		[System.NonSerialized] public Transform PlayerProfileTab_Transform;
		[System.NonSerialized] public TinyButton ProfileIcon_TinyButton;
		[System.NonSerialized] public UISprite ProfileIcon_UISprite;
		[System.NonSerialized] public UILabel profileName_UILabel;
		[System.NonSerialized] public UISprite levelFill_UISprite;
		[System.NonSerialized] public UILabel levelVal_UILabel;
		[System.NonSerialized] public Transform SettingsButton_Transform;
		[System.NonSerialized] public TinyButton SettingsButton_TinyButton;
		[System.NonSerialized] public Transform LeaderboardButton_Transform;
		[System.NonSerialized] public TinyButton LeaderboardButton_TinyButton;
		[System.NonSerialized] public Transform NewsButton_Transform;
		[System.NonSerialized] public TinyButton NewsButton_TinyButton;
		[System.NonSerialized] public Transform newsButtonNotif_Transform;
		[System.NonSerialized] public Transform backButton_Transform;
		[System.NonSerialized] public TinyButton backButton_TinyButton;
		[System.NonSerialized] public UILabel backButtonLabel_UILabel;
		[System.NonSerialized] public Transform ArenaContainer_Transform;
		[System.NonSerialized] public Transform ArenaLabel_Transform;
		[System.NonSerialized] public UILabel ArenaLabel_UILabel;
		[System.NonSerialized] public UILabel ArenaTierLabel_UILabel;
		[System.NonSerialized] public UISprite ArenaBarFill_UISprite;
		[System.NonSerialized] public UIWidget trophyCurConainer_UIWidget;
		[System.NonSerialized] public TinyButton trophyCurIcon_TinyButton;
		[System.NonSerialized] public UILabel trophyCurVal_UILabel;
		[System.NonSerialized] public Transform Bounties_Transform;
		[System.NonSerialized] public Transform BountyContainer_Transform;
		[System.NonSerialized] public Transform Bounty_Transform;
		[System.NonSerialized] public Transform BountyActiveContainer_Transform;
		[System.NonSerialized] public UISprite BountyActiveBarFill_UISprite;
		[System.NonSerialized] public UILabel BountyActiveCurVal_UILabel;
		[System.NonSerialized] public Transform bountyCurIcon_Transform;
		[System.NonSerialized] public TinyButton bountyCurIcon_TinyButton;
		[System.NonSerialized] public Transform BountyCollectContainer_Transform;
		[System.NonSerialized] public TinyButton BountyCollectContainer_TinyButton;
		[System.NonSerialized] public Transform BountyWaitContainer_Transform;
		[System.NonSerialized] public UILabel BountyWaitLabel_UILabel;
		[System.NonSerialized] public Transform BountySpinnerContainer_Transform;
		[System.NonSerialized] public Transform DebugButton_Transform;
		[System.NonSerialized] public TinyButton DebugButton_TinyButton;
		[System.NonSerialized] public Transform DebugSlideout_Transform;
		[System.NonSerialized] public TinyButton DebugSlideoutCloseButton_TinyButton;
		[System.NonSerialized] public UILabel DebugFPSVal_UILabel;
		[System.NonSerialized] public UILabel DebugPingVal_UILabel;
		[System.NonSerialized] public TinyButton resetAccountButton_TinyButton;
		[System.NonSerialized] public TinyButton UnityInter_TinyButton;
		[System.NonSerialized] public TinyButton UnityRV_TinyButton;
		[System.NonSerialized] public TinyButton AdMobInter_TinyButton;
		[System.NonSerialized] public TinyButton AdMobRV_TinyButton;
		[System.NonSerialized] public TinyButton ShowBanner_TinyButton;
		[System.NonSerialized] public TinyButton HideBanner_TinyButton;
		[System.NonSerialized] public TinyButton TestLocalNotifButton_TinyButton;
		[System.NonSerialized] public Transform LeftInfo_Transform;
		[System.NonSerialized] public Transform LeftPrincessInfo_Transform;
		[System.NonSerialized] public UISprite LeftPrincessSprite_UISprite;
		[System.NonSerialized] public UILabel LeftPrincessLabel_UILabel;
		[System.NonSerialized] public UISprite LeftPrincessHealthBg_UISprite;
		[System.NonSerialized] public UISprite LeftPrincessHealthBehindFill_UISprite;
		[System.NonSerialized] public UISprite LeftPrincessHealthFill_UISprite;
		[System.NonSerialized] public UISprite LeftPrincessHealthFrame_UISprite;
		[System.NonSerialized] public Transform LeftEngineInfo_Transform;
		[System.NonSerialized] public UILabel LeftEngineLabel_UILabel;
		[System.NonSerialized] public UISprite LeftEngineHealthBg_UISprite;
		[System.NonSerialized] public UISprite LeftEngineHealthBehindFill_UISprite;
		[System.NonSerialized] public UISprite LeftEngineHealthFill_UISprite;
		[System.NonSerialized] public UISprite LeftEngineHealthFrame_UISprite;
		[System.NonSerialized] public Transform LeftRankGrid_Transform;
		[System.NonSerialized] public UIGrid LeftRankGrid_UIGrid;
		[System.NonSerialized] public UILabel LeftRankLvVal_UILabel;
		[System.NonSerialized] public Transform RightInfo_Transform;
		[System.NonSerialized] public Transform RightPrincessInfo_Transform;
		[System.NonSerialized] public UISprite RightPrincessSprite_UISprite;
		[System.NonSerialized] public UILabel RightPrincessLabel_UILabel;
		[System.NonSerialized] public UISprite RightPrincessHealthBg_UISprite;
		[System.NonSerialized] public UISprite RightPrincessHealthBehindFill_UISprite;
		[System.NonSerialized] public UISprite RightPrincessHealthFill_UISprite;
		[System.NonSerialized] public UISprite RightPrincessHealthFrame_UISprite;
		[System.NonSerialized] public Transform RightEngineInfo_Transform;
		[System.NonSerialized] public UILabel RightEngineLabel_UILabel;
		[System.NonSerialized] public UISprite RightEngineHealthBg_UISprite;
		[System.NonSerialized] public UISprite RightEngineHealthBehindFill_UISprite;
		[System.NonSerialized] public UISprite RightEngineHealthFill_UISprite;
		[System.NonSerialized] public UISprite RightEngineHealthFrame_UISprite;
		[System.NonSerialized] public Transform RightRankGrid_Transform;
		[System.NonSerialized] public UIGrid RightRankGrid_UIGrid;
		[System.NonSerialized] public UILabel RightRankLvVal_UILabel;
		[System.NonSerialized] public Transform Timer_Transform;
		[System.NonSerialized] public UISprite TimerBacker_UISprite;
		[System.NonSerialized] public Transform TimerLabel_Transform;
		[System.NonSerialized] public UILabel TimerLabel_UILabel;
		[System.NonSerialized] public TinyLabel TimerLabel_TinyLabel;
		[System.NonSerialized] public Transform Overtime_Transform;
		[System.NonSerialized] public Transform KOContainers_Transform;
		[System.NonSerialized] public Transform LeftLifeContainer_Transform;
		[System.NonSerialized] public UIGrid LeftLifeContainer_UIGrid;
		[System.NonSerialized] public Transform RightLifeContainer_Transform;
		[System.NonSerialized] public UIGrid RightLifeContainer_UIGrid;
		[System.NonSerialized] public Transform Abilities_Transform;
		[System.NonSerialized] public UIGrid Abilities_UIGrid;
		[System.NonSerialized] public Transform TeamFighters_Transform;
		[System.NonSerialized] public UIGrid TeamFighters_UIGrid;
		[System.NonSerialized] public Transform NextTeamFighterContainer_Transform;
		[System.NonSerialized] public UISprite NextTeamFighterSprite_UISprite;
		[System.NonSerialized] public Transform NextTeamFighterLabel_Transform;
		[System.NonSerialized] public UISprite ManaBarBg_UISprite;
		[System.NonSerialized] public UISprite ManaBarBehindFill_UISprite;
		[System.NonSerialized] public UISprite ManaBarFill_UISprite;
		[System.NonSerialized] public UISprite ManaBarFrame_UISprite;
		[System.NonSerialized] public Transform ManaBarDivider_Transform;
		[System.NonSerialized] public TinyCmpDivider ManaBarDivider_TinyCmpDivider;
		[System.NonSerialized] public UISprite ManaIcon_UISprite;
		[System.NonSerialized] public Transform ManaLabel_Transform;
		[System.NonSerialized] public UILabel ManaLabel_UILabel;
		[System.NonSerialized] public TinyLabel ManaLabel_TinyLabel;
		[System.NonSerialized] public Transform PingVal_Transform;
		[System.NonSerialized] public UILabel PingVal_UILabel;
		[System.NonSerialized] public Transform LossVal_Transform;
		[System.NonSerialized] public UILabel LossVal_UILabel;
		[System.NonSerialized] public Transform ReconnectContainer_Transform;
		[System.NonSerialized] public UIWidget WirelessWarning_UIWidget;
		[System.NonSerialized] public BoxCollider2D WirelessWarning_BoxCollider2D;
		[System.NonSerialized] public UISprite DamageOverlay_UISprite;
		[System.NonSerialized] public UISprite FadeOverlay_UISprite;
		[System.NonSerialized] public Transform ScrollLabel_Transform;
		[System.NonSerialized] public UILabel ScrollLabel_UILabel;
		[System.NonSerialized] public TinyLabel ScrollLabel_TinyLabel;
		[System.NonSerialized] public Transform PurchasingClickShield_Transform;
		[System.NonSerialized] public UISprite PurchasingClickShield_UISprite;
		[System.NonSerialized] public Transform TutorialClickShield_Transform;
		[System.NonSerialized] public Transform TutorialContainer_Transform;
		[System.NonSerialized] public SkeletonAnimation TutorialPointer_SkeletonAnimation;
		[System.NonSerialized] public Transform TapButton_Transform;
		[System.NonSerialized] public UISprite TapButton_UISprite;
		[System.NonSerialized] public TinyButton TapButton_TinyButton;
		[System.NonSerialized] public Transform MaintenanceModeContainer_Transform;
		[System.NonSerialized] public TinyButton MaintenanceModeBg_TinyButton;
		[System.NonSerialized] public UILabel MaintenanceModeLabel_UILabel;
		[System.NonSerialized] public Transform NewVersionContainer_Transform;
		[System.NonSerialized] public TinyButton NewVersionBg_TinyButton;
		[System.NonSerialized] public UILabel NewVersionLabel_UILabel;
		#endregion

		/// <summary>
		/// Slide lengths in seconds. SlideCR takes the in speed when an element shows and the out
		/// speed when it hides.
		/// </summary>
		public const float GUI_TRANSITION_IN_SPEED = 0.25f;
		public const float GUI_TRANSITION_IN_SPEEDSLOW = 0.5f;
		public const float GUI_TRANSITION_OUT_SPEED = 0.2f;
		/// <summary>Seconds between elements that come in one after another.</summary>
		public const float GUI_ELEMENT_DELAY = 0.1f;
		public const float TRANS_OUT_TIME = 0.1f;

		/// <summary>
		/// Set in Awake. The static helpers, such as SetDamageOverlayAmount, check it for null and
		/// do nothing before it is set.
		/// </summary>
		public static ScreenOverlay instance;

		/// <summary>The elements asked for by the last ShowElementBits; the ones showing once it ends.</summary>
		public static OverlayElementType currentMask = OverlayElementType.None;

		/// <summary>Flash effects on the battle HUD: the HP bar frames, the timer, its star and the mana bar.</summary>
		public static TinySprite leftPrincessHpBar;
		public static TinySprite rightPrincessHpBar;
		public static TinySprite leftEngineHpBar;
		public static TinySprite rightEngineHpBar;
		public static TinySprite timeLabel;
		public static TinySprite timeStar;
		public static TinySprite manaBar;

		/// <summary>Seconds between two chunk flashes while the mana bar is full.</summary>
		public float maxManaFlashSpeed = 0.1f;
		/// <summary>Seconds the scrolling text takes to rise and fade out.</summary>
		public float scrollTextTime = 1.5f;
		/// <summary>How far the scrolling text rises, in the overlay's local units.</summary>
		public float scrollTextRise = 60f;
		/// <summary>Seconds the currency labels take to count up to a new balance.</summary>
		public float currencyCountTime = 0.5f;
		/// <summary>Seconds the level bar takes to fill one whole level.</summary>
		public float levelFillTime = 1f;
		/// <summary>Played where the screen is touched; nothing is played while it is unset.</summary>
		public ParticleEffectArgs tapEffect;

		/// <summary>True while any overlay element is sliding in or out.</summary>
		[NonSerialized] public bool inScreenTransition;
		/// <summary>While set, the currency labels keep their values until a count-up ends.</summary>
		[NonSerialized] public bool pauseCurrencyUpdates;
		/// <summary>The player level the level bar shows; it trails the real level while level-ups wait to be shown.</summary>
		[NonSerialized] public float currentLevel;
		[NonSerialized] public List<CmpManaChunk> manaChunks = new List<CmpManaChunk>();
		/// <summary>
		/// Starts as an empty array. Awake replaces it with the set built over the next team
		/// fighter sprite, and ChangeNextCard flashes every entry in it.
		/// </summary>
		[NonSerialized] public TinySprite[] nextTeamFighterIcons = new TinySprite[0];
		/// <summary>Smoothing velocities of the HP bars' behind fills, kept between frames by ScreenGame.</summary>
		[NonSerialized] public float leftHpBarDepletePrincessV;
		[NonSerialized] public float rightHpBarDepletePrincessV;
		[NonSerialized] public float leftEngineHpBarDepleteV;
		[NonSerialized] public float rightEngineHpBarDepleteV;

		/// <summary>
		/// Holds one entry per AddElement call in Awake, in that order. ShowElementBits and
		/// WaitForElementsCR walk this list, so a transform that is never added here never slides.
		/// </summary>
		List<OverlayElement> totalElements = new List<OverlayElement>();
		bool initializedHUDElements;
		bool canUpdateLevelFill;
		bool _tappedButton;
		bool inBountyJuiceTransition;
		bool _collectingBounty;
		PlayerDailyCrownData clonedData;
		CmpSpinner spinner;
		CmpSpinner _purchasingSpinner;
		CmpSpinner _bountySpinner;
		SlideOutBanner _maintenanceSlideout;
		SlideOutBanner _newVersionSlideout;
		FPS fps;
		long trophies;
		long softCurrency;
		long hardCurrency;
		/// <summary>
		/// The numbers the currency labels show now. CountUpCurrencyCR steps them, and a new
		/// count-up starts from them, so an interrupted count picks up from the number on screen.
		/// </summary>
		long lastSoftCurrency;
		long lastHardCurrency;
		bool inCurrencyCount;
		/// <summary>
		/// Handle of the running count-up. It is stopped before a new one starts, so only one
		/// coroutine ever writes the labels.
		/// </summary>
		Coroutine _currencyCountCR;
		/// <summary>
		/// The experience the level bar shows, in the same absolute units as PlayerManager.XP and
		/// experienceRequired. It climbs towards its target at the rate levelFillTime sets.
		/// </summary>
		float currentVisualXP;
		float curManaFlash;
		int curManaFlashIndex;
		float wirelessAlphaV;
		List<CmpLifeContainer> leftLifeContainers = new List<CmpLifeContainer>();
		List<CmpLifeContainer> rightLifeContainers = new List<CmpLifeContainer>();
		List<CmpRankChevron> leftRankChevrons = new List<CmpRankChevron>();
		List<CmpRankChevron> rightRankChevrons = new List<CmpRankChevron>();
		/// <summary>
		/// Run by the back button. Each ShowElementBitsAndBack replaces it, and it stays null until
		/// the first such call.
		/// </summary>
		Action _onBackClick;
		/// <summary>
		/// Bumped by every ShowElementBits call. Each wait coroutine keeps the value it started
		/// with, so only the newest wait may clear inScreenTransition.
		/// </summary>
		int _transitionId;
		/// <summary>
		/// The running scrolling text. ShowScrollingText stops it before starting another, so only
		/// one text shows at a time.
		/// </summary>
		Coroutine _scrollTextCR;
		/// <summary>
		/// The label's depth from the prefab, read in Awake. A call to ShowScrollingText without a
		/// depth goes back to it.
		/// </summary>
		int _scrollLabelDepth;

		public void Awake()
		{
			// Dic fills this one dictionary, and every Set below looks its field up in it by name.
			// Binding comes first because everything after it in Awake reads the bound fields.
			Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);
			InstaFinderUtils.Set(ref ScreenOverlay_Transform, "ScreenOverlay_Transform", d);
			InstaFinderUtils.Set(ref ScreenOverlay_UIPanel, "ScreenOverlay_UIPanel", d);
			InstaFinderUtils.Set(ref TopRight_Transform, "TopRight_Transform", d);
			InstaFinderUtils.Set(ref Center_Transform, "Center_Transform", d);
			InstaFinderUtils.Set(ref Currencies_Transform, "Currencies_Transform", d);
			InstaFinderUtils.Set(ref softCurConainer_Transform, "softCurConainer_Transform", d);
			InstaFinderUtils.Set(ref softCurIcon_Transform, "softCurIcon_Transform", d);
			InstaFinderUtils.Set(ref softCurIcon_TinyButton, "softCurIcon_TinyButton", d);
			InstaFinderUtils.Set(ref softCurVal_UILabel, "softCurVal_UILabel", d);
			InstaFinderUtils.Set(ref hardCurContainer_UIWidget, "hardCurContainer_UIWidget", d);
			InstaFinderUtils.Set(ref hardCurIcon_Transform, "hardCurIcon_Transform", d);
			InstaFinderUtils.Set(ref hardCurIcon_TinyButton, "hardCurIcon_TinyButton", d);
			InstaFinderUtils.Set(ref hardCurVal_UILabel, "hardCurVal_UILabel", d);
			InstaFinderUtils.Set(ref PlayerProfileTab_Transform, "PlayerProfileTab_Transform", d);
			InstaFinderUtils.Set(ref ProfileIcon_TinyButton, "ProfileIcon_TinyButton", d);
			InstaFinderUtils.Set(ref ProfileIcon_UISprite, "ProfileIcon_UISprite", d);
			InstaFinderUtils.Set(ref profileName_UILabel, "profileName_UILabel", d);
			InstaFinderUtils.Set(ref levelFill_UISprite, "levelFill_UISprite", d);
			InstaFinderUtils.Set(ref levelVal_UILabel, "levelVal_UILabel", d);
			InstaFinderUtils.Set(ref SettingsButton_Transform, "SettingsButton_Transform", d);
			InstaFinderUtils.Set(ref SettingsButton_TinyButton, "SettingsButton_TinyButton", d);
			InstaFinderUtils.Set(ref LeaderboardButton_Transform, "LeaderboardButton_Transform", d);
			InstaFinderUtils.Set(ref LeaderboardButton_TinyButton, "LeaderboardButton_TinyButton", d);
			InstaFinderUtils.Set(ref NewsButton_Transform, "NewsButton_Transform", d);
			InstaFinderUtils.Set(ref NewsButton_TinyButton, "NewsButton_TinyButton", d);
			InstaFinderUtils.Set(ref newsButtonNotif_Transform, "newsButtonNotif_Transform", d);
			InstaFinderUtils.Set(ref backButton_Transform, "backButton_Transform", d);
			InstaFinderUtils.Set(ref backButton_TinyButton, "backButton_TinyButton", d);
			InstaFinderUtils.Set(ref backButtonLabel_UILabel, "backButtonLabel_UILabel", d);
			InstaFinderUtils.Set(ref ArenaContainer_Transform, "ArenaContainer_Transform", d);
			InstaFinderUtils.Set(ref ArenaLabel_Transform, "ArenaLabel_Transform", d);
			InstaFinderUtils.Set(ref ArenaLabel_UILabel, "ArenaLabel_UILabel", d);
			InstaFinderUtils.Set(ref ArenaTierLabel_UILabel, "ArenaTierLabel_UILabel", d);
			InstaFinderUtils.Set(ref ArenaBarFill_UISprite, "ArenaBarFill_UISprite", d);
			InstaFinderUtils.Set(ref trophyCurConainer_UIWidget, "trophyCurConainer_UIWidget", d);
			InstaFinderUtils.Set(ref trophyCurIcon_TinyButton, "trophyCurIcon_TinyButton", d);
			InstaFinderUtils.Set(ref trophyCurVal_UILabel, "trophyCurVal_UILabel", d);
			InstaFinderUtils.Set(ref Bounties_Transform, "Bounties_Transform", d);
			InstaFinderUtils.Set(ref BountyContainer_Transform, "BountyContainer_Transform", d);
			InstaFinderUtils.Set(ref Bounty_Transform, "Bounty_Transform", d);
			InstaFinderUtils.Set(ref BountyActiveContainer_Transform, "BountyActiveContainer_Transform", d);
			InstaFinderUtils.Set(ref BountyActiveBarFill_UISprite, "BountyActiveBarFill_UISprite", d);
			InstaFinderUtils.Set(ref BountyActiveCurVal_UILabel, "BountyActiveCurVal_UILabel", d);
			InstaFinderUtils.Set(ref bountyCurIcon_Transform, "bountyCurIcon_Transform", d);
			InstaFinderUtils.Set(ref bountyCurIcon_TinyButton, "bountyCurIcon_TinyButton", d);
			InstaFinderUtils.Set(ref BountyCollectContainer_Transform, "BountyCollectContainer_Transform", d);
			InstaFinderUtils.Set(ref BountyCollectContainer_TinyButton, "BountyCollectContainer_TinyButton", d);
			InstaFinderUtils.Set(ref BountyWaitContainer_Transform, "BountyWaitContainer_Transform", d);
			InstaFinderUtils.Set(ref BountyWaitLabel_UILabel, "BountyWaitLabel_UILabel", d);
			InstaFinderUtils.Set(ref BountySpinnerContainer_Transform, "BountySpinnerContainer_Transform", d);
			InstaFinderUtils.Set(ref DebugButton_Transform, "DebugButton_Transform", d);
			InstaFinderUtils.Set(ref DebugButton_TinyButton, "DebugButton_TinyButton", d);
			InstaFinderUtils.Set(ref DebugSlideout_Transform, "DebugSlideout_Transform", d);
			InstaFinderUtils.Set(ref DebugSlideoutCloseButton_TinyButton, "DebugSlideoutCloseButton_TinyButton", d);
			InstaFinderUtils.Set(ref DebugFPSVal_UILabel, "DebugFPSVal_UILabel", d);
			InstaFinderUtils.Set(ref DebugPingVal_UILabel, "DebugPingVal_UILabel", d);
			InstaFinderUtils.Set(ref resetAccountButton_TinyButton, "resetAccountButton_TinyButton", d);
			InstaFinderUtils.Set(ref UnityInter_TinyButton, "UnityInter_TinyButton", d);
			InstaFinderUtils.Set(ref UnityRV_TinyButton, "UnityRV_TinyButton", d);
			InstaFinderUtils.Set(ref AdMobInter_TinyButton, "AdMobInter_TinyButton", d);
			InstaFinderUtils.Set(ref AdMobRV_TinyButton, "AdMobRV_TinyButton", d);
			InstaFinderUtils.Set(ref ShowBanner_TinyButton, "ShowBanner_TinyButton", d);
			InstaFinderUtils.Set(ref HideBanner_TinyButton, "HideBanner_TinyButton", d);
			InstaFinderUtils.Set(ref TestLocalNotifButton_TinyButton, "TestLocalNotifButton_TinyButton", d);
			InstaFinderUtils.Set(ref LeftInfo_Transform, "LeftInfo_Transform", d);
			InstaFinderUtils.Set(ref LeftPrincessInfo_Transform, "LeftPrincessInfo_Transform", d);
			InstaFinderUtils.Set(ref LeftPrincessSprite_UISprite, "LeftPrincessSprite_UISprite", d);
			InstaFinderUtils.Set(ref LeftPrincessLabel_UILabel, "LeftPrincessLabel_UILabel", d);
			InstaFinderUtils.Set(ref LeftPrincessHealthBg_UISprite, "LeftPrincessHealthBg_UISprite", d);
			InstaFinderUtils.Set(ref LeftPrincessHealthBehindFill_UISprite, "LeftPrincessHealthBehindFill_UISprite", d);
			InstaFinderUtils.Set(ref LeftPrincessHealthFill_UISprite, "LeftPrincessHealthFill_UISprite", d);
			InstaFinderUtils.Set(ref LeftPrincessHealthFrame_UISprite, "LeftPrincessHealthFrame_UISprite", d);
			InstaFinderUtils.Set(ref LeftEngineInfo_Transform, "LeftEngineInfo_Transform", d);
			InstaFinderUtils.Set(ref LeftEngineLabel_UILabel, "LeftEngineLabel_UILabel", d);
			InstaFinderUtils.Set(ref LeftEngineHealthBg_UISprite, "LeftEngineHealthBg_UISprite", d);
			InstaFinderUtils.Set(ref LeftEngineHealthBehindFill_UISprite, "LeftEngineHealthBehindFill_UISprite", d);
			InstaFinderUtils.Set(ref LeftEngineHealthFill_UISprite, "LeftEngineHealthFill_UISprite", d);
			InstaFinderUtils.Set(ref LeftEngineHealthFrame_UISprite, "LeftEngineHealthFrame_UISprite", d);
			InstaFinderUtils.Set(ref LeftRankGrid_Transform, "LeftRankGrid_Transform", d);
			InstaFinderUtils.Set(ref LeftRankGrid_UIGrid, "LeftRankGrid_UIGrid", d);
			InstaFinderUtils.Set(ref LeftRankLvVal_UILabel, "LeftRankLvVal_UILabel", d);
			InstaFinderUtils.Set(ref RightInfo_Transform, "RightInfo_Transform", d);
			InstaFinderUtils.Set(ref RightPrincessInfo_Transform, "RightPrincessInfo_Transform", d);
			InstaFinderUtils.Set(ref RightPrincessSprite_UISprite, "RightPrincessSprite_UISprite", d);
			InstaFinderUtils.Set(ref RightPrincessLabel_UILabel, "RightPrincessLabel_UILabel", d);
			InstaFinderUtils.Set(ref RightPrincessHealthBg_UISprite, "RightPrincessHealthBg_UISprite", d);
			InstaFinderUtils.Set(ref RightPrincessHealthBehindFill_UISprite, "RightPrincessHealthBehindFill_UISprite", d);
			InstaFinderUtils.Set(ref RightPrincessHealthFill_UISprite, "RightPrincessHealthFill_UISprite", d);
			InstaFinderUtils.Set(ref RightPrincessHealthFrame_UISprite, "RightPrincessHealthFrame_UISprite", d);
			InstaFinderUtils.Set(ref RightEngineInfo_Transform, "RightEngineInfo_Transform", d);
			InstaFinderUtils.Set(ref RightEngineLabel_UILabel, "RightEngineLabel_UILabel", d);
			InstaFinderUtils.Set(ref RightEngineHealthBg_UISprite, "RightEngineHealthBg_UISprite", d);
			InstaFinderUtils.Set(ref RightEngineHealthBehindFill_UISprite, "RightEngineHealthBehindFill_UISprite", d);
			InstaFinderUtils.Set(ref RightEngineHealthFill_UISprite, "RightEngineHealthFill_UISprite", d);
			InstaFinderUtils.Set(ref RightEngineHealthFrame_UISprite, "RightEngineHealthFrame_UISprite", d);
			InstaFinderUtils.Set(ref RightRankGrid_Transform, "RightRankGrid_Transform", d);
			InstaFinderUtils.Set(ref RightRankGrid_UIGrid, "RightRankGrid_UIGrid", d);
			InstaFinderUtils.Set(ref RightRankLvVal_UILabel, "RightRankLvVal_UILabel", d);
			InstaFinderUtils.Set(ref Timer_Transform, "Timer_Transform", d);
			InstaFinderUtils.Set(ref TimerBacker_UISprite, "TimerBacker_UISprite", d);
			InstaFinderUtils.Set(ref TimerLabel_Transform, "TimerLabel_Transform", d);
			InstaFinderUtils.Set(ref TimerLabel_UILabel, "TimerLabel_UILabel", d);
			InstaFinderUtils.Set(ref TimerLabel_TinyLabel, "TimerLabel_TinyLabel", d);
			InstaFinderUtils.Set(ref Overtime_Transform, "Overtime_Transform", d);
			InstaFinderUtils.Set(ref KOContainers_Transform, "KOContainers_Transform", d);
			InstaFinderUtils.Set(ref LeftLifeContainer_Transform, "LeftLifeContainer_Transform", d);
			InstaFinderUtils.Set(ref LeftLifeContainer_UIGrid, "LeftLifeContainer_UIGrid", d);
			InstaFinderUtils.Set(ref RightLifeContainer_Transform, "RightLifeContainer_Transform", d);
			InstaFinderUtils.Set(ref RightLifeContainer_UIGrid, "RightLifeContainer_UIGrid", d);
			InstaFinderUtils.Set(ref Abilities_Transform, "Abilities_Transform", d);
			InstaFinderUtils.Set(ref Abilities_UIGrid, "Abilities_UIGrid", d);
			InstaFinderUtils.Set(ref TeamFighters_Transform, "TeamFighters_Transform", d);
			InstaFinderUtils.Set(ref TeamFighters_UIGrid, "TeamFighters_UIGrid", d);
			InstaFinderUtils.Set(ref NextTeamFighterContainer_Transform, "NextTeamFighterContainer_Transform", d);
			InstaFinderUtils.Set(ref NextTeamFighterSprite_UISprite, "NextTeamFighterSprite_UISprite", d);
			InstaFinderUtils.Set(ref NextTeamFighterLabel_Transform, "NextTeamFighterLabel_Transform", d);
			InstaFinderUtils.Set(ref ManaBarBg_UISprite, "ManaBarBg_UISprite", d);
			InstaFinderUtils.Set(ref ManaBarBehindFill_UISprite, "ManaBarBehindFill_UISprite", d);
			InstaFinderUtils.Set(ref ManaBarFill_UISprite, "ManaBarFill_UISprite", d);
			InstaFinderUtils.Set(ref ManaBarFrame_UISprite, "ManaBarFrame_UISprite", d);
			InstaFinderUtils.Set(ref ManaBarDivider_Transform, "ManaBarDivider_Transform", d);
			InstaFinderUtils.Set(ref ManaBarDivider_TinyCmpDivider, "ManaBarDivider_TinyCmpDivider", d);
			InstaFinderUtils.Set(ref ManaIcon_UISprite, "ManaIcon_UISprite", d);
			InstaFinderUtils.Set(ref ManaLabel_Transform, "ManaLabel_Transform", d);
			InstaFinderUtils.Set(ref ManaLabel_UILabel, "ManaLabel_UILabel", d);
			InstaFinderUtils.Set(ref ManaLabel_TinyLabel, "ManaLabel_TinyLabel", d);
			InstaFinderUtils.Set(ref PingVal_Transform, "PingVal_Transform", d);
			InstaFinderUtils.Set(ref PingVal_UILabel, "PingVal_UILabel", d);
			InstaFinderUtils.Set(ref LossVal_Transform, "LossVal_Transform", d);
			InstaFinderUtils.Set(ref LossVal_UILabel, "LossVal_UILabel", d);
			InstaFinderUtils.Set(ref ReconnectContainer_Transform, "ReconnectContainer_Transform", d);
			InstaFinderUtils.Set(ref WirelessWarning_UIWidget, "WirelessWarning_UIWidget", d);
			InstaFinderUtils.Set(ref WirelessWarning_BoxCollider2D, "WirelessWarning_BoxCollider2D", d);
			InstaFinderUtils.Set(ref DamageOverlay_UISprite, "DamageOverlay_UISprite", d);
			InstaFinderUtils.Set(ref FadeOverlay_UISprite, "FadeOverlay_UISprite", d);
			InstaFinderUtils.Set(ref ScrollLabel_Transform, "ScrollLabel_Transform", d);
			InstaFinderUtils.Set(ref ScrollLabel_UILabel, "ScrollLabel_UILabel", d);
			InstaFinderUtils.Set(ref ScrollLabel_TinyLabel, "ScrollLabel_TinyLabel", d);
			InstaFinderUtils.Set(ref PurchasingClickShield_Transform, "PurchasingClickShield_Transform", d);
			InstaFinderUtils.Set(ref PurchasingClickShield_UISprite, "PurchasingClickShield_UISprite", d);
			InstaFinderUtils.Set(ref TutorialClickShield_Transform, "TutorialClickShield_Transform", d);
			InstaFinderUtils.Set(ref TutorialContainer_Transform, "TutorialContainer_Transform", d);
			InstaFinderUtils.Set(ref TutorialPointer_SkeletonAnimation, "TutorialPointer_SkeletonAnimation", d);
			InstaFinderUtils.Set(ref TapButton_Transform, "TapButton_Transform", d);
			InstaFinderUtils.Set(ref TapButton_UISprite, "TapButton_UISprite", d);
			InstaFinderUtils.Set(ref TapButton_TinyButton, "TapButton_TinyButton", d);
			InstaFinderUtils.Set(ref MaintenanceModeContainer_Transform, "MaintenanceModeContainer_Transform", d);
			InstaFinderUtils.Set(ref MaintenanceModeBg_TinyButton, "MaintenanceModeBg_TinyButton", d);
			InstaFinderUtils.Set(ref MaintenanceModeLabel_UILabel, "MaintenanceModeLabel_UILabel", d);
			InstaFinderUtils.Set(ref NewVersionContainer_Transform, "NewVersionContainer_Transform", d);
			InstaFinderUtils.Set(ref NewVersionBg_TinyButton, "NewVersionBg_TinyButton", d);
			InstaFinderUtils.Set(ref NewVersionLabel_UILabel, "NewVersionLabel_UILabel", d);
			instance = this;

			leftPrincessHpBar = Effect(LeftPrincessHealthFrame_UISprite);
			rightPrincessHpBar = Effect(RightPrincessHealthFrame_UISprite);
			leftEngineHpBar = Effect(LeftEngineHealthFrame_UISprite);
			rightEngineHpBar = Effect(RightEngineHealthFrame_UISprite);
			timeLabel = Effect(TimerLabel_UILabel);
			timeStar = Effect(TimerBacker_UISprite);
			manaBar = Effect(ManaBarFrame_UISprite);
			// This is the static Init, which takes an array and returns a TinySprite array. It is
			// not the per-widget instance Init that Effect calls.
			nextTeamFighterIcons = TinySprite.Init(new UIWidget[] { NextTeamFighterSprite_UISprite });

			// One element a bit, in the order of OverlayElementType; all start hidden.
			currentMask = OverlayElementType.None;
			// Clearing first means a repeated Awake cannot add each element twice. A doubled
			// element would have one transform driven by two slide coroutines.
			totalElements.Clear();
			// Each call ties one bit to one transform. ShowElementBits tests mask & type, so a
			// mask that combines bits, such as currencies | playerProfileTab, shows every element
			// it names.
			AddElement(OverlayElementType.currencies, Currencies_Transform);
			AddElement(OverlayElementType.playerProfileTab, PlayerProfileTab_Transform);
			AddElement(OverlayElementType.debugButton, DebugButton_Transform);
			AddElement(OverlayElementType.debugSlideout, DebugSlideout_Transform);
			AddElement(OverlayElementType.backButton, backButton_Transform);
			AddElement(OverlayElementType.leftInfo, LeftInfo_Transform);
			AddElement(OverlayElementType.rightInfo, RightInfo_Transform);
			AddElement(OverlayElementType.timer, Timer_Transform);
			AddElement(OverlayElementType.abilities, Abilities_Transform);
			AddElement(OverlayElementType.teamFighters, TeamFighters_Transform);
			AddElement(OverlayElementType.overtime, Overtime_Transform);
			AddElement(OverlayElementType.KOContainers, KOContainers_Transform);
			AddElement(OverlayElementType.arenaContainer, ArenaContainer_Transform);
			AddElement(OverlayElementType.bountiesContainer, Bounties_Transform);

			LeaderboardButton_TinyButton.clickCallback = ShowLeaderboard;
			TapButton_TinyButton.clickCallback = TappedArea;
			bountyCurIcon_TinyButton.clickCallback = ClickedBountyCrown;
			BountyCollectContainer_TinyButton.clickCallback = CollectBounty;

			// Each spinner is spawned under its container. The bounty spinner's container is
			// turned off a few lines below, so that spinner is seen only while the container is
			// on.
			_purchasingSpinner = CmpSpinner.Spawn(PurchasingClickShield_Transform);
			_bountySpinner = CmpSpinner.Spawn(BountySpinnerContainer_Transform);

			// Both full-screen sprites start clear. The fade sprite is also turned off, and
			// FadeOverlayCR turns it on again for each fade.
			DamageOverlay_UISprite.alpha = 0;
			FadeOverlay_UISprite.alpha = 0;
			FadeOverlay_UISprite.gameObject.SetActive(false);
			_scrollLabelDepth = ScrollLabel_UILabel.depth;
			// The tutorial, tap and reconnect layers all start off, so none of them blocks touches
			// until something turns it on.
			TutorialClickShield_Transform.SetActive(false);
			TutorialContainer_Transform.SetActive(false);
			TapButton_Transform.SetActive(false);
			BountySpinnerContainer_Transform.SetActive(false);
			ReconnectContainer_Transform.SetActive(false);

			InitializeSlideouts();
		}

		/// <summary>
		/// Wraps one widget in a TinySprite that can play flash effects. The results are kept in
		/// static fields, so they can be reached without going through the instance.
		/// </summary>
		static TinySprite Effect(UIWidget widget)
		{
			TinySprite sprite = new TinySprite();
			sprite.Init(widget);
			return sprite;
		}

		void AddElement(OverlayElementType type, Transform elementTransform)
		{
			// root is the overlay's own transform. UpdatePosition measures each element's height
			// against it to choose the edge the element hides beyond.
			totalElements.Add(new OverlayElement(type, elementTransform, transform));
		}

		/// <summary>
		/// Slides in the elements whose bit is in the mask and slides out the rest; an element
		/// already where it should be stays. The coroutine ends once every element has arrived.
		/// </summary>
		public Coroutine ShowElementBits(OverlayElementType mask)
		{
			// Set before any slide starts, so currentMask names the target state even while
			// elements are still moving.
			currentMask = mask;
			for (int i = 0; i < totalElements.Count; i++)
			{
				OverlayElement element = totalElements[i];
				// Example: with mask currencies | playerProfileTab, the currencies element gets
				// show true and the timer gets false. An element whose showing already equals show
				// is left alone, so its running slide or its resting place is kept.
				bool show = (mask & element.type) != 0;
				if (show != element.showing)
				{
					// Slide stops any slide already under way. An element reversed halfway
					// therefore turns back from the height it has reached.
					element.Slide(show);
				}
			}
			// The pre-increment gives this wait its own id before it starts. The coroutine is
			// returned so a caller can yield on it until every element has arrived.
			return GAME.RunCR(WaitForElementsCR(++_transitionId));
		}

		/// <summary>As ShowElementBits, with the back button showing backText and running onBackClick.</summary>
		public Coroutine ShowElementBitsAndBack(OverlayElementType overlayMask, string backText, Action onBackClick)
		{
			// The text and callback are set before the slide begins, so the button already shows
			// the new text as it comes in.
			backButtonLabel_UILabel.text = backText;
			_onBackClick = onBackClick;
			// The backButton bit is added here, so callers pass only the other elements they want.
			return ShowElementBits(overlayMask | OverlayElementType.backButton);
		}

		IEnumerator WaitForElementsCR(int transitionId)
		{
			// Set on every call, even when no element needs to move. In that case the flag clears
			// as soon as the wait finds nothing moving.
			inScreenTransition = true;
			// Waits on every element, not only the ones this call slid. An element still sliding
			// from an earlier call also keeps the flag up.
			yield return new WaitWhile(() => totalElements.Exists(x => x.moving));
			// A later call owns the flag from here on.
			if (transitionId == _transitionId)
			{
				// Example: calls 3 and 4 overlap. Call 3's wait ends while _transitionId is 4 and
				// leaves the flag alone; call 4's wait clears it.
				inScreenTransition = false;
			}
		}

		void OnBackButtonClick()
		{
			// Taps are ignored while overlay elements slide or a UI screen transition runs. This
			// keeps the back action from starting in the middle of a move.
			if (inScreenTransition || TinyUI.TransitionInProgress())
			{
				return;
			}
			_onBackClick.SafeInvoke();
		}

		/// <summary>Darkens the screen's edges as our princess nears death: 0 clear, 1 full.</summary>
		public static void SetDamageOverlayAmount(float amount)
		{
			if (instance != null)
			{
				// Amounts outside 0 to 1 are clamped, so 1.4 shows as 1 and -0.2 as 0.
				instance.DamageOverlay_UISprite.alpha = Mathf.Clamp01(amount);
			}
		}

		/// <summary>Fades a full-screen sprite of the colour from one alpha to another; it is put away when it ends clear.</summary>
		public IEnumerator FadeOverlayCR(Color color, float startAlpha, float endAlpha, float time)
		{
			// Nothing happens until the caller runs this enumerator as a coroutine. The sprite is
			// then turned on and set to its start before the first frame, so a fade from 1 covers
			// the screen at once.
			FadeOverlay_UISprite.gameObject.SetActive(true);
			FadeOverlay_UISprite.color = color;
			FadeOverlay_UISprite.alpha = startAlpha;
			yield return TinyCR.Fade((alpha) =>
			{
				FadeOverlay_UISprite.alpha = alpha;
			}, startAlpha, endAlpha, time);
			// Only a fade that ends at or below zero turns the sprite off. A fade that ends at 0.5
			// leaves it up at that alpha for a later fade to continue from.
			if (endAlpha <= 0)
			{
				FadeOverlay_UISprite.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Shows the text at the world position, rising and fading out; with follow, it keeps its
		/// place beside that transform as it moves. depth draws it above a given depth; null keeps
		/// the label's own. A new text replaces the one showing.
		/// </summary>
		public void ShowScrollingText(string text, Vector3 worldPos, eLabelColorType color, Transform follow = null, int? depth = null)
		{
			// Stopping the old coroutine skips its ending, and the new text takes over the same
			// label straight away.
			GAME.StopCR(ref _scrollTextCR);
			ScrollLabel_UILabel.text = text;
			ScrollLabel_TinyLabel.SetColor(color);
			// A null depth restores the stored prefab depth, so a raised depth from one call does
			// not carry into the next.
			ScrollLabel_UILabel.depth = depth.HasValue ? depth.Value : _scrollLabelDepth;
			_scrollTextCR = GAME.RunCR(ScrollTextCR(worldPos, follow));
		}

		IEnumerator ScrollTextCR(Vector3 worldPos, Transform follow)
		{
			// With follow set, the offset from that transform is fixed here, so the text keeps
			// this spacing while the transform moves. Without follow, worldPos is used as it is.
			Vector3 offset = follow != null ? worldPos - follow.position : Vector3.zero;
			float t = 0;
			while (t < scrollTextTime)
			{
				float p = Mathf.Clamp01(t / scrollTextTime);
				// The base position is set in world space every frame, so the text rises from a
				// fresh base and never drifts.
				ScrollLabel_Transform.position = follow != null ? follow.position + offset : worldPos;
				// The rise is added in local units, so scrollTextRise is measured in the overlay's
				// units. Example: with scrollTextTime 1.5 and scrollTextRise 60, at t 0.75 p is
				// 0.5 and the text sits 30 units above its point.
				ScrollLabel_Transform.localPosition += new Vector3(0, scrollTextRise * p, 0);
				// Opacity is 1 minus the transOut curve at the same progress, so the text fades in
				// step with its rise.
				ScrollLabel_UILabel.alpha = 1 - TinyUI.curves.transOut.Evaluate(p);
				// Unscaled time, so a slowed or paused game does not stall the text.
				t += Time.unscaledDeltaTime;
				yield return null;
			}
			// At the end the label is left empty and fully clear, and the handle is dropped, so a
			// later StopCR finds nothing to stop.
			ScrollLabel_UILabel.alpha = 0;
			ScrollLabel_UILabel.text = string.Empty;
			_scrollTextCR = null;
		}

		/// <summary>Opens the chest screen on the reward; it goes back to the main screen's tab, then runs onComplete.</summary>
		public void ShowRewards(RewardData reward, int chestDefId, eMainSelectionType mainScreenTab, Action onComplete = null)
		{
			// onComplete travels inside the content as completeCallback. This method returns as
			// soon as the chest screen has been asked to show.
			TinyUI.Show<ScreenChestUnlock>(true, true, new ScreenChestUnlockContent()
			{
				rewardData = reward,
				chestDefId = chestDefId,
				mainScreenTab = mainScreenTab,
				completeCallback = onComplete
			});
		}

		/// <summary>
		/// Counts the currency labels up from the values they show to the player's balances. Each
		/// call starts again from where the labels are; the labels follow the balances again once
		/// the count ends.
		/// </summary>
		public void CountUpCurrentCurrency()
		{
			// Both flags go up before the old count is stopped. The new count starts from
			// lastSoftCurrency and lastHardCurrency, the numbers on screen, not from the old
			// count's target.
			pauseCurrencyUpdates = true;
			inCurrencyCount = true;
			GAME.StopCR(ref _currencyCountCR);
			// Example: the labels show 100 and the balance is 250, so the count runs from 100 to
			// 250. A second call halfway through starts from whatever number the label had reached
			// by then.
			_currencyCountCR = GAME.RunCR(CountUpCurrencyCR(lastSoftCurrency, PlayerManager.SoftCurrency, lastHardCurrency, PlayerManager.HardCurrency));
		}

		IEnumerator CountUpCurrencyCR(long softFrom, long softTo, long hardFrom, long hardTo)
		{
			yield return TinyCR.FloatCounter((t) =>
			{
				// Worked in double and rounded, so large balances stay whole. Example: from 100 to
				// 250 at t 0.5 gives 100 + 75 = 175. A balance below the label counts down the
				// same way.
				lastSoftCurrency = softFrom + (long)Math.Round((softTo - softFrom) * (double)t);
				lastHardCurrency = hardFrom + (long)Math.Round((hardTo - hardFrom) * (double)t);
				softCurVal_UILabel.text = lastSoftCurrency.ToCommaString();
				hardCurVal_UILabel.text = lastHardCurrency.ToCommaString();
			}, 0, 1, currencyCountTime, TinyUI.curves.fastToSlow);
			// A stopped count never reaches this point, so NotCountingUpCurrency runs only after a
			// count finishes.
			_currencyCountCR = null;
			NotCountingUpCurrency();
		}

		/// <summary>
		/// Moves the level bar towards the player's experience. A level reached since the bar last
		/// caught up fills the bar to the top first, then the level-up popup shows it (on the main
		/// screen only) and the bar waits until the popup lets it go.
		/// </summary>
		void TickPlayerLevelBar(float dt)
		{
			// While paused, or before the definitions load, nothing here changes, not even the
			// level label.
			if (PopupLevelUp.pausePlayerXpBarTick || DefManager.globalGameDefs == null)
			{
				return;
			}
			uint level = PlayerManager.PlayerLevel;
			// The first tick with player data starts the bar where the player is.
			if (currentLevel <= 0 || currentLevel > level)
			{
				// A bar showing a higher level than the player has also snaps back to the real
				// level and experience here.
				currentLevel = level;
				currentVisualXP = PlayerManager.XP;
			}
			// The bar spans from this level's experienceRequired up to the next level's. With no
			// def for the current level, the floor is 0.
			PlayerLevelDef curDef = LevelDef((int)currentLevel);
			PlayerLevelDef nextDef = LevelDef((int)currentLevel + 1);
			float floor = curDef != null ? curDef.experienceRequired : 0;
			bool levelPending = currentLevel < level;
			if (nextDef == null)
			{
				// With no next level the bar stays full, and the visual experience simply follows
				// the real one.
				currentVisualXP = PlayerManager.XP;
				levelFill_UISprite.fillAmount = 1;
			}
			else
			{
				float ceiling = nextDef.experienceRequired;
				// While a level-up waits, the target is the top of the bar. Otherwise the target
				// is the real experience, capped at that top.
				float target = levelPending ? ceiling : Mathf.Min(PlayerManager.XP, ceiling);
				// Each step is sized so the whole span fills in levelFillTime seconds, whatever
				// its size. Example: floor 100, ceiling 300, levelFillTime 1 and dt 0.016 give a
				// step of 3.2. The Max keeps the bar moving when two levels need the same
				// experience.
				float step = Mathf.Max(1, ceiling - floor) * dt / levelFillTime;
				// The bar rises by at most one step a frame. When the target is below it, it snaps
				// down to the target at once.
				currentVisualXP = currentVisualXP < target ? Mathf.Min(currentVisualXP + step, target) : target;
				// Example: a visual experience of 200 between 100 and 300 gives a fill of 0.5. A
				// span of zero shows as full.
				levelFill_UISprite.fillAmount = ceiling > floor ? Mathf.Clamp01((currentVisualXP - floor) / (ceiling - floor)) : 1;
			}
			// The label shows currentLevel, which can trail the real level until the bar catches
			// up.
			levelVal_UILabel.text = ((int)currentLevel).ToString();

			// A level-up is taken only when the bar is at its top and the app is on the main
			// screen; anywhere else the bar holds full. Levels are taken one at a time: at level 3
			// with the player at 5, the bar fills, the popup for 4 shows, and once released the
			// bar fills again for 5.
			if (levelPending && (nextDef == null || currentVisualXP >= nextDef.experienceRequired) && ArenaStars.State == ApplicationState.MainScreen)
			{
				currentLevel += 1;
				// The bar is paused before the popup is queued, so no second level is taken while
				// the popup is waiting or open.
				PopupLevelUp.pausePlayerXpBarTick = true;
				// maxLevel is true when no def exists for the level after the new one.
				TinyUI.Queue<PopupLevelUp>(true, new PlayerLevelUpContent()
				{
					lastLevelDef = LevelDef((int)currentLevel),
					newLevel = (int)currentLevel,
					maxLevel = LevelDef((int)currentLevel + 1) == null
				});
			}
		}

		static PlayerLevelDef LevelDef(int level)
		{
			// Searches by each def's level field, not by array index, so the defs may be stored in
			// any order. It returns null for a level that has no def.
			PlayerLevelDef[] defs = DefManager.globalGameDefs.playerLevelDefs;
			for (int i = 0; i < defs.Length; i++)
			{
				if (defs[i].level == level)
				{
					return defs[i];
				}
			}
			return null;
		}

		/// <summary>Plays the tap effect where the screen is touched.</summary>
		void CheckForTapEffects()
		{
			// Acts only on the frame the primary button goes down. It does nothing when no effect
			// is set or there is no UI camera.
			if (tapEffect == null || TinyUI.camera == null || !Input.GetMouseButtonDown(0))
			{
				return;
			}
			// The screen point is turned into the UI camera's world space, so the effect appears
			// under the touch.
			CmpParticleEffect.Spawn(tapEffect, TinyUI.camera.ScreenToWorldPoint(Input.mousePosition));
		}

		/// <summary>Shows the card that comes into the team fighter buttons next.</summary>
		public void SetNextCardIcon(int cardDefId)
		{
			CardDef cardDef = TinyDefinition.LookupDefinition<CardDef>(cardDefId);
			// An id with no CardDef gives an empty sprite name.
			NextTeamFighterSprite_UISprite.spriteName = cardDef != null ? cardDef.IconName : string.Empty;
		}

		/// <summary>As SetNextCardIcon, with a flash and a pop to show the change.</summary>
		public void ChangeNextCard(int cardDefId)
		{
			SetNextCardIcon(cardDefId);
			nextTeamFighterIcons.RunFuncOnAll(x => x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight));
			TinyCR.Pop(NextTeamFighterContainer_Transform, 0.1f, 0.1f);
		}

		/// <summary>
		/// One part of the overlay, shown for one OverlayElementType bit. Shown, it sits at the height
		/// the prefab gave it; hidden, it waits one screen height beyond the top or bottom edge,
		/// whichever half of the overlay it is in, and is put away.
		/// </summary>
		public class OverlayElement
		{
			public OverlayElementType type;
			public Transform transform;
			/// <summary>The overlay's own transform, which says which half the element is in.</summary>
			public Transform root;
			/// <summary>
			/// Read by UpdatePosition; hiddenY is shownY shifted by one screen height. Both stay 0
			/// until UpdatePosition runs, so it has to run before any slide or InstantHide.
			/// </summary>
			public float shownY;
			public float hiddenY;
			/// <summary>
			/// showing is the target state and changes when a slide starts, not when it ends.
			/// moving stays true until the slide has finished.
			/// </summary>
			public bool showing;
			public bool moving;
			Coroutine _slide;

			public OverlayElement(OverlayElementType type, Transform transform, Transform root)
			{
				this.type = type;
				this.transform = transform;
				this.root = root;
			}

			/// <summary>
			/// Each element takes its shown height from where it is now. This must run while the
			/// elements sit at their shown places; run from a hidden place, it would record that
			/// place as shown.
			/// </summary>
			public static void UpdateAllPositions(List<OverlayElement> elements)
			{
				for (int i = 0; i < elements.Count; i++)
				{
					elements[i].UpdatePosition();
				}
			}

			public static void InstantHideAll(List<OverlayElement> elements)
			{
				for (int i = 0; i < elements.Count; i++)
				{
					elements[i].InstantHide();
				}
			}

			public void UpdatePosition()
			{
				shownY = transform.localPosition.y;
				// The element's height in the overlay's space chooses the edge: at or above the
				// origin it hides upward, below it hides downward. Example: an element placed
				// directly in the overlay at y 300 on a screen 1080 tall hides at 1380, and one at
				// -200 hides at -1280.
				float heightInOverlay = root != null ? root.InverseTransformPoint(transform.position).y : shownY;
				hiddenY = shownY + (heightInOverlay >= 0 ? 1 : -1) * TinyUI.cachedSize.y;
			}

			public void InstantHide()
			{
				// Stopping the slide first means no coroutine moves the element afterwards. Both
				// flags end false, so the next ShowElementBits that includes its bit slides it in.
				GAME.StopCR(ref _slide);
				moving = false;
				showing = false;
				transform.SetLocalY(hiddenY);
				transform.gameObject.SetActive(false);
			}

			public void Slide(bool show)
			{
				GAME.StopCR(ref _slide);
				// showing changes at once, so a repeat ShowElementBits with the same mask leaves
				// this slide running instead of starting it again.
				showing = show;
				moving = true;
				if (show)
				{
					// Turned on before it slides in so it is seen moving. A sliding-out element is
					// turned off only when its slide ends.
					transform.gameObject.SetActive(true);
				}
				_slide = GAME.RunCR(SlideCR(show));
			}

			IEnumerator SlideCR(bool show)
			{
				// Starts from the current height, so a slide that reverses partway moves smoothly
				// from where the element is.
				float from = transform.localPosition.y;
				float to = show ? shownY : hiddenY;
				float time = show ? GUI_TRANSITION_IN_SPEED : GUI_TRANSITION_OUT_SPEED;
				AnimationCurve curve = show ? TinyUI.curves.transIn : TinyUI.curves.transOut;
				// Unscaled time, so the overlay moves at its own pace through slow motion.
				float t = 0;
				while (t < time)
				{
					t += Time.unscaledDeltaTime;
					// LerpUnclamped lets a curve that goes past 1 carry the element beyond its
					// place and back again.
					transform.SetLocalY(Mathf.LerpUnclamped(from, to, curve.Evaluate(Mathf.Clamp01(t / time))));
					yield return null;
				}
				// Set exactly to the end, so the element rests on its place even if the curve does
				// not end at 1.
				transform.SetLocalY(to);
				if (!show)
				{
					transform.gameObject.SetActive(false);
				}
				// moving is cleared last, after the element is put away. This way
				// WaitForElementsCR ends only once the element is fully at rest.
				moving = false;
				_slide = null;
			}
		}
	}
}
