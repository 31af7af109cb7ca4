/*
 * Shows one hero bundle card inside an offer popup and handles buying it. Spawn takes an instance
 * from the shared prefab and, only the first time an instance is seen, looks up its child
 * components, wires both buttons and builds the greyscale icon list. SetContent stores the offer,
 * the package and a slot index, then calls Refresh. Refresh works out the sold-out state from the
 * player's package data, toggles the backings and fills the labels from the package's rewards and
 * store price. The purchase button starts an in-app purchase whose callbacks show any chest
 * reward, re-show the popup once screen transitions end, and rebuild the store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Rendering;

namespace PRIDALIN.ArenaStars {
    public class CmpHeroPackage : TinyCmp {
        /// <summary>
        /// Used both as the prefab name when spawning and as the pool key when despawning, so the
        /// two stay matched.
        /// </summary>
        private const string CMP_NAME = "CmpHeroPackage";

        /// <summary>
        /// Shared by every card and passed by reference to ObjFromPrefab, so all spawns use the
        /// same prefab slot.
        /// </summary>
        private static GameObject prefab;

        /// <summary>
        /// Stays true once Instafind has run, so a reused pooled card skips the lookups and the
        /// callback wiring in Spawn.
        /// </summary>
        [NonSerialized] public bool instafound;
        [NonSerialized] public BoxCollider2D ChestIcon_BoxCollider2D;
        [NonSerialized] public BoxCollider2D PurchaseButton_BoxCollider2D;
        [NonSerialized] public TinyButton ChestIcon_TinyButton;
        [NonSerialized] public TinyButton PurchaseButton_TinyButton;
        [NonSerialized] public TinyLabel TitleLabel_TinyLabel;
        [NonSerialized] public TinyLabel ValueLabel_TinyLabel;
        [NonSerialized] public TinyLabel HeroAmountLabel_TinyLabel;
        [NonSerialized] public TinyLabel ShardLabel_TinyLabel;
        [NonSerialized] public TinyLabel CoinLabel_TinyLabel;
        [NonSerialized] public TinyLabel CostLabel_TinyLabel;
        [NonSerialized] public Transform CmpHeroPackage_Transform;
        [NonSerialized] public Transform SoldOutBacking_Transform;
        [NonSerialized] public Transform SoldOutBackingDark_Transform;
        [NonSerialized] public Transform SoldOutBackingLight_Transform;
        [NonSerialized] public Transform SoldOutBackingTitle_Transform;
        [NonSerialized] public Transform Level1Backing_Transform;
        [NonSerialized] public Transform Level1BackingDark_Transform;
        [NonSerialized] public Transform Level1BackingLight_Transform;
        [NonSerialized] public Transform Level1BackingTitle_Transform;
        [NonSerialized] public Transform Level2Backing_Transform;
        [NonSerialized] public Transform Level2BackingDark_Transform;
        [NonSerialized] public Transform Level2BackingLight_Transform;
        [NonSerialized] public Transform Level2BackingTitle_Transform;
        [NonSerialized] public Transform Level3Backing_Transform;
        [NonSerialized] public Transform Level3BackingDark_Transform;
        [NonSerialized] public Transform Level3BackingLight_Transform;
        [NonSerialized] public Transform Level3BackingTitle_Transform;
        [NonSerialized] public Transform TitleLabel_Transform;
        [NonSerialized] public Transform ValueLabel_Transform;
        [NonSerialized] public Transform HeroFrame_Transform;
        [NonSerialized] public Transform HeroPortrait_Transform;
        [NonSerialized] public Transform HeroAmountLabel_Transform;
        [NonSerialized] public Transform SoldOutCheckMark_Transform;
        [NonSerialized] public Transform CurrencyGrid_Transform;
        [NonSerialized] public Transform ShardContainer_Transform;
        [NonSerialized] public Transform ShardLabel_Transform;
        [NonSerialized] public Transform ShardIcon_Transform;
        [NonSerialized] public Transform GoldContainer_Transform;
        [NonSerialized] public Transform CoinLabel_Transform;
        [NonSerialized] public Transform CoinIcon_Transform;
        [NonSerialized] public Transform ChestContainer_Transform;
        [NonSerialized] public Transform ChestBackingSprite_Transform;
        [NonSerialized] public Transform StarIcon_Transform;
        [NonSerialized] public Transform ChestIcon_Transform;
        [NonSerialized] public Transform PurchaseButton_Transform;
        [NonSerialized] public Transform PurchaseBlackOutline_Transform;
        [NonSerialized] public Transform PurchaseLightFill_Transform;
        [NonSerialized] public Transform CostLabel_Transform;
        [NonSerialized] public UIGrid CurrencyGrid_UIGrid;
        [NonSerialized] public UILabel TitleLabel_UILabel;
        [NonSerialized] public UILabel ValueLabel_UILabel;
        [NonSerialized] public UILabel HeroAmountLabel_UILabel;
        [NonSerialized] public UILabel ShardLabel_UILabel;
        [NonSerialized] public UILabel CoinLabel_UILabel;
        [NonSerialized] public UILabel CostLabel_UILabel;
        [NonSerialized] public UISprite SoldOutBackingDark_UISprite;
        [NonSerialized] public UISprite SoldOutBackingLight_UISprite;
        [NonSerialized] public UISprite SoldOutBackingTitle_UISprite;
        [NonSerialized] public UISprite Level1BackingDark_UISprite;
        [NonSerialized] public UISprite Level1BackingLight_UISprite;
        [NonSerialized] public UISprite Level1BackingTitle_UISprite;
        [NonSerialized] public UISprite Level2BackingDark_UISprite;
        [NonSerialized] public UISprite Level2BackingLight_UISprite;
        [NonSerialized] public UISprite Level2BackingTitle_UISprite;
        [NonSerialized] public UISprite Level3BackingDark_UISprite;
        [NonSerialized] public UISprite Level3BackingLight_UISprite;
        [NonSerialized] public UISprite Level3BackingTitle_UISprite;
        [NonSerialized] public UISprite HeroFrame_UISprite;
        [NonSerialized] public UISprite HeroPortrait_UISprite;
        [NonSerialized] public UISprite SoldOutCheckMark_UISprite;
        [NonSerialized] public UISprite ShardIcon_UISprite;
        [NonSerialized] public UISprite CoinIcon_UISprite;
        [NonSerialized] public UISprite ChestBackingSprite_UISprite;
        [NonSerialized] public UISprite StarIcon_UISprite;
        [NonSerialized] public UISprite ChestIcon_UISprite;
        [NonSerialized] public UISprite PurchaseButton_UISprite;
        [NonSerialized] public UISprite PurchaseBlackOutline_UISprite;
        [NonSerialized] public UISprite PurchaseLightFill_UISprite;

        /// <summary>
        /// Kept only to hand back to PopupNewTierBundle.SetPurchasingOffer after a purchase that
        /// grants a chest.
        /// </summary>
        private IAPOfferDef _offerDef;
        private IAPPackageDef _packageDef;
        /// <summary>
        /// Slot position: 0, 1 and 2 pick the matching level backing and title key; any other value
        /// shows none of the three backings.
        /// </summary>
        private int _index;
        /// <summary>
        /// Null whenever the package has no chest reward; OpenChestDetails checks it before opening
        /// anything.
        /// </summary>
        private ChestDef _chestDef;
        /// <summary>
        /// Built once in Spawn from the portrait, shard, coin and chest sprites; Refresh greys all
        /// of them when sold out.
        /// </summary>
        private TinySprite[] _iconEffects;

        /** Finds sub-components in children of this prefab and assigns them. */
        private void Instafind() {
            // Maps the string keys used below to the child components found under this object.
            Dictionary<string, Component> dic;
            InstaFinderUtils.Dic(gameObject, out dic);
            // Set before the lookups, so the flag is already true when the method returns.
            instafound = true;

            InstaFinderUtils.Set(ref ChestIcon_BoxCollider2D, "ChestIcon_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref PurchaseButton_BoxCollider2D, "PurchaseButton_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref ChestIcon_TinyButton, "ChestIcon_TinyButton", dic);
            InstaFinderUtils.Set(ref PurchaseButton_TinyButton, "PurchaseButton_TinyButton", dic);
            InstaFinderUtils.Set(ref TitleLabel_TinyLabel, "TitleLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref ValueLabel_TinyLabel, "ValueLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref HeroAmountLabel_TinyLabel, "HeroAmountLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref ShardLabel_TinyLabel, "ShardLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref CoinLabel_TinyLabel, "CoinLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref CostLabel_TinyLabel, "CostLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref CmpHeroPackage_Transform, "CmpHeroPackage_Transform", dic);
            InstaFinderUtils.Set(ref SoldOutBacking_Transform, "SoldOutBacking_Transform", dic);
            InstaFinderUtils.Set(ref SoldOutBackingDark_Transform, "SoldOutBackingDark_Transform", dic);
            InstaFinderUtils.Set(ref SoldOutBackingLight_Transform, "SoldOutBackingLight_Transform", dic);
            InstaFinderUtils.Set(ref SoldOutBackingTitle_Transform, "SoldOutBackingTitle_Transform", dic);
            InstaFinderUtils.Set(ref Level1Backing_Transform, "Level1Backing_Transform", dic);
            InstaFinderUtils.Set(ref Level1BackingDark_Transform, "Level1BackingDark_Transform", dic);
            InstaFinderUtils.Set(ref Level1BackingLight_Transform, "Level1BackingLight_Transform", dic);
            InstaFinderUtils.Set(ref Level1BackingTitle_Transform, "Level1BackingTitle_Transform", dic);
            InstaFinderUtils.Set(ref Level2Backing_Transform, "Level2Backing_Transform", dic);
            InstaFinderUtils.Set(ref Level2BackingDark_Transform, "Level2BackingDark_Transform", dic);
            InstaFinderUtils.Set(ref Level2BackingLight_Transform, "Level2BackingLight_Transform", dic);
            InstaFinderUtils.Set(ref Level2BackingTitle_Transform, "Level2BackingTitle_Transform", dic);
            InstaFinderUtils.Set(ref Level3Backing_Transform, "Level3Backing_Transform", dic);
            InstaFinderUtils.Set(ref Level3BackingDark_Transform, "Level3BackingDark_Transform", dic);
            InstaFinderUtils.Set(ref Level3BackingLight_Transform, "Level3BackingLight_Transform", dic);
            InstaFinderUtils.Set(ref Level3BackingTitle_Transform, "Level3BackingTitle_Transform", dic);
            InstaFinderUtils.Set(ref TitleLabel_Transform, "TitleLabel_Transform", dic);
            InstaFinderUtils.Set(ref ValueLabel_Transform, "ValueLabel_Transform", dic);
            InstaFinderUtils.Set(ref HeroFrame_Transform, "HeroFrame_Transform", dic);
            InstaFinderUtils.Set(ref HeroPortrait_Transform, "HeroPortrait_Transform", dic);
            InstaFinderUtils.Set(ref HeroAmountLabel_Transform, "HeroAmountLabel_Transform", dic);
            InstaFinderUtils.Set(ref SoldOutCheckMark_Transform, "SoldOutCheckMark_Transform", dic);
            InstaFinderUtils.Set(ref CurrencyGrid_Transform, "CurrencyGrid_Transform", dic);
            InstaFinderUtils.Set(ref ShardContainer_Transform, "ShardContainer_Transform", dic);
            InstaFinderUtils.Set(ref ShardLabel_Transform, "ShardLabel_Transform", dic);
            InstaFinderUtils.Set(ref ShardIcon_Transform, "ShardIcon_Transform", dic);
            InstaFinderUtils.Set(ref GoldContainer_Transform, "GoldContainer_Transform", dic);
            InstaFinderUtils.Set(ref CoinLabel_Transform, "CoinLabel_Transform", dic);
            InstaFinderUtils.Set(ref CoinIcon_Transform, "CoinIcon_Transform", dic);
            InstaFinderUtils.Set(ref ChestContainer_Transform, "ChestContainer_Transform", dic);
            InstaFinderUtils.Set(ref ChestBackingSprite_Transform, "ChestBackingSprite_Transform", dic);
            InstaFinderUtils.Set(ref StarIcon_Transform, "StarIcon_Transform", dic);
            InstaFinderUtils.Set(ref ChestIcon_Transform, "ChestIcon_Transform", dic);
            InstaFinderUtils.Set(ref PurchaseButton_Transform, "PurchaseButton_Transform", dic);
            InstaFinderUtils.Set(ref PurchaseBlackOutline_Transform, "PurchaseBlackOutline_Transform", dic);
            InstaFinderUtils.Set(ref PurchaseLightFill_Transform, "PurchaseLightFill_Transform", dic);
            InstaFinderUtils.Set(ref CostLabel_Transform, "CostLabel_Transform", dic);
            InstaFinderUtils.Set(ref CurrencyGrid_UIGrid, "CurrencyGrid_UIGrid", dic);
            InstaFinderUtils.Set(ref TitleLabel_UILabel, "TitleLabel_UILabel", dic);
            InstaFinderUtils.Set(ref ValueLabel_UILabel, "ValueLabel_UILabel", dic);
            InstaFinderUtils.Set(ref HeroAmountLabel_UILabel, "HeroAmountLabel_UILabel", dic);
            InstaFinderUtils.Set(ref ShardLabel_UILabel, "ShardLabel_UILabel", dic);
            InstaFinderUtils.Set(ref CoinLabel_UILabel, "CoinLabel_UILabel", dic);
            InstaFinderUtils.Set(ref CostLabel_UILabel, "CostLabel_UILabel", dic);
            InstaFinderUtils.Set(ref SoldOutBackingDark_UISprite, "SoldOutBackingDark_UISprite", dic);
            InstaFinderUtils.Set(ref SoldOutBackingLight_UISprite, "SoldOutBackingLight_UISprite", dic);
            InstaFinderUtils.Set(ref SoldOutBackingTitle_UISprite, "SoldOutBackingTitle_UISprite", dic);
            InstaFinderUtils.Set(ref Level1BackingDark_UISprite, "Level1BackingDark_UISprite", dic);
            InstaFinderUtils.Set(ref Level1BackingLight_UISprite, "Level1BackingLight_UISprite", dic);
            InstaFinderUtils.Set(ref Level1BackingTitle_UISprite, "Level1BackingTitle_UISprite", dic);
            InstaFinderUtils.Set(ref Level2BackingDark_UISprite, "Level2BackingDark_UISprite", dic);
            InstaFinderUtils.Set(ref Level2BackingLight_UISprite, "Level2BackingLight_UISprite", dic);
            InstaFinderUtils.Set(ref Level2BackingTitle_UISprite, "Level2BackingTitle_UISprite", dic);
            InstaFinderUtils.Set(ref Level3BackingDark_UISprite, "Level3BackingDark_UISprite", dic);
            InstaFinderUtils.Set(ref Level3BackingLight_UISprite, "Level3BackingLight_UISprite", dic);
            InstaFinderUtils.Set(ref Level3BackingTitle_UISprite, "Level3BackingTitle_UISprite", dic);
            InstaFinderUtils.Set(ref HeroFrame_UISprite, "HeroFrame_UISprite", dic);
            InstaFinderUtils.Set(ref HeroPortrait_UISprite, "HeroPortrait_UISprite", dic);
            InstaFinderUtils.Set(ref SoldOutCheckMark_UISprite, "SoldOutCheckMark_UISprite", dic);
            InstaFinderUtils.Set(ref ShardIcon_UISprite, "ShardIcon_UISprite", dic);
            InstaFinderUtils.Set(ref CoinIcon_UISprite, "CoinIcon_UISprite", dic);
            InstaFinderUtils.Set(ref ChestBackingSprite_UISprite, "ChestBackingSprite_UISprite", dic);
            InstaFinderUtils.Set(ref StarIcon_UISprite, "StarIcon_UISprite", dic);
            InstaFinderUtils.Set(ref ChestIcon_UISprite, "ChestIcon_UISprite", dic);
            InstaFinderUtils.Set(ref PurchaseButton_UISprite, "PurchaseButton_UISprite", dic);
            InstaFinderUtils.Set(ref PurchaseBlackOutline_UISprite, "PurchaseBlackOutline_UISprite", dic);
            InstaFinderUtils.Set(ref PurchaseLightFill_UISprite, "PurchaseLightFill_UISprite", dic);

            // Needs CmpHeroPackage_Transform, which was assigned above, so this step must stay
            // after the lookups.
            UIWidget[] widgets = CmpHeroPackage_Transform.GetComponentsInChildren<UIWidget>();
            widgets.Foreach(w => {
                // Records each widget's depth at lookup time, keyed by the widget, in
                // _initialDepths.
                _initialDepths.Add(w, w.depth);
            });
        }

        /// <summary>
        /// Returns a pooled or new card under parent; callers then call SetContent before the card
        /// shows real data.
        /// </summary>
        public static CmpHeroPackage Spawn(Transform parent) {
            var cmp = ObjFromPrefab<CmpHeroPackage>(ref prefab, CMP_NAME, parent);
            if (!cmp.instafound) {
                cmp.Instafind();
                // Wired only on first spawn; the delegates are bound to this same instance, so
                // they stay valid through pool reuse.
                cmp.PurchaseButton_TinyButton.clickCallback = cmp.PurchaseButtonClicked;
                cmp.ChestIcon_TinyButton.clickCallback = cmp.OpenChestDetails;
                // The order here fixes which sprites Refresh greys out; a new icon needs adding
                // here to follow the sold-out state.
                cmp._iconEffects = TinySprite.Init(
                    cmp.HeroPortrait_UISprite,
                    cmp.ShardIcon_UISprite,
                    cmp.CoinIcon_UISprite,
                    cmp.ChestIcon_UISprite
                );
            }
            return cmp;
        }

        /// <summary>
        /// Runs the base cleanup first, then returns the card to the pool under CMP_NAME rather
        /// than destroying it.
        /// </summary>
        public override void Destroy() {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }

        /*============================================================*/
        //  BODY
        /*============================================================*/

        public void SetContent(IAPOfferDef offerDef, IAPPackageDef packageDef, int index) {
            // The package must be set before Refresh, which reads its id, rewards, savingPercent
            // and identifier.
            _offerDef = offerDef;
            _packageDef = packageDef;
            _index = index;
            Refresh();
        }

        public void Refresh() {
            // inst is null when the player has no record for this package, and that case counts as
            // not sold out.
            var inst = PlayerManager.packageData.GetInst(_packageDef.id);
            // Sold out needs a positive limit, a record, and no purchases left. Example: limit 1
            // with purchasesLeft 0 is sold out, while limit 0 is never sold out whatever
            // purchasesLeft holds.
            bool soldOut = _packageDef.purchaseLimit > 0 && inst != null 
                && inst.purchasesLeft <= 0;

            SoldOutBacking_Transform.SetActive(soldOut);
            // Exactly one level backing shows when not sold out; for example _index 1 shows
            // Level2Backing only, and a sold-out card hides all three and shows SoldOutBacking.
            Level1Backing_Transform.SetActive(_index == 0 && !soldOut);
            Level2Backing_Transform.SetActive(_index == 1 && !soldOut);
            Level3Backing_Transform.SetActive(_index == 2 && !soldOut);
            // The key is built from the index, e.g. _index 2 gives "ui_bundle_component_title_2".
            TitleLabel_UILabel.text = TinyLoc.GetText("ui_bundle_component_title_" + _index);
            // The savings text is filled even when the label is hidden; savingPercent 25 puts "25"
            // in place of {PERCENT}.
            ValueLabel_UILabel.text = TinyLoc.GetText("ui_bundle_component_savings").Replace("{PERCENT}", _packageDef.savingPercent.ToString());
            // Hidden for a zero or negative savingPercent and for sold-out cards.
            ValueLabel_Transform.SetActive(_packageDef.savingPercent > 0 && !soldOut);
            _iconEffects.Foreach(s => {
                s.UseGreyScale(soldOut);
            });
            // Sold out swaps the purchase button for the check mark, so a sold-out card cannot
            // start a purchase.
            PurchaseButton_Transform.SetActive(!soldOut);
            SoldOutCheckMark_Transform.SetActive(soldOut);

            // If a package holds several rewards of one type, the loop keeps only the last one of
            // each.
            RewardInst cardReward = null, softCurReward = null, hardCurReward = null, chestReward = null;
            // Cleared on every refresh so a package without a chest leaves no chest from earlier
            // content, which keeps OpenChestDetails from opening it.
            _chestDef = null;

            // Find rewards and apply labels.
            for (int i=0; i<_packageDef.rewards.Count; ++i) {
                RewardInst reward = _packageDef.rewards[i];
                if (reward.rewardType == eRewardType.Card) {
                    cardReward = reward;
                }
                else if (reward.rewardType == eRewardType.SoftCurrency) {
                    softCurReward = reward;
                }
                else if (reward.rewardType == eRewardType.HardCurrency) {
                    hardCurReward = reward;
                }
                else if (reward.rewardType == eRewardType.Chest) {
                    chestReward = reward;
                }
            }

            // The package must contain a Card reward, since its defId and amount are read directly
            // here.
            var card = TinyDefinition.LookupDefinition<CardDef>(cardReward.defId);
            HeroPortrait_UISprite.spriteName = card.IconName;
            // An amount of 3 shows as "x3".
            HeroAmountLabel_UILabel.text = "x" + cardReward.amount;

            // Each currency container shows only when the package grants that currency; its label
            // is set only then.
            ShardContainer_Transform.SetActive(hardCurReward != null);
            if (hardCurReward != null) {
                ShardLabel_UILabel.text = "+" + hardCurReward.amount.ToCommaString();
            }
            GoldContainer_Transform.SetActive(softCurReward != null);
            if (softCurReward != null) {
                CoinLabel_UILabel.text = "+" + softCurReward.amount.ToCommaString();
            }
            // Runs after both containers are toggled, so the grid lays its children out again for
            // the new visible set.
            CurrencyGrid_UIGrid.Reposition();

            // The chest icon and its backing show together; a package without a chest shows the
            // star icon in their place.
            ChestIcon_Transform.SetActive(chestReward != null);
            ChestBackingSprite_Transform.SetActive(chestReward != null);
            StarIcon_Transform.SetActive(chestReward == null);
            if (chestReward != null) {
                // Looked up here and kept so a tap on the chest icon can open this chest's details
                // later.
                _chestDef = TinyDefinition.LookupDefinition<ChestDef>(chestReward.defId);
                ChestIcon_UISprite.spriteName = _chestDef.icon;
            }

            // The price comes from the store product for the package identifier, as the store's
            // localized string rather than a value kept in the package.
            Product product = TinyIAP.GetProduct(_packageDef.identifier);
            CostLabel_UILabel.text = product.metadata.localizedPriceString;
        }

        /// <summary>
        /// Runs from the chest icon; it does nothing when the package has no chest.
        /// </summary>
        private void OpenChestDetails() {
            if (_chestDef != null) {
                // Hides the parent popup's info panel while the chest popup is up; the close
                // callback below shows it again.
                PopupNewTierBundle.instance.ShowInfoPanel(false);
                // Opens the details as read-only: no chest instance, no purchase handler and the
                // purchase button hidden.
                var content = new ChestInfoContent() {
                    def = _chestDef,
                    inst = null,
                    onPurchaseClick = null,
                    showPurchaseButton = false,
                    closeCallback = () => { 
                        PopupNewTierBundle.instance.ShowInfoPanel(true); 
                    }
                };
                TinyUI.Show<PopupChestInfo>(false, true, content);
            }
        }

        private void PurchaseButtonClicked() {
            // Blocks closing the parent popup with escape while the purchase runs; only the first
            // callback turns it back on.
            PopupNewTierBundle.instance.closeWithEscape = false;
            // The first callback gets the granted reward data, the second refreshes the parent
            // popup, and the third does nothing.
            TinyIAP.PurchaseIdentifier(_packageDef.identifier, false, (RewardData[] rewardDatas) => {
                // Only the first reward data's first chest reward gets the reward overlay; other
                // purchases skip straight to the store rebuild.
                if (rewardDatas.Length > 0) {
                    if (rewardDatas[0].chestRewards.Length > 0) {
                        // Records the offer on the parent popup before the overlay so
                        // ShowPurchasingPopup can show it again afterward.
                        PopupNewTierBundle.instance.SetPurchasingOffer(_offerDef);
                        var chestReward = rewardDatas[0].chestRewards[0];
                        // When the reward overlay finishes, the coroutine re-shows the offer popup
                        // once any screen transition has ended.
                        ScreenOverlay.instance.ShowRewards(chestReward.rewardData, chestReward.defId, ScreenMain.instance.selected, () => {
                            MonoBehaviorUtility.StartCR(ReshowOfferPopupCR());
                        });
                    }
                }

                // Rebuilt whether or not a chest was shown, so the store reflects the new purchase
                // counts.
                InnerScreenStore.instance.RebuildSections();
                PopupNewTierBundle.instance.closeWithEscape = true;
            }, () => {
                PopupNewTierBundle.instance.Refresh();
            }, () => { });
        }

        /// <summary>
        /// Uses no instance state; it covers the screen with the click shield until transitions
        /// finish, then re-opens the purchasing popup.
        /// </summary>
        private static IEnumerator ReshowOfferPopupCR() {
            ScreenOverlay.instance.EnableTutorialClickShield(true);
            // Yields one frame per check, so the popup opens on the first frame with no transition
            // running.
            while (ScreenOverlay.instance.inScreenTransition) {
                yield return null;
            }
            ScreenOverlay.instance.EnableTutorialClickShield(false);
            PopupNewTierBundle.ShowPurchasingPopup();
        }
    }
}
