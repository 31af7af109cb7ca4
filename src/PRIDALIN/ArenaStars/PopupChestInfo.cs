/*
 * Displays a popup with details about one chest and lets the player rush or open it. Awake
 * resolves every UI reference once and registers the static instance. SetContent takes a
 * ChestInfoContent and gets the chest definition from a live chest instance or from a plain
 * definition. It fills the labels and spawns hidden reward entries. TransInCR reads
 * currentChestDef, so SetContent must run first; it fades the panel in, plays rarity effects,
 * reveals the entries and only then wires the buttons. Tick refreshes the unlock timer every
 * frame, PurchaseClick rushes or opens the chest, and TransOutCR tears down the effects and fires
 * the content's close callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars {
	public class PopupChestInfo : UIBase {  
	
		/// <summary>
		/// The fields from here to the next blank line are filled once in Awake from the component
		/// dictionary. They are NonSerialized, so Unity's serializer neither saves nor restores
		/// them.
		/// </summary>
		[NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
		[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D BuyButton_BoxCollider2D;
		/// <summary>
		/// Filled from the same dictionary under its own key, like every other reference; it is not
		/// set to this.
		/// </summary>
		[NonSerialized] public PopupChestInfo PopupChestInfo_PopupChestInfo;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton closeButton_TinyButton;
		[NonSerialized] public TinyButton BuyButton_TinyButton;
		[NonSerialized] public TinyCmpGrid OtherGrid_TinyCmpGrid;
		[NonSerialized] public TinyLabel TitleLabel_TinyLabel;
		[NonSerialized] public TinyLabel ArenaLabel_TinyLabel;
		[NonSerialized] public TinyLabel TimeLabel_TinyLabel;
		[NonSerialized] public TinyLabel CanContainLabel_TinyLabel;
		[NonSerialized] public TinyLabel ContainsLabel_TinyLabel;
		[NonSerialized] public TinyLabel CostLabel_TinyLabel;
		[NonSerialized] public TinyLabel OpenLabel_TinyLabel;
		[NonSerialized] public TinyLabel OpenNow_TinyLabel;
		[NonSerialized] public Transform PopupChestInfo_Transform;
		[NonSerialized] public Transform Dim_Transform;
		[NonSerialized] public Transform ChestInfoContainer_Transform;
		[NonSerialized] public Transform RayFront_Transform;
		[NonSerialized] public Transform RayBack_Transform;
		[NonSerialized] public Transform Backing_Transform;
		[NonSerialized] public Transform RushContainerBackingInnerLight_Transform;
		[NonSerialized] public Transform RushContainerBackingInner_Transform;
		[NonSerialized] public Transform InfoContainer_Transform;
		[NonSerialized] public Transform closeButton_Transform;
		[NonSerialized] public Transform closeButtonInner_Transform;
		[NonSerialized] public Transform exitIcon_Transform;
		[NonSerialized] public Transform TitleContainer_Transform;
		[NonSerialized] public Transform TitleBacking_Transform;
		[NonSerialized] public Transform ArenaBacking_Transform;
		[NonSerialized] public Transform TitleLabel_Transform;
		[NonSerialized] public Transform ArenaLabel_Transform;
		[NonSerialized] public Transform WhiteDetailLeft_Transform;
		[NonSerialized] public Transform WhiteDetailRight_Transform;
		[NonSerialized] public Transform StarLeft_Transform;
		[NonSerialized] public Transform StarLeftTop_Transform;
		[NonSerialized] public Transform StarRight_Transform;
		[NonSerialized] public Transform StarRightTop_Transform;
		[NonSerialized] public Transform CurrencyContainer_Transform;
		[NonSerialized] public Transform CurrencyGrid_Transform;
		[NonSerialized] public Transform ContentBacking_Transform;
		[NonSerialized] public Transform OtherGrid_Transform;
		[NonSerialized] public Transform TimeLabel_Transform;
		[NonSerialized] public Transform CanContainLabel_Transform;
		[NonSerialized] public Transform ContainsLabel_Transform;
		[NonSerialized] public Transform BuyButtonContainer_Transform;
		[NonSerialized] public Transform BuyButton_Transform;
		[NonSerialized] public Transform BuyButtonCostContainer_Transform;
		[NonSerialized] public Transform CurrencyIcon_Transform;
		[NonSerialized] public Transform CostLabel_Transform;
		[NonSerialized] public Transform OpenLabel_Transform;
		[NonSerialized] public Transform BuyButtonOuter_Transform;
		[NonSerialized] public Transform BuyButtonInner_Transform;
		[NonSerialized] public Transform OpenNow_Transform;
		[NonSerialized] public Transform ChestBackingBlack_Transform;
		[NonSerialized] public Transform ChestBacking_Transform;
		[NonSerialized] public Transform ChestIcon_Transform;
		[NonSerialized] public UIGrid CurrencyGrid_UIGrid;
		[NonSerialized] public UILabel TitleLabel_UILabel;
		[NonSerialized] public UILabel ArenaLabel_UILabel;
		[NonSerialized] public UILabel TimeLabel_UILabel;
		[NonSerialized] public UILabel CanContainLabel_UILabel;
		[NonSerialized] public UILabel ContainsLabel_UILabel;
		[NonSerialized] public UILabel CostLabel_UILabel;
		[NonSerialized] public UILabel OpenLabel_UILabel;
		[NonSerialized] public UILabel OpenNow_UILabel;
		[NonSerialized] public UILiveEffect RayFront_UILiveEffect;
		[NonSerialized] public UILiveEffect RayBack_UILiveEffect;
		[NonSerialized] public UIPanel PopupChestInfo_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite RayFront_UISprite;
		[NonSerialized] public UISprite RayBack_UISprite;
		[NonSerialized] public UISprite Backing_UISprite;
		[NonSerialized] public UISprite RushContainerBackingInnerLight_UISprite;
		[NonSerialized] public UISprite RushContainerBackingInner_UISprite;
		[NonSerialized] public UISprite closeButton_UISprite;
		[NonSerialized] public UISprite closeButtonInner_UISprite;
		[NonSerialized] public UISprite exitIcon_UISprite;
		[NonSerialized] public UISprite TitleBacking_UISprite;
		[NonSerialized] public UISprite ArenaBacking_UISprite;
		[NonSerialized] public UISprite WhiteDetailLeft_UISprite;
		[NonSerialized] public UISprite WhiteDetailRight_UISprite;
		[NonSerialized] public UISprite StarLeft_UISprite;
		[NonSerialized] public UISprite StarLeftTop_UISprite;
		[NonSerialized] public UISprite StarRight_UISprite;
		[NonSerialized] public UISprite StarRightTop_UISprite;
		[NonSerialized] public UISprite ContentBacking_UISprite;
		[NonSerialized] public UISprite BuyButton_UISprite;
		[NonSerialized] public UISprite CurrencyIcon_UISprite;
		[NonSerialized] public UISprite BuyButtonOuter_UISprite;
		[NonSerialized] public UISprite BuyButtonInner_UISprite;
		[NonSerialized] public UISprite ChestBackingBlack_UISprite;
		[NonSerialized] public UISprite ChestBacking_UISprite;
		[NonSerialized] public UISprite ChestIcon_UISprite;
		[NonSerialized] public UIWidget ChestInfoContainer_UIWidget;
		[NonSerialized] public UIWidget OtherGrid_UIWidget;
		[NonSerialized] public UIWidget BuyButtonCostContainer_UIWidget;

		/// <summary>
		/// The definition being shown. SetContent sets it from the instance when there is one,
		/// otherwise from content.def. If neither exists, it keeps the value from an earlier call.
		/// </summary>
		public ChestDef currentChestDef;

		/// <summary>
		/// Looping sparkle effect spawned in TransInCR for epic or legendary chests. TransOutCR
		/// kills it and clears it, so each popup opening holds at most one.
		/// </summary>
		public CmpParticleEffect glow;
		
		/// <summary>
		/// Reward entries spawned by SetContent. CleanupTinyCmpList empties both lists at the start
		/// of the next SetContent call so entries never pile up across openings.
		/// </summary>
		public List<CmpCurrencyInfo> currencyCmps = new List<CmpCurrencyInfo>();
		public List<CmpCardInfo> cardCmps = new List<CmpCardInfo>();

		public ChestInfoContent currentContent;
		
		/// <summary>
		/// Whole-second remaining time from the previous Tick, truncated toward zero. It is
		/// compared with the current value to detect the one frame where the threshold is crossed.
		/// It is not reset in SetContent. Because it starts at 0, a chest already far past the
		/// threshold flashes on the first Tick after opening.
		/// </summary>
		public int lastTotalSeconds;
		
		/// <summary>
		/// Whichever PopupChestInfo ran Awake most recently; nothing here clears it.
		/// </summary>
		public static PopupChestInfo instance;
		
		/// <summary>
		/// Runs before Init and SetContent, so every later method can rely on these references.
		/// </summary>
		public void Awake() {
			Dictionary<string, Component> dic;
			// Builds one dictionary of this object's components. Each Set call below then copies
			// out one entry by the string key shown.
			InstaFinderUtils.Dic(gameObject, out dic);

			InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref BuyButton_BoxCollider2D, "BuyButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref PopupChestInfo_PopupChestInfo, "PopupChestInfo_PopupChestInfo", dic);
			InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", dic);
			InstaFinderUtils.Set(ref closeButton_TinyButton, "closeButton_TinyButton", dic);
			InstaFinderUtils.Set(ref BuyButton_TinyButton, "BuyButton_TinyButton", dic);
			InstaFinderUtils.Set(ref OtherGrid_TinyCmpGrid, "OtherGrid_TinyCmpGrid", dic);
			InstaFinderUtils.Set(ref TitleLabel_TinyLabel, "TitleLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref ArenaLabel_TinyLabel, "ArenaLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref TimeLabel_TinyLabel, "TimeLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref CanContainLabel_TinyLabel, "CanContainLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref ContainsLabel_TinyLabel, "ContainsLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref CostLabel_TinyLabel, "CostLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref OpenLabel_TinyLabel, "OpenLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref OpenNow_TinyLabel, "OpenNow_TinyLabel", dic);
			InstaFinderUtils.Set(ref PopupChestInfo_Transform, "PopupChestInfo_Transform", dic);
			InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", dic);
			InstaFinderUtils.Set(ref ChestInfoContainer_Transform, "ChestInfoContainer_Transform", dic);
			InstaFinderUtils.Set(ref RayFront_Transform, "RayFront_Transform", dic);
			InstaFinderUtils.Set(ref RayBack_Transform, "RayBack_Transform", dic);
			InstaFinderUtils.Set(ref Backing_Transform, "Backing_Transform", dic);
			InstaFinderUtils.Set(ref RushContainerBackingInnerLight_Transform, "RushContainerBackingInnerLight_Transform", dic);
			InstaFinderUtils.Set(ref RushContainerBackingInner_Transform, "RushContainerBackingInner_Transform", dic);
			InstaFinderUtils.Set(ref InfoContainer_Transform, "InfoContainer_Transform", dic);
			InstaFinderUtils.Set(ref closeButton_Transform, "closeButton_Transform", dic);
			InstaFinderUtils.Set(ref closeButtonInner_Transform, "closeButtonInner_Transform", dic);
			InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", dic);
			InstaFinderUtils.Set(ref TitleContainer_Transform, "TitleContainer_Transform", dic);
			InstaFinderUtils.Set(ref TitleBacking_Transform, "TitleBacking_Transform", dic);
			InstaFinderUtils.Set(ref ArenaBacking_Transform, "ArenaBacking_Transform", dic);
			InstaFinderUtils.Set(ref TitleLabel_Transform, "TitleLabel_Transform", dic);
			InstaFinderUtils.Set(ref ArenaLabel_Transform, "ArenaLabel_Transform", dic);
			InstaFinderUtils.Set(ref WhiteDetailLeft_Transform, "WhiteDetailLeft_Transform", dic);
			InstaFinderUtils.Set(ref WhiteDetailRight_Transform, "WhiteDetailRight_Transform", dic);
			InstaFinderUtils.Set(ref StarLeft_Transform, "StarLeft_Transform", dic);
			InstaFinderUtils.Set(ref StarLeftTop_Transform, "StarLeftTop_Transform", dic);
			InstaFinderUtils.Set(ref StarRight_Transform, "StarRight_Transform", dic);
			InstaFinderUtils.Set(ref StarRightTop_Transform, "StarRightTop_Transform", dic);
			InstaFinderUtils.Set(ref CurrencyContainer_Transform, "CurrencyContainer_Transform", dic);
			InstaFinderUtils.Set(ref CurrencyGrid_Transform, "CurrencyGrid_Transform", dic);
			InstaFinderUtils.Set(ref ContentBacking_Transform, "ContentBacking_Transform", dic);
			InstaFinderUtils.Set(ref OtherGrid_Transform, "OtherGrid_Transform", dic);
			InstaFinderUtils.Set(ref TimeLabel_Transform, "TimeLabel_Transform", dic);
			InstaFinderUtils.Set(ref CanContainLabel_Transform, "CanContainLabel_Transform", dic);
			InstaFinderUtils.Set(ref ContainsLabel_Transform, "ContainsLabel_Transform", dic);
			InstaFinderUtils.Set(ref BuyButtonContainer_Transform, "BuyButtonContainer_Transform", dic);
			InstaFinderUtils.Set(ref BuyButton_Transform, "BuyButton_Transform", dic);
			InstaFinderUtils.Set(ref BuyButtonCostContainer_Transform, "BuyButtonCostContainer_Transform", dic);
			InstaFinderUtils.Set(ref CurrencyIcon_Transform, "CurrencyIcon_Transform", dic);
			InstaFinderUtils.Set(ref CostLabel_Transform, "CostLabel_Transform", dic);
			InstaFinderUtils.Set(ref OpenLabel_Transform, "OpenLabel_Transform", dic);
			InstaFinderUtils.Set(ref BuyButtonOuter_Transform, "BuyButtonOuter_Transform", dic);
			InstaFinderUtils.Set(ref BuyButtonInner_Transform, "BuyButtonInner_Transform", dic);
			InstaFinderUtils.Set(ref OpenNow_Transform, "OpenNow_Transform", dic);
			InstaFinderUtils.Set(ref ChestBackingBlack_Transform, "ChestBackingBlack_Transform", dic);
			InstaFinderUtils.Set(ref ChestBacking_Transform, "ChestBacking_Transform", dic);
			InstaFinderUtils.Set(ref ChestIcon_Transform, "ChestIcon_Transform", dic);
			InstaFinderUtils.Set(ref CurrencyGrid_UIGrid, "CurrencyGrid_UIGrid", dic);
			InstaFinderUtils.Set(ref TitleLabel_UILabel, "TitleLabel_UILabel", dic);
			InstaFinderUtils.Set(ref ArenaLabel_UILabel, "ArenaLabel_UILabel", dic);
			InstaFinderUtils.Set(ref TimeLabel_UILabel, "TimeLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CanContainLabel_UILabel, "CanContainLabel_UILabel", dic);
			InstaFinderUtils.Set(ref ContainsLabel_UILabel, "ContainsLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CostLabel_UILabel, "CostLabel_UILabel", dic);
			InstaFinderUtils.Set(ref OpenLabel_UILabel, "OpenLabel_UILabel", dic);
			InstaFinderUtils.Set(ref OpenNow_UILabel, "OpenNow_UILabel", dic);
			InstaFinderUtils.Set(ref RayFront_UILiveEffect, "RayFront_UILiveEffect", dic);
			InstaFinderUtils.Set(ref RayBack_UILiveEffect, "RayBack_UILiveEffect", dic);
			InstaFinderUtils.Set(ref PopupChestInfo_UIPanel, "PopupChestInfo_UIPanel", dic);
			InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", dic);
			InstaFinderUtils.Set(ref RayFront_UISprite, "RayFront_UISprite", dic);
			InstaFinderUtils.Set(ref RayBack_UISprite, "RayBack_UISprite", dic);
			InstaFinderUtils.Set(ref Backing_UISprite, "Backing_UISprite", dic);
			InstaFinderUtils.Set(ref RushContainerBackingInnerLight_UISprite, "RushContainerBackingInnerLight_UISprite", dic);
			InstaFinderUtils.Set(ref RushContainerBackingInner_UISprite, "RushContainerBackingInner_UISprite", dic);
			InstaFinderUtils.Set(ref closeButton_UISprite, "closeButton_UISprite", dic);
			InstaFinderUtils.Set(ref closeButtonInner_UISprite, "closeButtonInner_UISprite", dic);
			InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", dic);
			InstaFinderUtils.Set(ref TitleBacking_UISprite, "TitleBacking_UISprite", dic);
			InstaFinderUtils.Set(ref ArenaBacking_UISprite, "ArenaBacking_UISprite", dic);
			InstaFinderUtils.Set(ref WhiteDetailLeft_UISprite, "WhiteDetailLeft_UISprite", dic);
			InstaFinderUtils.Set(ref WhiteDetailRight_UISprite, "WhiteDetailRight_UISprite", dic);
			InstaFinderUtils.Set(ref StarLeft_UISprite, "StarLeft_UISprite", dic);
			InstaFinderUtils.Set(ref StarLeftTop_UISprite, "StarLeftTop_UISprite", dic);
			InstaFinderUtils.Set(ref StarRight_UISprite, "StarRight_UISprite", dic);
			InstaFinderUtils.Set(ref StarRightTop_UISprite, "StarRightTop_UISprite", dic);
			InstaFinderUtils.Set(ref ContentBacking_UISprite, "ContentBacking_UISprite", dic);
			InstaFinderUtils.Set(ref BuyButton_UISprite, "BuyButton_UISprite", dic);
			InstaFinderUtils.Set(ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", dic);
			InstaFinderUtils.Set(ref BuyButtonOuter_UISprite, "BuyButtonOuter_UISprite", dic);
			InstaFinderUtils.Set(ref BuyButtonInner_UISprite, "BuyButtonInner_UISprite", dic);
			InstaFinderUtils.Set(ref ChestBackingBlack_UISprite, "ChestBackingBlack_UISprite", dic);
			InstaFinderUtils.Set(ref ChestBacking_UISprite, "ChestBacking_UISprite", dic);
			InstaFinderUtils.Set(ref ChestIcon_UISprite, "ChestIcon_UISprite", dic);
			InstaFinderUtils.Set(ref ChestInfoContainer_UIWidget, "ChestInfoContainer_UIWidget", dic);
			InstaFinderUtils.Set(ref OtherGrid_UIWidget, "OtherGrid_UIWidget", dic);
			InstaFinderUtils.Set(ref BuyButtonCostContainer_UIWidget, "BuyButtonCostContainer_UIWidget", dic);


			// Registered last, so the static reference is only exposed once all fields are filled.
			instance = this;
		}

        /// <summary>
        /// Overlay mask that was active before this popup opened. TransInCR saves it and TransOutCR
        /// restores it.
        /// </summary>
        private OverlayElementType _previousMask;
		
		public override void Init(){
			base.Init();

			// Clears the close button so it does nothing until TransInCR finishes and assigns
			// Close.
			closeButton_TinyButton.clickCallback = null;
			Dim_TinyButton.ignoreOnPressFeedback = true;
			// Reset on every Init, so a chest opened through the previous showing does not stop
			// TransOutCR from restoring the overlay this time.
			openingChest = false;
		}

		/// <summary>
		/// Set by PurchaseClick just before Close. It tells TransOutCR not to restore the overlay
		/// and navigation, because the rush or open flow continues elsewhere.
		/// </summary>
		public Boolean openingChest;
		
		/// <summary>
		/// Resets the open-now state every frame, then turns it back on only while a chest instance
		/// is past its unlock time.
		/// </summary>
		public override void Tick(float dt){
			base.Tick(dt);
			OpenNow_Transform.SetActive(false);
			BuyButtonCostContainer_UIWidget.alpha = 1;
			// Popups built from a definition alone have no timer, so the time label is blanked
			// instead.
			if(currentContent.inst!=null){
				TimeSpan ts = currentContent.inst.CurrentUnlockTimespan;
				// A locked instance shows the in-progress text; otherwise it shows the localized
				// time left.
				TimeLabel_UILabel.text = currentContent.inst.IsLocked ? TinyLoc.GetText("ui_chest_in_progress") :ts.ToHMSTimeLeftStringLocalized("unlocks_in_time");
				// The cast truncates toward zero. For example, -1.9 s becomes -1, not -2.
				int totalSeconds = (int)ts.TotalSeconds;

                float speedUp = -1.3f;
				// Uses the fractional seconds. At -1.5 s the cost is hidden and the open-now label
				// shows.
				if(ts.TotalSeconds<=speedUp){
                    BuyButtonCostContainer_UIWidget.alpha = 0;
					OpenNow_Transform.SetActive(true);
					TimeLabel_UILabel.text = TinyLoc.GetText("ui_chest_unlocking");
				}
				// Uses the truncated seconds, so the flash fires the first frame the integer
				// reaches -2, when real time is at or below -2 s. Example: the previous frame has
				// -1 (real -1.9 s) and this frame has -2 (real -2.0 s), since -1 > -1.3 and -2 <=
				// -1.3. The flash therefore comes about 0.7 s after the open-now label appears.
				if(lastTotalSeconds>speedUp && totalSeconds <= speedUp){
					FullFlash(BuyButton_Transform);
					CmpParticleEffect.Spawn(ArenaStars.GameDefinition.legChestExplosion, BuyButton_Transform.position);
				}
				// Stored even on frames without a crossing, so the flash cannot repeat while the
				// time keeps falling.
				lastTotalSeconds = totalSeconds;
			}else{
				TimeLabel_UILabel.text = String.Empty;
			}
		}
		
		/// <summary>
		/// Adds nothing beyond the base cleanup.
		/// </summary>
		public override void Cleanup() {
			base.Cleanup();
		}
		
		/// <summary>
		/// Whether the current content carries a live chest instance. This decides whether the cost
		/// is the rush cost, whether the arena label shows and which tier is used.
		/// </summary>
		public Boolean hasInst;
		public Boolean isLocked;
		/// <summary>
		/// Rebuilds all content-dependent UI. Anything other than a ChestInfoContent only clears
		/// the old reward entries and leaves everything else as it was.
		/// </summary>
		public override void SetContent(object content = null) {
			base.SetContent(content);
			
			TinyCmp.CleanupTinyCmpList(currencyCmps);
			TinyCmp.CleanupTinyCmpList(cardCmps);
			
			if(content is ChestInfoContent){
				currentContent = (ChestInfoContent)content;
				hasInst = currentContent.inst != null;

				// Locked only when an instance exists and reports IsLocked; content built from a
				// definition alone is never locked.
				isLocked = currentContent.inst != null && currentContent.inst.IsLocked;


				if(currentContent!=null && hasInst){
					currentChestDef = currentContent.inst.Def;
				}else if(currentContent!=null && currentContent.def !=null){
					currentChestDef = currentContent.def;
				}	

				if(currentChestDef!=null){
					GameDef gameDef = ArenaStars.GameDefinition;
					
					ChestIcon_UISprite.spriteName = currentChestDef.icon;
					// An instance shows its gem cost to speed up unlocking; a bare definition
					// shows its list cost.
					CostLabel_UILabel.text = hasInst ? currentContent.inst.SpeedUpUnlockingGemCost.ToCommaString() :currentChestDef.cost.ToCommaString();

					// Both ray sprites share the rarity color at 60% alpha.
					Color color = gameDef.GetRarityColor(currentChestDef.rarity).SetAlpha(0.6f);
					RayFront_UISprite.color = color;
					RayBack_UISprite.color = color;

					CanContainLabel_UILabel.text = String.Empty;
					// The arena label and its backing are only meaningful for a real chest
					// instance, which carries its own tier.
					ArenaLabel_Transform.SetActive(hasInst);
					ArenaBacking_Transform.SetActive(hasInst);
					TitleLabel_UILabel.text = currentChestDef.GetLocalizedName();
					int id = currentChestDef.id;
					// Ids below ID_MAGIC take the shared rarity color; ID_MAGIC and higher ids use
					// the color set on the definition itself.
					Color rarityColor = id < ChestDef.ID_MAGIC ? gameDef.GetRarityColor(currentChestDef.rarity) : currentChestDef.color;
					TitleLabel_UILabel.color = rarityColor;

					if(currentChestDef.id == ChestDef.ID_GODDESS || currentChestDef.id == ChestDef.ID_MAGIC){
						CanContainLabel_UILabel.text = TinyLoc.GetText("can_contain_cards_from_anywhere");
					}else if(currentChestDef.id == ChestDef.ID_HERO){
						CanContainLabel_UILabel.text = TinyLoc.GetText("can_contain_heros_from_anywhere");
					}

					// An instance keeps the tier it was earned in; otherwise the player's current
					// arena tier is used. Reward amounts and the arena name both come from this
					// tier.
					int tierNumber = hasInst ? currentContent.inst.tier : PlayerManager.ArenaTier;
					Boolean isTopArena;
					ArenaDefinition arenaDefinition = DefManager.arenaDefs.GetArenaForTierNumber(tierNumber, out isTopArena);
					// No matching arena leaves the label empty instead of failing.
					ArenaLabel_UILabel.text = arenaDefinition != null ? arenaDefinition.TierName : String.Empty;
					
					// Only rewards with a chance of 1 or more get an entry. The alpha is set to 0
					// so TransInCR can reveal it with a flash.
					if(currentChestDef.goldRewards.chance >= 1){
						CmpCurrencyInfo cmp = CmpCurrencyInfo.Spawn(CurrencyGrid_Transform);
						cmp.SetContent(currentChestDef.goldRewards, tierNumber,TinyLoc.GetText("ui_soft_currency_name"),"Currency_Coin_Icon", eLabelColorType.RoyalYellow);
						cmp.CmpCurrencyInfo_UIWidget.alpha = 0;
						currencyCmps.Add(cmp);
					}

					if(currentChestDef.starShardRewards.chance >= 1){
						CmpCurrencyInfo cmp = CmpCurrencyInfo.Spawn(CurrencyGrid_Transform);
						cmp.SetContent(currentChestDef.starShardRewards, tierNumber, TinyLoc.GetText("ui_hard_currency_name"),"Currency_Star_Icon",eLabelColorType.PrincessPurple);
						cmp.CmpCurrencyInfo_UIWidget.alpha = 0;
						currencyCmps.Add(cmp);
					}
					
					// The array index is the rarity: index i is cast directly to eRarityType. The
					// Null and Heroic slots never get an entry.
					for(int i = 0; i < currentChestDef.cardRewards.Length; i ++){
						ChestCardReward chestCardReward = currentChestDef.cardRewards[i];
						eRarityType rarityType = (eRarityType)i;
						if(chestCardReward.chance >=1 && rarityType != eRarityType.Null && rarityType != eRarityType.Heroic){
							CmpCardInfo cmp = CmpCardInfo.Spawn(OtherGrid_Transform);
							cmp.SetContent(chestCardReward, tierNumber, rarityType);
							cmp.CmpCardInfo_UIWidget.alpha = 0;
							// Sibling index i keeps the card entries in rarity order before the
							// grid lays them out.
							cmp.transform.SetSiblingIndex(i);
							cardCmps.Add(cmp);
						}
					}
					// Both grids are laid out only after every entry is spawned, so spacing
					// matches the final count.
					CurrencyGrid_UIGrid.Reposition();
					OtherGrid_TinyCmpGrid.Init();
				}

				// The buy button and the four decorative stars appear together, only when the
				// content asks for a purchase button.
				BuyButtonContainer_Transform.SetActive(currentContent.showPurchaseButton);
				StarLeft_Transform.SetActive(currentContent.showPurchaseButton);
				StarLeftTop_Transform.SetActive(currentContent.showPurchaseButton);
				StarRight_Transform.SetActive(currentContent.showPurchaseButton);
				StarRightTop_Transform.SetActive(currentContent.showPurchaseButton);
			}
		}

		/// <summary>
		/// A custom purchase callback on the content takes over completely. Otherwise the remaining
		/// unlock time picks between rushing and opening.
		/// </summary>
		public void PurchaseClick(){
			if(currentContent.onPurchaseClick!=null){
				currentContent.onPurchaseClick();
			}else{

				// With no instance, ts is zero, which matches neither branch below, so the click
				// does nothing.
				TimeSpan ts = currentContent.inst!=null? currentContent.inst.CurrentUnlockTimespan : default(TimeSpan);
					// The affordability check applies only to a rush. On failure the
					// not-enough-currency prompt is shown and the popup stays open.
					if(currentContent.inst!=null && ts.TotalSeconds>0){
					int cost = currentContent.inst.SpeedUpUnlockingGemCost;	
					if(!PlayerManager.CanAffordHardCurrencyCost(cost)){
						GAME.ShowNotEnoughHardCurrency();
						return;
					}
				}
				
				// Time remaining means rush. openingChest is set before Close so TransOutCR leaves
				// the overlay and navigation for the rush flow.
				if(ts.TotalSeconds > 0){
					openingChest = true;
					Close();
					PlayerDataMediator.RushChest(currentContent.inst);
				}
				else if (ts.TotalSeconds < -1.3 ){
					openingChest = true;
					Close();
					Game.PlaySound(eSoundFXType.UI_ButtonPositive);
					PlayerDataMediator.OpenChest(currentContent.inst);
				}
			}
		}
		
		/// <summary>
		/// Saves the current overlay mask, shows only the currency overlay and hides navigation.
		/// TransOutCR undoes this unless a chest is being opened.
		/// </summary>
		public override System.Collections.IEnumerator TransInCR() {
			_previousMask = ScreenOverlay.currentMask;
			GAME.ShowOverlayBits(OverlayElementType.currencies);
			ScreenMain.instance.ToggleNavigationButtons(false);
			
			// Effect tier starts from rarity; the id checks below can override it.
			Boolean useEpic = currentChestDef.rarity == eRarityType.Epic;
			Boolean useLeg = currentChestDef.rarity == eRarityType.Legendary;

			// Id 5 and ID_HERO force the epic effects and the chest sound; ID_GODDESS forces the
			// legendary ones. A chest matching neither rarity nor id gets no particles.
			if(currentChestDef.id == 5 || currentChestDef.id == ChestDef.ID_HERO){
				Game.PlaySound(eSoundFXType.RewardChest);
                useEpic = true;
				useLeg = false;
				
			}
			if(currentChestDef.id == ChestDef.ID_GODDESS){
				Game.PlaySound(eSoundFXType.RewardChest);
				useLeg = true;
				useEpic = false;
			}
			
			// The icon is hidden during the panel fade so its flash and pop happen once the panel
			// is visible.
			ChestIcon_UISprite.alpha = 0;
			
			yield return FadeInCR(panel,1,0);
			ChestIcon_UISprite.alpha = 1;

			if(useEpic){
				// The sparkle is kept in glow so TransOutCR can kill it. The one-shot explosion is
				// not stored.
				glow = CmpParticleEffect.Spawn(ArenaStars.GameDefinition.epicChestSparkles, ChestIcon_Transform.position, true);
				CmpParticleEffect cpe = CmpParticleEffect.Spawn(ArenaStars.GameDefinition.epicChestExplosion, ChestIcon_Transform.position);
			}else if(useLeg){
				glow = CmpParticleEffect.Spawn(ArenaStars.GameDefinition.legChestSparkles, ChestIcon_Transform.position, true);
				CmpParticleEffect cpe = CmpParticleEffect.Spawn(ArenaStars.GameDefinition.legChestExplosion, ChestIcon_Transform.position);
			}
			ChestIcon_UISprite.FlashAndPop(0.2f,0.2f);
			
			// Entries hidden by SetContent are revealed one at a time, 0.04 s apart: currencies
			// first, then cards. With 2 currency and 4 card entries the reveal takes about 0.24 s.
			for(int i = 0; i < currencyCmps.Count; i ++){
				UIWidget w = currencyCmps[i].CmpCurrencyInfo_UIWidget;
				w.alpha = 1;
				FullFlash(w.transform);
				yield return new WaitForSeconds(0.04f);
			}
			for(int i = 0; i < cardCmps.Count; i ++){
				UIWidget w = cardCmps[i].CmpCardInfo_UIWidget;
				w.alpha = 1;
				FullFlash(w.transform);
				yield return new WaitForSeconds(0.04f);
			}

			// Callbacks are assigned only after the reveal finishes, so the close button stays
			// inert during the intro.
			if(currentContent!=null)
				BuyButton_TinyButton.clickCallback = PurchaseClick;
			closeButton_TinyButton.clickCallback = Close;
			Dim_TinyButton.clickCallback = Close;
		}
		
		/// <summary>
		/// Kills the looping sparkle first so it does not outlive the popup.
		/// </summary>
		public override System.Collections.IEnumerator TransOutCR() {
			if(glow!=null){
					glow.FullKill();
					glow = null;
			}
			
			// Skipped when PurchaseClick started a rush or open, leaving the overlay and
			// navigation to that flow.
			if(!openingChest){
				ScreenOverlay.instance.ShowElementBits(_previousMask);
				ScreenMain.instance.ToggleNavigationButtons(true);
			}
			
		
			yield return FadeOutCR(panel, 0);
			// The content's close callback fires only after the fade-out completes.
			if(currentContent!=null)
				currentContent.closeCallback.SafeInvoke();
			
		}
	}
}
