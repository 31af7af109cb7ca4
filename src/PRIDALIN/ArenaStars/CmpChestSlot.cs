/*
 * Drives one chest slot in the UI, showing an empty slot or a locked, unlocking or unlocked chest.
 * Spawn takes an instance from the prefab and runs Instafind once to cache its child components by
 * name. SetContent stores the chest and calls Refresh, which fills the icon and arena label,
 * switches to the one panel that matches the chest's state, and points the border button's click
 * callback at that state's handler. Tick keeps the unlocking countdown current. The click handlers
 * send unlock and open requests through PlayerDataMediator, and NotInServerRequest is the
 * completion callback that clears inServerRequest.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpChestSlot : TinyCmp
	{
		/// <summary>
		/// The chest this slot shows; null means an empty slot, and Refresh then draws the "none"
		/// panel.
		/// </summary>
		public ChestInst chest;
		/// <summary>
		/// Divisor SetLockedTime uses to split UnlockTimeSeconds into whole hours and leftover
		/// minutes.
		/// </summary>
		private const int SECONDS_IN_HOUR = 3600;
		/// <summary>
		/// One key serves two calls: ObjFromPrefab uses it to spawn the slot and
		/// TinyObjectPooling.Despawn uses it in Destroy, so both calls see the same name.
		/// </summary>
		private const string CMP_NAME = "CmpChestSlot";
		/// <summary>
		/// Shared by every slot and passed by ref to ObjFromPrefab, which can fill it on first use
		/// so later spawns reuse it.
		/// </summary>
		private static GameObject prefab;

		//BEGIN AUTO-GENERATED: UISetter
		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public BoxCollider2D chestBorder_BoxCollider2D;
		[System.NonSerialized] public TinyButton chestBorder_TinyButton;
		[System.NonSerialized] public TinyLabel ArenaLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel UnlockingTimeVal_TinyLabel;
		[System.NonSerialized] public TinyLabel UnlockingStateLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel UnlockingCurrencyLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel UnlockedStateLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel LockedHourLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel LockedHRLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel LockedMinuteLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel LockedMINLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel LockedLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel noneLabel_TinyLabel;
		[System.NonSerialized] public Transform CmpChestSlot_Transform;
		[System.NonSerialized] public Transform chestBorder_Transform;
		[System.NonSerialized] public Transform chestSprite_Transform;
		[System.NonSerialized] public Transform ArenaLabel_Transform;
		[System.NonSerialized] public Transform Unlocking_Transform;
		[System.NonSerialized] public Transform chestInnerUnlocking_Transform;
		[System.NonSerialized] public Transform chestFillUnlocking_Transform;
		[System.NonSerialized] public Transform UnlockingTimeRemainingIcon_Transform;
		[System.NonSerialized] public Transform UnlockingTimeRemaning_Transform;
		[System.NonSerialized] public Transform UnlockingTimeVal_Transform;
		[System.NonSerialized] public Transform UnlockingStateLabel_Transform;
		[System.NonSerialized] public Transform UnlockingCurrencyLabel_Transform;
		[System.NonSerialized] public Transform UnlockingCurrencySprite_Transform;
		[System.NonSerialized] public Transform Unlocked_Transform;
		[System.NonSerialized] public Transform chestInnerUnlocked_Transform;
		[System.NonSerialized] public Transform chestFillUnlocked_Transform;
		[System.NonSerialized] public Transform glowSprite_Transform;
		[System.NonSerialized] public Transform glowSpriteSoft_Transform;
		[System.NonSerialized] public Transform UnlockedStateLabel_Transform;
		[System.NonSerialized] public Transform Locked_Transform;
		[System.NonSerialized] public Transform chestInnerLocked_Transform;
		[System.NonSerialized] public Transform chestFillLocked_Transform;
		[System.NonSerialized] public Transform LockedTimeRemaning_Transform;
		[System.NonSerialized] public Transform LockedTimeRemainingIcon_Transform;
		[System.NonSerialized] public Transform LockedHour_Transform;
		[System.NonSerialized] public Transform LockedHourLabel_Transform;
		[System.NonSerialized] public Transform LockedHRLabel_Transform;
		[System.NonSerialized] public Transform LockedMinute_Transform;
		[System.NonSerialized] public Transform LockedMinuteLabel_Transform;
		[System.NonSerialized] public Transform LockedMINLabel_Transform;
		[System.NonSerialized] public Transform LockedLabel_Transform;
		[System.NonSerialized] public Transform None_Transform;
		[System.NonSerialized] public Transform noneLabel_Transform;
		[System.NonSerialized] public UIGrid LockedTimeRemaning_UIGrid;
		[System.NonSerialized] public UILabel ArenaLabel_UILabel;
		[System.NonSerialized] public UILabel UnlockingTimeVal_UILabel;
		[System.NonSerialized] public UILabel UnlockingStateLabel_UILabel;
		[System.NonSerialized] public UILabel UnlockingCurrencyLabel_UILabel;
		[System.NonSerialized] public UILabel UnlockedStateLabel_UILabel;
		[System.NonSerialized] public UILabel LockedHourLabel_UILabel;
		[System.NonSerialized] public UILabel LockedHRLabel_UILabel;
		[System.NonSerialized] public UILabel LockedMinuteLabel_UILabel;
		[System.NonSerialized] public UILabel LockedMINLabel_UILabel;
		[System.NonSerialized] public UILabel LockedLabel_UILabel;
		[System.NonSerialized] public UILabel noneLabel_UILabel;
		[System.NonSerialized] public UILiveEffect chestBorder_UILiveEffect;
		[System.NonSerialized] public UILiveEffect UnlockingTimeRemainingIcon_UILiveEffect;
		[System.NonSerialized] public UILiveEffect glowSprite_UILiveEffect;
		[System.NonSerialized] public UISprite chestBorder_UISprite;
		[System.NonSerialized] public UISprite chestSprite_UISprite;
		[System.NonSerialized] public UISprite chestInnerUnlocking_UISprite;
		[System.NonSerialized] public UISprite chestFillUnlocking_UISprite;
		[System.NonSerialized] public UISprite UnlockingTimeRemainingIcon_UISprite;
		[System.NonSerialized] public UISprite UnlockingCurrencySprite_UISprite;
		[System.NonSerialized] public UISprite chestInnerUnlocked_UISprite;
		[System.NonSerialized] public UISprite chestFillUnlocked_UISprite;
		[System.NonSerialized] public UISprite glowSprite_UISprite;
		[System.NonSerialized] public UISprite glowSpriteSoft_UISprite;
		[System.NonSerialized] public UISprite chestInnerLocked_UISprite;
		[System.NonSerialized] public UISprite chestFillLocked_UISprite;
		[System.NonSerialized] public UISprite LockedTimeRemainingIcon_UISprite;
		[System.NonSerialized] public UIWidget LockedHour_UIWidget;
		[System.NonSerialized] public UIWidget LockedMinute_UIWidget;
		//END AUTO-GENERATED: UISetter

		public bool inServerRequest;

		//BEGIN AUTO-GENERATED: UISetterInstaFind
		private void Instafind()
		{
			System.Collections.Generic.Dictionary<string, Component> dic;

			// Builds a dictionary from the component keys under this object; each Set below pulls
			// one field out of it by the key "<objectName>_<ComponentType>".
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;

			InstaFinderUtils.Set(ref chestBorder_BoxCollider2D, "chestBorder_BoxCollider2D", dic); 
			InstaFinderUtils.Set(ref chestBorder_TinyButton, "chestBorder_TinyButton", dic); 
			InstaFinderUtils.Set(ref ArenaLabel_TinyLabel, "ArenaLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref UnlockingTimeVal_TinyLabel, "UnlockingTimeVal_TinyLabel", dic); 
			InstaFinderUtils.Set(ref UnlockingStateLabel_TinyLabel, "UnlockingStateLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref UnlockingCurrencyLabel_TinyLabel, "UnlockingCurrencyLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref UnlockedStateLabel_TinyLabel, "UnlockedStateLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref LockedHourLabel_TinyLabel, "LockedHourLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref LockedHRLabel_TinyLabel, "LockedHRLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref LockedMinuteLabel_TinyLabel, "LockedMinuteLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref LockedMINLabel_TinyLabel, "LockedMINLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref LockedLabel_TinyLabel, "LockedLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref noneLabel_TinyLabel, "noneLabel_TinyLabel", dic); 
			InstaFinderUtils.Set(ref CmpChestSlot_Transform, "CmpChestSlot_Transform", dic); 
			InstaFinderUtils.Set(ref chestBorder_Transform, "chestBorder_Transform", dic); 
			InstaFinderUtils.Set(ref chestSprite_Transform, "chestSprite_Transform", dic); 
			InstaFinderUtils.Set(ref ArenaLabel_Transform, "ArenaLabel_Transform", dic); 
			InstaFinderUtils.Set(ref Unlocking_Transform, "Unlocking_Transform", dic); 
			InstaFinderUtils.Set(ref chestInnerUnlocking_Transform, "chestInnerUnlocking_Transform", dic); 
			InstaFinderUtils.Set(ref chestFillUnlocking_Transform, "chestFillUnlocking_Transform", dic); 
			InstaFinderUtils.Set(ref UnlockingTimeRemainingIcon_Transform, "UnlockingTimeRemainingIcon_Transform", dic); 
			InstaFinderUtils.Set(ref UnlockingTimeRemaning_Transform, "UnlockingTimeRemaning_Transform", dic); 
			InstaFinderUtils.Set(ref UnlockingTimeVal_Transform, "UnlockingTimeVal_Transform", dic); 
			InstaFinderUtils.Set(ref UnlockingStateLabel_Transform, "UnlockingStateLabel_Transform", dic); 
			InstaFinderUtils.Set(ref UnlockingCurrencyLabel_Transform, "UnlockingCurrencyLabel_Transform", dic); 
			InstaFinderUtils.Set(ref UnlockingCurrencySprite_Transform, "UnlockingCurrencySprite_Transform", dic); 
			InstaFinderUtils.Set(ref Unlocked_Transform, "Unlocked_Transform", dic); 
			InstaFinderUtils.Set(ref chestInnerUnlocked_Transform, "chestInnerUnlocked_Transform", dic); 
			InstaFinderUtils.Set(ref chestFillUnlocked_Transform, "chestFillUnlocked_Transform", dic); 
			InstaFinderUtils.Set(ref glowSprite_Transform, "glowSprite_Transform", dic); 
			InstaFinderUtils.Set(ref glowSpriteSoft_Transform, "glowSpriteSoft_Transform", dic); 
			InstaFinderUtils.Set(ref UnlockedStateLabel_Transform, "UnlockedStateLabel_Transform", dic); 
			InstaFinderUtils.Set(ref Locked_Transform, "Locked_Transform", dic); 
			InstaFinderUtils.Set(ref chestInnerLocked_Transform, "chestInnerLocked_Transform", dic); 
			InstaFinderUtils.Set(ref chestFillLocked_Transform, "chestFillLocked_Transform", dic); 
			InstaFinderUtils.Set(ref LockedTimeRemaning_Transform, "LockedTimeRemaning_Transform", dic); 
			InstaFinderUtils.Set(ref LockedTimeRemainingIcon_Transform, "LockedTimeRemainingIcon_Transform", dic); 
			InstaFinderUtils.Set(ref LockedHour_Transform, "LockedHour_Transform", dic); 
			InstaFinderUtils.Set(ref LockedHourLabel_Transform, "LockedHourLabel_Transform", dic); 
			InstaFinderUtils.Set(ref LockedHRLabel_Transform, "LockedHRLabel_Transform", dic); 
			InstaFinderUtils.Set(ref LockedMinute_Transform, "LockedMinute_Transform", dic); 
			InstaFinderUtils.Set(ref LockedMinuteLabel_Transform, "LockedMinuteLabel_Transform", dic); 
			InstaFinderUtils.Set(ref LockedMINLabel_Transform, "LockedMINLabel_Transform", dic); 
			InstaFinderUtils.Set(ref LockedLabel_Transform, "LockedLabel_Transform", dic); 
			InstaFinderUtils.Set(ref None_Transform, "None_Transform", dic); 
			InstaFinderUtils.Set(ref noneLabel_Transform, "noneLabel_Transform", dic); 
			InstaFinderUtils.Set(ref LockedTimeRemaning_UIGrid, "LockedTimeRemaning_UIGrid", dic); 
			InstaFinderUtils.Set(ref ArenaLabel_UILabel, "ArenaLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref UnlockingTimeVal_UILabel, "UnlockingTimeVal_UILabel", dic); 
			InstaFinderUtils.Set(ref UnlockingStateLabel_UILabel, "UnlockingStateLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref UnlockingCurrencyLabel_UILabel, "UnlockingCurrencyLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref UnlockedStateLabel_UILabel, "UnlockedStateLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref LockedHourLabel_UILabel, "LockedHourLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref LockedHRLabel_UILabel, "LockedHRLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref LockedMinuteLabel_UILabel, "LockedMinuteLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref LockedMINLabel_UILabel, "LockedMINLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref LockedLabel_UILabel, "LockedLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref noneLabel_UILabel, "noneLabel_UILabel", dic); 
			InstaFinderUtils.Set(ref chestBorder_UILiveEffect, "chestBorder_UILiveEffect", dic); 
			InstaFinderUtils.Set(ref UnlockingTimeRemainingIcon_UILiveEffect, "UnlockingTimeRemainingIcon_UILiveEffect", dic); 
			InstaFinderUtils.Set(ref glowSprite_UILiveEffect, "glowSprite_UILiveEffect", dic); 
			InstaFinderUtils.Set(ref chestBorder_UISprite, "chestBorder_UISprite", dic); 
			InstaFinderUtils.Set(ref chestSprite_UISprite, "chestSprite_UISprite", dic); 
			InstaFinderUtils.Set(ref chestInnerUnlocking_UISprite, "chestInnerUnlocking_UISprite", dic); 
			InstaFinderUtils.Set(ref chestFillUnlocking_UISprite, "chestFillUnlocking_UISprite", dic); 
			InstaFinderUtils.Set(ref UnlockingTimeRemainingIcon_UISprite, "UnlockingTimeRemainingIcon_UISprite", dic); 
			InstaFinderUtils.Set(ref UnlockingCurrencySprite_UISprite, "UnlockingCurrencySprite_UISprite", dic); 
			InstaFinderUtils.Set(ref chestInnerUnlocked_UISprite, "chestInnerUnlocked_UISprite", dic); 
			InstaFinderUtils.Set(ref chestFillUnlocked_UISprite, "chestFillUnlocked_UISprite", dic); 
			InstaFinderUtils.Set(ref glowSprite_UISprite, "glowSprite_UISprite", dic); 
			InstaFinderUtils.Set(ref glowSpriteSoft_UISprite, "glowSpriteSoft_UISprite", dic); 
			InstaFinderUtils.Set(ref chestInnerLocked_UISprite, "chestInnerLocked_UISprite", dic); 
			InstaFinderUtils.Set(ref chestFillLocked_UISprite, "chestFillLocked_UISprite", dic); 
			InstaFinderUtils.Set(ref LockedTimeRemainingIcon_UISprite, "LockedTimeRemainingIcon_UISprite", dic); 
			InstaFinderUtils.Set(ref LockedHour_UIWidget, "LockedHour_UIWidget", dic); 
			InstaFinderUtils.Set(ref LockedMinute_UIWidget, "LockedMinute_UIWidget", dic); 

			// Records the starting depth of every UIWidget under the slot root in _initialDepths,
			// keyed by widget. This needs CmpChestSlot_Transform to have been found by the Set
			// calls above.
			UIWidget[] widgets = CmpChestSlot_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => _initialDepths.Add(w, w.depth));
		}
		//END AUTO-GENERATED: UISetterInstaFind

		public static CmpChestSlot Spawn(Transform parent)
		{
			// The static prefab goes in by ref, so the first spawn can cache it for all later
			// slots.
			CmpChestSlot h = TinyCmp.ObjFromPrefab<CmpChestSlot>(ref prefab, CMP_NAME, parent);

			// An instance that was despawned and spawned again already has its references, so the
			// dictionary lookup runs once per instance.
			if (!h.instafound)
			{
				h.Instafind();
			}

			return h;
		}

		public override void Destroy()
		{
			// Base cleanup runs first, and then the object goes back to the pool under the same
			// name Spawn uses.
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// Passing null is allowed and clears the slot to the empty display.
		/// </summary>
		public void SetContent(ChestInst chest)
		{
			this.chest = chest;

			Refresh();
		}

		public void Refresh()
		{
			if (this.chest == null)
			{
				DisplayNoChest();
				return;
			}

			// Icon and arena label are set before the switch, so every state shows them. A state
			// other than the three handled here only updates those two and leaves the panels as
			// they were.
			SetGenericChestData();

			switch (this.chest.CurrentState)
			{
				case ChestState.Locked:
					DisplayLockedChest();
					break;
				case ChestState.Unlocked:
					DisplayUnlockedChest();
					break;
				case ChestState.Unlocking:
					DisplayUnlockingChest();
					break;
			}
		}

		/// <summary>
		/// Called with a frame delta, which this method does not read. While the chest is unlocking
		/// it refreshes the gem cost and countdown, or switches to the unlocked panel once no time
		/// is left. After that, Refresh always redraws from CurrentState, so the unlocked panel
		/// only stays if the chest itself reports Unlocked.
		/// </summary>
		public void Tick(float dt)
		{
			// If chest is unlocking, displaying the unlocking timer
			if (this.chest != null && this.chest.CurrentState == ChestState.Unlocking)
			{
				// Time left until the chest's unlock moment, measured by TinyApiServer; zero or
				// negative means the countdown has ended.
				System.TimeSpan timeLeft = TinyApiServer.GetTimeSpanUntil(this.chest.openedAfterUnixTime);
				if (timeLeft.TotalSeconds > 0)
				{
					SetUnlockingGemCost();
					SetUnlockingTime();
				}
				else
				{
					DisplayUnlockedChest();
				}
			}

			Refresh();
		}

		private void SetUnlockingGemCost()
		{
			// Gem cost to finish unlocking right away, formatted with ToCommaString.
			this.UnlockingCurrencyLabel_UILabel.text = this.chest.SpeedUpUnlockingGemCost.ToCommaString();
		}

		private void SetUnlockingTime()
		{
			// Guarded because the countdown label can be requested when no chest is set.
			if (this.chest != null)
			{
				var timeLeft = TinyApiServer.GetTimeSpanUntil(this.chest.openedAfterUnixTime);
				this.UnlockingTimeVal_UILabel.text = timeLeft.ToHMSTimeLeftString();
			}
		}

		private void SetLockedTime()
		{
			// Example: 5400 seconds gives hours = 5400/3600 = 1 and minutes = (5400 % 3600)/60 =
			// 30. For 3600 it is 1 and 0, so the minute group is hidden. Under 60 seconds both
			// groups hide. Leftover seconds are dropped.
			int seconds = this.chest.UnlockTimeSeconds;
			int minutes = (seconds % SECONDS_IN_HOUR) / 60;
			int hours = seconds / SECONDS_IN_HOUR;
			
			this.LockedHourLabel_UILabel.text = hours.ToString();
			this.LockedMinuteLabel_UILabel.text = minutes.ToString();
			this.LockedHour_Transform.SetActive(hours > 0);
			this.LockedMinute_Transform.SetActive(minutes > 0);

			// The grid is laid out again after the hour and minute groups are turned on or off, so
			// the visible ones close up without a gap.
			this.LockedTimeRemaning_UIGrid.Reposition();
		}

		private void DisplayNoChest()
		{
			// Empty slot: no border effect, blank icon and label, and a border of Color.black *
			// 0.6f, which scales alpha too and so gives black at 60% opacity.
			chestBorder_UILiveEffect.enabled = false;
			this.chestSprite_UISprite.spriteName = string.Empty;
			this.ArenaLabel_UILabel.text = string.Empty;
			this.chestBorder_UISprite.color = Color.black * 0.6f;
			this.Locked_Transform.SetActive(false);
			this.Unlocked_Transform.SetActive(false);
			this.Unlocking_Transform.SetActive(false);
			this.None_Transform.SetActive(true);
			// Tapping an empty slot only plays a sound; no request or popup follows.
			this.chestBorder_TinyButton.clickCallback = () =>
			{
				Game.PlaySound(eSoundFXType.UI_MenuNochest);
			};
		}

		private void DisplayUnlockingChest()
		{
			chestBorder_UILiveEffect.enabled = true;
			// Unlocking chests float without bulging; the unlocked display turns bulge on instead.
			chestBorder_UILiveEffect.floatAmount = 15f;
			chestBorder_UILiveEffect.bulge = false;

			this.chestBorder_UISprite.color = Color.black;
			this.Locked_Transform.SetActive(false);
			this.Unlocked_Transform.SetActive(false);
			this.Unlocking_Transform.SetActive(true);
			this.None_Transform.SetActive(false);

			// Countdown and gem cost are filled at once so the panel is correct before the next
			// Tick.
			this.SetUnlockingTime();
			this.SetUnlockingGemCost();

			// Check if chest is tutorial chest, in this case we hide the rush button
			bool tutorial_chest = this.chest.chestDefId == ChestDef.ID_TUTORIAL_CHEST;

			// The rush label and the gem cost label both hide for the tutorial chest.
			this.UnlockingStateLabel_Transform.SetActive( ! tutorial_chest);
			this.UnlockingCurrencyLabel_Transform.SetActive( ! tutorial_chest);

			// The cast to System.Action gives the conditional expression a type, since null and a
			// method group have none alone. For the tutorial chest a tap on the border runs
			// nothing.
			this.chestBorder_TinyButton.clickCallback = tutorial_chest ? null : (System.Action)RushClicked;
		}

		private void DisplayLockedChest()
		{
			// When some chest is already unlocking, the locked label says one is in progress;
			// otherwise it invites a tap to start.
			bool chestUnlocking = PlayerManager.ChestsUnlocking();
			string LocKey = chestUnlocking ? "ui_chest_in_progress" : "ui_chest_tap_to_start";
			LockedLabel_UILabel.text = TinyLoc.GetText(LocKey);

			chestBorder_UILiveEffect.enabled = false;

			this.chestBorder_UISprite.color = Color.black;
			this.Locked_Transform.SetActive(true);
			this.Unlocked_Transform.SetActive(false);
			this.Unlocking_Transform.SetActive(false);
			this.None_Transform.SetActive(false);
			// UnlockClicked decides on tap whether to start unlocking or show the info popup.
			this.chestBorder_TinyButton.clickCallback = UnlockClicked;


			// Runs after the locked panel is active, so toggling the hour and minute groups and
			// laying out the grid act on visible objects.
			this.SetLockedTime();
		}

		private void DisplayUnlockedChest()
		{
			// floatAmount is not set here, so it keeps whatever value it last had on this effect.
			chestBorder_UILiveEffect.enabled = true;
			chestBorder_UILiveEffect.bulge = true;

			this.chestBorder_UISprite.color = Color.black;
			this.Locked_Transform.SetActive(false);
			this.Unlocked_Transform.SetActive(true);
			this.Unlocking_Transform.SetActive(false);
			this.None_Transform.SetActive(false);
			// On the unlocked panel a tap opens the chest.
			this.chestBorder_TinyButton.clickCallback = OpenClicked;
		}

		private void SetGenericChestData()
		{
			// Set chest icon
			this.chestSprite_UISprite.spriteName = this.chest.Def.icon;

			// Set arena label
			bool isTopArena = false;
			// isTopArena is fetched but does not affect the label.
			ArenaDefinition arenaDef = DefManager.arenaDefs.GetArenaForTierNumber(this.chest.tier, out isTopArena);

			// Cleared first, so a tier with no arena definition shows a blank label instead of
			// text left from an earlier chest.
			this.ArenaLabel_UILabel.text = string.Empty;
			if (arenaDef != null)
			{
				// Tier 0 shows the localized training-chest text instead of the arena's tier name.
				if (this.chest.tier == 0)
				{
					// An arena definition must still exist for tier 0, or the label stays blank.
					this.ArenaLabel_UILabel.text = TinyLoc.GetText("ui_training_chest");
				}
				else
				{
					this.ArenaLabel_UILabel.text = arenaDef.TierName;
				}
			}
		}

		private void RushClicked()
		{
			// Taps count only on the main screen and outside a scripted tutorial battle; the same
			// check guards OpenClicked and UnlockClicked.
			if (ArenaStars.State != ApplicationState.MainScreen || TutorialManager.InScriptedBattle) return;
			Game.PlaySound(eSoundFXType.UI_ButtonPositive);
			// Opens the chest info popup for this chest, where the unlock can be sped up.
			ChestInfoContent w = new ChestInfoContent { inst = this.chest };
			TinyUI.Queue<PopupChestInfo>(true, w);
		}

		private void OpenClicked()
		{
			if (ArenaStars.State != ApplicationState.MainScreen || TutorialManager.InScriptedBattle) return;
			// Flashes over the border before the open request so the tap shows at once.
			ScreenMain.instance.FullFlash(this.chestBorder_Transform, ArenaStars.GameDefinition.fullFlashHighlight);
			Game.PlaySound(eSoundFXType.UI_ButtonPositive);
            // NotInServerRequest is passed as the callback that runs when the request completes.
            PlayerDataMediator.OpenChest(this.chest, false, NotInServerRequest);
		}

        /// <summary>
        /// Completion callback for both the unlock and open requests. It clears the request flag,
        /// and if the chest is now unlocking it fades in the inner unlocking sprite through a
        /// coroutine run by GAME.RunCR.
        /// </summary>
        private void NotInServerRequest()
        {
			inServerRequest = false;
			if (chest != null)
			{
				if (chest.CurrentState == ChestState.Unlocking)
				{
					GAME.RunCR(ScreenMain.instance.FadeInCR(chestInnerUnlocking_UISprite, 1, 0));
				}
			}
		}
        

		/// <summary>
		/// Starts an unlock only when no chest is unlocking. Otherwise it shows the info popup with
		/// the locked sound, so this path keeps at most one chest unlocking at a time.
		/// </summary>
		private void UnlockClicked()
		{
			if (ArenaStars.State != ApplicationState.MainScreen || TutorialManager.InScriptedBattle) return;
			bool chestUnlocking = PlayerManager.ChestsUnlocking();

			if (!chestUnlocking)
			{
				Game.PlaySound(eSoundFXType.UI_ButtonPositive);
				ScreenMain.instance.FullFlash(this.chestBorder_Transform, ArenaStars.GameDefinition.fullFlashHighlight);
				// Set before the request, so it stays true until NotInServerRequest runs.
				inServerRequest = true;
				PlayerDataMediator.UnlockChest(this.chest, NotInServerRequest);
			}
			else
			{
				ChestInfoContent w = new ChestInfoContent { inst = this.chest };
				TinyUI.Queue<PopupChestInfo>(true, w);
				Game.PlaySound(eSoundFXType.UIUnitLocked);
			}
		}

		// ONLY TO BE CALLED ONCE AFTER TUTORIAL
		public System.Collections.IEnumerator FakeChestTutorialUnlock()
		{
			// Adding fake card
			System.Collections.Generic.List<CardInst> fakeCards = new System.Collections.Generic.List<CardInst>();
			// The tutorial rewards come from the global starting inventory chest definition, not
			// from this slot's chest.
			var startingChest = DefManager.globalGameDefs.startingInventoryChest;
			for (int r = 0; r < startingChest.rewards.Length; r++)
			{
				RewardInst reward = startingChest.rewards[r];
				// Only Card rewards become CardInst entries, each at level 1 with progress equal
				// to the reward amount; other reward types stay only in rewardData.rewards.
				if (reward.rewardType == eRewardType.Card)
				{
					CardInst card = new CardInst();
					card.cardDefId = reward.defId;
					card.level = 1;
					card.progress = reward.amount;

					fakeCards.Add(card);
				}
			}

			// Built locally instead of taken from a server reply. It copies the current currency
			// balances as the server balances, sets both updated balances to 0, gives no chest
			// rewards, and marks itself valid.
			RewardData rewardData = new RewardData();
			rewardData.rewards = startingChest.rewards;
			rewardData.chestRewards = new ChestRewardData[0];
			rewardData.serverHardCurrencyBalance = PlayerManager.HardCurrency;
			rewardData.serverSoftCurrencyBalance = PlayerManager.SoftCurrency;
			rewardData.updatedCards = fakeCards.ToArray();
			rewardData.updatedHardCurrencyBalance = 0;
			rewardData.updatedSoftCurrencyBalance = 0;
			rewardData.valid = true;

			// The callback flips this captured flag, and the loop below yields one frame at a time
			// until it is set.
			bool chestOpened = false;
			System.Action completeCallback = () =>
			{
				chestOpened = true;
			};

			// Uses this.chest's definition id, so the slot must hold a chest when this coroutine
			// runs.
			ScreenOverlay.instance.ShowRewards(rewardData, this.chest.chestDefId, eMainSelectionType.Home, completeCallback);

			// Empties the player's chest list and redraws the home chests while the rewards
			// overlay is still showing; this slot's own chest field is not cleared here.
			PlayerManager.playerData.chests = new ChestInst[0];
			InnerScreenHome.instance.UpdateChests();
			// The coroutine ends only after ShowRewards calls completeCallback, so a caller that
			// waits on it resumes after the rewards are dismissed.
			while (!chestOpened)
			{
				yield return null;
			}
		}
	}
}
