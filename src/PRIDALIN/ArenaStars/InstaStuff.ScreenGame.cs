/*
 * Runs the in-match game screen. It looks up its own labels and Spine animations, then each Tick
 * keeps the shared ScreenOverlay HUD in step with the running Game: the timer, the engine and
 * princess health bars, the mana bar, the team fighter and ability buttons, and the ping readout.
 * Init resets the overlay and rebuilds the buttons. OnGameReady then plays the intro, and only
 * after the health bars finish filling does Tick begin writing live health fills and mana, gated
 * by inHpFillEffect. When the local engine dies, Tick runs a timed tint, drain and spark sequence
 * held in the engine-death fields. Left and right placement follows the local preferLeftSide
 * setting, which puts the local player on the left when set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;

namespace PRIDALIN.ArenaStars {
	
	public class ScreenGame : UIBase {

		#region Instaloader Fields

		/// <summary>
		/// Component references that Awake fills by looking up these exact key strings. They are
		/// NonSerialized, so Unity keeps no inspector value for them.
		/// </summary>
		[NonSerialized]
		public MeshFilter SpineAnim_MeshFilter;
		[NonSerialized]
		public MeshFilter StarBurstSpineAnim_MeshFilter;
		[NonSerialized]
		public MeshRenderer SpineAnim_MeshRenderer;
		[NonSerialized]
		public MeshRenderer StarBurstSpineAnim_MeshRenderer;
		[NonSerialized]
		public ScreenGame ScreenGame_ScreenGame;
		[NonSerialized]
		public SkeletonAnimation SpineAnim_SkeletonAnimation;
		[NonSerialized]
		public SkeletonAnimation StarBurstSpineAnim_SkeletonAnimation;
		[NonSerialized]
		public TinyLabel StateLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel DebugLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel StatusLabel_TinyLabel;
		[NonSerialized]
		public TinyLabel WaitingLabel_TinyLabel;
		[NonSerialized]
		public Transform ScreenGame_Transform;
		[NonSerialized]
		public Transform StateLabel_Transform;
		[NonSerialized]
		public Transform DebugLabel_Transform;
		[NonSerialized]
		public Transform SpineAnim_Transform;
		[NonSerialized]
		public Transform StarBurstSpineAnim_Transform;
		[NonSerialized]
		public Transform StatusLabel_Transform;
		[NonSerialized]
		public Transform WaitingContainer_Transform;
		[NonSerialized]
		public Transform WaitingSpinnerContainer_Transform;
		[NonSerialized]
		public Transform WaitingLabel_Transform;
		[NonSerialized]
		public UILabel StateLabel_UILabel;
		[NonSerialized]
		public UILabel DebugLabel_UILabel;
		[NonSerialized]
		public UILabel StatusLabel_UILabel;
		[NonSerialized]
		public UILabel WaitingLabel_UILabel;
		[NonSerialized]
		public UIPanel ScreenGame_UIPanel;

		/// <summary>
		/// Static handle set in Awake. The static helpers, such as ShakeEngineHPBar, read content
		/// through it, so they work only after a ScreenGame has woken.
		/// </summary>
		public static ScreenGame instance;

		#endregion

		#region Non Instaloader Fields and Properties

		/// <summary>
		/// Whole seconds shown on the timer in the previous Tick. It is compared with the new value
		/// to detect warning-threshold crossings and per-second drops, and it is reset to 0 at the
		/// end of the intro.
		/// </summary>
		private int lastGameTime;
		public ScreenGameContent content;
		private CmpSpinner _waitingSpinner;
		private List<CmpTeamFighterButton> _teamFighterButtons = new List<CmpTeamFighterButton>();
		private List<CmpAbilityButton> _abilityButtons = new List<CmpAbilityButton>();
		public List<CmpAbilityButton> AbilityButtons { get { return _abilityButtons; } }

		/// <summary>
		/// Seconds the intro spends counting the timer label up from 0 to the match length.
		/// </summary>
		public float timerStartCountTime = 0.5f;
		/// <summary>
		/// hpBarFillTime is the duration of the intro health-bar fill from 0 to 1, and
		/// hpBarFillWait is the delay passed alongside it to the counter.
		/// </summary>
		public float hpBarFillTime = 0.75f;
		public float hpBarFillWait = 0.5f;

		/// <summary>
		/// Percentage (0–100) of local princess health below which the damage overlay begins to
		/// show; Tick divides it by 100.
		/// </summary>
		public float damageOverlayStartPercent = 10;

		/// <summary>
		/// True from Init until the intro health fill completes. While it is set, Tick skips
		/// engine, mana and princess fill updates so the intro animation is not overwritten.
		/// </summary>
		[NonSerialized]
		public bool inHpFillEffect;

		/// <summary>
		/// Countdown reset to 1 when the local engine dies and reduced by dt every Tick. The mana
		/// explosion, drain and broken visuals wait until it reaches 0 or below.
		/// </summary>
		public float handlingEngineDeathWait = 1;

		/// <summary>
		/// Mana value from the previous Tick, floored. UpdateManaSection compares it with the new
		/// floored value to detect a gain.
		/// </summary>
		[NonSerialized]
		public float lastMana;

		public float currentMana;
		public float maxMana;

		/// <summary>
		/// Smoothing state carried between ticks by ref. manaDepleteV feeds the mana behind-fill
		/// match, manaValDepleteV feeds the post-death drain of currentMana, and manaFillV is not
		/// read in this class.
		/// </summary>
		public float manaDepleteV;
		public float manaValDepleteV;
		public float manaFillV;


		public ShakeParams onLowTimeShake;
		public TinySprite.HighlightArgs onLowTimeHighlight;
		public TinySprite.HighlightArgs onLowTimeStarHighlight;

		/// <summary>
		/// Engine-death sequence state. handlingEngineDeath starts it, engineDeathHandleTime drives
		/// the tint blend, finishedHandlingEngineDeath enables the pulse, engineDeathAccumTime
		/// times the pulse, and engineDeathSparkTime counts down to the next spark.
		/// </summary>
		public bool handlingEngineDeath;
		public bool spawnedInManaExplosion;
		public bool finishedHandlingEngineDeath;
		public float engineDeathHandleTime;
		public float engineDeathAccumTime;
		public float engineDeathSparkTime;
		public bool shownIncreasedManaEffect;
		public bool shownOvertimeEffect;

		/// <summary>
		/// Recomputed every Tick: it is cleared first and set only while the engine loop runs after
		/// the intro fill.
		/// </summary>
		public bool ourEngineDied;

		#endregion

		#region Instaloader Methods

		/// <summary>
		/// Fills every reference field from a component map gathered from this object, then spawns
		/// the waiting spinner. The spinner needs WaitingSpinnerContainer_Transform and
		/// WaitingLabel_UILabel, so it must come after the lookups.
		/// </summary>
		public void Awake() {
			Dictionary<string, Component> components;
			InstaFinderUtils.Dic(gameObject, out components);
			InstaFinderUtils.Set(ref SpineAnim_MeshFilter, "SpineAnim_MeshFilter", components);
			InstaFinderUtils.Set(ref StarBurstSpineAnim_MeshFilter, "StarBurstSpineAnim_MeshFilter", components);
			InstaFinderUtils.Set(ref SpineAnim_MeshRenderer, "SpineAnim_MeshRenderer", components);
			InstaFinderUtils.Set(ref StarBurstSpineAnim_MeshRenderer, "StarBurstSpineAnim_MeshRenderer", components);
			InstaFinderUtils.Set(ref ScreenGame_ScreenGame, "ScreenGame_ScreenGame", components);
			InstaFinderUtils.Set(ref SpineAnim_SkeletonAnimation, "SpineAnim_SkeletonAnimation", components);
			InstaFinderUtils.Set(ref StarBurstSpineAnim_SkeletonAnimation, "StarBurstSpineAnim_SkeletonAnimation", components);
			InstaFinderUtils.Set(ref StateLabel_TinyLabel, "StateLabel_TinyLabel", components);
			InstaFinderUtils.Set(ref DebugLabel_TinyLabel, "DebugLabel_TinyLabel", components);
			InstaFinderUtils.Set(ref StatusLabel_TinyLabel, "StatusLabel_TinyLabel", components);
			InstaFinderUtils.Set(ref WaitingLabel_TinyLabel, "WaitingLabel_TinyLabel", components);
			InstaFinderUtils.Set(ref ScreenGame_Transform, "ScreenGame_Transform", components);
			InstaFinderUtils.Set(ref StateLabel_Transform, "StateLabel_Transform", components);
			InstaFinderUtils.Set(ref DebugLabel_Transform, "DebugLabel_Transform", components);
			InstaFinderUtils.Set(ref SpineAnim_Transform, "SpineAnim_Transform", components);
			InstaFinderUtils.Set(ref StarBurstSpineAnim_Transform, "StarBurstSpineAnim_Transform", components);
			InstaFinderUtils.Set(ref StatusLabel_Transform, "StatusLabel_Transform", components);
			InstaFinderUtils.Set(ref WaitingContainer_Transform, "WaitingContainer_Transform", components);
			InstaFinderUtils.Set(ref WaitingSpinnerContainer_Transform, "WaitingSpinnerContainer_Transform", components);
			InstaFinderUtils.Set(ref WaitingLabel_Transform, "WaitingLabel_Transform", components);
			InstaFinderUtils.Set(ref StateLabel_UILabel, "StateLabel_UILabel", components);
			InstaFinderUtils.Set(ref DebugLabel_UILabel, "DebugLabel_UILabel", components);
			InstaFinderUtils.Set(ref StatusLabel_UILabel, "StatusLabel_UILabel", components);
			InstaFinderUtils.Set(ref WaitingLabel_UILabel, "WaitingLabel_UILabel", components);
			InstaFinderUtils.Set(ref ScreenGame_UIPanel, "ScreenGame_UIPanel", components);

			//spinner sits just behind the waiting label
			_waitingSpinner = CmpSpinner.Spawn(WaitingSpinnerContainer_Transform);
			// One depth below the waiting label keeps the label drawn on top of the spinner.
			_waitingSpinner.SetDepth(WaitingLabel_UILabel.depth - 1);
			instance = this;
		}

		public override void SetContent(object content = null) {
			base.SetContent(content);
			// Stays null if the content is not a ScreenGameContent. Init and Tick read
			// content.game, so they need a proper content object first.
			this.content = content as ScreenGameContent;
		}

		#endregion

		#region Non Instaloader Methods

		public void OnGameReady() {
			StartCoroutine(GameReadyCR());
		}

		/// <summary>
		/// Starts every engine's intro at once, then waits until all of them report
		/// finishedIntroAnimation. With an empty list the condition is met at once and no wait
		/// happens.
		/// </summary>
		public static IEnumerator MoveEnginesInCR(List<EngineAvatar> engines) {

			//spawn engines
			for (int i = 0; i < engines.Count; i++) {
				EngineAvatar engine = engines[i];
				MonoBehaviorUtility.StartCR(engine.PlayEngineIntroSequenceCR());
			}

			//wait for engines
			yield return new WaitWhile(() => {
				bool ret = true;
				for (int i = 0; i < engines.Count; i++) {
					EngineAvatar engine = engines[i];
					ret = ret && engine.finishedIntroAnimation;
				}
				return !ret;
			});
		}
		/// <summary>
		/// Same pattern as MoveEnginesInCR: start all princess intros in parallel, then wait until
		/// every donePrincessIntro is set.
		/// </summary>
		public static IEnumerator SpawnPrincesesCR(List<UnitAvatar> princesses) {
			for (int i = 0; i < princesses.Count; i++) {
				UnitAvatar princess = princesses[i];
				MonoBehaviorUtility.StartCR(princess.PlayPrincessIntroSequenceCR());
			}

			yield return new WaitWhile(() => {
				bool ret = true;
				for (int i = 0; i < princesses.Count; i++) {
					UnitAvatar princess = princesses[i];
					ret = ret && princess.donePrincessIntro;
				}
				return !ret;
			});

		}
		/// <summary>
		/// Intro sequence, in order. It hides the spinner, fades the waiting label, plays the
		/// engine intros and then the princess intros, shows the overlay with zeroed bars, fills
		/// the bars and counts the timer up in parallel, and finally shows the Ready banner and
		/// Fight star. Tick relies on the fill's completion callback to clear inHpFillEffect.
		/// </summary>
		private IEnumerator GameReadyCR() {
			lastMana = 0;
			WaitingSpinnerContainer_Transform.SetActive(false);
			yield return TinyCR.Fade(FadeWaitingLabel, 1, 0, 0.5f);
			yield return MoveEnginesInCR(Game.instance.engines);

			List<UnitAvatar> princesses = new List<UnitAvatar>();
			princesses.Add(Game.currentPrincessAvatar);
			princesses.Add(Game.opponentPrincessAvatar);

			yield return SpawnPrincesesCR(princesses);

			// The overlay elements are enabled only after both intros have finished, and all eight
			// health fills are zeroed so the fill effect below starts from empty.
			ScreenOverlay.instance.NextTeamFighterContainer_Transform.SetActive(true);
			GAME.ShowOverlayBits(OverlayElementType.leftInfo | OverlayElementType.rightInfo | OverlayElementType.timer | OverlayElementType.abilities | OverlayElementType.teamFighters | OverlayElementType.KOContainers);
			ScreenOverlay.instance.LeftEngineLabel_UILabel.text = string.Empty;
			ScreenOverlay.instance.RightEngineLabel_UILabel.text = string.Empty;
			ScreenOverlay.instance.ManaBarFill_UISprite.fillAmount = 0;
			ScreenOverlay.instance.ManaBarBehindFill_UISprite.fillAmount = 0;

			ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite.fillAmount = 0;
			ScreenOverlay.instance.LeftPrincessHealthFill_UISprite.fillAmount = 0;
			ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite.fillAmount = 0;
			ScreenOverlay.instance.LeftEngineHealthFill_UISprite.fillAmount = 0;
			ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite.fillAmount = 0;
			ScreenOverlay.instance.RightPrincessHealthFill_UISprite.fillAmount = 0;
			ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite.fillAmount = 0;
			ScreenOverlay.instance.RightEngineHealthFill_UISprite.fillAmount = 0;

			// Animates every health bar from 0 to 1 through SetHPBars. When the count ends, the
			// callback clears inHpFillEffect, which hands the bars over to live health values in
			// Tick, and then highlights and pops all four bars.
			GAME.RunCR(TinyCR.FloatCounter(fillAmount => {
				SetHPBars(fillAmount);
			},
			0, 1, hpBarFillTime, TinyUI.curves.reallyFastToSlow, hpBarFillWait, () => {
				inHpFillEffect = false;
				ScreenOverlay.leftEngineHpBar.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);
				ScreenOverlay.rightEngineHpBar.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);
				TinyCR.Pop(ScreenOverlay.leftEngineHpBar.widget.transform, 0.1f, 0.1f);
				TinyCR.Pop(ScreenOverlay.rightEngineHpBar.widget.transform, 0.1f, 0.1f);

				ScreenOverlay.leftPrincessHpBar.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);
				ScreenOverlay.rightPrincessHpBar.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);
				TinyCR.Pop(ScreenOverlay.leftPrincessHpBar.widget.transform, 0.1f, 0.1f);
				TinyCR.Pop(ScreenOverlay.rightPrincessHpBar.widget.transform, 0.1f, 0.1f);
			}, false));

			// Counts the timer label up from 0 to the match length (cast to int) over
			// timerStartCountTime. It is not awaited, so it runs alongside the health fill.
			GAME.RunCR(TinyCR.IntCounter(curVal => {
				ScreenOverlay.instance.TimerLabel_UILabel.text = curVal.ToString();
			}, 0, (int)DefManager.battleDefsFile.matchLength, timerStartCountTime, TinyUI.curves.transIn));

			ScreenGame.RefreshTeamInfoSections(content.game);

			yield return new WaitForSeconds(0.5f);

			Game.PlaySound(eSoundFXType.UI_Ready);
			yield return ShowBannerCR(TinyLoc.GetText("ui_screen_game_ready"));
			Game.PlaySound(eSoundFXType.UI_Fight);
			yield return ShowStarCR(TinyLoc.GetText(TinyLoc.GetText("ui_screen_game_fight")));
			// Resets the remembered timer value once the intro is done, so Tick's warning checks
			// start fresh.
			lastGameTime = 0;
		}

		/// <summary>
		/// Plays the Spine "Start" animation and shows the text with the label at the same height
		/// as the animation.
		/// </summary>
		public IEnumerator ShowStarCR(string text, float yOffset = 0) {
			SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Start", false);
			SpineAnim_Transform.SetLocalY(yOffset);
			StatusLabel_Transform.SetLocalY(yOffset);
			yield return ShowStatusLabel(text);
		}
		/// <summary>
		/// Plays the "Ready" animation with the label 30 units above the animation. The optional
		/// sound plays after the hold, before the label fades out.
		/// </summary>
		public IEnumerator ShowBannerCR(string text, float yOffset = 0, eSoundFXType sound = eSoundFXType.None) {
			SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Ready", false);
			SpineAnim_Transform.SetLocalY(yOffset);
			StatusLabel_Transform.SetLocalY(yOffset + 30);
			yield return ShowStatusLabel(text, sound);
		}

		/// <summary>
		/// Like ShowBannerCR but with the "StellarVictory" animation and a 1.25 second hold instead
		/// of the default 0.75.
		/// </summary>
		public IEnumerator ShowStellarVictoryCR(string text, float yOffset = 0, eSoundFXType sound = eSoundFXType.None) {
			SpineAnim_SkeletonAnimation.state.SetAnimation(0, "StellarVictory", false);
			SpineAnim_Transform.SetLocalY(yOffset);
			StatusLabel_Transform.SetLocalY(yOffset + 30);
			yield return ShowStatusLabel(text, sound, 1.25f);
		}

		public void ShowOvertime() {
			MonoBehaviorUtility.StartCR(ShowOvertimeCR());
		}
		/// <summary>
		/// Shows the star burst and an overtime banner placed 180 units below the timer's height,
		/// measured in SpineAnim_Transform's frame. After the banner finishes, it removes only the
		/// timer bit from the current overlay mask, leaving the other elements visible.
		/// </summary>
		private IEnumerator ShowOvertimeCR() {
			StarBurstSpineAnim_SkeletonAnimation.state.SetAnimation(0, "Start", false);
			StarBurstSpineAnim_SkeletonAnimation.SetActive(true);
			float localY = SpineAnim_Transform.LocalYRelativeTo(ScreenOverlay.instance.TimerLabel_Transform);
			yield return ShowBannerCR(TinyLoc.GetText("ui_overtime_next_ko_wins"), localY - 180);

			//hide the countdown timer
			OverlayElementType mask = ScreenOverlay.currentMask;
			mask &= ~OverlayElementType.timer;
			GAME.ShowOverlayBits(mask);

		}
		private void FadeWaitingLabel(float alpha) {
			WaitingLabel_UILabel.alpha = alpha;
		}
		/// <summary>
		/// Fades the label in over 0.1s, holds, plays the optional sound, then fades out over
		/// 0.25s. An overrideWaitTime of -1 selects the default 0.75s hold, so the default total is
		/// 1.1s.
		/// </summary>
		private IEnumerator ShowStatusLabel(string text, eSoundFXType sound = eSoundFXType.None, float overrideWaitTime = -1) {
			StatusLabel_UILabel.text = text;
			yield return TinyCR.Fade(FadeStatusLabel, 0, 1, 0.1f);
			yield return new WaitForSeconds(overrideWaitTime != -1 ? overrideWaitTime : 0.75f);
			if (sound != eSoundFXType.None) {
				Game.PlaySound(sound);
			}
			yield return TinyCR.Fade(FadeStatusLabel, 1, 0, 0.25f);
		}
		private void FadeStatusLabel(float alpha) {
			StatusLabel_UILabel.alpha = alpha;
		}
		/// <summary>
		/// Activates the container before fading its alpha from 0 to 1, so the fade is visible from
		/// the first frame.
		/// </summary>
		private void FadeInContainer(UIWidget container, float time) {
			container.gameObject.SetActive(true);
			StartCoroutine(TinyCR.Fade((alpha) => {
				container.alpha = alpha;
			}, 0, 1, time));
		}

		/// <summary>
		/// Always builds exactly three buttons from cardButtons indices 0–2, so
		/// myPlayerData.cardButtons must hold at least three entries. The list is passed by ref and
		/// reused, and the grid is repositioned after all buttons are added.
		/// </summary>
		public static void CreateTeamFighterButtons(ref List<CmpTeamFighterButton> teamFighterButtons, Game game) {
			TinyCmp.CleanupTinyCmpList(teamFighterButtons);
			for (int i = 0; i < 3; i++) {
				CmpTeamFighterButton btn = CmpTeamFighterButton.Spawn(ScreenOverlay.instance.TeamFighters_UIGrid.transform);
				btn.SetContent(game.myPlayerData, game.myPlayerData.cardButtons[i], i);
				teamFighterButtons.Add(btn);
			}
			ScreenOverlay.instance.TeamFighters_UIGrid.Reposition();
		}

		/// <summary>
		/// Builds one ability button per entry in myPlayerData.abilityButtons, in list order; an
		/// empty list yields no buttons. The grid is repositioned once at the end.
		/// </summary>
		public static void CreateAbilityButtons(ref List<CmpAbilityButton> abilityButtonsList, Game game) {
			TinyCmp.CleanupTinyCmpList(abilityButtonsList);
			for (int i = 0; i < game.myPlayerData.abilityButtons.Count; i++) {
				PrincessAbilityButtonData curAbilityButtonDef = game.myPlayerData.abilityButtons[i];
				CmpAbilityButton btn = CmpAbilityButton.Spawn(ScreenOverlay.instance.Abilities_UIGrid.transform);
				btn.SetContent(curAbilityButtonDef);
				abilityButtonsList.Add(btn);
			}
			ScreenOverlay.instance.Abilities_UIGrid.Reposition();
		}

		private void ManaChanged(float currentMana, float maxMana) { }


		/// <summary>
		/// Resets the screen for a new match. It clears the engine-death and effect flags, hides
		/// all overlay elements, rebuilds the buttons and restores the waiting state. Setting
		/// inHpFillEffect here keeps Tick from writing live fills until GameReadyCR's fill
		/// finishes.
		/// </summary>
		public override void Init() {
			base.Init();
			handlingEngineDeath = false;
			finishedHandlingEngineDeath = false;

			shownIncreasedManaEffect = false;
			shownOvertimeEffect = false;
			inHpFillEffect = true;

			GAME.ShowOverlayBits(OverlayElementType.None);

			CreateTeamFighterButtons(ref _teamFighterButtons, content.game);
			CreateAbilityButtons(ref _abilityButtons, content.game);

			PrincessPlayerData myPrincess = content.game.myPlayerData;
			ScreenOverlay.instance.SetNextCardIcon(myPrincess.nextCardDefId);

			// Removing before adding keeps a repeated Init from subscribing OnServerEvent twice.
			// Removing a handler that is not subscribed does nothing in C# events.
			RemoveConnectionListeners();
			HookupConnectionListeners();

			ScreenOverlay.instance.ReconnectContainer_Transform.gameObject.SetActive(false);

			ScreenOverlay.instance.ManaLabel_UILabel.text = "0";

			WaitingLabel_UILabel.alpha = 1;
			WaitingSpinnerContainer_Transform.SetActive(true);

			StatusLabel_UILabel.text = string.Empty;

			ScreenOverlay.instance.TimerLabel_TinyLabel.SetColor(eLabelColorType.White);
			StarBurstSpineAnim_SkeletonAnimation.SetActive(false);

			ScreenOverlay.instance.LeftEngineInfo_Transform.localRotation = Quaternion.identity;
			ScreenOverlay.instance.RightEngineInfo_Transform.localRotation = Quaternion.identity;

			ScreenOverlay.instance.LeftPrincessInfo_Transform.localRotation = Quaternion.identity;
			ScreenOverlay.instance.RightPrincessInfo_Transform.localRotation = Quaternion.identity;

			// Initialises the mana containers from maxMana truncated to int.
			ScreenOverlay.instance.InitLifeContainers();   
			ScreenOverlay.instance.InitManaContainers((int)myPrincess.maxMana);
			ScreenOverlay.instance.InitRankContainers();
			ScreenOverlay.instance.SetCurrentRanks(0, 0);

			ScreenOverlay.SetDamageOverlayAmount(0);
			ScreenOverlay.timeLabel.ClearHighlight();
			ScreenOverlay.timeStar.ClearHighlight();
			ScreenOverlay.leftEngineHpBar.ClearHighlight();
			ScreenOverlay.rightEngineHpBar.ClearHighlight();
			ScreenOverlay.leftPrincessHpBar.ClearHighlight();
			ScreenOverlay.rightPrincessHpBar.ClearHighlight();
			ScreenOverlay.manaBar.ClearHighlight();
			// Clears any death-pulse glow left on the mana chunks from a previous match, back to
			// white at zero alpha.
			for (int i = 0; i < ScreenOverlay.instance.manaChunks.Count; i++) {
				CmpManaChunk chunk = ScreenOverlay.instance.manaChunks[i];
				chunk.Glow_UISprite.color = Color.white;
				chunk.Glow_UISprite.alpha = 0;
			}

			// Undoes the greyscale applied when the local engine died.
			for (int i = 0; i < _teamFighterButtons.Count; i++) {
				CmpTeamFighterButton item = _teamFighterButtons[i];
				item.iconEffects.RunFuncOnAll(x => x.UseGreyScale(false));
			}
			ScreenOverlay.instance.nextTeamFighterIcons.RunFuncOnAll(x => x.UseGreyScale(false));
			SetBarColors();
			SetProfileIcons();

			bool showPing = ArenaStars.localSettings.enableShowPing;
			ScreenOverlay.instance.PingVal_Transform.SetActive(showPing);
			ScreenOverlay.instance.LossVal_Transform.SetActive(showPing);
		}

		public void AppendDebugLog(string s) { }

		/// <summary>
		/// With preferLeftSide the left bars use the "our" colour sets and the right bars use
		/// "their" sets; otherwise the two swap. The mana bar colours do not depend on side.
		/// </summary>
		public void SetBarColors() {
			GameDef gameDef = ArenaStars.GameDefinition;
			var prefs = ArenaStars.localSettings;
			ScreenOverlay.instance.LeftPrincessHealthBg_UISprite.color = prefs.preferLeftSide ? gameDef.ourPrincessColors.bg : gameDef.theirPrincessColors.bg;
			ScreenOverlay.instance.LeftPrincessHealthFill_UISprite.color = prefs.preferLeftSide ? gameDef.ourPrincessColors.fill : gameDef.theirPrincessColors.fill;
			ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite.color = prefs.preferLeftSide ? gameDef.ourPrincessColors.behindFill : gameDef.theirPrincessColors.behindFill;
			ScreenOverlay.instance.LeftPrincessLabel_UILabel.effectColor = prefs.preferLeftSide ? gameDef.ourPrincessColors.fontStrokeColor : gameDef.theirPrincessColors.fontStrokeColor;

			ScreenOverlay.instance.LeftEngineHealthBg_UISprite.color = prefs.preferLeftSide ? gameDef.ourEngineColors.bg : gameDef.theirEngineColors.bg;
			ScreenOverlay.instance.LeftEngineHealthFill_UISprite.color = prefs.preferLeftSide ? gameDef.ourEngineColors.fill : gameDef.theirEngineColors.fill;
			ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite.color = prefs.preferLeftSide ? gameDef.ourEngineColors.behindFill : gameDef.theirEngineColors.behindFill;
			ScreenOverlay.instance.LeftEngineLabel_UILabel.effectColor = prefs.preferLeftSide ? gameDef.ourEngineColors.fontStrokeColor : gameDef.theirEngineColors.fontStrokeColor;

			ScreenOverlay.instance.RightPrincessHealthBg_UISprite.color = prefs.preferLeftSide ? gameDef.theirPrincessColors.bg : gameDef.ourPrincessColors.bg;
			ScreenOverlay.instance.RightPrincessHealthFill_UISprite.color = prefs.preferLeftSide ? gameDef.theirPrincessColors.fill : gameDef.ourPrincessColors.fill;
			ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite.color = prefs.preferLeftSide ? gameDef.theirPrincessColors.behindFill : gameDef.ourPrincessColors.behindFill;
			ScreenOverlay.instance.RightPrincessLabel_UILabel.effectColor = prefs.preferLeftSide ? gameDef.theirPrincessColors.fontStrokeColor : gameDef.ourPrincessColors.fontStrokeColor;

			ScreenOverlay.instance.RightEngineHealthBg_UISprite.color = prefs.preferLeftSide ? gameDef.theirEngineColors.bg : gameDef.ourEngineColors.bg;
			ScreenOverlay.instance.RightEngineHealthFill_UISprite.color = prefs.preferLeftSide ? gameDef.theirEngineColors.fill : gameDef.ourEngineColors.fill;
			ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite.color = prefs.preferLeftSide ? gameDef.theirEngineColors.behindFill : gameDef.ourEngineColors.behindFill;
			ScreenOverlay.instance.RightEngineLabel_UILabel.effectColor = prefs.preferLeftSide ? gameDef.theirEngineColors.fontStrokeColor : gameDef.ourEngineColors.fontStrokeColor;

			ScreenOverlay.instance.ManaBarBg_UISprite.color = gameDef.manaBarColors.bg;
			ScreenOverlay.instance.ManaBarFill_UISprite.color = gameDef.manaBarColors.fill;
			ScreenOverlay.instance.ManaBarBehindFill_UISprite.color = gameDef.manaBarColors.behindFill;

		}

		/// <summary>
		/// Forwards the response only to the button whose list position equals msg.Index. An index
		/// outside the list matches nothing and is ignored.
		/// </summary>
		public void HandleSummonTeamFighterResponse(SummonTeamFighterResponse msg) {
			for (int i = 0; i < _teamFighterButtons.Count; i++) {
				CmpTeamFighterButton button = _teamFighterButtons[i];
				if (i == msg.Index) {
					button.HandleSummonTeamFighterResponse(msg);
					break;
				}
			}
		}

		/// <summary>
		/// Picks the left and right player by preferLeftSide and sets each side's sprite from the
		/// looked-up icon definition.
		/// </summary>
		public static void SetProfileIcons() {
			var prefs = ArenaStars.localSettings;
			PrincessPlayerData left = prefs.preferLeftSide ? Game.instance.myPlayerData : Game.instance.theirPlayerData;
			PrincessPlayerData right = !prefs.preferLeftSide ? Game.instance.myPlayerData : Game.instance.theirPlayerData;
			PlayerProfileIconDef leftIconDef = TinyDefinition.LookupDefinition<PlayerProfileIconDef>(left.profileIconId);
			PlayerProfileIconDef rightIconDef = TinyDefinition.LookupDefinition<PlayerProfileIconDef>(right.profileIconId);
			ScreenOverlay.instance.LeftPrincessSprite_UISprite.spriteName = leftIconDef.SpriteName;
			ScreenOverlay.instance.RightPrincessSprite_UISprite.spriteName = rightIconDef.SpriteName;
		}

		/// <summary>
		/// Per-frame HUD update. In PreMatch it refreshes icons and KO counts. In Match or Overtime
		/// it updates the timer. After the intro fill it updates engines, mana and the death
		/// sequence, and it always updates buttons, princess bars, team info and the optional ping
		/// readout before the base Tick.
		/// </summary>
		public override void Tick(float dt) {
			var userSettings = ArenaStars.localSettings;
			if (content.game.gameState == eGameState.PreMatch) {
				SetProfileIcons();

				PrincessPlayerData left = userSettings.preferLeftSide ? Game.instance.myPlayerData : Game.instance.theirPlayerData;
				PrincessPlayerData right = !userSettings.preferLeftSide ? Game.instance.myPlayerData : Game.instance.theirPlayerData;

				ScreenOverlay.instance.SetKOS(left.heroLives, right.heroLives);
			} else if (content.game.gameState == eGameState.Match || content.game.gameState == eGameState.Overtime) {

				bool isOvertime = content.game.gameState == eGameState.Overtime;
				// Worked example: with a match length of 180 and MatchTime 12.3, gameTime is
				// floor(167.7) = 167. In overtime the overtime length replaces the match length,
				// and the Max below clamps any overrun to 0.
				float timerMaxValue = isOvertime ? DefManager.battleDefsFile.overtimeLength : DefManager.battleDefsFile.matchLength;
				int gameTime = Mathf.FloorToInt(timerMaxValue - content.game.MatchTime);
				gameTime = Mathf.Max(0, gameTime);

				UILabel timeValLabel = ScreenOverlay.instance.TimerLabel_UILabel;
				UISprite timerBackerSprite = ScreenOverlay.instance.TimerBacker_UISprite;
				TinyLabel timeTinyLabel = ScreenOverlay.instance.TimerLabel_TinyLabel;
				Transform timerLabelTransform = ScreenOverlay.instance.TimerLabel_Transform;

				TinySprite timeLabelTinySprite = ScreenOverlay.timeLabel;
				GameDef gameDef = ArenaStars.GameDefinition;
				// The overtime colours take priority over the last-round colours, which take
				// priority over the normal ones.
				if (isOvertime) {
					timeValLabel.color = gameDef.overTimeVal;
					timerBackerSprite.color = gameDef.overTimeStar;
				} else if (Game.instance.onLastRound) {
					timeValLabel.color = gameDef.increasedManaVal;
					timerBackerSprite.color = gameDef.increasedManaStar;
				} else {
					timeValLabel.color = gameDef.normalTimerVal;
					timerBackerSprite.color = gameDef.normalTimerStar;
				}

				// The first branch fires only on the tick the value crosses firstWarning from
				// above. Example: with firstWarning 30, lastGameTime 31 and gameTime 30 recolour
				// once. Below finalWarning the label is recoloured every tick, and the highlight,
				// shake, pop and sound run only when the shown second drops, so about once per
				// second.
				if (gameTime <= DefManager.battleDefsFile.firstWarning && lastGameTime > DefManager.battleDefsFile.firstWarning) {
					timeTinyLabel.SetColor(eLabelColorType.HurryUpHue);
				} else if (gameTime <= DefManager.battleDefsFile.finalWarning) {

					timeTinyLabel.SetColor(eLabelColorType.HurryUpHue);

					if (lastGameTime > gameTime) {
						ScreenOverlay.timeLabel.Highlight(onLowTimeHighlight);
						GAME.Shake(timerLabelTransform, onLowTimeShake);
						TinyCR.Pop(timerLabelTransform, 0.2f, 0.4f);

						ScreenOverlay.timeLabel.Highlight(onLowTimeStarHighlight);

						Game.PlaySound(eSoundFXType.UI_FinalCountDown);
					}
				}


				timeValLabel.text = gameTime.ToString();
				lastGameTime = gameTime;
			}

			GameDef gDef = ArenaStars.GameDefinition;

			ourEngineDied = false;
			if (!inHpFillEffect) {
				//Engine
				for (int i = 0; i < content.game.engines.Count; i++) {
					EngineAvatar engineAvatar = content.game.engines[i];
					if (userSettings.preferLeftSide) {
						if (engineAvatar.TeamId == content.game.myPlayerData.team) {
							ourEngineDied = engineAvatar.dead;
							EngineVisualUpdate(true, engineAvatar, ref ScreenOverlay.instance.leftEngineHpBarDepleteV);
						} else {
							EngineVisualUpdate(false, engineAvatar, ref ScreenOverlay.instance.rightEngineHpBarDepleteV);
						}
					} else {
						if (engineAvatar.TeamId != content.game.myPlayerData.team) {
							EngineVisualUpdate(true, engineAvatar, ref ScreenOverlay.instance.leftEngineHpBarDepleteV);
						} else {
							ourEngineDied = engineAvatar.dead;
							EngineVisualUpdate(false, engineAvatar, ref ScreenOverlay.instance.rightEngineHpBarDepleteV);
						}
					}
				}

				// Starts the death sequence once: it resets the tint timer and explosion flag,
				// greys out all fighter icons, and restarts the one-second wait.
				if (!handlingEngineDeath && ourEngineDied) {
					engineDeathHandleTime = 0;
					handlingEngineDeath = true;
					spawnedInManaExplosion = false;

					for (int i = 0; i < _teamFighterButtons.Count; i++) {
						CmpTeamFighterButton item = _teamFighterButtons[i];
						item.iconEffects.RunFuncOnAll(x => x.UseGreyScale(true));
					}
					ScreenOverlay.instance.nextTeamFighterIcons.RunFuncOnAll(x => x.UseGreyScale(true));

					//reset handling death wait
					handlingEngineDeathWait = 1;
				}
				// Decremented on every tick after the intro, even with no death in progress, so it
				// is usually well below 0 until a death resets it.
				handlingEngineDeathWait -= dt;

				PrincessPlayerData left = userSettings.preferLeftSide ? Game.instance.myPlayerData : Game.instance.theirPlayerData;
				PrincessPlayerData right = !userSettings.preferLeftSide ? Game.instance.myPlayerData : Game.instance.theirPlayerData;

				// Shows each side's level in the rank containers.
				ScreenOverlay.instance.SetCurrentRanks(left.level, right.level);

				//Mana
				if (!ourEngineDied) {
					maxMana = Game.instance.myPlayerData.maxMana;
					// Outside Match and Overtime, the mana shown is forced to 0 and the deplete
					// smoothing state is reset.
					if (Game.instance.gameState == eGameState.Match || Game.instance.gameState == eGameState.Overtime) {
						currentMana = Game.instance.myPlayerData.Mana;
					} else {
						manaDepleteV = 0;
						currentMana = 0;
					}
				} else {
					//our engine is gone: play mana explosion and drain the mana
					if (handlingEngineDeathWait <= 0) {
						// The explosion is spawned once per death, at a random point inside the
						// mana icon's bounds. After that, currentMana eases toward 0 each tick.
						if (!spawnedInManaExplosion) {
							spawnedInManaExplosion = true;
							CmpParticleEffect.Spawn(ArenaStars.GameDefinition.manaJarExplosion, ScreenOverlay.instance.ManaIcon_UISprite.GetWorldBounds().RandomPointWithinBounds());
						}
						currentMana = NGUIExtensions.SmoothTo(currentMana, 0, ref manaValDepleteV, gDef.hpBarDepleteSmoothing);
					}
				}

				// Runs with maxMana kept from the last tick before the engine died, so the
				// draining bar is still scaled to the same maximum.
				UpdateManaSection(dt, currentMana, maxMana, ref lastMana, ourEngineDied, handlingEngineDeathWait, ref manaDepleteV);
			}


			// Tint blend factor for the death sequence. Example: with engineDeadTransTime 2 and
			// engineDeathHandleTime 1, t is 0.5 and the tint is halfway from white to
			// engineDeadColorTint. Without a death in progress the tint stays white.
			float t = Mathf.Clamp01(engineDeathHandleTime / gDef.engineDeadTransTime);
			Color engineDeathTint = (handlingEngineDeath) ? Color.Lerp(Color.white, gDef.engineDeadColorTint, t) : Color.white;
			if (finishedHandlingEngineDeath) {
				engineDeathAccumTime += dt;
				// PingPong with 0.5 swings the alpha blend between 0 and 0.5. A fully opaque tint
				// therefore dips to alpha 0.75 at most, while the chunk glow alpha swings across
				// the full 0 to 1.
				float pingPongAmount = Mathf.PingPong(engineDeathAccumTime * gDef.engineDeadPulseSpeed, 0.5f);
				float pingPongGlow = Mathf.PingPong(engineDeathAccumTime * gDef.engineDeadPulseSpeed, 1);
				engineDeathTint = Color.Lerp(engineDeathTint, engineDeathTint.SetAlpha(0.5f), pingPongAmount);

				for (int i = 0; i < ScreenOverlay.instance.manaChunks.Count; i++) {
					CmpManaChunk chunk = ScreenOverlay.instance.manaChunks[i];
					chunk.Glow_UISprite.color = gDef.engineDeadColorTint;
					chunk.Glow_UISprite.alpha = pingPongGlow;
				}

				// Spawns a spark at a random point in the mana bar bounds each time the countdown
				// expires, then restarts it from engineDeadSparkTime.
				engineDeathSparkTime -= dt;
				if (engineDeathSparkTime <= 0) {
					engineDeathSparkTime = ArenaStars.GameDefinition.engineDeadSparkTime;
					CmpParticleEffect.Spawn(ArenaStars.GameDefinition.uiSparks, ScreenOverlay.instance.ManaBarBg_UISprite.GetWorldBounds().RandomPointWithinBounds());
				}
			}

			//Set Next Team Fighter Icon active state
			for (int i = 0; i < _teamFighterButtons.Count; i++) {
				CmpTeamFighterButton button = _teamFighterButtons[i];
				// After the engine dies each fighter button is fully dimmed: grey during the
				// one-second wait, then the death tint. Its cost display fades out as t rises, and
				// its click collider and ready animation are turned off.
				if (ourEngineDied) {
					button.TeamFighterSpriteDim_UISprite.fillAmount = 1;
					button.TeamFighterSpriteDim_UISprite.color = (ourEngineDied && handlingEngineDeathWait <= 0) ? engineDeathTint : Colors.cooldownGray;
				}
				button.ManaContainer_UIWidget.alpha = (handlingEngineDeath) ? 1 - t : 1;
				button.TeamFighterSprite_BoxCollider2D.enabled = !ourEngineDied;
				button.ReadyAnim_MeshRenderer.enabled = !ourEngineDied && handlingEngineDeathWait <= 0;
			}
			ScreenOverlay.instance.NextTeamFighterSprite_UISprite.color = (ourEngineDied && handlingEngineDeathWait <= 0) ? engineDeathTint : Color.white;
			ScreenOverlay.instance.NextTeamFighterLabel_Transform.SetActive(!ourEngineDied);

			if (Game.instance.myPlayerData.nextCardChanged) {
				ScreenOverlay.instance.ChangeNextCard(Game.instance.myPlayerData.nextCardDefId);
			}

			// Before the wait expires, the mana label keeps whatever colour it already had.
			ScreenOverlay.instance.ManaLabel_UILabel.color = (ourEngineDied && handlingEngineDeathWait <= 0) ? engineDeathTint : ScreenOverlay.instance.ManaLabel_UILabel.color;
			ScreenOverlay.instance.ManaIcon_UISprite.spriteName = (ourEngineDied && handlingEngineDeathWait <= 0) ? "Icon_Mana_Broken" : "Icon_Mana";
			ScreenOverlay.instance.ManaBarBg_UISprite.color = (ourEngineDied && handlingEngineDeathWait <= 0) ? gDef.manaBarColors.disabledColor : gDef.manaBarColors.bg;
			// The tint timer advances only after the wait expires. finishedHandlingEngineDeath
			// uses t from before this tick's increment, so the pulse starts one tick after t
			// reaches 1.
			if (handlingEngineDeath && handlingEngineDeathWait <= 0) {
				engineDeathHandleTime += dt;
				finishedHandlingEngineDeath = t >= 1;
			}

			//update ability buttons
			for (int i = 0; i < _abilityButtons.Count; i++) {
				CmpAbilityButton abilButton = _abilityButtons[i];
				abilButton.Tick(dt);
			}

			//update team fighter buttons
			for (int i = 0; i < _teamFighterButtons.Count; i++) {
				CmpTeamFighterButton teamFighterButton = _teamFighterButtons[i];
				teamFighterButton.Tick(dt);
			}

			//Princess
			if (Game.currentPrincessAvatar != null) {
				if (Game.instance.gameState == eGameState.Match || Game.instance.gameState == eGameState.Overtime) {
					// Example: with damageOverlayStartPercent 10, maxPercent is 0.1. Health 0.05
					// gives t2 = 0.5 and an overlay of 0.5; any health at or above 0.1 gives t2 =
					// 1 and no overlay.
					float maxPercent = damageOverlayStartPercent / 100;
					float ourPrincessHealth = Game.currentPrincessAvatar.healthPercent;
					float t2 = ourPrincessHealth < maxPercent ? ourPrincessHealth / maxPercent : 1;

					ScreenOverlay.SetDamageOverlayAmount(1 - t2);
				} else {
					ScreenOverlay.SetDamageOverlayAmount(0);
				}

				// The local princess uses the left bar with preferLeftSide and the right bar
				// otherwise. Its lastHPPercent is stored after the update so the next tick
				// compares against this tick's value.
				if (userSettings.preferLeftSide) {
					PrincessVisualUpdate(true, Game.currentPrincessAvatar.healthPercent, Game.currentPrincessAvatar.lastHPPercent, ref ScreenOverlay.instance.leftHpBarDepletePrincessV, inHpFillEffect);
				} else {
					PrincessVisualUpdate(false, Game.currentPrincessAvatar.healthPercent, Game.currentPrincessAvatar.lastHPPercent, ref ScreenOverlay.instance.rightHpBarDepletePrincessV, inHpFillEffect);
				}
				Game.currentPrincessAvatar.lastHPPercent = Game.currentPrincessAvatar.healthPercent;
			}

			// The opponent princess takes the opposite bar from the local one.
			if (Game.opponentPrincessAvatar != null) {
				if (userSettings.preferLeftSide) {
					PrincessVisualUpdate(false, Game.opponentPrincessAvatar.healthPercent, Game.opponentPrincessAvatar.lastHPPercent, ref ScreenOverlay.instance.rightHpBarDepletePrincessV, inHpFillEffect);
				} else {
					PrincessVisualUpdate(true, Game.opponentPrincessAvatar.healthPercent, Game.opponentPrincessAvatar.lastHPPercent, ref ScreenOverlay.instance.leftHpBarDepletePrincessV, inHpFillEffect);
				}
				Game.opponentPrincessAvatar.lastHPPercent = Game.opponentPrincessAvatar.healthPercent;
			}

			//spinner
			if (_waitingSpinner != null) {
				_waitingSpinner.Tick(dt);
			}


			RefreshTeamInfoSections(content.game);

			// The readout updates only when it is enabled and a peer exists. Example: with ping
			// 120 and maxPing 300, the gradient is sampled at 0.4. Packet loss is divided by
			// 65536, sampled on the same gradient, and shown times 100 with one decimal place.
			if (ArenaStars.localSettings.enableShowPing && ArenaStars.instance.serverConnection != null && ArenaStars.instance.serverConnection.clientPeer != null) {
				int ping = ArenaStars.instance.serverConnection.clientPeer.roundTripTime;
				float lost = ArenaStars.instance.serverConnection.clientPeer.packetLoss / 65536f;

				float minPing = gDef.minPing;
				float maxPing = gDef.maxPing;

				Gradient grad = gDef.pingPacketLossGrad;
				float valNormPing = Mathf.Max(0, ping) / maxPing;
				Color pingValCol = grad.Evaluate(valNormPing);
				Color lossValCol = grad.Evaluate(lost);

				ScreenOverlay.instance.PingVal_UILabel.text = TinyLoc.GetText("ui_ping_val").Replace("{VALUE}", ping.ToString());
				ScreenOverlay.instance.LossVal_UILabel.text = TinyLoc.GetText("ui_loss_val").Replace("{VALUE}", (lost * 100).ToString("F1"));

				ScreenOverlay.instance.PingVal_UILabel.color = pingValCol;
				ScreenOverlay.instance.LossVal_UILabel.color = lossValCol;
			}



			base.Tick(dt);
		}

		/// <summary>
		/// Resets the Z rotation, highlights the bar and shakes its container, scaled by impact
		/// clamped to 0–1. The callback restores identity rotation when the shake ends. The left
		/// bar is chosen for the local princess with preferLeftSide, or for the opponent without
		/// it; any other avatar gets the right bar.
		/// </summary>
		public static void ShakePrincessHPBar(UnitAvatar princess, float impact) {
			GameDef gDef = ArenaStars.GameDefinition;
			bool isOurPrincess = false;
			var prefs = ArenaStars.localSettings;
			if (princess == Game.currentPrincessAvatar) {
				if (prefs.preferLeftSide)
					isOurPrincess = true;
			} else if (princess == Game.opponentPrincessAvatar) {
				if (!prefs.preferLeftSide) {
					isOurPrincess = true;
				}
			}
			UISprite fill = isOurPrincess ? ScreenOverlay.instance.LeftPrincessHealthFill_UISprite : ScreenOverlay.instance.RightPrincessHealthFill_UISprite;
			UISprite behindFill = isOurPrincess ? ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite : ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite;
			TinySprite princessSprite = isOurPrincess ? ScreenOverlay.leftPrincessHpBar : ScreenOverlay.rightPrincessHpBar;

			Transform hpBarContainerTransform = isOurPrincess ? ScreenOverlay.instance.LeftPrincessInfo_Transform : ScreenOverlay.instance.RightPrincessInfo_Transform;
			hpBarContainerTransform.eulerAngles = hpBarContainerTransform.eulerAngles.SetZ(0);

			princessSprite.Highlight(gDef.onDamageHpBarHighlight);

			GAME.Shake(hpBarContainerTransform, gDef.onDamageHpBarShake, Mathf.Clamp01(impact), false, () => {
				hpBarContainerTransform.localRotation = Quaternion.identity;
			});
		}
		/// <summary>
		/// Picks the left container when the engine's team is the local team with preferLeftSide,
		/// or another team without it, and otherwise the right one. It then resets, highlights and
		/// shakes that container the same way as ShakePrincessHPBar. It reads instance.content, so
		/// a ScreenGame must already be set up.
		/// </summary>
		public static void ShakeEngineHPBar(UnitAvatar engine, float impact) {
			var prefs = ArenaStars.localSettings;
			GameDef gDef = ArenaStars.GameDefinition;
			bool isOurEngine = false;

			if (prefs.preferLeftSide) {
				if (engine.TeamId == instance.content.game.myPlayerData.team) {
					isOurEngine = true;
				} else {
					isOurEngine = false;
				}
			} else {
				if (engine.TeamId != instance.content.game.myPlayerData.team) {
					isOurEngine = true;
				} else {
					isOurEngine = false;
				}
			}

			UISprite fill = isOurEngine ? ScreenOverlay.instance.LeftEngineHealthFill_UISprite : ScreenOverlay.instance.RightEngineHealthFill_UISprite;
			UISprite behindFill = isOurEngine ? ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite : ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite;
			UILabel label = isOurEngine ? ScreenOverlay.instance.LeftEngineLabel_UILabel : ScreenOverlay.instance.RightEngineLabel_UILabel;
			TinySprite engineSprite = isOurEngine ? ScreenOverlay.leftEngineHpBar : ScreenOverlay.rightEngineHpBar;

			Transform hpBarContainerTransform = isOurEngine ? ScreenOverlay.instance.LeftEngineInfo_Transform : ScreenOverlay.instance.RightEngineInfo_Transform;
			hpBarContainerTransform.eulerAngles = hpBarContainerTransform.eulerAngles.SetZ(0);

			engineSprite.Highlight(gDef.onDamageHpBarHighlight);

			GAME.Shake(hpBarContainerTransform, gDef.onDamageHpBarShake, Mathf.Clamp01(impact), false, () => {
				hpBarContainerTransform.localRotation = Quaternion.identity;
			});
		}

		/// <summary>
		/// Sets the mana fill, eases the behind-fill toward it and updates the label. Expects
		/// maxMana above 0, since the fill divides by it. Example: with currentMana 5.6 and maxMana
		/// 10, the fill is 0.56, manaVal is 5, and on a gain chunk floor(9 × 0.56) = 5 flashes.
		/// </summary>
		public static void UpdateManaSection(float dt, float currentMana, float maxMana, ref float lastMana, bool ourEngineDied, float handlingEngineDeathWait, ref float manaDepleteV) {
			GameDef gDef = ArenaStars.GameDefinition;
			float cur = currentMana / maxMana;
			ScreenOverlay.instance.ManaBarFill_UISprite.fillAmount = currentMana / maxMana;

			int manaVal = Mathf.FloorToInt(ScreenOverlay.instance.ManaBarFill_UISprite.fillAmount * maxMana);
			NGUIExtensions.SmoothFillMatch(ScreenOverlay.instance.ManaBarFill_UISprite, ScreenOverlay.instance.ManaBarBehindFill_UISprite, ref manaDepleteV, gDef.hpBarDepleteSmoothing);
			// A gain is counted only when the floored value rises above last tick's and the engine
			// is alive. The gain pops the label, highlights the bar and flashes the chunk at the
			// fill's position, clamped into the chunk list.
			if (manaVal > lastMana && !ourEngineDied) {
				TinyCR.Pop(ScreenOverlay.instance.ManaLabel_Transform, 0.1f, 0.1f);
				ScreenOverlay.instance.ManaLabel_UILabel.text = (Mathf.FloorToInt(currentMana)).ToString("0");

				int lastChunkIndex = Mathf.FloorToInt((maxMana - 1) * ScreenOverlay.instance.ManaBarFill_UISprite.fillAmount);
				ScreenOverlay.manaBar.Highlight(ArenaStars.GameDefinition.manaGainHighlight);
				ScreenOverlay.instance.manaChunks.GetValueClampedAt(lastChunkIndex).Flash();
			} else {
				ScreenOverlay.instance.ManaLabel_UILabel.text = (Mathf.FloorToInt(currentMana)).ToString("0");
			}

			// Full mana turns the label to the max-mana colour with an orange stroke. Once the
			// death wait has passed, red overrides that.
			bool canSummonPrincess = currentMana >= maxMana;
			eLabelColorType manaColor = canSummonPrincess ? eLabelColorType.MaxManaColor : eLabelColorType.White;
			eLabelStrokeType manaStroke = canSummonPrincess ? eLabelStrokeType.Orange : eLabelStrokeType.Black;
			if (ourEngineDied && handlingEngineDeathWait <= 0) {
				manaColor = eLabelColorType.Red;
				manaStroke = eLabelStrokeType.Black;
			}
			ScreenOverlay.instance.ManaLabel_TinyLabel.SetColorAndStroke(manaColor, manaStroke);

			// The max-mana effect runs only while mana is full, the engine is alive, and the death
			// wait is at or below 0; that wait sits below 0 whenever no death has reset it.
			if (canSummonPrincess && !ourEngineDied && handlingEngineDeathWait <= 0) {
				ScreenOverlay.instance.UpdateMaxMana(dt);
			}

			// Stores the floored value rather than the raw mana, so fractional increases within
			// the same whole unit do not count as a gain.
			lastMana = manaVal;
		}
		/// <summary>
		/// Writes the fill only once the intro fill effect is over, but sets the colour on every
		/// call. At or below hpLowGlowPercent the fill pulses up to halfway toward hpLowColor while
		/// keeping its alpha; above it, the fill gets its side's default colour back.
		/// </summary>
		public static void PrincessVisualUpdate(bool left, float hpPercent, float lastHPPercent, ref float smoothV, bool inHpFillEffect) {
			GameDef gDef = ArenaStars.GameDefinition;
			bool shouldShake = (lastHPPercent > 0) ? (lastHPPercent > hpPercent) : false;

			UISprite fill = left ? ScreenOverlay.instance.LeftPrincessHealthFill_UISprite : ScreenOverlay.instance.RightPrincessHealthFill_UISprite;
			UISprite behindFill = left ? ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite : ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite;
			TinySprite principessSprite = left ? ScreenOverlay.leftPrincessHpBar : ScreenOverlay.rightPrincessHpBar;

			Transform container = left ? ScreenOverlay.instance.LeftPrincessInfo_Transform : ScreenOverlay.instance.RightPrincessInfo_Transform;

			if (!inHpFillEffect) {
				fill.fillAmount = hpPercent;
				NGUIExtensions.SmoothFillMatch(fill, behindFill, ref smoothV, gDef.hpBarDepleteSmoothing);
			}

			var prefs = ArenaStars.localSettings;
			Color defaultColor = Color.white;
			if (left) {
				defaultColor = prefs.preferLeftSide ? gDef.ourPrincessColors.fill : gDef.theirPrincessColors.fill;
			} else {
				defaultColor = prefs.preferLeftSide ? gDef.theirPrincessColors.fill : gDef.ourPrincessColors.fill;
			}
			if (hpPercent <= gDef.hpLowGlowPercent) {
				float amount = Mathf.PingPong(Time.unscaledTime * gDef.hpLowPulseSpeed, 0.5f);
				fill.color = Color.Lerp(defaultColor, gDef.hpLowColor, amount).SetAlpha(fill.alpha);
			} else {
				fill.color = defaultColor;
			}

		}

		/// <summary>
		/// Records the current percentage as lastHPPercent before anything else, sets the fill and
		/// eases the behind-fill, and labels the bar with lastHealth rounded and comma-formatted.
		/// At or below hpLowGlowPercent the fill pulses as for princesses; above it, the fill
		/// colour is left as it is.
		/// </summary>
		public static void EngineVisualUpdate(bool left, EngineAvatar engine, ref float smoothV) {
			GameDef gDef = ArenaStars.GameDefinition;
			float lastHp = engine.lastHPPercent;
			float curHP = engine.healthPercent;
			engine.lastHPPercent = curHP;

			bool shouldShake = (lastHp > 0) ? (lastHp > curHP) : false;
			UISprite fill = left ? ScreenOverlay.instance.LeftEngineHealthFill_UISprite : ScreenOverlay.instance.RightEngineHealthFill_UISprite;
			UISprite behindFill = left ? ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite : ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite;
			UILabel label = left ? ScreenOverlay.instance.LeftEngineLabel_UILabel : ScreenOverlay.instance.RightEngineLabel_UILabel;
			TinySprite engineSprite = left ? ScreenOverlay.leftEngineHpBar : ScreenOverlay.rightEngineHpBar;


			Transform hpBarContainerTransform = left ? ScreenOverlay.instance.LeftEngineInfo_Transform : ScreenOverlay.instance.RightEngineInfo_Transform;

			fill.fillAmount = curHP;
			NGUIExtensions.SmoothFillMatch(fill, behindFill, ref smoothV, gDef.hpBarDepleteSmoothing);

			label.text = TinyLoc.GetText("ui_common_engine").Replace("{VALUE}", Mathf.RoundToInt(engine.lastHealth).ToCommaString());

			if (curHP <= gDef.hpLowGlowPercent) {
				var prefs = ArenaStars.localSettings;
				Color defaultColor = Color.white;
				if (left) {
					defaultColor = prefs.preferLeftSide ? gDef.ourEngineColors.fill : gDef.theirEngineColors.fill;
				} else {
					defaultColor = prefs.preferLeftSide ? gDef.theirEngineColors.fill : gDef.ourEngineColors.fill;
				}
				float amount = Mathf.PingPong(Time.unscaledTime * gDef.hpLowPulseSpeed, 0.5f);
				fill.color = Color.Lerp(defaultColor, gDef.hpLowColor, amount).SetAlpha(fill.alpha);
			}
		}

		/// <summary>
		/// Sets both fills of all four bars to the same value. The intro counter drives it from 0
		/// to 1.
		/// </summary>
		public void SetHPBars(float hpPercent) {
			ScreenOverlay.instance.LeftEngineHealthFill_UISprite.fillAmount = hpPercent;
			ScreenOverlay.instance.RightEngineHealthFill_UISprite.fillAmount = hpPercent;
			ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite.fillAmount = hpPercent;
			ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite.fillAmount = hpPercent;

			ScreenOverlay.instance.LeftPrincessHealthFill_UISprite.fillAmount = hpPercent;
			ScreenOverlay.instance.RightPrincessHealthFill_UISprite.fillAmount = hpPercent;
			ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite.fillAmount = hpPercent;
			ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite.fillAmount = hpPercent;
		}
		/// <summary>
		/// Waits resultPopupDelay, queues the results popup with the game's end data, then cleans
		/// up every ability and team fighter button.
		/// </summary>
		public IEnumerator OnGameFinishCR() {
			yield return new WaitForSeconds(ArenaStars.GameDefinition.resultPopupDelay);
			{
				MatchUpdate.MatchEndData data = Game.instance.results;
				TinyUI.Queue<PopupMatchResults>(true, data);
			}
			for (int i = 0; i < _abilityButtons.Count; i++) {
				CmpAbilityButton abilButton = _abilityButtons[i];
				abilButton.Cleanup();
			}
			for (int i = 0; i < _teamFighterButtons.Count; i++) {
				CmpTeamFighterButton item = _teamFighterButtons[i];
				item.Cleanup();
			}
		}

		/// <summary>
		/// Hides a side's info section when that side's player data is null; otherwise it writes
		/// the name and player level.
		/// </summary>
		public static void RefreshTeamInfoSections(Game game) {
			bool preferLeft = ArenaStars.localSettings.preferLeftSide;
			PrincessPlayerData left = preferLeft ? game.myPlayerData : game.theirPlayerData;
			ScreenOverlay.instance.LeftEngineInfo_Transform.gameObject.SetActive(left != null);
			if (left != null) {
				TeamColorDef teamColor = game.GetTeamColor(left.team);
				ScreenOverlay.instance.LeftPrincessLabel_UILabel.text = left.name;
				ScreenOverlay.instance.LeftRankLvVal_UILabel.text = left.playerLevel.ToString();
			}
			PrincessPlayerData right = preferLeft ? game.theirPlayerData : game.myPlayerData;
			ScreenOverlay.instance.RightEngineInfo_Transform.gameObject.SetActive(right != null);
			if (right != null) {
				TeamColorDef teamColor = game.GetTeamColor(right.team);
				ScreenOverlay.instance.RightPrincessLabel_UILabel.text = right.name;
				ScreenOverlay.instance.RightRankLvVal_UILabel.text = right.playerLevel.ToString();
			}
		}

		public static void InstaCamera() {
			GameDef def = ArenaStars.GameDefinition;
			Transform cameraTransform = ArenaStars.BattleCamera.transform;
			Vector3 cameraEndPos = cameraTransform.position;

			Vector3 camStartPos = cameraEndPos + def.initialCameraOffset;
		}
		/// <summary>
		/// Computes the start point as the camera's current position plus initialCameraOffset and
		/// starts moving the camera back to where it was. Only the white overlay fade is awaited,
		/// so the move can still be running when this returns.
		/// </summary>
		public static IEnumerator CameraPanCR() {
			GameDef gameDef = ArenaStars.GameDefinition;
			Transform cameraTransform = ArenaStars.BattleCamera.transform;
			Vector3 cameraEndPos = cameraTransform.position;

			Vector3 camStartPos = cameraEndPos + gameDef.initialCameraOffset;

			MonoBehaviorUtility.StartCR(TinyCR.Move(cameraTransform, camStartPos, cameraEndPos, gameDef.initialCameraMoveTime, gameDef.initialCameraMoveCurve));

			yield return ScreenOverlay.instance.FadeOverlayCR(Color.white, 1, 0, gameDef.overlayFadeInTime);

		}

		/// <summary>
		/// The client is reported loaded only after the camera pan's overlay fade finishes.
		/// </summary>
		public override IEnumerator TransInCR() {
			yield return CameraPanCR();
			ArenaStars.instance.SendClientLoaded();
			yield return null;
		}

		public void CleanupButtons() {
			TinyCmp.CleanupTinyCmpList(_abilityButtons);
			TinyCmp.CleanupTinyCmpList(_teamFighterButtons);
		}

		/// <summary>
		/// Unsubscribes from server events so the reconnect panel is no longer driven after the
		/// screen leaves.
		/// </summary>
		public override IEnumerator TransOutCR() {
			RemoveConnectionListeners();
			yield return null;
		}

		/// <summary>
		/// Only Disconnect and Connect (a reconnect established) change the reconnect panel; other events leave
		/// it as it is.
		/// </summary>
		private void OnServerEvent(eServerConnectionEvent e, ConnectionState state) {
			if (e == eServerConnectionEvent.Connect) {
				ScreenOverlay.instance.ReconnectContainer_Transform.gameObject.SetActive(false);
			} else if (e == eServerConnectionEvent.Disconnect) {
				ScreenOverlay.instance.ReconnectContainer_Transform.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// The local `instance` here is ArenaStars.instance, not this class's static field. Init
		/// pairs this with RemoveConnectionListeners.
		/// </summary>
		private void HookupConnectionListeners() {
			var instance = ArenaStars.instance;
			instance.OnServerEvent += OnServerEvent;
		}

		private void RemoveConnectionListeners() {
			var instance = ArenaStars.instance;
			instance.OnServerEvent -= OnServerEvent;
		}

		#endregion
	}
}
