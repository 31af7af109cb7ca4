/*
 * Runs the HUD overlay that sits above the screens: currency and trophy counters, the arena
 * progress bar, the daily crown bounty section, battle life pips, mana chunks and rank chevrons,
 * the tutorial tap pointer, two slide-out banners and debug buttons. Init wires the button
 * callbacks and seeds the cached player values, and Tick then refreshes that UI every frame while
 * player data exists. The bounty coroutines set inBountyJuiceTransition so that
 * UpdateDailyCrownsSection leaves the containers alone while they animate, and clonedData holds
 * the last crown count shown. TappedArea sets _tappedButton, which WaitForAreaTapCR polls.
 * InitLifeContainers, InitManaContainers and InitRankContainers must run before the methods that
 * index their lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using PRIDALIN;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public partial class ScreenOverlay : UIBase
	{
		/// <summary>
		/// Refreshes the news badge each time the overlay is re-enabled, not only during Init.
		/// </summary>
		private void OnEnable()
		{
			CheckNewNotifs();
		}

		/// <summary>
		/// Subscribed only while WaitForAreaTapCR waits for the tap, so the finger sound plays on
		/// each "Tap" event of the looping tap animation and stops when the handler is removed.
		/// </summary>
		private void HandleAnimationEventsForPointer(Spine.TrackEntry trackEntry, Spine.Event e)
		{
			if (e.data.name == "Tap")
			{
				Game.PlaySound(eSoundFXType.FingerTap);
			}
		}

		/// <summary>
		/// Returns without queuing the popup while the overlay or any TinyUI screen is
		/// transitioning, or while the level-up screen is up.
		/// </summary>
		public static void ShowLeaderboard()
		{
			if (instance.inScreenTransition || TinyUI.TransitionInProgress() || TinyUI.IsShowingUI<ScreenLevelUp>())
			{
				return;
			}
			TinyUI.Queue<PopupLeaderboards>(true, null);
		}

		public void EnableTutorialClickShield(bool enable)
		{
			TutorialClickShield_Transform.SetActive(enable);
		}

		public void ShowTutorialContainer(bool show)
		{
			TutorialContainer_Transform.SetActive(show);
		}

		public void EnableTapButton(bool enable)
		{
			TapButton_Transform.SetActive(enable);
		}

		/// <summary>
		/// WaitForAreaTapCR clears this flag when it starts, so a tap registered before the wait
		/// begins is discarded.
		/// </summary>
		private void TappedArea()
		{
			_tappedButton = true;
		}

		/// <summary>
		/// WaitForAreaTapCR polls this each frame to mirror the hold state onto the button the
		/// pointer is pointing at.
		/// </summary>
		public bool ButtonPressed()
		{
			return TapButton_TinyButton.holdingDown;
		}


		/// <summary>
		/// Has three outcomes. If bounties are available but the unlock was never shown, it plays
		/// the unlock sequence. If they are available and the unlock was seen, it shows the bar and
		/// either takes a first snapshot or animates the count up from that snapshot. If bounties
		/// are unavailable, it does nothing. The transition flag is set before each coroutine
		/// starts so that the next Tick cannot hide the containers mid-animation.
		/// </summary>
		public void TryShowBountyContainer()
		{
			bool bountysActive = PlayerManager.CanShowBountys();
			if (!PlayerManager.persistentDeviceData.shownBountysUnlocked && bountysActive)
			{
				inBountyJuiceTransition = true;
				GAME.RunCR(ShowBountyUnlockCR());
			}
			else if (bountysActive)
			{
				BountyActiveContainer_Transform.SetActive(true);
				Bounty_Transform.SetActive(true);

				// On the first call there is no earlier value to animate from, so it only records
				// a snapshot.
				if (clonedData == null)
				{
					clonedData = PlayerManager.playerData.dailyCrownsData.GetClone();
				}
				else
				{
					PlayerDailyCrownData playerCrownData = PlayerManager.playerData.dailyCrownsData;
					// Animates only for an uncollected, unfinished bounty whose count went up.
					// Example: snapshot 3/10 and live data 5/10 run the count-up from 3 to 5. Live
					// data of 10/10, or a count lower than the snapshot, skips the animation and
					// keeps the old snapshot.
					if (!playerCrownData.collected && playerCrownData.currentCrowns != playerCrownData.requiredCrowns && (clonedData.currentCrowns != playerCrownData.currentCrowns || clonedData.requiredCrowns != playerCrownData.requiredCrowns) && clonedData.currentCrowns < playerCrownData.currentCrowns)
					{
						inBountyJuiceTransition = true;
						GAME.RunCR(SyncBountyCrownsCR());
					}
				}
			}
		}

		/// <summary>
		/// The fill is clamped to 0..1, and the label caps the shown value at the required count,
		/// truncating both to int. Example: 7.6 of 10 gives a fill of 0.76 and the label "7/10".
		/// The flash and pop fire only when the label text changes, so during a count-up they fire
		/// once per whole crown and not on every frame.
		/// </summary>
		private void SetCurrentCrownVisual(float currentCrowns, float requiredCrowns)
		{
			float fillAmount = currentCrowns / requiredCrowns;
			BountyActiveBarFill_UISprite.fillAmount = Mathf.Clamp01(fillAmount);
			string oldVal = BountyActiveCurVal_UILabel.text;
			BountyActiveCurVal_UILabel.text = Mathf.Min((int)requiredCrowns, (int)currentCrowns) + "/" + ((int)requiredCrowns);

			if (oldVal != BountyActiveCurVal_UILabel.text)
			{
				ScreenMain.instance.FullFlash(bountyCurIcon_Transform, ArenaStars.GameDefinition.buttonClickHighlight);
				TinyCR.Pop(bountyCurIcon_Transform, TRANS_OUT_TIME, TRANS_OUT_TIME);
				ScreenMain.instance.FullFlash(BountyActiveContainer_Transform, ArenaStars.GameDefinition.buttonClickHighlight);
			}
		}

		/// <summary>
		/// Reads the live data and the snapshot once at the start. The click shield blocks input
		/// while the coroutine waits for the screen transition to end and during the one-second
		/// count. The snapshot's required count is the denominator for every step. At the end it
		/// re-snapshots and clears the transition flag, which hands the containers back to
		/// UpdateDailyCrownsSection.
		/// </summary>
		public IEnumerator SyncBountyCrownsCR()
		{
			PlayerDailyCrownData crownData = PlayerManager.playerData.dailyCrownsData;
			PlayerDailyCrownData currentData = clonedData;

			EnableTutorialClickShield(true);
			while (instance.inScreenTransition)
			{
				yield return null;
			}

			if (currentData.currentCrowns < crownData.currentCrowns)
			{
				float current = currentData.currentCrowns;
				float newVal = crownData.currentCrowns;
				float req = currentData.requiredCrowns;

				yield return TinyCR.FloatCounter((val) =>
				{
					SetCurrentCrownVisual(val, req);
				}, current, newVal, 1f, TinyUI.curves.reallyFastToSlow);
			}

			EnableTutorialClickShield(false);
			clonedData = crownData.GetClone();
			inBountyJuiceTransition = false;
		}

		/// <summary>
		/// Hides the bar and icon, shows the overlay groups including the bounties container, and
		/// waits for the unlock dialog to finish. The coroutine then ends before its two delayed
		/// callbacks run. After 0.5 s the seen flag is saved and the explosion spawns. After
		/// GUI_TRANSITION_IN_SPEEDSLOW the containers reappear with a pop and flash, and only then
		/// is inBountyJuiceTransition cleared.
		/// </summary>
		public IEnumerator ShowBountyUnlockCR()
		{
			BountyActiveContainer_Transform.SetActive(false);
			bountyCurIcon_Transform.SetActive(false);
			
			
			// The element types are bit flags, so OR-ing them shows all four groups together.
			GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab | OverlayElementType.arenaContainer  | OverlayElementType.bountiesContainer);
			List<DialogData> dialog = new List<DialogData>()
			{
				new DialogData("tutorial_bounty_unlocked", eSoundFXType.ChestUnlockFanfare)
			};


			yield return TutorialManager.WaitForDialogCR(dialog, false);


			MonoBehaviorUtility.DelayedFunction(() =>
			{
				PlayerManager.persistentDeviceData.shownBountysUnlocked = true;
				PlayerManager.persistentDeviceData.Save();
				CmpParticleEffect.Spawn(ArenaStars.GameDefinition.legChestExplosion, bountyCurIcon_Transform.position);
			}, 0.5f);

			MonoBehaviorUtility.DelayedFunction(() =>
			{
				BountyActiveContainer_Transform.SetActive(true);
				bountyCurIcon_Transform.SetActive(true);
				Bounty_Transform.SetActive(true);
				
				TinyCR.Pop(BountyActiveContainer_Transform, GUI_TRANSITION_OUT_SPEED, GUI_TRANSITION_OUT_SPEED);
				ScreenMain.instance.FullFlash(BountyActiveContainer_Transform, ArenaStars.GameDefinition.fullFlashLongHighlight);
				inBountyJuiceTransition = false;
			}, GUI_TRANSITION_IN_SPEEDSLOW);
		}

		/// <summary>
		/// Moves the pointer from 100 units beyond the TinyUI.LocalBotRight point to screenPos in
		/// 0.5 s. It then sizes the tap area to size, loops the Tap animation and waits for
		/// TappedArea to set the flag. Afterwards it idles the pointer, fades it out and hides the
		/// container.
		/// </summary>
		public IEnumerator WaitForAreaTapCR(Vector3 screenPos, Vector2 size, TinyButton buttonWantingToClick = null)
		{
			_tappedButton = false;
			Vector2 topLeft = TinyUI.LocalBotRight();
			topLeft.x += 100;
			topLeft.y += 100;
			Vector3 startPoint = topLeft;

			ShowTutorialContainer(true);

			// An earlier run leaves the pointer alpha at 0 after its fade-out, so the alpha is
			// restored first.
			TutorialPointer_SkeletonAnimation.Skeleton.A = 1;
			TutorialPointer_SkeletonAnimation.AnimationState.SetAnimation(0, "Idle", true);

			yield return TinyCR.Move(TutorialContainer_Transform, startPoint, screenPos, 0.5f);

			EnableTapButton(true);

			TapButton_UISprite.SetDimensions((int) size.x, (int) size.y);

			TutorialPointer_SkeletonAnimation.AnimationState.SetAnimation(0, "Tap", true);
			// The handler is removed again after the tap so that repeated calls do not stack
			// subscriptions and play duplicate sounds.
			TutorialPointer_SkeletonAnimation.AnimationState.Event += HandleAnimationEventsForPointer;

			// Clears any hold state left over from earlier input before polling starts.
			TapButton_TinyButton.holdingDown = false;
			// Each frame copies the tap area's hold state onto the target button, and stops once
			// TappedArea has fired.
			yield return new WaitWhile(() =>
			{
				if (buttonWantingToClick != null)
				{
					buttonWantingToClick.ShowVisuallyPressed(ButtonPressed());
				}
				return !_tappedButton;
			});
			if (buttonWantingToClick != null)
			{
				buttonWantingToClick.ShowVisuallyPressed(false);
			}

			TutorialPointer_SkeletonAnimation.AnimationState.Event -= HandleAnimationEventsForPointer;

			EnableTapButton(false);

			TutorialPointer_SkeletonAnimation.AnimationState.SetAnimation(0, "Idle", true);

			yield return TinyCR.Fade((alpha) =>
			{
				TutorialPointer_SkeletonAnimation.Skeleton.A = alpha;
			}, 1, 0, GUI_TRANSITION_OUT_SPEED);

			ShowTutorialContainer(false);
		}


		/// <summary>
		/// Element positions are computed only on the first Init, but every Init hides all elements
		/// again and rewires the callbacks. The cached trophies, currencies and XP are seeded from
		/// PlayerManager before the first refresh.
		/// </summary>
		public override void Init()
		{
			base.Init();
			WirelessWarning_UIWidget.alpha = 0;
			PurchasingClickShield_UISprite.alpha = 0;
			canUpdateLevelFill = true;
			if (!initializedHUDElements)
			{
				ScreenOverlay.OverlayElement.UpdateAllPositions(totalElements);
				initializedHUDElements = true;
			}
			ScreenOverlay.OverlayElement.InstantHideAll(totalElements);
			ScrollLabel_UILabel.text = string.Empty;

			softCurIcon_TinyButton.clickCallback = SoftCurrencyIconsClicked;
			hardCurIcon_TinyButton.clickCallback = HardCurrencyIconsClicked;
			backButton_TinyButton.clickCallback = OnBackButtonClick;
			ProfileIcon_TinyButton.clickCallback = ArenaStars.ShowPlayerProfile;
			SettingsButton_TinyButton.clickCallback = ArenaStars.ShowOptions;
			NewsButton_TinyButton.clickCallback = ArenaStars.ShowNews;
			// In the training arena the trophy icon only shows a message, and during a transition
			// it does nothing. If a tier unlock is pending, it raises the click shield and plays
			// the unlock. Otherwise it opens the arena ladder, or recenters the ladder if it is
			// already open. Whenever the highest tier differs from the last one seen, it records
			// the tier, saves it and recomputes the notification flags.
			trophyCurIcon_TinyButton.clickCallback = () =>
			{
				if (PlayerManager.InTrainingArena)
				{
					ShowScrollingText(TinyLoc.GetText("arena_unlocks_after_training"), ArenaLabel_Transform.position, eLabelColorType.White, null, 1000);
					return;
				}

				if (instance.inScreenTransition)
				{
					return;
				}


				if (PlayerManager.persistentDeviceData.showUnlockedTier)
				{
					instance.EnableTutorialClickShield(true);
					ScreenMain.instance.TryShowUnlockArena();
				}
				else
				{
					if (!TinyUI.IsShowingUI<PopupArenaLadder>())
					{
						TinyUI.Show<PopupArenaLadder>();
					}
					else
					{
						PopupArenaLadder.instance.CenterOnCurrent(false);
					}
				}
				int lastSeenUnlock = PlayerManager.persistentDeviceData.highestArenaSeen;
				int curUnlocked = PlayerManager.HighestArenaTier;
				
				if (curUnlocked != lastSeenUnlock)
				{
					PlayerManager.persistentDeviceData.highestArenaSeen = curUnlocked;
					PlayerManager.persistentDeviceData.Save();
					ScreenMain.instance.RefreshNotifFlags();
				}
			};

			// These buttons are wired only in debug builds.
			if (ArenaStars.IsDebug)
			{
				resetAccountButton_TinyButton.clickCallback = null;
				fps = new FPS(DebugFPSVal_UILabel);

				DebugButton_TinyButton.clickCallback = () =>
				{
					// OR adds the slideout bit to the current mask, and the close button's AND-NOT
					// removes only that bit, so the other visible groups stay as they are.
					GAME.ShowOverlayBits(currentMask|OverlayElementType.debugSlideout);
				};
				DebugSlideoutCloseButton_TinyButton.clickCallback = () =>
				{
					GAME.ShowOverlayBits(currentMask & ~OverlayElementType.debugSlideout);
				};

				UnityInter_TinyButton.clickCallback = () =>
				{
					TinyPlatform.platform.Ads_ShowInterstitial(eAdNetwork.Unity);
				};
				UnityRV_TinyButton.clickCallback = () =>
				{
					TinyPlatform.platform.Ads_ShowVideo(null,eAdNetwork.Unity);
				};
				AdMobInter_TinyButton.clickCallback = () =>
				{
					TinyPlatform.platform.Ads_ShowInterstitial(eAdNetwork.AdMob);
				};
				AdMobRV_TinyButton.clickCallback = () =>
				{
					TinyPlatform.platform.Ads_ShowVideo(null,eAdNetwork.AdMob);
				};

				ShowBanner_TinyButton.clickCallback = () =>
				{
					TinyPlatform.platform.Ads_ShowBanner(BannerPosition.Bottom);
				};
				HideBanner_TinyButton.clickCallback = () =>
				{
					TinyPlatform.platform.Ads_HideBanner();
				};
			}

			// This test button is wired in every build, not only in debug builds.
			TestLocalNotifButton_TinyButton.clickCallback = () =>
			{
				TinyLocalNotifManager.QueueLocalNotification(0, 5, new TinyLocSubStringToken[0]);
			};
			spinner = CmpSpinner.Spawn(ReconnectContainer_Transform);

			if (PlayerManager.playerData != null)
			{
				trophies = PlayerManager.Trophies;
				softCurrency = PlayerManager.SoftCurrency;
				hardCurrency = PlayerManager.HardCurrency;
				currentVisualXP = PlayerManager.XP;
				RefreshPlayerDataUI();
			}

			CheckNewNotifs();


			// On iPhone X the three battle HUD groups are moved to fixed local X positions.
			if (TinyUI.IsIphoneX())
			{
				NextTeamFighterContainer_Transform.SetLocalX(-78);
				TeamFighters_Transform.SetLocalX(90.6f);
				Abilities_Transform.SetLocalX(6);
			}
		}

		/// <summary>
		/// Both currency icons use the same gate: nothing happens during transitions, popups or any
		/// level-up state. Otherwise the store opens on the currency tab filtered to that currency.
		/// </summary>
		void HardCurrencyIconsClicked()
		{
			if (instance.inScreenTransition || TinyUI.IsShowingPopup() || ScreenLevelUp.inLevelUpSequence || TinyUI.TransitionInProgress() || TinyUI.IsShowingUI<ScreenLevelUp>())
			{
				return;
			}
			ShowStore(SelectedStoreTab.Currency, eCurrencyType.HardCurrency);
		}

		void SoftCurrencyIconsClicked()
		{
			if (instance.inScreenTransition || TinyUI.IsShowingPopup() || ScreenLevelUp.inLevelUpSequence || TinyUI.TransitionInProgress() || TinyUI.IsShowingUI<ScreenLevelUp>())
			{
				return;
			}
			ShowStore(SelectedStoreTab.Currency, eCurrencyType.SoftCurrency);
		}

		/// <summary>
		/// Each banner is built once because of the null checks, and starts with a start time of -1
		/// until SetMaintenanceModeStartTime or SetNewVersionStartTime passes a real one. Those
		/// setters do nothing until this method has run.
		/// </summary>
		private void InitializeSlideouts()
		{
			if (_maintenanceSlideout == null)
			{
				_maintenanceSlideout = new SlideOutBanner()
				{
					warningIntervals = new List<int>() { 60, 120, 300, 600 },
					hiddenY = 200,
					showingY = -110,
					shownInitial = false,
					shownTimeWarnings = new Dictionary<int, bool>(),
					coroutine = null,
					backgroundButton = MaintenanceModeBg_TinyButton,
					containerTransform = MaintenanceModeContainer_Transform,
					label = MaintenanceModeLabel_UILabel,
					localizationToken = "ui_maintenance_mode_slideout_message"
				};

				_maintenanceSlideout.Initialize();
				_maintenanceSlideout.SetStartTime(-1);
			}

			if (_newVersionSlideout == null)
			{
				_newVersionSlideout = new SlideOutBanner()
				{
					warningIntervals = new List<int>() { 60, 120, 300, 600 },
					hiddenY = 200,
					showingY = -110,
					shownInitial = false,
					shownTimeWarnings = new Dictionary<int, bool>(),
					coroutine = null,
					backgroundButton = NewVersionBg_TinyButton,
					containerTransform = NewVersionContainer_Transform,
					label = NewVersionLabel_UILabel,
					localizationToken = "ui_new_version_slideout_message"
				};

				_newVersionSlideout.Initialize();
				_newVersionSlideout.SetStartTime(-1);
			}
		}

		public void CheckNewNotifs()
		{
			if (PlayerManager.persistentDeviceData != null)
			{
				newsButtonNotif_Transform.SetActive(PlayerManager.persistentDeviceData.HasNews());
			}
		}

		public void SetMaintenanceModeStartTime(int startTime)
		{
			if (_maintenanceSlideout != null)
			{
				_maintenanceSlideout.SetStartTime(startTime);
			}
		}

		public void SetNewVersionStartTime(int startTime)
		{
			if (_newVersionSlideout != null)
			{
				_newVersionSlideout.SetStartTime(startTime);
			}
		}

		/// <summary>
		/// Hiding fades the shield to alpha 0 and deactivates it only once the fade ends. Showing
		/// activates it at once at half alpha.
		/// </summary>
		public void ShowPurchasingClickShield(bool show)
		{
			if (!show)
			{
				GAME.RunCR(FadeOutCR(PurchasingClickShield_UISprite, 0, () => { PurchasingClickShield_Transform.gameObject.SetActive(false); }));
			}
			else
			{
				PurchasingClickShield_Transform.gameObject.SetActive(show);
				PurchasingClickShield_UISprite.alpha = 0.5f;
			}
		}

		/// <summary>
		/// Destroys the previous pips and spawns heroLives pairs. The sibling index keeps their
		/// order, and the grids are repositioned afterwards. The left and right lists always end up
		/// the same length, which GetUnActivePipContainers and SetKOS depend on.
		/// </summary>
		public void InitLifeContainers()
		{
			TinyCmp.CleanupTinyCmpList(leftLifeContainers);
			TinyCmp.CleanupTinyCmpList(rightLifeContainers);
			int lives = DefManager.battleDefsFile.heroLives;
			for (int i = 0; i < lives; i++)
			{
				CmpLifeContainer left = CmpLifeContainer.Spawn(LeftLifeContainer_Transform);
				left.transform.SetSiblingIndex(i);
				CmpLifeContainer right = CmpLifeContainer.Spawn(RightLifeContainer_Transform);
				right.transform.SetSiblingIndex(i);
				leftLifeContainers.Add(left);
				rightLifeContainers.Add(right);
			}
			LeftLifeContainer_UIGrid.Reposition();
			RightLifeContainer_UIGrid.Reposition();
		}

		/// <summary>
		/// One chunk is spawned per divider bound, centred and sized to that bound. The flash index
		/// is reset so UpdateMaxMana starts over with the new list.
		/// </summary>
		public void InitManaContainers(int containerCount)
		{
			curManaFlashIndex = 0;
			TinyCmp.CleanupTinyCmpList(manaChunks);
			ManaBarDivider_TinyCmpDivider.Init(containerCount);
			var bounds = ManaBarDivider_TinyCmpDivider.boundsDivisions;
			for (int i = 0; i < bounds.Length; i++)
			{
				var bound = bounds[i];
				var chunk = CmpManaChunk.Spawn(ManaBarDivider_Transform);
				chunk.transform.localPosition = bound.center;
				chunk.CmpManaChunk_UIWidget.SetDimensions((int) bound.size.x, (int) bound.size.y);
				manaChunks.Add(chunk);
			}
		}

		/// <summary>
		/// Each time the accumulated time reaches maxManaFlashSpeed, the index advances before
		/// flashing and wraps at the chunk count, and any overshoot is dropped. Example: with 4
		/// chunks, the flashes go to index 1, 2, 3, 0, 1 and so on.
		/// </summary>
		public void UpdateMaxMana(float dt)
		{
			curManaFlash += dt;
			if (curManaFlash >= maxManaFlashSpeed)
			{
				curManaFlash = 0;
				curManaFlashIndex++;
				if (curManaFlashIndex >= manaChunks.Count)
				{
					curManaFlashIndex = 0;
				}
				var cmp = manaChunks.GetValueClampedAt(curManaFlashIndex);
				if (cmp != null)
				{
					cmp.Flash();
				}
			}
		}

		/// <summary>
		/// Spawns one more chevron than there are experience tiers, for example 5 per side for 4
		/// tiers.
		/// </summary>
		public void InitRankContainers()
		{
			TinyCmp.CleanupTinyCmpList(leftRankChevrons);
			TinyCmp.CleanupTinyCmpList(rightRankChevrons);
			int rankCount = DefManager.battleDefsFile.experienceTiers.Length + 1;
			for (int i = 0; i < rankCount; i++)
			{
				CmpRankChevron left = CmpRankChevron.Spawn(LeftRankGrid_Transform);
				left.transform.SetSiblingIndex(i);
				CmpRankChevron right = CmpRankChevron.Spawn(RightRankGrid_Transform);
				right.transform.SetSiblingIndex(i);
				leftRankChevrons.Add(left);
				rightRankChevrons.Add(right);
			}
			LeftRankGrid_UIGrid.Reposition();
			RightRankGrid_UIGrid.Reposition();
		}

		/// <summary>
		/// Returns the first inactive pip on each side, or null for a side where all pips are
		/// active. It loops over the left count for both lists.
		/// </summary>
		public void GetUnActivePipContainers(out Transform left, out Transform right)
		{
			left = null;
			right = null;
			int count = leftLifeContainers.Count;
			for (int i = 0; i < count; i++)
			{
				CmpLifeContainer l = leftLifeContainers[i];
				CmpLifeContainer r = rightLifeContainers[i];
				if (left == null && l.active == false)
				{
					left = l.CmpLifeContainer_Transform;
				}
				if (right == null && r.active == false)
				{
					right = r.CmpLifeContainer_Transform;
				}
			}
		}

		/// <summary>
		/// The sides cross over: the left pips show lives the right player has lost, and the right
		/// pips the reverse. Example: with 3 pips and rightLivesLeft 1, rightActiveCount is 1, so
		/// left pips 0 and 1 are lit. With 3 lives left the count is -1 and no pip is lit.
		/// </summary>
		public void SetKOS(int leftLivesLeft, int rightLivesLeft)
		{
			int count = leftLifeContainers.Count;
			int rightActiveCount = count - rightLivesLeft - 1;
			int leftActiveCount = count - leftLivesLeft - 1;
			for (int i = 0; i < count; i++)
			{
				leftLifeContainers[i].SetActive(i <= rightActiveCount,true);
				rightLifeContainers[i].SetActive(i <= leftActiveCount,true);
			}
		}

		/// <summary>
		/// Chevron i is lit when i + 1 &lt;= rank, and its ratio runs from 0 to 1 along the row.
		/// Example: with 5 chevrons and rank 2, chevrons 0 and 1 are lit and the ratios step by
		/// 0.25.
		/// </summary>
		public void SetCurrentRanks(int leftRank, int rightRank)
		{
			float last = leftRankChevrons.Count - 1;
			for (int i = 0; i < leftRankChevrons.Count; i++)
			{
				CmpRankChevron chevron = leftRankChevrons[i];
				float ratio = i / last;
				chevron.SetActive(i + 1 <= leftRank, ratio, true);
			}
			last = rightRankChevrons.Count - 1;
			for (int i = 0; i < rightRankChevrons.Count; i++)
			{
				CmpRankChevron chevron = rightRankChevrons[i];
				float ratio = i / last;
				chevron.SetActive(i + 1 <= rightRank, ratio, true);
			}
		}

		/// <summary>
		/// Works only on the main screen, outside scripted battles and the training arena. If
		/// ScreenMain is already showing, it centres the store, then scrolls to the first item
		/// matching the currency and flashes each match. If no item matches, it selects the tab
		/// instead. If ScreenMain is not showing, it opens the main screen on the store.
		/// </summary>
		public void ShowStore(SelectedStoreTab storeTab, eCurrencyType currencyType)
		{
			if (ArenaStars.State != ApplicationState.MainScreen || TutorialManager.InScriptedBattle || PlayerManager.InTrainingArena)
			{
				return;
			}
			
			if (TinyUI.IsShowingUI<ScreenMain>())
			{
				TinyUI.CloseAllExceptUI<ScreenMain>();
				ScreenMain.instance.CenterTo(eMainSelectionType.Store);
				InnerScreenStore.centeringToCurrencyFromNEC = true;
				InnerScreenStore.instance.onCentered = () =>
				{
					// Clears any earlier handler first, and the new handler clears itself, so the
					// flashing runs once per request.
					InnerScreenStore.instance.ContentGrid_TinyCenterOnChild.onFinished = null;
					cmpIAPCurrency[] cmps = InnerScreenStore.instance.cmpCurrencyGroup.currencyComponents.Where(x => x.currencyType == currencyType).ToArray();
					if (cmps != null && cmps.Length > 0)
					{
						var highlightArgs = ArenaStars.GameDefinition.buttonClickHighlight;
						InnerScreenStore.instance.ContentGrid_TinyCenterOnChild.onFinished = () =>
						{
							InnerScreenStore.instance.ContentGrid_TinyCenterOnChild.onFinished = null;
							InnerScreenStore.centeringToCurrencyFromNEC = false;
							for (int i = 0; i < cmps.Length; i++)
							{
								// Copying the transform into a local per iteration gives each
								// delayed flash its own item, staggered by i * GUI_ELEMENT_DELAY.
								var t = cmps[i].transform;
								MonoBehaviorUtility.DelayedFunction(() =>
								{
									FullFlash(t, highlightArgs);
								}, i * GUI_ELEMENT_DELAY);
							}
						};
						InnerScreenStore.instance.CenterOnTransform(cmps[0].transform, -0.2f);
					}
					else
					{
						InnerScreenStore.instance.SelectTab(storeTab);
					}
				};
			}
			else
			{
				ArenaStars.instance.ShowMainScreen(eMainSelectionType.Store);
			}
		}

		/// <summary>
		/// Runs every frame: tap effects, spinners and banners first, then the player UI and bounty
		/// section while player data exists, then debug ping, the level-up button hiding and the
		/// connection warning.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);

			CheckForTapEffects();

			if (spinner != null)
			{
				spinner.Tick(dt);
			}
			if (_purchasingSpinner != null)
			{
				_purchasingSpinner.Tick(dt);
			}
			if (_bountySpinner != null)
			{
				_bountySpinner.Tick(dt);
			}

			if (_maintenanceSlideout != null)
			{
				_maintenanceSlideout.Tick(dt);
			}

			if (_newVersionSlideout != null)
			{
				_newVersionSlideout.Tick(dt);
			}
			
			if (PlayerManager.playerData != null)
			{
				RefreshPlayerDataUI();
				
				if (canUpdateLevelFill)
				{
					TickPlayerLevelBar(dt);
				}

				// Anchors are left alone during a screen transition.
				if (!instance.inScreenTransition)
				{
					hardCurContainer_UIWidget.UpdateAnchors();
					trophyCurConainer_UIWidget.UpdateAnchors();
				}

				string profileIcon = PlayerManager.PlayerProfileIcon;
				if (ProfileIcon_UISprite.spriteName != profileIcon)
				{
					ProfileIcon_UISprite.spriteName = profileIcon;
				}

				UpdateDailyCrownsSection(dt);
			}

			if (fps != null)
			{
				fps.Tick(Time.deltaTime);
				string val = String.Empty;

				if (ArenaStars.instance.serverConnection != null && ArenaStars.instance.serverConnection.clientPeer != null)
				{
					var roundTrip = ArenaStars.instance.serverConnection.clientPeer.roundTripTime;
					var gameDef = ArenaStars.GameDefinition;
					var minPing = gameDef.minPing;
					var maxPing = gameDef.maxPing;
					Gradient grad = gameDef.pingPacketLossGrad;
					// The ping is mapped against maxPing to pick the gradient colour. Example:
					// maxPing 200 and a round trip of 100 sample the gradient at 0.5. Without a
					// connection the label is left blank.
					float relat = Mathf.Max(0, roundTrip) / maxPing;
					var col = grad.Evaluate(relat);
					val = roundTrip + "ms";
					DebugPingVal_UILabel.color = col;
				}
				DebugPingVal_UILabel.text = val;
			}

			// The settings, leaderboard and news buttons are hidden during the level-up sequence.
			// Afterwards they are reactivated only if they are inactive.
			if (ScreenLevelUp.inLevelUpSequence)
			{
				SettingsButton_Transform.SetActive(false);
				LeaderboardButton_Transform.SetActive(false);
				NewsButton_Transform.SetActive(false);
			}
			else
			{
				SettingsButton_Transform.SetActiveIfNot(true);
				LeaderboardButton_Transform.SetActiveIfNot(true);
				NewsButton_Transform.SetActiveIfNot(true);
			}
			// The warning's collider is enabled only while the warning is showing, so it catches
			// taps only then.
			bool player1CanViewMana = ScreenGame.instance != null && ScreenGame.instance.hasFocus && (Game.instance.gameState == eGameState.Match || Game.instance.gameState == eGameState.Overtime);
			bool showingWarning = Game.TryShowConnectionWarning(WirelessWarning_UIWidget, ref wirelessAlphaV, player1CanViewMana);
			WirelessWarning_BoxCollider2D.enabled = showingWarning;
		}

		/// <summary>
		/// While a juice transition runs, the method returns before touching the sub-containers, so
		/// the coroutines keep control of them. Otherwise all three are hidden and one is shown:
		/// progress, collect or wait. Nothing is shown while a collect request is pending.
		/// </summary>
		private void UpdateDailyCrownsSection(float dt)
		{
			BountyContainer_Transform.SetActive(!PlayerManager.InTrainingArena);
			if(inBountyJuiceTransition)
			{
				return;
			}
			BountyActiveContainer_Transform.SetActive(false);
			BountyCollectContainer_Transform.SetActive(false);
			BountyWaitContainer_Transform.SetActive(false);
			if (_collectingBounty)
			{
				return;
			}
			PlayerDailyCrownData crownData = PlayerManager.playerData.dailyCrownsData;

			if (crownData.currentCrowns < crownData.requiredCrowns)
			{
				BountyActiveContainer_Transform.SetActive(true);
				float ratio = (float) crownData.currentCrowns / (float) crownData.requiredCrowns;
				BountyActiveBarFill_UISprite.fillAmount = ratio;
				BountyActiveCurVal_UILabel.text = crownData.currentCrowns + "/" + crownData.requiredCrowns;
			}
			else if (!crownData.collected)
			{
				BountyCollectContainer_Transform.SetActive(true);
			}
			else
			{
				BountyWaitContainer_Transform.SetActive(true);
				TimeSpan timespan = TinyApiServer.GetTimeSpanUntil(crownData.endUnixTimestamp);
				// When the wait timer has passed zero and defs are loaded, the data is replaced
				// locally with a fresh bounty. Example: refreshHours 24 gives an end time of now +
				// 86400. The next frame shows the progress bar.
				if (timespan.TotalSeconds >= 0)
				{
					BountyWaitLabel_UILabel.text = timespan.ToHMSTimeLeftString();
				}
				else if (DefManager.globalGameDefs != null)
				{
					DailyCrownsDef dailyCrownsDef = DefManager.globalGameDefs.dailyCrownsDef;
					PlayerManager.playerData.dailyCrownsData = new PlayerDailyCrownData()
					{
						collected = false,
						currentCrowns = 0,
						requiredCrowns = dailyCrownsDef.requiredCrowns,
						endUnixTimestamp = TinyApiServer.CurrentUnixTime + dailyCrownsDef.refreshHours * 60 * 60
					};
				}
			}
		}

		/// <summary>
		/// Only an unfinished bounty reacts, with the locked sound. A completed bounty falls
		/// through and nothing happens.
		/// </summary>
		void ClickedBountyCrown()
		{
			PlayerDailyCrownData crownData = PlayerManager.playerData.dailyCrownsData;
			if (crownData.currentCrowns < crownData.requiredCrowns)
			{
				Game.PlaySound(eSoundFXType.UIUnitLocked);
				return;
			}
		}

		/// <summary>
		/// While _collectingBounty is set, UpdateDailyCrownsSection keeps all three bounty
		/// containers hidden. On success the server's crown data replaces the local data, and a
		/// valid reward opens the reward flow toward Home.
		/// </summary>
		private void CollectBounty()
		{
			_collectingBounty = true;

			Game.PlaySound(eSoundFXType.RewardChest);

			BountySpinnerContainer_Transform.SetActive(true);

			// _collectingBounty and the spinner are cleared on any answer, so after a failed
			// response the bounty section shows again.
			PlayerDataMediator.CollectDailyCrownsReward((response) =>
			{
				_collectingBounty = false;
				BountySpinnerContainer_Transform.SetActive(false);
				if (response.success)
				{
					PlayerManager.playerData.dailyCrownsData = response.dailyCrownsData;					
					if (response.rewardData != null && response.rewardData.valid)
					{
						ArenaStars.OnRewardReceived(response.rewardData, DefManager.globalGameDefs.dailyCrownsDef.chestDefId, eMainSelectionType.Home);
					}
				}
			});
		}

		/// <summary>
		/// Currency labels are skipped while pauseCurrencyUpdates is set. The arena bar updates
		/// only when no tier unlock is pending and defs are loaded.
		/// </summary>
		public void RefreshPlayerDataUI()
		{
			if (PlayerManager.playerData == null)return;

			profileName_UILabel.text = PlayerManager.Name;

			if (!pauseCurrencyUpdates)
			{
				lastSoftCurrency = PlayerManager.SoftCurrency;
				lastHardCurrency = PlayerManager.HardCurrency;
				softCurVal_UILabel.text = lastSoftCurrency.ToCommaString();
				hardCurVal_UILabel.text = lastHardCurrency.ToCommaString();
			}

			if (PlayerManager.persistentDeviceData != null && PlayerManager.persistentDeviceData.showUnlockedTier == false)
			{
				if (DefManager.initialized)
				{
					bool clampedTop;
					ArenaDefinition curArenaDef = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier, out clampedTop);
					if (curArenaDef.tierNumber == 0)
					{
						ArenaTierLabel_UILabel.text = TinyLoc.GetText("ui_training_arena");
						long curTrophies = PlayerManager.Trophies;
						int upperLimit = 50; // the training arena is treated as a 50 trophy arena so it can share the code of every other arena
						// Example: 20 trophies in training fills 20 / 50 = 0.4.
						float ratio = ((float) curTrophies) / ((float) upperLimit);
						ArenaBarFill_UISprite.fillAmount = ratio;
						trophyCurVal_UILabel.text = curTrophies.ToCommaString();

					}
					else
					{
						if (clampedTop)
						{
							ArenaBarFill_UISprite.fillAmount = 1;
						}
						else
						{
							bool topClamped;
							ArenaDefinition nextArenaDef = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier + 1, out topClamped);
							// Example: a current lower limit of 400, a next upper limit of 800 and
							// 500 trophies give (500 - 400) / (800 - 400) = 0.25, so the bar spans
							// the current arena through the end of the next one.
							float relativeCur = PlayerManager.Trophies - curArenaDef.trophyLowerLimit;
							float relativeNext = nextArenaDef.trophyUpperLimit - curArenaDef.trophyLowerLimit;
							float ratio = Mathf.Clamp01(relativeCur / relativeNext);
							ArenaBarFill_UISprite.fillAmount = ratio;
						}
						trophyCurVal_UILabel.text = PlayerManager.Trophies.ToCommaString();
						ArenaLabel_UILabel.text = curArenaDef.Name;
						ArenaTierLabel_UILabel.text = curArenaDef.TierName;
					}
				}
			}

			softCurConainer_Transform.GoodOldDoubleToggle();

			// Anchors are recomputed after the label texts change, so widgets anchored to them
			// follow the new widths.
			TopRight_Transform.GetComponentsInChildren<UIWidget>().RunFuncOnAll(x => x.UpdateAnchors());
			hardCurContainer_UIWidget.UpdateAnchors();
			trophyCurConainer_UIWidget.UpdateAnchors();

			trophies = PlayerManager.Trophies;
			softCurrency = PlayerManager.SoftCurrency;
			hardCurrency = PlayerManager.HardCurrency;
		}

		/// <summary>
		/// Clearing both flags lets RefreshPlayerDataUI write the currency labels again on the next
		/// frame.
		/// </summary>
		void NotCountingUpCurrency()
		{
			inCurrencyCount = false;
			pauseCurrencyUpdates = false;
		}
	}
}
