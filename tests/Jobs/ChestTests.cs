using System.Linq;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Job 3: the chest slots on the home screen. The starting chest is unlocked (timer on the
    /// server clock), looked at, sped up with gems and opened to its rewards; with every slot taken
    /// the play button warns first.
    /// </summary>
    public class ChestTests
    {
        [Fact]
        public void StartingChestUnlocksSpeedsUpWithGemsAndOpensToItsRewards()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer();
                var slots = InnerScreenHome.instance.chestSlots;
                Assert.Equal(ChestState.Locked, slots[0].chest.CurrentState);
                Assert.Equal("Tap to unlock", slots[0].LockedLabel_UILabel.text);

                // Three battle chests wait on the server; the unlock's answer brings them, filling the slots.
                var account = run.api.state.FindById(PlayerManager.playerData.id);
                account.data.chests = account.data.chests.Concat(Enumerable.Range(0, 3).Select(i =>
                    new GameServer.ChestInst { id = 100 + i, chestDefId = 2, openedAfterUnixTime = -1 })).ToArray();

                UICamera.Tap(slots[0].chestBorder_Transform.gameObject);
                Assert.True(run.RunUntil(() => slots[0].chest.CurrentState == ChestState.Unlocking && slots[3].chest != null, 10f));
                var starting = account.data.chests[0];
                Assert.Equal(run.api.state.Now + 900, starting.openedAfterUnixTime, 3f);
                Assert.Matches("^1[45]:[0-5][0-9]$", slots[0].UnlockingTimeVal_UILabel.text);

                // Another chest while one unlocks: its info only.
                UICamera.Tap(slots[1].chestBorder_Transform.gameObject);
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupChestInfo>() && PopupChestInfo.instance.closeButton_TinyButton.clickCallback != null, 5f));
                Assert.Equal("Silver chest", PopupChestInfo.instance.TitleLabel_UILabel.text);
                Assert.Equal("In progress", PopupChestInfo.instance.TimeLabel_UILabel.text);
                Assert.True(run.Tap("closeButton"));
                Assert.True(run.RunUntil(() => !GameRun.Showing<PopupChestInfo>(), 5f));
                Assert.Equal(-1, account.data.chests[1].openedAfterUnixTime);

                // Every slot taken: play warns first.
                Assert.True(run.Tap("PlayButton"));
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupConfirmChoice>(), 5f));
                Assert.Equal("Chest slots full", Object.FindObjectOfType<PopupConfirmChoice>().titleLabel_UILabel.text);
                Assert.True(run.Tap("noButton"));
                Assert.True(run.RunUntil(() => !GameRun.Showing<PopupConfirmChoice>(), 5f));
                Assert.False(GameRun.Showing<PopupVersus>());

                // The unlocking chest: speed up for gems, then the opening shows its rewards.
                UICamera.Tap(slots[0].chestBorder_Transform.gameObject);
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupChestInfo>() && PopupChestInfo.instance.BuyButton_TinyButton.clickCallback != null, 5f));
                int cost = int.Parse(PopupChestInfo.instance.CostLabel_UILabel.text);
                Assert.InRange(cost, 1, 10);
                long soft = account.data.softCurrency;
                Assert.True(run.Tap("BuyButton"));
                Assert.True(run.RunUntil(() => GameRun.Showing<ScreenChestUnlock>(), 10f));
                Assert.Equal(3, account.data.chests.Length);
                Assert.Equal(500 - cost, account.data.hardCurrency);
                Assert.Equal(500 - cost, PlayerManager.HardCurrency);
                Assert.Equal(account.data.softCurrency, PlayerManager.SoftCurrency);
                Assert.True(account.data.softCurrency > soft);

                var screen = Object.FindObjectOfType<ScreenChestUnlock>();
                Assert.Equal("Wooden chest", screen.nameLabel_UILabel.text);
                Assert.True(run.RunUntil(() => { UICamera.Tap("OffscreenAutomatedTestButton"); return screen.finishedTransition; }, 30f));
                Assert.True(screen.currentOnScreenCmps.Count > 0);
                UICamera.Tap("OffscreenAutomatedTestButton");
                Assert.True(run.RunUntil(() => !GameRun.Showing<ScreenChestUnlock>() && ScreenMain.instance.gameObject.activeInHierarchy, 10f));
                // The opened chest's slot is empty; the others keep theirs.
                Assert.Null(slots[0].chest);
                Assert.True(slots[0].None_Transform.gameObject.activeSelf);
                Assert.Equal(new long[] { 100, 101, 102 }, slots.Skip(1).Select(s => s.chest.id));
                Assert.True(run.WaitForApiIdle());
            }
        }

        /// <summary>
        /// The first won training battle brings the tutorial chest: back on the main screen the
        /// pointer asks for it, it unlocks without a rush, then opens to its fixed rewards, and the
        /// tutorial ends.
        /// </summary>
        [Fact]
        public void TheFirstTrainingWinBringsTheTutorialChestThatThePointerUnlocksAndOpens()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer();
                var account = run.api.state.FindById(PlayerManager.PlayerId);
                Assert.True(run.PlayAMatchByTaps());
                Assert.Equal(Game.instance.OurTeamId, Game.instance.results.WinningTeam);
                Assert.True(run.RunUntil(() => PlayerManager.playerData.trainingBattlesWon == 1, 10f));
                Assert.True(run.Tap("continueButton"));

                Assert.True(run.RunUntil(() => TutorialManager.InFirstChestOpen, 10f));
                var slot = InnerScreenHome.instance.GetFirstTutorialChestSlot();
                Assert.True(run.RunUntil(() => { UICamera.Tap("OffscreenAutomatedTestButton"); return UICamera.IsTappable("TapButton"); }, 20f));
                Assert.False(ScreenTeamEdit.instance != null && ScreenTeamEdit.instance.CanCloseWithEscape());
                Assert.True(run.Tap("TapButton"));
                Assert.True(run.RunUntil(() => slot.chest.CurrentState == ChestState.Unlocking, 10f));
                Assert.False(slot.UnlockingCurrencyLabel_Transform.gameObject.activeSelf); // no rush
                Assert.Null(slot.chestBorder_TinyButton.clickCallback);
                run.api.options.timeOffsetSeconds += 10; // the server's clock keeps up with the frames' (5 s to unlock)
                Assert.True(run.RunUntil(() => { UICamera.Tap("OffscreenAutomatedTestButton"); return UICamera.IsTappable("TapButton"); }, 20f));
                Assert.True(run.Tap("TapButton"));
                Assert.True(run.RunUntil(() => GameRun.Showing<ScreenChestUnlock>(), 10f));
                Assert.True(run.RunUntil(() => { UICamera.Tap("OffscreenAutomatedTestButton"); return !GameRun.Showing<ScreenChestUnlock>(); }, 30f));
                Assert.False(TutorialManager.InFirstChestOpen);
                Assert.Null(TutorialManager.Instance);
                Assert.Equal(5, account.data.cards.Single(c => c.cardDefId == 3).progress);
                Assert.DoesNotContain(account.data.chests, c => c.chestDefId == ChestDef.ID_TUTORIAL_CHEST);
                Assert.True(run.WaitForApiIdle());
            }
        }
    }
}
