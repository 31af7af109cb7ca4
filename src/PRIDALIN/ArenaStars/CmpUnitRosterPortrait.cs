/*
 * Drives one card portrait in a unit roster: it shows the card's icon, mana cost, level progress,
 * "new" badge and selection buttons, and turns clicks into callbacks and detail popups. Spawn
 * creates an instance and binds its child components once through Instafind. SetContent must run
 * before the other methods, because it resets state, stores the callbacks and spawns the progress
 * bar and mana display. SetSelected then decides which buttons show. Clicked, UseClick,
 * CancelClicked and InfoClick react to input, and Tick slides the portrait toward the height that
 * selection chose.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
namespace PRIDALIN.ArenaStars{
	public class CmpUnitRosterPortrait : TinyCmp {
		const string CMP_NAME = "CmpUnitRosterPortrait";
		/// <summary>
		/// Prefab cache shared by all instances; Spawn passes it by ref to ObjFromPrefab together
		/// with CMP_NAME.
		/// </summary>
		static GameObject prefab;
		[NonSerialized]public BoxCollider2D TeamFighterSprite_BoxCollider2D;
		[NonSerialized]public BoxCollider2D upgradeButton_BoxCollider2D;
		[NonSerialized]public BoxCollider2D InfoButton_BoxCollider2D;
		[NonSerialized]public BoxCollider2D UseButton_BoxCollider2D;
		[NonSerialized]public BoxCollider2D CancelButton_BoxCollider2D;
		[NonSerialized]public TinyButton TeamFighterSprite_TinyButton;
		[NonSerialized]public TinyButton upgradeButton_TinyButton;
		[NonSerialized]public TinyButton InfoButton_TinyButton;
		[NonSerialized]public TinyButton UseButton_TinyButton;
		[NonSerialized]public TinyButton CancelButton_TinyButton;
		[NonSerialized]public TinyCenterOnClick TeamFighterSprite_TinyCenterOnClick;
		[NonSerialized]public TinyCenterOnClick upgradeButton_TinyCenterOnClick;
		[NonSerialized]public TinyLabel upgradeLabel_TinyLabel;
		[NonSerialized]public TinyLabel InUseLabel_TinyLabel;
		[NonSerialized]public TinyLabel InfoButtonlabel_TinyLabel;
		[NonSerialized]public TinyLabel UseButtonlabel_TinyLabel;
		[NonSerialized]public TinyLabel CancelButtonlabel_TinyLabel;
		[NonSerialized]public TinyLabel NewLabel_TinyLabel;
		[NonSerialized]public Transform CmpUnitRosterPortrait_Transform;
		[NonSerialized]public Transform TeamFighterBorderBacking_Transform;
		[NonSerialized]public Transform TeamFighterBorder_Transform;
		[NonSerialized]public Transform TeamFighterSprite_Transform;
		[NonSerialized]public Transform SelectedSprite_Transform;
		[NonSerialized]public Transform UnitProgressDock_Transform;
		[NonSerialized]public Transform upgradeContainer_Transform;
		[NonSerialized]public Transform Arrow_Transform;
		[NonSerialized]public Transform ArrowInner_Transform;
		[NonSerialized]public Transform upgradeButton_Transform;
		[NonSerialized]public Transform upgradeLabel_Transform;
		[NonSerialized]public Transform UpgradeBlack_Transform;
		[NonSerialized]public Transform upgradeBacking_Transform;
		[NonSerialized]public Transform ManaCostDock_Transform;
		[NonSerialized]public Transform selectedOutline_Transform;
		[NonSerialized]public Transform InUseLabel_Transform;
		[NonSerialized]public Transform InfoButton_Transform;
		[NonSerialized]public Transform InfoButtonInner_Transform;
		[NonSerialized]public Transform InfoBlack_Transform;
		[NonSerialized]public Transform InfoButtonlabel_Transform;
		[NonSerialized]public Transform UseButton_Transform;
		[NonSerialized]public Transform UseButtonInner_Transform;
		[NonSerialized]public Transform UseBlack_Transform;
		[NonSerialized]public Transform UseButtonlabel_Transform;
		[NonSerialized]public Transform CancelButton_Transform;
		[NonSerialized]public Transform CancelButtonInner_Transform;
		[NonSerialized]public Transform CancelBlack_Transform;
		[NonSerialized]public Transform CancelButtonlabel_Transform;
		[NonSerialized]public Transform NewContainer_Transform;
		[NonSerialized]public Transform NewLabel_Transform;
		[NonSerialized]public UIDragScrollView TeamFighterSprite_UIDragScrollView;
		[NonSerialized]public UILabel upgradeLabel_UILabel;
		[NonSerialized]public UILabel InUseLabel_UILabel;
		[NonSerialized]public UILabel InfoButtonlabel_UILabel;
		[NonSerialized]public UILabel UseButtonlabel_UILabel;
		[NonSerialized]public UILabel CancelButtonlabel_UILabel;
		[NonSerialized]public UILabel NewLabel_UILabel;
		[NonSerialized]public UILiveEffect Arrow_UILiveEffect;
		[NonSerialized]public UILiveEffect ArrowInner_UILiveEffect;
		[NonSerialized]public UILiveEffect upgradeButton_UILiveEffect;
		[NonSerialized]public UISprite TeamFighterBorderBacking_UISprite;
		[NonSerialized]public UISprite TeamFighterBorder_UISprite;
		[NonSerialized]public UISprite TeamFighterSprite_UISprite;
		[NonSerialized]public UISprite SelectedSprite_UISprite;
		[NonSerialized]public UISprite Arrow_UISprite;
		[NonSerialized]public UISprite ArrowInner_UISprite;
		[NonSerialized]public UISprite upgradeButton_UISprite;
		[NonSerialized]public UISprite UpgradeBlack_UISprite;
		[NonSerialized]public UISprite upgradeBacking_UISprite;
		[NonSerialized]public UISprite selectedOutline_UISprite;
		[NonSerialized]public UISprite InfoButton_UISprite;
		[NonSerialized]public UISprite InfoButtonInner_UISprite;
		[NonSerialized]public UISprite InfoBlack_UISprite;
		[NonSerialized]public UISprite UseButton_UISprite;
		[NonSerialized]public UISprite UseButtonInner_UISprite;
		[NonSerialized]public UISprite UseBlack_UISprite;
		[NonSerialized]public UISprite CancelButton_UISprite;
		[NonSerialized]public UISprite CancelButtonInner_UISprite;
		[NonSerialized]public UISprite CancelBlack_UISprite;
		[NonSerialized]public UISprite NewContainer_UISprite;
		[NonSerialized]public UIWidget CmpUnitRosterPortrait_UIWidget;
		/// <summary>
		/// Set by Instafind, so Spawn can skip the component lookup for an instance that has
		/// already done it.
		/// </summary>
		[NonSerialized]public bool instafound;
		void Instafind() {
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref TeamFighterSprite_BoxCollider2D, "TeamFighterSprite_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref upgradeButton_BoxCollider2D, "upgradeButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref InfoButton_BoxCollider2D, "InfoButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref UseButton_BoxCollider2D, "UseButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref CancelButton_BoxCollider2D, "CancelButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref TeamFighterSprite_TinyButton, "TeamFighterSprite_TinyButton", dic);
			InstaFinderUtils.Set(ref upgradeButton_TinyButton, "upgradeButton_TinyButton", dic);
			InstaFinderUtils.Set(ref InfoButton_TinyButton, "InfoButton_TinyButton", dic);
			InstaFinderUtils.Set(ref UseButton_TinyButton, "UseButton_TinyButton", dic);
			InstaFinderUtils.Set(ref CancelButton_TinyButton, "CancelButton_TinyButton", dic);
			InstaFinderUtils.Set(ref TeamFighterSprite_TinyCenterOnClick, "TeamFighterSprite_TinyCenterOnClick", dic);
			InstaFinderUtils.Set(ref upgradeButton_TinyCenterOnClick, "upgradeButton_TinyCenterOnClick", dic);
			InstaFinderUtils.Set(ref upgradeLabel_TinyLabel, "upgradeLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref InUseLabel_TinyLabel, "InUseLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref InfoButtonlabel_TinyLabel, "InfoButtonlabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref UseButtonlabel_TinyLabel, "UseButtonlabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref CancelButtonlabel_TinyLabel, "CancelButtonlabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref NewLabel_TinyLabel, "NewLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref CmpUnitRosterPortrait_Transform, "CmpUnitRosterPortrait_Transform", dic);
			InstaFinderUtils.Set(ref TeamFighterBorderBacking_Transform, "TeamFighterBorderBacking_Transform", dic);
			InstaFinderUtils.Set(ref TeamFighterBorder_Transform, "TeamFighterBorder_Transform", dic);
			InstaFinderUtils.Set(ref TeamFighterSprite_Transform, "TeamFighterSprite_Transform", dic);
			InstaFinderUtils.Set(ref SelectedSprite_Transform, "SelectedSprite_Transform", dic);
			InstaFinderUtils.Set(ref UnitProgressDock_Transform, "UnitProgressDock_Transform", dic);
			InstaFinderUtils.Set(ref upgradeContainer_Transform, "upgradeContainer_Transform", dic);
			InstaFinderUtils.Set(ref Arrow_Transform, "Arrow_Transform", dic);
			InstaFinderUtils.Set(ref ArrowInner_Transform, "ArrowInner_Transform", dic);
			InstaFinderUtils.Set(ref upgradeButton_Transform, "upgradeButton_Transform", dic);
			InstaFinderUtils.Set(ref upgradeLabel_Transform, "upgradeLabel_Transform", dic);
			InstaFinderUtils.Set(ref UpgradeBlack_Transform, "UpgradeBlack_Transform", dic);
			InstaFinderUtils.Set(ref upgradeBacking_Transform, "upgradeBacking_Transform", dic);
			InstaFinderUtils.Set(ref ManaCostDock_Transform, "ManaCostDock_Transform", dic);
			InstaFinderUtils.Set(ref selectedOutline_Transform, "selectedOutline_Transform", dic);
			InstaFinderUtils.Set(ref InUseLabel_Transform, "InUseLabel_Transform", dic);
			InstaFinderUtils.Set(ref InfoButton_Transform, "InfoButton_Transform", dic);
			InstaFinderUtils.Set(ref InfoButtonInner_Transform, "InfoButtonInner_Transform", dic);
			InstaFinderUtils.Set(ref InfoBlack_Transform, "InfoBlack_Transform", dic);
			InstaFinderUtils.Set(ref InfoButtonlabel_Transform, "InfoButtonlabel_Transform", dic);
			InstaFinderUtils.Set(ref UseButton_Transform, "UseButton_Transform", dic);
			InstaFinderUtils.Set(ref UseButtonInner_Transform, "UseButtonInner_Transform", dic);
			InstaFinderUtils.Set(ref UseBlack_Transform, "UseBlack_Transform", dic);
			InstaFinderUtils.Set(ref UseButtonlabel_Transform, "UseButtonlabel_Transform", dic);
			InstaFinderUtils.Set(ref CancelButton_Transform, "CancelButton_Transform", dic);
			InstaFinderUtils.Set(ref CancelButtonInner_Transform, "CancelButtonInner_Transform", dic);
			InstaFinderUtils.Set(ref CancelBlack_Transform, "CancelBlack_Transform", dic);
			InstaFinderUtils.Set(ref CancelButtonlabel_Transform, "CancelButtonlabel_Transform", dic);
			InstaFinderUtils.Set(ref NewContainer_Transform, "NewContainer_Transform", dic);
			InstaFinderUtils.Set(ref NewLabel_Transform, "NewLabel_Transform", dic);
			InstaFinderUtils.Set(ref TeamFighterSprite_UIDragScrollView, "TeamFighterSprite_UIDragScrollView", dic);
			InstaFinderUtils.Set(ref upgradeLabel_UILabel, "upgradeLabel_UILabel", dic);
			InstaFinderUtils.Set(ref InUseLabel_UILabel, "InUseLabel_UILabel", dic);
			InstaFinderUtils.Set(ref InfoButtonlabel_UILabel, "InfoButtonlabel_UILabel", dic);
			InstaFinderUtils.Set(ref UseButtonlabel_UILabel, "UseButtonlabel_UILabel", dic);
			InstaFinderUtils.Set(ref CancelButtonlabel_UILabel, "CancelButtonlabel_UILabel", dic);
			InstaFinderUtils.Set(ref NewLabel_UILabel, "NewLabel_UILabel", dic);
			InstaFinderUtils.Set(ref Arrow_UILiveEffect, "Arrow_UILiveEffect", dic);
			InstaFinderUtils.Set(ref ArrowInner_UILiveEffect, "ArrowInner_UILiveEffect", dic);
			InstaFinderUtils.Set(ref upgradeButton_UILiveEffect, "upgradeButton_UILiveEffect", dic);
			InstaFinderUtils.Set(ref TeamFighterBorderBacking_UISprite, "TeamFighterBorderBacking_UISprite", dic);
			InstaFinderUtils.Set(ref TeamFighterBorder_UISprite, "TeamFighterBorder_UISprite", dic);
			InstaFinderUtils.Set(ref TeamFighterSprite_UISprite, "TeamFighterSprite_UISprite", dic);
			InstaFinderUtils.Set(ref SelectedSprite_UISprite, "SelectedSprite_UISprite", dic);
			InstaFinderUtils.Set(ref Arrow_UISprite, "Arrow_UISprite", dic);
			InstaFinderUtils.Set(ref ArrowInner_UISprite, "ArrowInner_UISprite", dic);
			InstaFinderUtils.Set(ref upgradeButton_UISprite, "upgradeButton_UISprite", dic);
			InstaFinderUtils.Set(ref UpgradeBlack_UISprite, "UpgradeBlack_UISprite", dic);
			InstaFinderUtils.Set(ref upgradeBacking_UISprite, "upgradeBacking_UISprite", dic);
			InstaFinderUtils.Set(ref selectedOutline_UISprite, "selectedOutline_UISprite", dic);
			InstaFinderUtils.Set(ref InfoButton_UISprite, "InfoButton_UISprite", dic);
			InstaFinderUtils.Set(ref InfoButtonInner_UISprite, "InfoButtonInner_UISprite", dic);
			InstaFinderUtils.Set(ref InfoBlack_UISprite, "InfoBlack_UISprite", dic);
			InstaFinderUtils.Set(ref UseButton_UISprite, "UseButton_UISprite", dic);
			InstaFinderUtils.Set(ref UseButtonInner_UISprite, "UseButtonInner_UISprite", dic);
			InstaFinderUtils.Set(ref UseBlack_UISprite, "UseBlack_UISprite", dic);
			InstaFinderUtils.Set(ref CancelButton_UISprite, "CancelButton_UISprite", dic);
			InstaFinderUtils.Set(ref CancelButtonInner_UISprite, "CancelButtonInner_UISprite", dic);
			InstaFinderUtils.Set(ref CancelBlack_UISprite, "CancelBlack_UISprite", dic);
			InstaFinderUtils.Set(ref NewContainer_UISprite, "NewContainer_UISprite", dic);
			InstaFinderUtils.Set(ref CmpUnitRosterPortrait_UIWidget, "CmpUnitRosterPortrait_UIWidget", dic);
			UIWidget[] widgets = CmpUnitRosterPortrait_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
		}
		/// <summary>
		/// Builds or fetches an instance under parent through the shared prefab cache. Instafind
		/// runs only when instafound is still false, so its depth recording happens once per
		/// instance.
		/// </summary>
		public static CmpUnitRosterPortrait Spawn(Transform parent) {
			var c = ObjFromPrefab<CmpUnitRosterPortrait>(ref prefab, CMP_NAME, parent);
			if (c.instafound == false) {    
				c.Instafind();
			}
			return c;
		}
		/// <summary>
		/// Highlights every TinySprite in effects with the button-click highlight and plays a 0.2 s
		/// pop on the root transform. effects is filled by SetContent, so that must have run first.
		/// </summary>
		public void RunEffect() {
			effects.RunFuncOnAll(x => x.Highlight(GameDefinition.buttonClickHighlight));
			TinyCR.Pop(transform, 0.2f, 0.2f);
		}
		/// <summary>
		/// Counts t from 0 to 1 over time seconds on the slowToFast curve and lerps the icon from
		/// white to currentOwnedColor. For an unowned card that colour is DISABLED_COLOR, so the
		/// icon fades from white to disabled. The returned Coroutine lets a caller wait for the
		/// fade to end.
		/// </summary>
		public Coroutine FadeToCurrentColor(float time = 1f) {
			return  GAME.RunCR(TinyCR.FloatCounter(t => {
				TeamFighterSprite_UISprite.color = Color.Lerp(Color.white, currentOwnedColor, t);
			}, 0, 1, time, TinyUI.curves.slowToFast ));
		}
		/// <summary>
		/// Resets the portrait and fills it for one card. A null cardInst means the card is not
		/// owned: level and progress become 0, the icon is tinted disabled and the progress dock is
		/// hidden. Only Troop and Hero card types set the sprite, the mana dock and the progression
		/// row. Any other type leaves up null and isNew false. The method ends with
		/// SetSelected(false), so every new content starts unselected.
		/// </summary>
		public void SetContent(CardDef cardDef, CardInst cardInst, Action<int> clickCallback, Action<int> useCallback, Func<int,bool> validationSelection, bool noButtons = false, Func<bool> effectVisible = null, bool showNew = true, bool selectNoneOnClick = false) {
			onClick = null;
			onLevelUpFinished = null;
			this.selectNoneOnClick = selectNoneOnClick;
			_upgradeReady = false;
			selected = false;
			upgradeContainer_Transform.SetActive(false);
			selectedOutline_Transform.SetActive(false);
			TeamFighterSprite_TinyButton.clickCallback = Clicked;
			InfoButton_TinyButton.clickCallback = InfoClick;
			UseButton_TinyButton.clickCallback = UseClick;
			_noButtons = noButtons;
			UnitProgressDock_Transform.SetActive(true);
			currentOwnedColor = Color.white;
			TeamFighterSprite_UISprite.color = currentOwnedColor;
			upgradeContainer_Transform.SetActive(false);
			InfoButton_Transform.SetActive(false);
			UseButton_Transform.SetActive(false);
			InUseLabel_Transform.SetActive(false);
			CancelButton_Transform.SetActive(false);
			CancelButton_TinyButton.clickCallback = null;
			// The progress bar and mana display are spawned only once per instance and reused on
			// later calls.
			if (_unitProgress == null) {
				_unitProgress = CmpUnitProgressBar.Spawn(UnitProgressDock_Transform);
			}
			// The effects list is built in the same one-time block, from every UIWidget child at
			// that moment. The child named "TeamFighterSprite" becomes iconEffect, which
			// SetSelected later greys out or restores.
			if (_manaDisplay == null) {
				_manaDisplay = CmpManaCostDisplay.Spawn(ManaCostDock_Transform);
				effects = TinySprite.Init( transform.GetComponentsInChildren<UIWidget>() ).ToList();
				for (int i = 0; i < effects.Count; i++)
				{
					var effect = effects[i];
					if ( effect.transform.name == "TeamFighterSprite" ) {
						iconEffect = effect;
					}
				}
			}
			if (iconEffect != null) {
				iconEffect.UseGreyScale(false);
			}
			var u = TinyLoc.GetText("ui_common_upgrade");
			upgradeLabel_UILabel.text = u;
			this.useCallback = useCallback;
			this._clickCallback = clickCallback;
			this._validationSelection = validationSelection;
			// With no click callback, the icon's button, component and collider are all disabled,
			// so the icon takes no clicks.
			TeamFighterSprite_TinyButton.EnableButton(_clickCallback != null);
			TeamFighterSprite_TinyButton.enabled = _clickCallback != null;
			TeamFighterSprite_BoxCollider2D.enabled = _clickCallback != null;
			this.cardInst = cardInst;
			// Ownership comes only from cardInst being non-null. It also drives
			// playSoundDirectFromCode, which is true only for unowned cards.
			var owned = cardInst != null;
			int progress = owned ? cardInst.progress : 0;
			int level = owned ? cardInst.level : 0;
			_maxLevel = false;
			TeamFighterSprite_TinyButton.playSoundDirectFromCode = !owned;

			this._cardDef = cardDef;
			UnitLevelRarityProgression up = null;
			bool isNew = false;
			// Both branches look up progression for the current level and rarity, and the lookup
			// sets _maxLevel through its out parameter. The troop branch shows the mana cost and
			// the hero branch hides the mana dock.
			if (cardDef.cardType == eCardType.Troop) {
				fighterDef =  TinyDefinition.LookupDefinition<TeamFighterDef>(cardDef.typeDefId);
TeamFighterSprite_UISprite.spriteName = fighterDef.fighterUISpriteName;
				ManaCostDock_Transform.SetActive(true);
				_manaDisplay.SetContent(cardDef.manaCost);
				up = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(level, cardDef.rarity, out _maxLevel);
				isNew = PlayerManager.persistentDeviceData.IsCardNew(cardDef.id);
			} else if (cardDef.cardType == eCardType.Hero) {
				_princessDef = TinyDefinition.LookupDefinition<PrincessDef>(cardDef.typeDefId);
				TeamFighterSprite_UISprite.spriteName = _princessDef.uiIconSpriteName;
				ManaCostDock_Transform.SetActive(false);
				up = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(level, cardDef.rarity, out _maxLevel);
				isNew = PlayerManager.persistentDeviceData.IsCardNew(cardDef.id);
			}
			// The badge shows only when the device data marks the card new and the caller allows
			// it with showNew.
			NewContainer_Transform.SetActive(isNew && showNew);

			// At max level or without a progression row, _cost and _progressCost keep whatever
			// values they already held.
			if (!_maxLevel && up != null) {
				_cost = up.cost;
				_progressCost = up.amount;
			}

			// Upgrade readiness compares raw progress with the row's amount. For example, with
			// amount 10, progress 12 gives _upgradeReady true and progress 9 gives false. At max
			// level the bar gets amount 0 and its max flag, and _upgradeReady stays false.
			if (cardInst != null) {
				if (_maxLevel) {
					_upgradeReady = false;
					_unitProgress.SetContent(level, cardInst.progress, 0, true, cardDef.rarity, effectVisible);
				} else if (up != null) {
					_unitProgress.SetContent(level, progress, up.amount, false, cardDef.rarity, effectVisible);
					if (cardInst.progress >= up.amount) {
						_upgradeReady = true;
					} else {
						_upgradeReady = false;
					}
				}
			}else{
				currentOwnedColor = Colors.DISABLED_COLOR;
				TeamFighterSprite_UISprite.color = currentOwnedColor;
				UnitProgressDock_Transform.SetActive(false);
			}
			SetSelected(false);
		}
		/// <summary>
		/// Call this after SetContent, which clears _upgradeReady, onClick and onLevelUpFinished.
		/// The upgrade container opens only when an upgrade is ready and
		/// ScreenMain.currentDisplayUnits has at least one entry. Otherwise the container is hidden
		/// and the callbacks passed here are not stored.
		/// </summary>
		public void SetUpgradeButton(Action onLevelupCallback, Action onClick = null) {
			if (_upgradeReady && ScreenMain.currentDisplayUnits.Count > 0) {
				this.onClick = onClick;
				this.onLevelUpFinished = onLevelupCallback;
				upgradeContainer_Transform.SetActive(true);
				upgradeButton_TinyButton.clickCallback = ClickedUpgradeButton;
			} else {
				upgradeContainer_Transform.SetActive(false);
			}
		}
		/// <summary>
		/// Opens the unit details popup for upgrading. The order of steps is: clear the new flag,
		/// fire onClick, drop any pending cancel button, clear the team-edit selection, then find
		/// the scene prop whose cardDefId matches this card. The second lambda reports once a match
		/// has been found. foundProp stays null when no displayed unit matches, and the request
		/// carries that null. onLevelUpFinished, stored by SetUpgradeButton, becomes the popup's
		/// level-up callback.
		/// </summary>
		public void ClickedUpgradeButton() {
			upgradeContainer_Transform.SetActive(true);
			ClearNewFlag();

			SceneProp foundProp = null;
			onClick.SafeInvoke();
			if (CancelButton_Transform.gameObject.activeInHierarchy) {
				CancelButton_Transform.SetActive(false);
				CancelButton_TinyButton.clickCallback = null;
			}
			if(ScreenTeamEdit.instance != null)
			{
				ScreenTeamEdit.instance.SelectNone();
			}
			ScreenMain.currentDisplayUnits.RunFuncOnAll(prop => {
				if (prop.cardDefId == cardInst.cardDefId) {
					foundProp = prop;
				}
			}, p => foundProp != null);

			var request = new PopupUnitDetailsRequest();
			request.card = cardInst;
			request.sceneProp = foundProp;
			request.onLevelUpCallback = onLevelUpFinished;

			TinyUI.Show<PopupUnitDetails>(false,true,request);
		}
		/// <summary>
		/// Rebuilds button and label visibility from selected, _noButtons and the validation
		/// callback. valid is true unless both a validator and a card instance exist, in which case
		/// the validator gets cardDefId. An invalid card shows the in-use label even when it is not
		/// selected, hides Use and greys the icon.
		/// </summary>
		public void SetSelected(bool selected) {
			this.selected = selected;
			CancelButton_Transform.SetActive(false);
			CancelButton_TinyButton.clickCallback = null;
			InfoButton_Transform.SetActive(selected && !_noButtons);
			UseButton_Transform.SetActive(selected && !_noButtons);
			iconEffect.UseGreyScale(false);
			selectedOutline_Transform.SetActive(selected);
			valid = true;
			if (_validationSelection!=null && cardInst!=null) {
				valid = _validationSelection(cardInst.cardDefId);
			}
			InUseLabel_Transform.SetActive(!valid);
			// activeInHierarchy is also false when a parent is inactive, so the Use button and
			// greyscale changes depend on the whole chain being active.
			if (InUseLabel_Transform.gameObject.activeInHierarchy) {
				UseButton_Transform.SetActive(false);
				iconEffect.UseGreyScale(true);
			}

			// Selection moves the target height to SELECTION_Y_NUDGE (40) and deselection moves it
			// to 0. Tick carries out the actual motion.
			if (selected) {
				UseButton_TinyButton.EnableButton(valid);
				UseButtonInner_UISprite.color = valid ? Colors.activeBlue : Colors.notActiveBlue;
				if (cardInst!=null) {
					InfoButtonlabel_UILabel.text = TinyLoc.GetText("ui_common_info");

				}
				targetY = SELECTION_Y_NUDGE;
			}else{
				targetY = 0;
			}
			// When the upgrade container is open, the Info button is hidden even if the portrait
			// is selected.
			if (upgradeContainer_Transform.gameObject.activeInHierarchy) {
				InfoButton_Transform.SetActive(false);
			}
			// Mana dock visibility here depends only on whether a card instance is present, and it
			// replaces the value SetContent chose.
			if (cardInst==null) {
				ManaCostDock_Transform.SetActive(false);
			}else{
				ManaCostDock_Transform.SetActive(true);
			}
		}
		/// <summary>
		/// Turns the portrait display-only. _noButtons also stops later SetSelected calls from
		/// showing Info or Use.
		/// </summary>
		public void NotClickable() {
			_noButtons = true;
			InfoButton_Transform.SetActive(false);
			UseButton_Transform.SetActive(false);
			TeamFighterSprite_TinyButton.EnableButton(false);
		}
		/// <summary>
		/// For an owned card, a second click on an already selected portrait opens the upgrade
		/// popup when ready and the info popup otherwise. This needs no cancel button showing, a
		/// team-edit screen present, and the roster scroll not being dragged. The click callback
		/// fires on every click, before the in-use and select-none handling. An unowned card plays
		/// the locked sound and shows its found-in text as scrolling overlay text at the portrait.
		/// </summary>
		public void Clicked(){
			if (cardInst!=null) {
				if (selected && !CancelButton_Transform.gameObject.activeSelf &&  ScreenTeamEdit.instance != null && !ScreenTeamEdit.instance.rosterScroll_UIScrollView.isDragging) {
					if (_upgradeReady) {
						ClickedUpgradeButton();
					} else {
						InfoClick();
					}
				}
				_clickCallback.SafeInvoke(cardInst.cardDefId);
				// If the card is marked in use, noneSelectedMode is switched off. Otherwise,
				// selectNoneOnClick clears the team-edit selection.
				if (InUseLabel_Transform.gameObject.activeInHierarchy) {
					if (ScreenTeamEdit.noneSelectedMode) {
						ScreenTeamEdit.noneSelectedMode = false;
					}
				} else if (selectNoneOnClick) {
					ScreenTeamEdit.instance.SelectNone();
				}
			}else{
				if (fighterDef != null) {
					Game.PlaySound(eSoundFXType.UIUnitLocked);
					ScreenOverlay.instance.ShowScrollingText(_cardDef.GetFoundInString(), CmpUnitRosterPortrait_Transform.position, eLabelColorType.White, CmpUnitRosterPortrait_Transform, 99999);
				}else if(_princessDef != null){
					Game.PlaySound(eSoundFXType.UIUnitLocked);
					ScreenOverlay.instance.ShowScrollingText(_cardDef.GetFoundInString(), CmpUnitRosterPortrait_Transform.position, eLabelColorType.White, CmpUnitRosterPortrait_Transform, 99999);
				}
			}
			// The new flag is cleared only when a team-edit screen exists and is not dragging, so
			// a drag across the portrait leaves the badge in place.
			if ( ScreenTeamEdit.instance != null && !ScreenTeamEdit.instance.rosterScroll_UIScrollView.isDragging ) {
				ClearNewFlag();
			}
		}
		/// <summary>
		/// Removes the new mark from persistent device data and hides the badge. It does nothing
		/// for unowned cards.
		/// </summary>
		void ClearNewFlag() {
			if (cardInst != null) {
				PlayerManager.persistentDeviceData.ClearNewCard(cardInst.cardDefId);
				NewContainer_Transform.SetActive(false);
			}
		}
		/// <summary>
		/// Works only when the last SetSelected found the card valid. It fires useCallback with the
		/// card id and swaps the Use button for Cancel, wiring Cancel to CancelClicked.
		/// </summary>
		public void UseClick(){
			if (valid) {
				ClearNewFlag();
				useCallback.SafeInvoke(cardInst.cardDefId);
				UseButton_Transform.SetActive(false);
				CancelButton_Transform.SetActive(true);
				CancelButton_TinyButton.clickCallback = CancelClicked;
			}
		}
		/// <summary>
		/// Calls Clicked first, so the click callback fires again with this card's id before the
		/// cancel button is hidden, the negative click sound plays and the team-edit selection is
		/// cleared.
		/// </summary>
		public void CancelClicked() {
			Clicked();
			CancelButton_Transform.SetActive(false);
			CancelButton_TinyButton.clickCallback = null;
			Game.PlaySound(eSoundFXType.UI_Click_Negative);
			ScreenTeamEdit.instance.SelectNone();
		}
		/// <summary>
		/// Must be called every frame by the owner. It eases localPosition.y toward targetY over
		/// about 0.3 s, keeping the smoothing velocity in nudgeUpV between calls. For example,
		/// after selection targetY is 40 and y climbs from 0 toward 40 over the following frames.
		/// </summary>
		public void Tick(float dt){
			float newy = NGUIExtensions.SmoothTo( transform.localPosition.y, targetY, ref nudgeUpV, SELECTION_SMOOTHING_TIME );
			transform.localPosition = transform.localPosition.SetY(newy);
		}
		/// <summary>
		/// Same prop search and popup as ClickedUpgradeButton, but it skips onClick, the cancel
		/// reset and SelectNone. A level-up inside the popup shows the team-edit screen again
		/// instead of running onLevelUpFinished.
		/// </summary>
		public void InfoClick() {
			ClearNewFlag();
			SceneProp foundProp = null;
			ScreenMain.currentDisplayUnits.RunFuncOnAll(prop => {
				if (prop.cardDefId == cardInst.cardDefId) {
					foundProp = prop;
				}
			}, p => foundProp != null);

			var request = new PopupUnitDetailsRequest();
			request.card = cardInst;
			request.sceneProp = foundProp;
			request.onLevelUpCallback = ()=>{
				ScreenTeamEdit.instance.Show();
			};

			TinyUI.Show<PopupUnitDetails>(false,true,request);
		}
		/// <summary>
		/// Holds the caller's handler for the result of one UpgradeClick. UpgradeCompleteCallback
		/// clears it after use.
		/// </summary>
		public Action<UpgradeCardResponse> onUpgradedCallback;
		/// <summary>
		/// Stores the handler and asks PlayerDataMediator to upgrade this card instance. The result
		/// arrives through UpgradeCompleteCallback.
		/// </summary>
		public void UpgradeClick(Action<UpgradeCardResponse>onUpgradedCallback){ 
			this.onUpgradedCallback = onUpgradedCallback;
			PlayerDataMediator.UpgradeCard(cardInst,UpgradeCompleteCallback);
		}
		public TeamFighterDef fighterDef;

		/// <summary>
		/// Forwards the response once and then clears the handler, so a second response without a
		/// new UpgradeClick reaches nobody.
		/// </summary>
		public void UpgradeCompleteCallback(UpgradeCardResponse response) {
			onUpgradedCallback.SafeInvoke(response);
			onUpgradedCallback = null;
		}
		CmpManaCostDisplay _manaDisplay;
		CmpUnitProgressBar _unitProgress;
		public CardInst cardInst;
		CardDef _cardDef;
		PrincessDef _princessDef;
		bool _selected;
		bool _upgradeReady;
		public Action<int> useCallback;
		private Action<int> _clickCallback;
		Func<int,bool> _validationSelection;
		/// <summary>
		/// Result of the last validation in SetSelected. UseClick reads it to decide whether Use
		/// does anything.
		/// </summary>
		public bool valid;
		int _cost;
		int _progressCost;
		bool _maxLevel;
		bool _noButtons;
		public Color currentOwnedColor;
		public bool selectNoneOnClick;
		/// <summary>
		/// Vertical offset in local units for a selected portrait, and the smoothing time Tick
		/// passes to SmoothTo.
		/// </summary>
		public const float SELECTION_Y_NUDGE = 40f;
		public const float SELECTION_SMOOTHING_TIME = .3f;
		public float nudgeUpV;
		public float targetY = 0f;
		public bool selected;
		/// <summary>
		/// Every TinySprite wrapped at the first SetContent. RunEffect highlights them all, and
		/// iconEffect is the one on the icon.
		/// </summary>
		List<TinySprite> effects;
		TinySprite iconEffect;
		public Action onClick;
		public Action onLevelUpFinished;
		/// <summary>
		/// Runs the base teardown and then despawns under CMP_NAME, the same key Spawn uses to
		/// create instances.
		/// </summary>
		public override void Destroy(){
			base.Destroy();
			TinyObjectPooling.Despawn(this,CMP_NAME);
		}
	}
}
