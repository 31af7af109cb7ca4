/*
 * Fills a pooled reward card from a RewardInst. SetContent first hides the borders, shine,
 * progress bar and badge and kills any glow left from an earlier reward. It then switches on the
 * reward type to set the icon, name, rarity and card progress, and finally adds the legendary
 * decoration and the amount text. Spawn resolves the child components once per instance and, on
 * that first pass, creates the progress bar and the highlight helpers used by Highlight. The
 * fields SetContent fills stay readable by callers, and Destroy hands the instance back to the
 * pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars
{
    public class CmpUnlockedItem : TinyCmp
    {
        #region instafind
        private const string CMP_NAME = "CmpUnlockedItem";
        private static GameObject prefab;
        [System.NonSerialized] public bool instafound = false;
        [System.NonSerialized] public TinyLabel amountLabelPrefix_TinyLabel;
        [System.NonSerialized] public TinyLabel amountLabel_TinyLabel;
        [System.NonSerialized] public TinyLabel rarityLabel_TinyLabel;
        [System.NonSerialized] public TinyLabel nameLabel_TinyLabel;
        [System.NonSerialized] public UnityEngine.Transform CmpUnlockedItem_Transform;
        [System.NonSerialized] public UnityEngine.Transform AmountContainer_Transform;
        [System.NonSerialized] public UnityEngine.Transform amountLabelPrefix_Transform;
        [System.NonSerialized] public UnityEngine.Transform amountLabel_Transform;
        [System.NonSerialized] public UnityEngine.Transform NewContainer_Transform;
        [System.NonSerialized] public UnityEngine.Transform newLabel_Transform;
        [System.NonSerialized] public UnityEngine.Transform newLabelBG_Transform;
        [System.NonSerialized] public UnityEngine.Transform BottomContainer_Transform;
        [System.NonSerialized] public UnityEngine.Transform ShineStar_Transform;
        [System.NonSerialized] public UnityEngine.Transform rarityBorder2_Transform;
        [System.NonSerialized] public UnityEngine.Transform blackLabelBar_Transform;
        [System.NonSerialized] public UnityEngine.Transform labels_Transform;
        [System.NonSerialized] public UnityEngine.Transform rarityLabel_Transform;
        [System.NonSerialized] public UnityEngine.Transform nameLabel_Transform;
        [System.NonSerialized] public UnityEngine.Transform TeamFighterSprite_Transform;
        [System.NonSerialized] public UnityEngine.Transform troopBorder_Transform;
        [System.NonSerialized] public UnityEngine.Transform rarityBorder_Transform;
        [System.NonSerialized] public UnityEngine.Transform princessBorder_Transform;
        [System.NonSerialized] public UnityEngine.Transform currencyBorder_Transform;
        [System.NonSerialized] public UnityEngine.Transform ProgressContainer_Transform;
        [System.NonSerialized] public UILabel amountLabelPrefix_UILabel;
        [System.NonSerialized] public UILabel amountLabel_UILabel;
        [System.NonSerialized] public UILabel newLabel_UILabel;
        [System.NonSerialized] public UILabel rarityLabel_UILabel;
        [System.NonSerialized] public UILabel nameLabel_UILabel;
        [System.NonSerialized] public UILiveEffect newLabel_UILiveEffect;
        [System.NonSerialized] public UILiveEffect ShineStar_UILiveEffect;
        [System.NonSerialized] public UISprite newLabelBG_UISprite;
        [System.NonSerialized] public UISprite ShineStar_UISprite;
        [System.NonSerialized] public UISprite rarityBorder2_UISprite;
        [System.NonSerialized] public UISprite blackLabelBar_UISprite;
        [System.NonSerialized] public UISprite TeamFighterSprite_UISprite;
        [System.NonSerialized] public UISprite troopBorder_UISprite;
        [System.NonSerialized] public UISprite rarityBorder_UISprite;
        [System.NonSerialized] public UISprite princessBorder_UISprite;
        [System.NonSerialized] public UISprite currencyBorder_UISprite;
        [System.NonSerialized] public UIWidget CmpUnlockedItem_UIWidget;
        [System.NonSerialized] public UIWidget BottomContainer_UIWidget;
        /// <summary>
        /// Built in Spawn from the child UIWidgets; it is null until then, which Highlight checks.
        /// </summary>
        [System.NonSerialized] public TinySprite[] tinySprites;
        /// <summary>
        /// Separate helper that wraps only the amount label, created in Spawn.
        /// </summary>
        private TinySprite amountTinySprite;
        #endregion
        private void Instafind() {
            Dictionary<string, UnityEngine.Component> d ;
            InstaFinderUtils.Dic(gameObject, out d);
            this.instafound = true;
            InstaFinderUtils.Set(ref amountLabelPrefix_TinyLabel, "amountLabelPrefix_TinyLabel", d);
            InstaFinderUtils.Set(ref amountLabel_TinyLabel, "amountLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref rarityLabel_TinyLabel, "rarityLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref nameLabel_TinyLabel, "nameLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref CmpUnlockedItem_Transform, "CmpUnlockedItem_Transform", d);
            InstaFinderUtils.Set(ref AmountContainer_Transform, "AmountContainer_Transform", d);
            InstaFinderUtils.Set(ref amountLabelPrefix_Transform, "amountLabelPrefix_Transform", d);
            InstaFinderUtils.Set(ref amountLabel_Transform, "amountLabel_Transform", d);
            InstaFinderUtils.Set(ref NewContainer_Transform, "NewContainer_Transform", d);
            InstaFinderUtils.Set(ref newLabel_Transform, "newLabel_Transform", d);
            InstaFinderUtils.Set(ref newLabelBG_Transform, "newLabelBG_Transform", d);
            InstaFinderUtils.Set(ref BottomContainer_Transform, "BottomContainer_Transform", d);
            InstaFinderUtils.Set(ref ShineStar_Transform, "ShineStar_Transform", d);
            InstaFinderUtils.Set(ref rarityBorder2_Transform, "rarityBorder2_Transform", d);
            InstaFinderUtils.Set(ref blackLabelBar_Transform, "blackLabelBar_Transform", d);
            InstaFinderUtils.Set(ref labels_Transform, "labels_Transform", d);
            InstaFinderUtils.Set(ref rarityLabel_Transform, "rarityLabel_Transform", d);
            InstaFinderUtils.Set(ref nameLabel_Transform, "nameLabel_Transform", d);
            InstaFinderUtils.Set(ref TeamFighterSprite_Transform, "TeamFighterSprite_Transform", d);
            InstaFinderUtils.Set(ref troopBorder_Transform, "troopBorder_Transform", d);
            InstaFinderUtils.Set(ref rarityBorder_Transform, "rarityBorder_Transform", d);
            InstaFinderUtils.Set(ref princessBorder_Transform, "princessBorder_Transform", d);
            InstaFinderUtils.Set(ref currencyBorder_Transform, "currencyBorder_Transform", d);
            InstaFinderUtils.Set(ref ProgressContainer_Transform, "ProgressContainer_Transform", d);
            InstaFinderUtils.Set(ref amountLabelPrefix_UILabel, "amountLabelPrefix_UILabel", d);
            InstaFinderUtils.Set(ref amountLabel_UILabel, "amountLabel_UILabel", d);
            InstaFinderUtils.Set(ref newLabel_UILabel, "newLabel_UILabel", d);
            InstaFinderUtils.Set(ref rarityLabel_UILabel, "rarityLabel_UILabel", d);
            InstaFinderUtils.Set(ref nameLabel_UILabel, "nameLabel_UILabel", d);
            InstaFinderUtils.Set(ref newLabel_UILiveEffect, "newLabel_UILiveEffect", d);
            InstaFinderUtils.Set(ref ShineStar_UILiveEffect, "ShineStar_UILiveEffect", d);
            InstaFinderUtils.Set(ref newLabelBG_UISprite, "newLabelBG_UISprite", d);
            InstaFinderUtils.Set(ref ShineStar_UISprite, "ShineStar_UISprite", d);
            InstaFinderUtils.Set(ref rarityBorder2_UISprite, "rarityBorder2_UISprite", d);
            InstaFinderUtils.Set(ref blackLabelBar_UISprite, "blackLabelBar_UISprite", d);
            InstaFinderUtils.Set(ref TeamFighterSprite_UISprite, "TeamFighterSprite_UISprite", d);
            InstaFinderUtils.Set(ref troopBorder_UISprite, "troopBorder_UISprite", d);
            InstaFinderUtils.Set(ref rarityBorder_UISprite, "rarityBorder_UISprite", d);
            InstaFinderUtils.Set(ref princessBorder_UISprite, "princessBorder_UISprite", d);
            InstaFinderUtils.Set(ref currencyBorder_UISprite, "currencyBorder_UISprite", d);
            InstaFinderUtils.Set(ref CmpUnlockedItem_UIWidget, "CmpUnlockedItem_UIWidget", d);
            InstaFinderUtils.Set(ref BottomContainer_UIWidget, "BottomContainer_UIWidget", d);
            // Records the starting depth of each UIWidget under the root transform, keyed by
            // widget, during the one lookup pass.
            UIWidget[] depths = CmpUnlockedItem_Transform.GetComponentsInChildren<UIWidget>();
            depths.Foreach((w) => _initialDepths.Add(w, w.depth)) ;
        }
        public static CmpUnlockedItem Spawn(UnityEngine.Transform parent) {
            CmpUnlockedItem cmp = TinyCmp.ObjFromPrefab<CmpUnlockedItem>(ref prefab, CMP_NAME, parent);
            // This block runs once per instance, so a reused card keeps its progress bar and
            // helpers instead of spawning new ones.
            if(!cmp.instafound) {
                cmp.Instafind();
                // The bar sits under ProgressContainer, whose visibility SetContent switches on
                // and off.
                cmp.progressBar = CmpUnitProgressBar.Spawn(cmp.ProgressContainer_Transform);
                cmp.tinySprites = TinySprite.Init(cmp.GetComponentsInChildren<UIWidget>());
                cmp.amountTinySprite = new TinySprite();
				cmp.amountTinySprite.Init(cmp.amountLabel_UILabel);
            }
            return cmp;
        }

        /// <summary>
        /// Applies one highlight to the child widgets. An override colour replaces the colour from
        /// args but keeps its highlightMax, time and curve.
        /// </summary>
        public void Highlight(TinySprite.HighlightArgs args, Color? overrideColor = null)
        {
            if (tinySprites != null)
            {
                if (overrideColor != null)
                    tinySprites.RunFuncOnAll(x => x.Highlight(overrideColor.Value, args.highlightMax, args.time, args.curve));
                else
                    tinySprites.RunFuncOnAll(x => x.Highlight(args));
            }
        }
        #region tools
        /// <summary>
        /// Copied from reward.amount in SetContent. It is the count-up target and the extra
        /// progress added to an owned card's bar.
        /// </summary>
        public int finalRewardAmount;
        public CardDef cardDef;
        public RewardInst rewardInst;
        
        public eRarityType rarity;
        public eRewardType rewardType;
        public int destinationIndex;

        public CmpUnitProgressBar progressBar;
		/// <summary>
		/// Kept so the next SetContent can kill this effect before the card is reused.
		/// </summary>
		public CmpParticleEffect legendaryGlow;


        public void SetContent(RewardInst reward)
        {
			// Reset to Null, so a reward that sets no rarity skips the legendary branch after the
			// switch.
			rarity = eRarityType.Null;
			currencyBorder_Transform.gameObject.SetActive(false);
			princessBorder_Transform.gameObject.SetActive(false);
			troopBorder_Transform.gameObject.SetActive(false);
			ShineStar_Transform.gameObject.SetActive(false);
			ProgressContainer_Transform.SetActive(false);
			rarityBorder_Transform.SetActive(false);
			rarityBorder2_Transform.SetActive(false);
			// The old glow is killed up front because legendary content spawns a new one further
			// down.
			if(legendaryGlow != null)
			{
				legendaryGlow.FullKill();
				legendaryGlow = null;
			}


            // The bottom container is transparent and the badge hidden for every reward; nothing
            // in this method turns them back on.
            BottomContainer_UIWidget.alpha = 0;
            NewContainer_Transform.SetActive(false);
            rewardInst = reward;
            finalRewardAmount = reward.amount;
            // Default top offset for the name label. Both currency cases raise it to 70 and leave
            // the rarity text empty.
            nameLabel_UILabel.topAnchor.absolute = 21;
            rewardType = reward.rewardType;
            switch (rewardType)
            {
                case eRewardType.HardCurrency:
                    TeamFighterSprite_UISprite.atlas = GameDefinition.uiAtlas;
                    TeamFighterSprite_UISprite.spriteName = eCurrencyExtensions.LargeIconName(eCurrencyType.HardCurrency);
                    nameLabel_UILabel.text = eCurrencyExtensions.LocalizedName(eCurrencyType.HardCurrency);
                    // Currencies count as Common, which keeps them out of the legendary branch.
                    rarity = eRarityType.Common;
                    nameLabel_UILabel.topAnchor.absolute = 70;
                    rarityLabel_UILabel.text = string.Empty;
					currencyBorder_Transform.gameObject.SetActive(true);
                    break;
                case eRewardType.SoftCurrency:
                    rarity = eRarityType.Common;
                    TeamFighterSprite_UISprite.atlas = GameDefinition.uiAtlas;
                    TeamFighterSprite_UISprite.spriteName = eCurrencyExtensions.LargeIconName(eCurrencyType.SoftCurrency);
                    nameLabel_UILabel.text = eCurrencyExtensions.LocalizedName(eCurrencyType.SoftCurrency);
                    nameLabel_UILabel.topAnchor.absolute = 70;
                    rarityLabel_UILabel.text = string.Empty;
					currencyBorder_Transform.gameObject.SetActive(true);
					
                    break;
                // Skin and Chest rewards change nothing here; only the reset above and the amount
                // text below apply to them.
                case eRewardType.Skin:
                    break;
                case eRewardType.Chest:
                    break;
                case eRewardType.Card:
                    // Looked up by reward.defId; cardDef stays set for callers after this call.
                    cardDef = TinyDefinition.LookupDefinition<CardDef>(reward.defId);   
                    TeamFighterSprite_UISprite.atlas = cardDef.Atlas;
                    TeamFighterSprite_UISprite.spriteName = cardDef.IconName;
                    nameLabel_UILabel.text = cardDef.Name;
                    rarityLabel_UILabel.color = GameDefinition.GetRarityColor(cardDef.rarity);
                    rarityLabel_UILabel.text = cardDef.rarity.LocalizedName();
                    rarity = cardDef.rarity;
                    troopBorder_Transform.gameObject.SetActive(true);
					if(rarity == eRarityType.Legendary)
						ShineStar_Transform.SetActive(true);

					// An owned card shows progress at its current level; an unowned one falls
					// through to the level-1 branch.
					CardInst cardInst = PlayerManager.cards.GetInst(cardDef.id);
                    if(cardInst != null )
                    {
                        int progress = cardInst.progress; 
                        int level = cardInst.level;

                        bool isMax;
                        UnitLevelRarityProgression unitLevelProgress = null;                   
                        // isMax comes out of the progression lookup and goes straight to the bar.
                        // A null progression leaves the bar hidden.
                        unitLevelProgress = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(level, cardDef.rarity, out isMax);

                        if(unitLevelProgress != null )
                        {
                            ProgressContainer_Transform.SetActive(true);

                            // In the scripted tutorial battle the bar shows only the stored
                            // progress. Otherwise the reward is added: progress 8 and reward 5
                            // pass 13 against the level's amount, for example 20.
                            if (TutorialManager.InScriptedBattle)
                            {
                                progressBar.SetContent(level, progress, unitLevelProgress.amount, isMax, cardDef.rarity);
                            }
                            else
                            {
                                progressBar.SetContent(level, progress + finalRewardAmount, unitLevelProgress.amount, isMax, cardDef.rarity);
                            }
                        }
                    }
                    else if (finalRewardAmount > 0)
                    {
						

                        // Reached only for an unowned card with a reward above 0; with a reward of
                        // 0 the bar stays hidden. The card counts as level 1, and the reward alone
                        // is its progress, e.g. 3 against the level-1 amount.
                        ProgressContainer_Transform.SetActive(true);

                        UnitLevelRarityProgression ulevelProg = null;
                        bool isMax;

                        ulevelProg = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(1,cardDef.rarity, out isMax);
                        progressBar.SetContent(1, finalRewardAmount, ulevelProg.amount, isMax, cardDef.rarity);
                    }
                    break;
              
            }
		
			// Runs after the switch, so it covers any reward whose rarity ended up Legendary; in
			// the cases above only a card can.
			if(rarity == eRarityType.Legendary)
			{
				rarityBorder_Transform.SetActive(true);
				rarityBorder2_Transform.SetActive(true);

				ParticleEffectArgs args = GameDefinition.legChestSparkles;
				// Spawned at the origin, then parented with worldPositionStays false so that the
				// local position set next is relative to this card and equals the effect's
				// spawnOffset.
				legendaryGlow = CmpParticleEffect.Spawn(args,Vector2.zero);

				legendaryGlow.transform.SetParent(transform, false);
				legendaryGlow.transform.localPosition = Vector2.zero.AddOffset(args.spawnOffset);

				
			}

       

            // Shows the full amount through ToCommaString; CountUpFinalRewards later animates this
            // same label.
            amountLabel_UILabel.text = reward.amount.ToCommaString();


            

        }
        /// <summary>
        /// Pops the amount label for countTime seconds and counts its text from 1 up to
        /// finalRewardAmount over the same time. SetContent must run first to set that target.
        /// </summary>
        public void CountUpFinalRewards(float countTime = 2f)
        {
			TinyCR.Pop(amountLabel_UILabel.transform, countTime, 0.5f);
            NGUIExtensions.CountUp(amountLabel_UILabel, 1, finalRewardAmount, countTime);
        }
        #endregion

        #region IRecyclable
        public override void Destroy()
        {
            base.Destroy();
            // The pool key is CMP_NAME, the same one Spawn uses.
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
        #endregion
    }
}
