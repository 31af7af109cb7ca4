/*
 * Drives one hero card slot in a roster list. Spawn builds the slot from a shared prefab and wires
 * its buttons once. SetContent fills it from a CardDef and an optional CardInst, where null means
 * the hero is locked. SetSelected switches the outline and the Use and Info buttons and sets the
 * height the slot should rise to, and repeated Tick calls ease it there. Use equips the hero on
 * the current team, ShowInfo opens the details popup, and Clicked reports the tap to the owner;
 * all three clear the card's new badge. SetUpgradeButton reads upgradeReady, so it belongs after
 * SetContent.
 */
namespace PRIDALIN.ArenaStars
{
	using UnityEngine;

	public class CmpPrincessRoster : TinyCmp
	{
		/// <summary>
		/// Name used both to load the prefab and as the pool key in Destroy, so the two must stay
		/// the same string.
		/// </summary>
		private const string CMP_NAME = "CmpPrincessRoster";


		/// <summary>
		/// Static, so every slot of this type shares it; it is passed by ref to ObjFromPrefab,
		/// which can fill it in.
		/// </summary>
		static GameObject prefab;




		/// <summary>
		/// Set at the start of Instafind; Spawn checks it so lookups and one-time wiring run only
		/// once per instance.
		/// </summary>
		[System.NonSerialized]
		public bool instafound;



		/// <summary>
		/// This and every reference field below is filled by Instafind from the component lookup,
		/// using a key equal to the field's own name, so renaming a field means renaming its key
		/// too.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D MainIcon_BoxCollider2D;


		[System.NonSerialized]
		public BoxCollider2D InfoButton_BoxCollider2D;


		[System.NonSerialized]
		public BoxCollider2D UseButton_BoxCollider2D;


		[System.NonSerialized]
		public BoxCollider2D upgradeButton_BoxCollider2D;


		[System.NonSerialized]
		public TinyButton MainIcon_TinyButton;


		[System.NonSerialized]
		public TinyButton InfoButton_TinyButton;


		[System.NonSerialized]
		public TinyButton UseButton_TinyButton;


		[System.NonSerialized]
		public TinyButton upgradeButton_TinyButton;


		[System.NonSerialized]
		public TinyLabel InUseLabel_TinyLabel;


		[System.NonSerialized]
		public TinyLabel unitName_TinyLabel;


		[System.NonSerialized]
		public TinyLabel InfoButtonlabel_TinyLabel;


		[System.NonSerialized]
		public TinyLabel UseButtonlabel_TinyLabel;


		[System.NonSerialized]
		public TinyLabel upgradeLabel_TinyLabel;


		[System.NonSerialized]
		public TinyLabel NewLabel_TinyLabel;


		[System.NonSerialized]
		public Transform CmpPrincessRoster_Transform;


		[System.NonSerialized]
		public Transform BorderBacking_Transform;


		[System.NonSerialized]
		public Transform Border_Transform;


		[System.NonSerialized]
		public Transform MainIcon_Transform;


		[System.NonSerialized]
		public Transform ProgressDock_Transform;


		[System.NonSerialized]
		public Transform InUseLabel_Transform;


		[System.NonSerialized]
		public Transform unitName_Transform;


		[System.NonSerialized]
		public Transform InfoButton_Transform;


		[System.NonSerialized]
		public Transform InfoButtonInner_Transform;


		[System.NonSerialized]
		public Transform InfoBlack_Transform;


		[System.NonSerialized]
		public Transform InfoButtonlabel_Transform;


		[System.NonSerialized]
		public Transform UseButton_Transform;


		[System.NonSerialized]
		public Transform UseButtonInner_Transform;


		[System.NonSerialized]
		public Transform UseBlack_Transform;


		[System.NonSerialized]
		public Transform UseButtonlabel_Transform;


		[System.NonSerialized]
		public Transform upgradeContainer_Transform;


		[System.NonSerialized]
		public Transform Arrow_Transform;


		[System.NonSerialized]
		public Transform ArrowInner_Transform;


		[System.NonSerialized]
		public Transform upgradeButton_Transform;


		[System.NonSerialized]
		public Transform upgradeLabel_Transform;


		[System.NonSerialized]
		public Transform UpgradeBlack_Transform;


		[System.NonSerialized]
		public Transform selectedOutline_Transform;


		[System.NonSerialized]
		public Transform NewContainer_Transform;


		[System.NonSerialized]
		public Transform NewLabel_Transform;


		[System.NonSerialized]
		public UIDragScrollView MainIcon_UIDragScrollView;


		[System.NonSerialized]
		public UILabel InUseLabel_UILabel;


		[System.NonSerialized]
		public UILabel unitName_UILabel;


		[System.NonSerialized]
		public UILabel InfoButtonlabel_UILabel;


		[System.NonSerialized]
		public UILabel UseButtonlabel_UILabel;


		[System.NonSerialized]
		public UILabel upgradeLabel_UILabel;


		[System.NonSerialized]
		public UILabel NewLabel_UILabel;


		[System.NonSerialized]
		public UILiveEffect Arrow_UILiveEffect;


		[System.NonSerialized]
		public UILiveEffect ArrowInner_UILiveEffect;


		[System.NonSerialized]
		public UILiveEffect upgradeButton_UILiveEffect;


		[System.NonSerialized]
		public UISprite BorderBacking_UISprite;


		[System.NonSerialized]
		public UISprite Border_UISprite;


		[System.NonSerialized]
		public UISprite MainIcon_UISprite;


		[System.NonSerialized]
		public UISprite InfoButton_UISprite;


		[System.NonSerialized]
		public UISprite InfoButtonInner_UISprite;


		[System.NonSerialized]
		public UISprite InfoBlack_UISprite;


		[System.NonSerialized]
		public UISprite UseButton_UISprite;


		[System.NonSerialized]
		public UISprite UseButtonInner_UISprite;


		[System.NonSerialized]
		public UISprite UseBlack_UISprite;


		[System.NonSerialized]
		public UISprite upgradeContainer_UISprite;


		[System.NonSerialized]
		public UISprite Arrow_UISprite;


		[System.NonSerialized]
		public UISprite ArrowInner_UISprite;


		[System.NonSerialized]
		public UISprite upgradeButton_UISprite;


		[System.NonSerialized]
		public UISprite UpgradeBlack_UISprite;


		[System.NonSerialized]
		public UISprite selectedOutline_UISprite;





		/// <summary>
		/// Builds a name-to-component lookup for this object, then assigns each reference field
		/// from it. After that it stores the depth of every UIWidget under the root in
		/// _initialDepths, keyed by widget. The root transform must already be assigned when the
		/// widget scan runs.
		/// </summary>
		void Instafind()
		{
			System.Collections.Generic.Dictionary<System.String, UnityEngine.Component> dic; InstaFinderUtils.Dic(gameObject, out dic); instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref MainIcon_BoxCollider2D, "MainIcon_BoxCollider2D", dic);
			InstaFinderUtils.Set<BoxCollider2D>(ref InfoButton_BoxCollider2D, "InfoButton_BoxCollider2D", dic);
			InstaFinderUtils.Set<BoxCollider2D>(ref UseButton_BoxCollider2D, "UseButton_BoxCollider2D", dic);
			InstaFinderUtils.Set<BoxCollider2D>(ref upgradeButton_BoxCollider2D, "upgradeButton_BoxCollider2D", dic);
			InstaFinderUtils.Set<TinyButton>(ref MainIcon_TinyButton, "MainIcon_TinyButton", dic);
			InstaFinderUtils.Set<TinyButton>(ref InfoButton_TinyButton, "InfoButton_TinyButton", dic);
			InstaFinderUtils.Set<TinyButton>(ref UseButton_TinyButton, "UseButton_TinyButton", dic);
			InstaFinderUtils.Set<TinyButton>(ref upgradeButton_TinyButton, "upgradeButton_TinyButton", dic);
			InstaFinderUtils.Set<TinyLabel>(ref InUseLabel_TinyLabel, "InUseLabel_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref unitName_TinyLabel, "unitName_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref InfoButtonlabel_TinyLabel, "InfoButtonlabel_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref UseButtonlabel_TinyLabel, "UseButtonlabel_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref upgradeLabel_TinyLabel, "upgradeLabel_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref NewLabel_TinyLabel, "NewLabel_TinyLabel", dic);
			InstaFinderUtils.Set<Transform>(ref CmpPrincessRoster_Transform, "CmpPrincessRoster_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref BorderBacking_Transform, "BorderBacking_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref Border_Transform, "Border_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref MainIcon_Transform, "MainIcon_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref ProgressDock_Transform, "ProgressDock_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref InUseLabel_Transform, "InUseLabel_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref unitName_Transform, "unitName_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref InfoButton_Transform, "InfoButton_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref InfoButtonInner_Transform, "InfoButtonInner_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref InfoBlack_Transform, "InfoBlack_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref InfoButtonlabel_Transform, "InfoButtonlabel_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref UseButton_Transform, "UseButton_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref UseButtonInner_Transform, "UseButtonInner_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref UseBlack_Transform, "UseBlack_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref UseButtonlabel_Transform, "UseButtonlabel_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref upgradeContainer_Transform, "upgradeContainer_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref Arrow_Transform, "Arrow_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref ArrowInner_Transform, "ArrowInner_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref upgradeButton_Transform, "upgradeButton_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref upgradeLabel_Transform, "upgradeLabel_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref UpgradeBlack_Transform, "UpgradeBlack_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref selectedOutline_Transform, "selectedOutline_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref NewContainer_Transform, "NewContainer_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref NewLabel_Transform, "NewLabel_Transform", dic);
			InstaFinderUtils.Set<UIDragScrollView>(ref MainIcon_UIDragScrollView, "MainIcon_UIDragScrollView", dic);
			InstaFinderUtils.Set<UILabel>(ref InUseLabel_UILabel, "InUseLabel_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref unitName_UILabel, "unitName_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref InfoButtonlabel_UILabel, "InfoButtonlabel_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref UseButtonlabel_UILabel, "UseButtonlabel_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref upgradeLabel_UILabel, "upgradeLabel_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref NewLabel_UILabel, "NewLabel_UILabel", dic);
			InstaFinderUtils.Set<UILiveEffect>(ref Arrow_UILiveEffect, "Arrow_UILiveEffect", dic);
			InstaFinderUtils.Set<UILiveEffect>(ref ArrowInner_UILiveEffect, "ArrowInner_UILiveEffect", dic);
			InstaFinderUtils.Set<UILiveEffect>(ref upgradeButton_UILiveEffect, "upgradeButton_UILiveEffect", dic);
			InstaFinderUtils.Set<UISprite>(ref BorderBacking_UISprite, "BorderBacking_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref Border_UISprite, "Border_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref MainIcon_UISprite, "MainIcon_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref InfoButton_UISprite, "InfoButton_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref InfoButtonInner_UISprite, "InfoButtonInner_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref InfoBlack_UISprite, "InfoBlack_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref UseButton_UISprite, "UseButton_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref UseButtonInner_UISprite, "UseButtonInner_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref UseBlack_UISprite, "UseBlack_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref upgradeContainer_UISprite, "upgradeContainer_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref Arrow_UISprite, "Arrow_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref ArrowInner_UISprite, "ArrowInner_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref upgradeButton_UISprite, "upgradeButton_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref UpgradeBlack_UISprite, "UpgradeBlack_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref selectedOutline_UISprite, "selectedOutline_UISprite", dic);


			// Relies on CmpPrincessRoster_Transform set just above; moving this before the Set
			// calls would leave it unassigned.
			var widgets = CmpPrincessRoster_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(
				(w) =>
				{
					_initialDepths.Add( (UIWidget) w, ((UIWidget) w).depth );
				}
			);

		}



		/// <summary>
		/// Gets an instance from the shared prefab under parent, and on its first use runs
		/// Instafind and the one-time setup. An instance that comes back with instafound already
		/// set skips this block, so its click hook, collider list, icon effect and recorded depths
		/// are not built again.
		/// </summary>
		public static CmpPrincessRoster Spawn(Transform parent)
		{
			var cmp = TinyCmp.ObjFromPrefab<CmpPrincessRoster>( ref prefab, CMP_NAME, parent );

			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.unitName_Transform.SetActive(false);
				// Taken once at spawn and kept in the public colliders field for callers that need
				// every collider in the slot.
				cmp.colliders = cmp.CmpPrincessRoster_Transform.GetComponentsInChildren<Collider2D>();
				// Tapping the main icon always goes through Clicked, which forwards to whatever
				// callback SetContent last stored.
				cmp.MainIcon_TinyButton.clickCallback = cmp.Clicked;
				// Wraps the icon sprite so SetSelected can switch it to greyscale.
				cmp.mainIconEffect = new TinySprite();
				cmp.mainIconEffect.Init(cmp.MainIcon_UISprite);
			}

			return cmp;
		}

		/// <summary>
		/// Not touched in the shown methods.
		/// </summary>
		private CmpManaCostDisplay _manaDisplay;
		/// <summary>
		/// Spawned on the first unlocked SetContent and then reused for later contents.
		/// </summary>
		private CmpUnitProgressBar _unitProgress;


		public CardInst cardInst;
		public CardDef princessCardDef;

		/// <summary>
		/// Not read or written in the shown methods; selection state lives in targetY and the
		/// active flags.
		/// </summary>
		private bool _selected;

		private System.Action<int> _useCallback;
		public bool upgradeReady;

		private System.Action<CmpPrincessRoster> _clickCallback;
		/// <summary>
		/// Filled in Spawn with every Collider2D under the slot root.
		/// </summary>
		public Collider2D[] colliders = null;
		/// <summary>
		/// Height in local units that a selected slot rises to; Tick eases toward it.
		/// </summary>
		public const float SELECTION_Y_NUDGE = 40f;
		public const float SELECTION_SMOOTHING_TIME = 0.3f;
		/// <summary>
		/// Velocity state for SmoothTo, carried between Tick calls; SetContent zeroes it so a
		/// reused slot starts without leftover motion.
		/// </summary>
		public float nudgeUpV = 0f;
		public float targetY = 0f;

		public TinySprite mainIconEffect;


		/// <summary>
		/// Resets the slot for a new hero and decides unlocked or locked from cardInst. For an
		/// unlocked hero it sets the icon, name, progress bar and upgradeReady. For a locked one it
		/// dims the icon and leaves the Use button without a callback. It finishes with
		/// SetSelected(false, false), so every freshly filled slot starts unselected, not in use
		/// and at its resting height.
		/// </summary>
		public void SetContent(CardDef cardDef, CardInst cardInst, System.Action<CmpPrincessRoster> clickCallback)
		{
			nudgeUpV = 0f;
			upgradeReady = false;

			_clickCallback = clickCallback;
			princessCardDef = cardDef;
			// Cleared first so a locked hero never keeps the Use callback from an earlier unlocked
			// content; only the unlocked branch sets it again.
			UseButton_TinyButton.clickCallback = null;


			// Hidden here; only SetUpgradeButton can show it again.
			upgradeContainer_Transform.SetActive(false);
			MainIcon_TinyButton.playSoundDirectFromCode = cardInst == null;
			// The progress bar belongs to unlocked heroes only.
			ProgressDock_Transform.SetActive(cardInst != null);


			// UNLOCKED
			if (cardInst != null)
			{
				MainIcon_UISprite.color = UnityEngine.Color.white;
				if (_unitProgress == null)
				{
					_unitProgress = CmpUnitProgressBar.Spawn(ProgressDock_Transform);
				}
				this.cardInst = cardInst;

				var progress = cardInst.progress;
				var cardLevel = cardInst.level;

				bool isMaxLevel = false;
				// Looks up the progress needed to pass the current level for this rarity, and
				// reports through isMaxLevel when there is no next level.
				var progression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(cardLevel, princessCardDef.rarity, out isMaxLevel);

				// The name label is only written here, so a locked slot keeps whatever text it had
				// before.
				unitName_UILabel.text = princessCardDef.Name;
				MainIcon_UISprite.spriteName = princessCardDef.IconName;

				UseButton_TinyButton.clickCallback = Use;


				if (isMaxLevel)
				{
					// At max level the bar gets a target of 0 and the max flag, and upgradeReady
					// stays false from the reset above.
					_unitProgress.SetContent(cardLevel, cardInst.progress, 0, true);
				}
				else
				{
					_unitProgress.SetContent(cardLevel, progress, progression.amount, false);

					// Ready once progress reaches the target: progress 10 against an amount of 10
					// gives true, 9 gives false.
					if (cardInst.progress >= progression.amount )
					{
						upgradeReady = true;
					}
					else
					{
						upgradeReady = false;
					}
				}

			}
			else // LOCKED
			{
				// Cleared so that Use, SetSelected and ShowInfo all treat the slot as locked.
				this.cardInst = null;
				MainIcon_UISprite.spriteName = princessCardDef.IconName;
				MainIcon_UISprite.color = Colors.DISABLED_COLOR;
			}

			// The new badge is read from persistent device data by card id, for locked and
			// unlocked heroes alike.
			var isNewCard = PlayerManager.persistentDeviceData.IsCardNew(princessCardDef.id);
			NewContainer_Transform.SetActive(isNewCard);

			SetSelected(false, false);
		}

		/// <summary>
		/// Clears the stored new mark for this card and hides the badge at once; it needs
		/// princessCardDef from SetContent.
		/// </summary>
		private void ClearNewFlag()
		{
			PlayerManager.persistentDeviceData.ClearNewCard(princessCardDef.id);
			NewContainer_Transform.SetActive(false);
		}

		/// <summary>
		/// Equips this hero for an unlocked card: it writes the id to the current team, saves the
		/// team, refreshes the edit screen and plays the hero's equip voice. The camera shake and
		/// attack animation run for any card.
		/// </summary>
		public void Use()
		{
			ClearNewFlag();

			var team = PlayerManager.CurrentTeam;
			var princessDefId = princessCardDef.id;
			if (cardInst != null)
			{
				team.princessCardDefId = princessDefId;
				ArenaStars.SaveCurrentTeam();

				ScreenPrincessEdit.instance.SetCurrentPrincessVisualAndStats(-1);

				// Reads the current princess card def after the assignment above, so the voice
				// played belongs to the newly equipped hero.
				var princessTypeDef = TinyDefinition.LookupDefinition<PrincessDef>(PlayerManager.CurrentPrincessCardDef.typeDefId);
				princessTypeDef.PlayVoice(PrincessVoiceType.Equiped);
			}

			GAME.MedDisplayCamShake();
			ScreenMain.currentPrincessDisplayUnit.PlayAnimationThenIdle(eSpineAnimationType.Attack);
		}
		/// <summary>
		/// Shows the upgrade button only when the hero is ready to level and a display unit exists,
		/// and hides it otherwise. Its click runs Clicked and then ShowInfo, so the owner sees the
		/// selection before the details popup opens.
		/// </summary>
		public void SetUpgradeButton(System.Action onLevelupCallback)
		{
			if (upgradeReady && ScreenMain.currentPrincessDisplayUnit != null)
			{
				upgradeContainer_Transform.SetActive(true);
				upgradeButton_TinyButton.clickCallback = () =>
				{
					Clicked();
					ShowInfo();
				};
			}
			else
			{
				upgradeContainer_Transform.SetActive(false);
			}
		}

		/// <summary>
		/// Opens the unit details popup for this slot's card, with the main screen's display unit
		/// as the scene prop. After a level up, the popup's callback refreshes the princess editor,
		/// but only while ScreenPrincessEdit is showing.
		/// </summary>
		public void ShowInfo()
		{
			ClearNewFlag();
			var req = new PopupUnitDetailsRequest();
			req.card = cardInst;
			req.sceneProp = ScreenMain.currentPrincessDisplayUnit;
			req.onLevelUpCallback= () =>{
				if (TinyUI.IsShowingUI<ScreenPrincessEdit>())
				{
					InnerScreenTeam.instance.EditPrincess();
				}
			};

			TinyUI.Show<PopupUnitDetails>(false,true,req);
		}

		/// <summary>
		/// Sets which overlays are visible from the two flags, and only unlocked cards get the
		/// outline, Use and Info buttons. For example, an unlocked card with selected true and
		/// inUse true shows the outline, the in-use label and Info, but hides Use. The in-use label
		/// follows inUse even for a locked card.
		/// </summary>
		public void SetSelected(bool selected, bool inUse)
		{
			selectedOutline_Transform.SetActive(selected && cardInst != null);
			InUseLabel_Transform.SetActive(inUse);
			UseButton_Transform.SetActive(selected && !inUse && cardInst != null);
			InfoButton_Transform.SetActive(selected && cardInst != null);
			// Cleared first so that a locked card has no Info action; the unlocked branch below
			// sets it again.
			InfoButton_TinyButton.clickCallback = null;

			// The icon goes greyscale while the hero is in use and returns to normal otherwise.
			mainIconEffect.UseGreyScale(inUse);

			if (cardInst != null)
			{
				var upgradeText = TinyLoc.GetText("ui_common_upgrade");
				// The label reads upgrade when upgradeReady is set and info otherwise, though the
				// button is hidden below when the card is both selected and ready.
				InfoButtonlabel_UILabel.text = upgradeReady ? upgradeText : TinyLoc.GetText("ui_common_info");
				InfoButton_TinyButton.clickCallback = ShowInfo;
			}

			if (selected)
			{
				// Only sets the goal height; Tick moves the slot there.
				targetY = SELECTION_Y_NUDGE;
				// Plays a short pop on the outline each time the slot is selected.
				TinyCR.Pop(selectedOutline_Transform, 0.1f, 0.1f);
			}
			else
			{
				targetY = 0f;
			}

			// A selected card that is ready to upgrade shows no Info button.
			if (upgradeReady && selected)
			{
				InfoButton_Transform.SetActive(false);
			}
		}


		/// <summary>
		/// Tells the owner this slot was tapped, then, for a locked hero, plays the locked sound
		/// and shows where the card is found as scrolling text at the slot's position. The new
		/// badge is cleared in every case.
		/// </summary>
		public void Clicked()
		{
			_clickCallback.SafeInvoke(this);

			if (cardInst == null && princessCardDef != null)
			{
				var princessTypeDef = TinyDefinition.LookupDefinition<PrincessDef>(princessCardDef.typeDefId);
				Game.PlaySound(eSoundFXType.UIUnitLocked);

				ScreenOverlay.instance.ShowScrollingText(princessCardDef.GetFoundInString(), CmpPrincessRoster_Transform.position, eLabelColorType.White, ScreenOverlay.instance.transform, 99999);
			}
			ClearNewFlag();
		}

		/// <summary>
		/// Runs the base teardown, then returns the object to the pool under CMP_NAME.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();

			TinyObjectPooling.Despawn(this, CMP_NAME);
		}





		/// <summary>
		/// Eases the slot's local y toward targetY with SmoothTo, keeping x and z. It changes
		/// nothing unless the owner keeps calling it, so the nudge set by SetSelected only shows
		/// through these calls.
		/// </summary>
		public void Tick( float dt )
		{
			var pos = (UnityEngine.Vector2) transform.localPosition;

			var y = NGUIExtensions.SmoothTo(  pos.y, targetY, ref nudgeUpV, SELECTION_SMOOTHING_TIME);


			transform.localPosition = transform.localPosition.SetY(y);
		}
	}
}
