/*
 * Plays the chest-opening sequence and reveals the chest's rewards one at a time. SetContent sorts
 * the rewards and spawns one CmpUnlockedItem per reward. Unless a scripted tutorial battle is
 * running, it also applies the reward data to the player and asks the management camera to center
 * on the chest, with OpenChest as the callback. TransInCR parks the spawned items at the right
 * edge and gives each a dock slot. OpenChestCR then shows each item with pips, sounds and
 * counting, and slides it into at most three dock slots. Tick turns clicks and Escape into
 * speed-ups or, once finishedTransition is set, into closing. TransOutCR puts back the diorama and
 * overlay mask that Init saved.
 */
namespace PRIDALIN.ArenaStars 
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Rendering;

    public class ScreenChestUnlock : UIBase
    {
        /// <summary>
        /// The component references below are filled only in Awake, each one looked up by its field
        /// name in the component map built from this game object.
        /// </summary>
        [System.NonSerialized]
        public BoxCollider2D OffscreenAutomatedTestButton_BoxCollider2D;
        [System.NonSerialized]
        public ScreenChestUnlock ScreenChestUnlock_ScreenChestUnlock;
        [System.NonSerialized]
        public TinyButton OffscreenAutomatedTestButton_TinyButton;
        [System.NonSerialized]
        public TinyLabel nameLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel amountLeftPrefix_TinyLabel;
        [System.NonSerialized]
        public TinyLabel amountLeftVal_TinyLabel;
        [System.NonSerialized]
        public Transform ScreenChestUnlock_Transform;
        [System.NonSerialized]
        public Transform OffscreenAutomatedTestButton_Transform;
        [System.NonSerialized]
        public Transform Vignette_Transform;
        [System.NonSerialized]
        public Transform ChestUnlocked_Transform;
        [System.NonSerialized]
        public Transform nameLabel_Transform;
        [System.NonSerialized]
        public Transform amountLeftPrefix_Transform;
        [System.NonSerialized]
        public Transform cardIconShadow_Transform;
        [System.NonSerialized]
        public Transform cardIcon_Transform;
        [System.NonSerialized]
        public Transform amountLeftVal_Transform;
        [System.NonSerialized]
        public Transform blackLabelBar_Transform;
        [System.NonSerialized]
        public Transform blackCardBar_Transform;
        [System.NonSerialized]
        public Transform unlockedItems_Transform;
        [System.NonSerialized]
        public Transform unlockedItemsDock_Transform;
        [System.NonSerialized]
        public Transform itemPosition_Transform;
        [System.NonSerialized]
        public UIGrid unlockedItemsDock_UIGrid;
        [System.NonSerialized]
        public UILabel nameLabel_UILabel;
        [System.NonSerialized]
        public UILabel amountLeftPrefix_UILabel;
        [System.NonSerialized]
        public UILabel amountLeftVal_UILabel;
        [System.NonSerialized]
        public UIPanel ScreenChestUnlock_UIPanel;
        [System.NonSerialized]
        public UISprite OffscreenAutomatedTestButton_UISprite;
        [System.NonSerialized]
        public UISprite Vignette_UISprite;
        [System.NonSerialized]
        public UISprite cardIconShadow_UISprite;
        [System.NonSerialized]
        public UISprite cardIcon_UISprite;
        [System.NonSerialized]
        public UISprite blackLabelBar_UISprite;
        [System.NonSerialized]
        public UISprite blackCardBar_UISprite;
        [System.NonSerialized]
        public UIWidget ChestUnlocked_UIWidget;
        [System.NonSerialized]
        public UIWidget unlockedItems_UIWidget;

        /// <summary>
        /// SetContent reads this straight away, so the content passed there must be a
        /// ScreenChestUnlockContent; any other object leaves it null.
        /// </summary>
        ScreenChestUnlockContent _content;
        public static GameObject displayArena;

        /// <summary>
        /// Captured in Init and handed back to ArenaStars.EnableDiorama in TransOutCR.
        /// </summary>
        [System.NonSerialized]
        public bool prevShowingDiorama;

        /// <summary>
        /// Captured in Init because SetContent hides every overlay bit; TransOutCR shows this mask
        /// again.
        /// </summary>
        [System.NonSerialized]
        public OverlayElementType prevMask;


        /// <summary>
        /// Static and shared, so each Awake replaces it with a freshly spawned display unit.
        /// </summary>
        [System.NonSerialized]
        public static SceneProp currentChestDisplayUnit;

        /// <summary>
        /// Built in SetContent around the display unit's position shifted by chestFocusOffset, with
        /// chestFocusSize as its size, and passed to the camera to frame the chest.
        /// </summary>
        public Bounds chestFocusBounds;
        public Vector2 chestFocusSize;
        public Vector2 chestFocusOffset;

        /// <summary>
        /// Wraps the black label bar sprite; OpenChestCR flashes it once the chest has popped open.
        /// </summary>
        TinySprite underlineHighlight;
        /// <summary>
        /// Set only at the very end of OpenChestCR; after that, Tick closes the screen on a click,
        /// the offscreen button or Escape.
        /// </summary>
        public bool finishedTransition;

        /// <summary>
        /// When set, the current reward plays faster: a shorter pip, the amount shown at once, no
        /// idle wait, and 0.1 second moves. OpenChestCR clears it after each reward.
        /// </summary>
        public bool clickedToSpeedupTransition;
        /// <summary>
        /// Tick clears this as soon as it records a skip, so one click speeds up only the reward in
        /// progress. OpenChest and the end of each reward turn it back on.
        /// </summary>
        public bool canClickToSkip;

        /// <summary>
        /// Number of dock slots; from the fourth reward on, the oldest item on screen slides off to
        /// make room.
        /// </summary>
        public const int ITEM_LOCATION_COUNT = 3;
        [System.NonSerialized] 
        public GameObject sparklePrefab;

        /// <summary>
        /// Tick aims the vignette at full strength only while this is Legendary; Init resets it to
        /// Null, which gives a target of 0.
        /// </summary>
        public eRarityType currentItemRarity;

        public float componentSlideInTime = 0.3f;
        /// <summary>
        /// Seconds used both for the amount count-up and for the progress bar fill of each revealed
        /// item.
        /// </summary>
        public float numberCountingTime = 1.5f;

        /// <summary>
        /// vignetteAmount is the smoothed vignette level written to the vignette sprite's alpha
        /// each Tick; vignetteV is the state SmoothTo keeps between frames.
        /// </summary>
        public float vignetteAmount;
        public float vignetteV;

        /// <summary>
        /// Raised toward 1 in OpenChestCR to tint the chest. It is reset only in Init, so once it
        /// has passed 0.98 in this opening, later legendary rewards skip the tint loop.
        /// </summary>
        public float legendaryGlowAmount;
        public float legendaryGlowV;

        public ChestDef chestDef;
        /// <summary>
        /// Legendary burn effect, spawned at most once while legendary rewards follow each other.
        /// It is killed when a non-legendary reward comes next, its looping stops at the end of the
        /// sequence, and TransOutCR kills it.
        /// </summary>
        public CmpParticleEffect glow;

        /// <summary>
        /// Counts dock shifts so each shift plays the next tick sound.
        /// </summary>
        public int currentSoundIndex;

        /// <summary>
        /// Card definition ids the player did not own before this chest. SetContent fills it before
        /// ProcessRewardData applies the rewards, and OpenChestCR uses it to show the new badge.
        /// </summary>
        public List<int> newCards = new List<int>();

        /// <summary>
        /// Empty marker transforms created in Awake under the dock; the dock grid lays them out
        /// when SetContent repositions it.
        /// </summary>
        public Transform[] itemLocations = new Transform[ITEM_LOCATION_COUNT];
        /// <summary>
        /// Items currently in the dock, in the order they arrived. OpenChestCR appends each
        /// revealed item and, once the dock is full, dequeues one to slide off screen.
        /// </summary>
        public List<CmpUnlockedItem> currentOnScreenCmps = new List<CmpUnlockedItem>();
        /// <summary>
        /// One spawned item per reward, in the sorted reveal order; Cleanup releases them.
        /// </summary>
        List<CmpUnlockedItem> _newRewards = new List<CmpUnlockedItem>();

        /// <summary>
        /// Set by the offscreen test button's callback and cleared at the end of every Tick, so it
        /// counts as a single click for one frame.
        /// </summary>
        bool _clickedOffscreenButton = false;

        public void Awake()
        {
            Dictionary<string, Component> componentMap;
            // Builds the name-to-component map that each Set call below reads by key.
            InstaFinderUtils.Dic(this.gameObject, out componentMap);

            InstaFinderUtils.Set(ref OffscreenAutomatedTestButton_BoxCollider2D, "OffscreenAutomatedTestButton_BoxCollider2D", componentMap);
            InstaFinderUtils.Set(ref ScreenChestUnlock_ScreenChestUnlock, "ScreenChestUnlock_ScreenChestUnlock", componentMap);
            InstaFinderUtils.Set(ref OffscreenAutomatedTestButton_TinyButton, "OffscreenAutomatedTestButton_TinyButton", componentMap);
            InstaFinderUtils.Set(ref nameLabel_TinyLabel, "nameLabel_TinyLabel", componentMap);
            InstaFinderUtils.Set(ref amountLeftPrefix_TinyLabel, "amountLeftPrefix_TinyLabel", componentMap);
            InstaFinderUtils.Set(ref amountLeftVal_TinyLabel, "amountLeftVal_TinyLabel", componentMap);
            InstaFinderUtils.Set(ref ScreenChestUnlock_Transform, "ScreenChestUnlock_Transform", componentMap);
            InstaFinderUtils.Set(ref OffscreenAutomatedTestButton_Transform, "OffscreenAutomatedTestButton_Transform", componentMap);
            InstaFinderUtils.Set(ref Vignette_Transform, "Vignette_Transform", componentMap);
            InstaFinderUtils.Set(ref ChestUnlocked_Transform, "ChestUnlocked_Transform", componentMap);
            InstaFinderUtils.Set(ref nameLabel_Transform, "nameLabel_Transform", componentMap);
            InstaFinderUtils.Set(ref amountLeftPrefix_Transform, "amountLeftPrefix_Transform", componentMap);
            InstaFinderUtils.Set(ref cardIconShadow_Transform, "cardIconShadow_Transform", componentMap);
            InstaFinderUtils.Set(ref cardIcon_Transform, "cardIcon_Transform", componentMap);
            InstaFinderUtils.Set(ref amountLeftVal_Transform, "amountLeftVal_Transform", componentMap);
            InstaFinderUtils.Set(ref blackLabelBar_Transform, "blackLabelBar_Transform", componentMap);
            InstaFinderUtils.Set(ref blackCardBar_Transform, "blackCardBar_Transform", componentMap);
            InstaFinderUtils.Set(ref unlockedItems_Transform, "unlockedItems_Transform", componentMap);
            InstaFinderUtils.Set(ref unlockedItemsDock_Transform, "unlockedItemsDock_Transform", componentMap);
            InstaFinderUtils.Set(ref itemPosition_Transform, "itemPosition_Transform", componentMap);
            InstaFinderUtils.Set(ref unlockedItemsDock_UIGrid, "unlockedItemsDock_UIGrid", componentMap);
            InstaFinderUtils.Set(ref nameLabel_UILabel, "nameLabel_UILabel", componentMap);
            InstaFinderUtils.Set(ref amountLeftPrefix_UILabel, "amountLeftPrefix_UILabel", componentMap);
            InstaFinderUtils.Set(ref amountLeftVal_UILabel, "amountLeftVal_UILabel", componentMap);
            InstaFinderUtils.Set(ref ScreenChestUnlock_UIPanel, "ScreenChestUnlock_UIPanel", componentMap);
            InstaFinderUtils.Set(ref OffscreenAutomatedTestButton_UISprite, "OffscreenAutomatedTestButton_UISprite", componentMap);
            InstaFinderUtils.Set(ref Vignette_UISprite, "Vignette_UISprite", componentMap);
            InstaFinderUtils.Set(ref cardIconShadow_UISprite, "cardIconShadow_UISprite", componentMap);
            InstaFinderUtils.Set(ref cardIcon_UISprite, "cardIcon_UISprite", componentMap);
            InstaFinderUtils.Set(ref blackLabelBar_UISprite, "blackLabelBar_UISprite", componentMap);
            InstaFinderUtils.Set(ref blackCardBar_UISprite, "blackCardBar_UISprite", componentMap);
            InstaFinderUtils.Set(ref ChestUnlocked_UIWidget, "ChestUnlocked_UIWidget", componentMap);
            InstaFinderUtils.Set(ref unlockedItems_UIWidget, "unlockedItems_UIWidget", componentMap);

            // The display unit comes from the main screen's prefab through the object pool and is
            // placed at the origin.
            currentChestDisplayUnit = TinyObjectPooling.Spawn(ScreenMain.instance.displayUnitPrefab, "display unit", Vector3.zero, default(Quaternion)).GetComponent<SceneProp>();
            underlineHighlight = new TinySprite();
            underlineHighlight.Init(blackLabelBar_UISprite);

            sparklePrefab = TinyRes.LoadResFromBundle<GameObject>(eAssetBundleType.fx, "ChestSparkles");

            // Creates the three slot markers under the dock; their names run item_1 to item_3.
            for (int i = 0; i < ITEM_LOCATION_COUNT; i++)
            {
                GameObject marker = new GameObject("item_" + (i+1));
                marker.transform.parent = unlockedItemsDock_Transform;
                itemLocations[i] = marker.transform;
            }

            OffscreenAutomatedTestButton_TinyButton.clickCallback = OffScreenButtonClicked;
        }

        void OffScreenButtonClicked()
        {
            _clickedOffscreenButton = true;
        }

        /// <summary>
        /// Spawns the sparkle effect at a fixed world position and rotation, tints its colour over
        /// lifetime with the given gradient, and returns it to the pool after 2 seconds.
        /// </summary>
        public void SpawnSparkles(Gradient gradientColor)
        {
            var sparkles = TinyObjectPooling.Spawn(
                sparklePrefab, 
                "ChestSparkles", 
                new Vector3(-0.013f, 0.162f, 0.117f), 
                Quaternion.Euler(-75, -41, 4));
            var particles = sparkles.GetComponent<ParticleSystem>();
            // If the pooled object has no ParticleSystem, the sparkles keep the prefab's own
            // colours.
            if (particles != null)
            {
                var colorOverLifetime = particles.colorOverLifetime;
                colorOverLifetime.color = gradientColor;
            }

            MonoBehaviorUtility.DelayedFunction(() => TinyObjectPooling.Despawn(sparkles, "ChestSparkles"), 2f);
        }

        /// <summary>
        /// Resets all per-opening state so a reused screen starts clean.
        /// </summary>
        public override void Init()
        {
            base.Init();

            currentOnScreenCmps.Clear();

            clickedToSpeedupTransition = false;
            finishedTransition = false;
            canClickToSkip = false;

            // Saved so TransOutCR can restore whatever SetContent and TransInCR change.
            prevShowingDiorama = ArenaStars.showingDiorama;
            prevMask = ScreenOverlay.currentMask;

            currentChestDisplayUnit.Show(true);

            currentItemRarity = eRarityType.Null;
            vignetteAmount = 0;
            legendaryGlowAmount = 0;
            currentSoundIndex = 0;
        }

        /// <summary>
        /// Escape needs the screen to be Active and focused. The click path below does not check
        /// state or focus while the sequence is still running.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);

            if(state == State.Active && Input.GetKeyUp(KeyCode.Escape) && hasFocus)
            {
                if(finishedTransition)
                {
                    Close();
                }
                else if (canClickToSkip)
                {
                    canClickToSkip = false;
                    clickedToSpeedupTransition = true;
                }
            }

            // Until the sequence finishes, a click only registers a skip, and only while
            // canClickToSkip is set. After it finishes, a click plays the click sound and closes.
            if(!finishedTransition && (Input.GetMouseButtonDown(0) || _clickedOffscreenButton))
            {
                if (canClickToSkip)
                {
                    canClickToSkip = false;
                    clickedToSpeedupTransition = true;
                }
            }
            else if (state == State.Active && finishedTransition)
            {
                if (Input.GetMouseButtonDown(0) || _clickedOffscreenButton)
                {
                    Game.PlaySound(eSoundFXType.UI_Click);
                    Close();
                }
            }      

            // Example: while a Legendary reward is showing, the target is 1 and the alpha eases up
            // with 0.3 smoothing. OpenChestCR waits for it to pass 0.98, so that wait only moves
            // forward while Tick keeps running.
            float glowTarget = currentItemRarity == eRarityType.Legendary ? 1f : 0f;
            vignetteAmount = Vignette_UISprite.alpha = vignetteAmount.SmoothTo(glowTarget, ref vignetteV, 0.3f);

            _clickedOffscreenButton = false;
        }

        public override void Cleanup()
        {
            // Returns the spawned reward items before the base cleanup runs.
            TinyCmp.CleanupTinyCmpList(_newRewards);
            
            base.Cleanup();
        }

        /// <summary>
        /// Prepares everything before the chest opens. The sequence itself starts only when the
        /// camera has finished centering and calls OpenChest.
        /// </summary>
        public override void SetContent(object content = null)
        {
            _content = content as ScreenChestUnlockContent;

            Game.PlaySound(eSoundFXType.ChestUnlockFanfare);

            newCards.Clear();
            // Runs before ProcessRewardData below, so GetInst still shows which cards the player
            // lacked before this chest.
            _content.rewardData.updatedCards.RunFuncOnAll((cardInst) => {
                    if (PlayerManager.cards.GetInst(cardInst.cardDefId) == null)
                    {
                        newCards.Add(cardInst.cardDefId);
                    }
                });

            // The sorted order is written back into the reward data, so the reveal order and the
            // applied rewards match.
            var sortedRewards = _content.rewardData.rewards.ToList();
            sortedRewards.Sort(SortRewards);
            _content.rewardData.rewards = sortedRewards.ToArray();

            // Items are spawned under the unlocked items container; TransInCR hides them until
            // OpenChestCR reveals them.
            for(int i = 0; i < _content.rewardData.rewards.Length; i++)
            {
                var cmp = CmpUnlockedItem.Spawn(unlockedItems_Transform);
                cmp.SetContent(_content.rewardData.rewards[i]);
                _newRewards.Add(cmp);
            }

            // Lays out the dock's children, including the slot markers from Awake, and then
            // disables the grid so it does not rearrange them while items fly in.
            unlockedItemsDock_UIGrid.Reposition();
            unlockedItemsDock_UIGrid.enabled = false;

            // The chest title widget stays invisible until OpenChestCR fades it in.
            ChestUnlocked_UIWidget.alpha = 0f;

            chestDef = TinyDefinition.LookupDefinition<ChestDef>(_content.chestDefId);
            nameLabel_UILabel.text = chestDef.GetLocalizedName();

            currentChestDisplayUnit.SetChest(chestDef);
            chestFocusBounds = new Bounds(currentChestDisplayUnit.transform.position.AddOffset(chestFocusOffset), chestFocusSize);

            // In a scripted tutorial battle the rewards are shown but not applied to the player.
            if (!TutorialManager.InScriptedBattle)
            {
                PlayerManager.ProcessRewardData(new RewardData[] { _content.rewardData });
            }

            ScreenMain.managementCamera.CenterOnBounds(chestFocusBounds, OpenChest);
            // Hides every overlay element and the scene props while the chest is on display.
            GAME.ShowOverlayBits(OverlayElementType.None);
            ScreenMain.SetScenePropsStatus(false);
            
            base.SetContent(content);
        }

        /// <summary>
        /// Comparison for List.Sort. Different reward types are ordered by enum value, lowest
        /// first. Currency is ordered by amount, largest first; skins by definition id, largest
        /// first; cards by rarity, lowest first, then by amount, largest first. Example: two
        /// SoftCurrency rewards of 50 and 200 give 200 - 50 = 150, so the 200 comes first. Missing
        /// card definitions and other types compare equal, and List.Sort may reorder equal items.
        /// </summary>
        private int SortRewards(RewardInst A,RewardInst B)
        {
            var Atype = A.rewardType;
            var Btype = B.rewardType;

            if (Atype != Btype)
            {
                return Atype - Btype;
            }

            switch (Atype)
            {
                case eRewardType.HardCurrency:
                case eRewardType.SoftCurrency:
                    return B.amount - A.amount;

                case eRewardType.Skin:
                    return B.defId - A.defId;

                case eRewardType.Card:
                    var Adef = TinyDefinition.LookupDefinition<CardDef>(A.defId);
                    var Bdef = TinyDefinition.LookupDefinition<CardDef>(B.defId);

                    if (Adef == null || Bdef == null)
                    {
                        return 0;
                    }

                    if (Bdef.rarity == Adef.rarity)
                    {
                        return B.amount - A.amount;
                    }
                    else
                    {
                        return Adef.rarity - Bdef.rarity;
                    }
                default:
                    break;

            }

            return 0;
        }

        /// <summary>
        /// Called by the camera once the chest is centered; skipping is allowed from here on.
        /// </summary>
        private void OpenChest()
        {
            canClickToSkip = true;
            StartCoroutine(OpenChestCR());
        }

        /// <summary>
        /// Runs the whole reveal, one reward per loop pass, and ends by setting finishedTransition
        /// so that Tick can close the screen.
        /// </summary>
        public IEnumerator OpenChestCR()
        {
            var pipArgs = ArenaStars.GameDefinition.chestPipArgs;

            GAME.DisplayCamShake(ArenaStars.GameDefinition.chestOpenShake);

            // Three chest ids have their own opening sound; any other chest picks one by rarity,
            // and rarities not listed play nothing.
            if (chestDef.id == ChestDef.ID_GODDESS)
            {
                Game.PlaySound(eSoundFXType.ChestGoddessOpen);
            }
            else if (chestDef.id == ChestDef.ID_HERO)
            {
                Game.PlaySound(eSoundFXType.ChestHeroOpen);
            }
            else if (chestDef.id == ChestDef.ID_MAGIC)
            {
                Game.PlaySound(eSoundFXType.ChestMagicOpen);
            }
            else
            {
                switch (chestDef.rarity)
                {
                    case eRarityType.Common:
                    case eRarityType.Rare:
                        Game.PlaySound(eSoundFXType.ChestCollect);
                        break;

                    case eRarityType.Epic:
                        Game.PlaySound(eSoundFXType.ChestMagicOpen);
                        break;

                    case eRarityType.Legendary:
                        Game.PlaySound(eSoundFXType.ChestLegendaryOpen);
                        break;

                    case eRarityType.Heroic:
                        Game.PlaySound(eSoundFXType.ChestHeroOpen);
                        break;
                }
            }


            currentChestDisplayUnit.OpenDisplayChest();

            int finalRewardCount = _newRewards.Count;

            // The counter starts at the full reward count next to an "x" prefix and counts down as
            // items come out.
            amountLeftVal_UILabel.text = finalRewardCount.ToString();
            amountLeftPrefix_UILabel.text = "x";

            StartCoroutine(TinyCR.Fade(alpha =>
            {
                ChestUnlocked_UIWidget.alpha = alpha;
            }, 0, 1, 0.05f));

            TinyCR.Pop(ChestUnlocked_Transform, 0.15f, 1f);

            yield return new WaitForSeconds(0.15f);

            // The loop sound gets a condition that holds only while the screen is Active.
            Game.PlaySound(eSoundFXType.ChestOpenLoop, time => state == State.Active);

            underlineHighlight.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);

            yield return new WaitForSeconds(0.5f);

            // The counter bar is shown only when there is at least one reward; with none, the loop
            // below is skipped and the sequence goes straight to finishing.
            if(finalRewardCount > 0)
            {
                amountLeftVal_Transform.SetActive(true);
                amountLeftPrefix_Transform.SetActive(true);
                blackCardBar_Transform.SetActive(true);
            }

            var gameDef = ArenaStars.GameDefinition;

            for (int i = 0; i < finalRewardCount; i++)
            {

                var cmp = _newRewards[i];

                currentItemRarity = cmp.rarity; //set for vignette

                // Legendary path: switch the audio to low-pass and wait until Tick has nearly
                // finished fading in the vignette. Spawn the burn glow once, ease the chest tint
                // toward the legendary colour, then burst an explosion at the same UI position.
                if (currentItemRarity == eRarityType.Legendary)
                {
                    //transition vignette over
                    TinyAudio.TransitionToLowPass();
                    while(vignetteAmount < 0.98f)
                    {
                        yield return null;
                    }

                    Vector2 glowPos = TinyUI.WorldToUI(currentChestDisplayUnit.transform.position.AddOffset(pipArgs.spawnOffset));
                    var effectArgs = ArenaStars.GameDefinition.legChestBurn;

                    if (glow == null)
                    {
                        glow = CmpParticleEffect.Spawn(effectArgs, glowPos, true);
                    }

                    while(legendaryGlowAmount < 0.98f)
                    {
                        legendaryGlowAmount = legendaryGlowAmount.SmoothTo(1f, ref legendaryGlowV, 0.3f);
                        currentChestDisplayUnit.SetChestFXTint(Color.Lerp(Color.white, ArenaStars.GameDefinition.Legendary, legendaryGlowAmount)); 
                        yield return null;
                    }

                    effectArgs = ArenaStars.GameDefinition.legChestExplosion;
                    CmpParticleEffect.Spawn(effectArgs, glowPos);
                }
                else
                {
                    // Any other rarity ends a running legendary glow, resets the chest tint and
                    // gives a medium camera shake.
                    if (glow != null)
                    {
                        glow.FullKill();
                        glow = null;
                    }

                    currentChestDisplayUnit.SetChestFXTint(Color.white);
                    GAME.DisplayCamShake(ArenaStars.GameDefinition.mediumCamShake);
                }

                // Example with 5 rewards: after the first item the counter reads 4; on the fifth
                // it would read 0, so the counter, prefix and bar are cleared and hidden instead.
                amountLeftVal_UILabel.text = (finalRewardCount - (i + 1)).ToString();

                if(i + 1 == finalRewardCount)
                {
                    amountLeftVal_UILabel.text = string.Empty;
                    amountLeftPrefix_UILabel.text = string.Empty;
                    amountLeftVal_Transform.SetActive(false);
                    amountLeftPrefix_Transform.SetActive(false);
                    blackCardBar_Transform.SetActive(false);
                }

                TinyCR.Pop(amountLeftVal_UILabel.transform, 0.1f, 0.1f);

                var rarityGrad = gameDef.GetRarityColorGrad(cmp.rarity);
                var rarityColor = Color.white;

                SpawnSparkles(rarityGrad);
                // The pip's completion callback clears this flag, with a large shake first for a
                // legendary item, and the loop below waits until it does.
                var waiting = true;
                Game.PlaySound(eSoundFXType.ChestCardBurst);
                var pip = CmpChestPip.Spawn(
                    pipArgs,
                    currentChestDisplayUnit.transform,
                    itemPosition_Transform.position,
                    rarityGrad,
                    rarityGrad,
                    rarityColor,  
                    () =>
                    {
                        if (currentItemRarity == eRarityType.Legendary)
                        {
                            GAME.DisplayCamShake(ArenaStars.GameDefinition.largeCamShake);
                        }
                        waiting = false;
                    },
                    clickedToSpeedupTransition ? 0.5f : -1f);

                while (waiting)
                {
                    yield return null;
                }

                // The amount label is cleared first so the count-up or the direct value below
                // starts from nothing.
                cmp.amountLabel_UILabel.text = string.Empty;
                cmp.gameObject.SetActive(true);

                PlayPipSound(cmp);

                cmp.transform.localScale = pipArgs.itemStartScale;
                cmp.BottomContainer_UIWidget.alpha = 1f;
                cmp.transform.position = itemPosition_Transform.position;

                // Without a skip, the amount counts up and the progress bar fills over
                // numberCountingTime, with a looping sound only for cards. With a skip, the final
                // amount appears at once.
                if (clickedToSpeedupTransition == false)
                {
                    cmp.progressBar.SetEmpty();
                    cmp.CountUpFinalRewards(numberCountingTime);
                    var fillSound = cmp.rewardType == eRewardType.Card ? eSoundFXType.CardCollectLoop : eSoundFXType.None;
                    cmp.progressBar.FillEffect(numberCountingTime, fillSound);
                }
                else
                {
                    cmp.amountLabel_UILabel.text = cmp.finalRewardAmount.ToCommaString();
                }

                cmp.Highlight(pipArgs.itemShowHighlight, rarityColor);

                // The new badge appears only for card rewards whose definition id was recorded in
                // newCards.
                bool isNew = false;
                if (cmp.rewardType == eRewardType.Card && newCards.Contains(cmp.cardDef.id))
                {
                    isNew = true;
                }

                GAME.RunCR(TinyCR.Bulge(cmp.transform, pipArgs.itemStartScale, pipArgs.itemBulgeToScale, pipArgs.itemShowBulgeTime, pipArgs.itemShowBulgeCurveOut, pipArgs.itemShowBulgeCurveIn));

                if(isNew)
                {
                    cmp.NewContainer_Transform.SetActive(true);
                    TinyCR.Pop(cmp.NewContainer_Transform, 0.1f, 0.3f);
                }

                // Idle display time. The yield happens only while time remains, so the frame on
                // which it runs out does not wait an extra frame; a registered skip ends the wait
                // at once.
                float waitingTime = pipArgs.itemWaitTime;

                while (waitingTime > 0f && !clickedToSpeedupTransition)
                {
                    waitingTime -= Time.deltaTime;

                    if (waitingTime > 0)
                        yield return null;
                }

                // Shrinks the item to normal size and fades out its bottom container as it heads
                // to the dock.
                GAME.RunCR(TinyCR.Scale(cmp.transform, pipArgs.itemStartScale, Vector3.one, clickedToSpeedupTransition ? 0.1f : pipArgs.itemPathTime, TinyUI.curves.transIn));

                GAME.RunCR(TinyCR.Fade(a => {
                    cmp.BottomContainer_UIWidget.alpha = a;
                }, 1f, 0f, clickedToSpeedupTransition ? 0.1f : pipArgs.itemPathTime));

                // Example with 5 rewards: the 4th and 5th items (i = 3 and 4) each push the oldest
                // dock item off and shift the rest one slot left.
                if(i >= ITEM_LOCATION_COUNT)
                {
                    //shift upper guys over before adding in new card

                    int firstSound = (int)eSoundFXType.CardTick_1;
                    int lastSound = (int)eSoundFXType.CardTick_8;

                    // The move sound steps up once per shift and is capped at CardTick_8.
                    Game.PlaySound((eSoundFXType)Mathf.Min(lastSound, firstSound + currentSoundIndex));
                    currentSoundIndex++;

                    var oldest = currentOnScreenCmps.Dequeue();

                    // The departing item goes to a point derived from the panel's top-left world
                    // corner, with its x replaced by slot 0's x, and is deactivated when it
                    // arrives.
                    Vector2 finalPos = panel.worldCorners[1].SetX(itemLocations[0].position.x).ModY(0.5f);

                    GAME.RunCR(TinyCR.MoveItWorld(oldest.transform, ()=>finalPos, clickedToSpeedupTransition ? 0.1f : pipArgs.itemPathTime, 0, pipArgs.itemPathCurve, ()=>
                    {
                        oldest.gameObject.SetActive(false);
                    }));

                    // Example: the items in slots 1 and 2 drop to 0 and 1, freeing slot 2, which
                    // every item from the fourth on was given in TransInCR. Reading the index
                    // inside the lambda lets the move follow any later change.
                    for (int j = 0; j < currentOnScreenCmps.Count; j++)
                    {
                        var onScreenCmp = currentOnScreenCmps[j];
                        onScreenCmp.destinationIndex--;
                        GAME.RunCR(TinyCR.MoveItWorld(onScreenCmp.transform, ()=>itemLocations.GetValueClampedAt(onScreenCmp.destinationIndex).position, clickedToSpeedupTransition ? 0.1f : pipArgs.itemPathTime, 0, pipArgs.itemPathCurve));
                    }
                }

                currentOnScreenCmps.Add(cmp);

                // Unlike the moves above, this one is yielded, so the next reward starts only
                // after this item reaches its slot.
                yield return TinyCR.MoveItWorld(cmp.transform, ()=>itemLocations.GetValueClampedAt(cmp.destinationIndex).position, clickedToSpeedupTransition ? 0.1f : pipArgs.itemPathTime, 0, pipArgs.itemPathCurve);

                GAME.RunCR(TinyCR.Bulge(cmp.transform, Vector3.one, pipArgs.itemBulgeToFinishedScale, pipArgs.itemShowBulgeTime, pipArgs.itemShowBulgeCurveOut, pipArgs.itemShowBulgeCurveIn));

                // Undoes the low-pass switch made for this legendary item.
                if (currentItemRarity == eRarityType.Legendary)
                {
                    TinyAudio.TransitionToMain();
                }

                cmp.Highlight(pipArgs.itemFinalShowHighlight, rarityColor);
                // Re-arms skipping and clears any skip so the next reward starts at normal speed.
                canClickToSkip = true;
                clickedToSpeedupTransition = false;
            }

            yield return new WaitForSeconds(0.2f);

            // The legendary glow stops looping and is left to finish on its own.
            if(glow != null)
                glow.TurnOffLooping();

            TinyAudio.TransitionToMain();

            finishedTransition = true;
        }

        /// <summary>
        /// Currency rewards pick a sound by reward type; everything else picks one by rarity, with
        /// Heroic and unlisted rarities silent.
        /// </summary>
        private void PlayPipSound(CmpUnlockedItem cmp)
        {
            if (cmp.rewardType == eRewardType.SoftCurrency)
            {
                Game.PlaySound(eSoundFXType.UI_ButtonCoins);
            }
            else if(cmp.rewardType == eRewardType.HardCurrency)
            {
                Game.PlaySound(eSoundFXType.UI_ButtonShards);
            }
            else
            {
                switch (cmp.rarity)
                {
                    case eRarityType.Common:
                        Game.PlaySound(eSoundFXType.CardCommon);
                        break;

                    case eRarityType.Rare:
                        Game.PlaySound(eSoundFXType.CardRare);
                        break;

                    case eRarityType.Epic:
                        Game.PlaySound(eSoundFXType.CardEpic);
                        break;

                    case eRarityType.Legendary:
                        Game.PlaySound(eSoundFXType.CardLegendary);
                        break;

                    case eRarityType.Heroic:
                        break;

                }}
        }

        /// <summary>
        /// Moves every item to the right screen edge at its own height, hides it and gives it a
        /// dock slot. Example with 5 rewards: slots 0, 1, 2, 2, 2, so from the fourth item on each
        /// one lands in the last slot after the shift.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            for (int i = 0; i < _newRewards.Count; i++)
            {
                var cmp = _newRewards[i];
                var prevPos = TinyUI.MidRightWorld();
                cmp.transform.position = prevPos.SetY(cmp.transform.position.y);
                cmp.gameObject.SetActive(false);
                cmp.destinationIndex = i < ITEM_LOCATION_COUNT ? i : ITEM_LOCATION_COUNT - 1;
            }

            ArenaStars.EnableDiorama(false);

            yield return null;
        }

        /// <summary>
        /// Order matters: effects and audio are reset first, then the saved diorama and overlay
        /// mask are put back. The requested main screen tab is shown, the chest is hidden over 0.3
        /// seconds, and the caller's callback runs.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            if(glow != null)
            {
                glow.FullKill();
                glow = null;
            }

            TinyAudio.TransitionToMain();

            ArenaStars.EnableDiorama(prevShowingDiorama);
            GAME.ShowOverlayBits(prevMask);

            ArenaStars.instance.ShowMainScreen(_content.mainScreenTab);

            currentChestDisplayUnit.Show(false, 0.3f);
            _content.completeCallback.SafeInvoke();
            yield return null;
        }
    }

    /// <summary>
    /// Data SetContent needs. The reward array inside rewardData is replaced by its sorted copy,
    /// and completeCallback is invoked from TransOutCR through SafeInvoke.
    /// </summary>
    public class ScreenChestUnlockContent
    {
        public int chestDefId;
        public RewardData rewardData;
        public eMainSelectionType mainScreenTab;
        public System.Action completeCallback;
    }
}
