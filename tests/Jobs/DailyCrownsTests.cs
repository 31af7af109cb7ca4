using System.Linq;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Job 2: the overlay's daily crowns. Past the arena 1 wins they need, the guide reveals them
    /// once; after a won match the bar counts up to the crowns won; a full bar's collect button
    /// gives the crown chest.
    /// </summary>
    public class DailyCrownsTests
    {
        [Fact]
        public void CrownsRevealOnceCountUpAfterAWinAndGiveTheirChest()
        {
            var errors = NavigationTests.WatchErrors(out var stop);
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer();
                    var account = run.api.state.FindById(PlayerManager.PlayerId);
                    NavigationTests.MoveToArena(run, 1);
                    Assert.False(PlayerManager.CanShowBountys());

                    // One win in arena 1, as the server keeps it, read at the next login: the reveal.
                    run.api.state.Locked(() => account.data.stats = account.data.stats.Append(new GameServer.PlayerStat { stat = (int)ePlayerStatType.Arena1PlusWins, value = 1 }).ToArray());
                    Restart(run);
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupTutorialDialog>()
                        && PopupTutorialDialog.instance.TextContainerText_UILabel.text == "Daily crowns unlocked! Win crowns in battle to fill the bar and earn a Crown chest.", 10f));
                    Assert.True(run.RunUntil(() =>
                    {
                        UICamera.Tap("OffscreenAutomatedTestButton");
                        return !GameRun.Showing<PopupTutorialDialog>() && PlayerManager.persistentDeviceData.shownBountysUnlocked;
                    }, 20f));
                    Assert.True(run.RunUntil(() => ScreenOverlay.instance.bountyCurIcon_Transform.gameObject.activeSelf, 5f));

                    // Once: the next start only notes the crowns, and a won match counts the bar up from there.
                    Restart(run);
                    run.Run(2f);
                    Assert.False(GameRun.Showing<PopupTutorialDialog>());
                    Assert.True(ScreenOverlay.currentMask.HasFlag(OverlayElementType.bountiesContainer));
                    var label = ScreenOverlay.instance.BountyActiveCurVal_UILabel;
                    int from = WinAMatch(run), to = PlayerManager.playerData.dailyCrownsData.currentCrowns;
                    Assert.Equal(1 + PlayerManager.playerData.wins, run.api.state.Locked(() => account.data.stats.Single(s => s.stat == (int)ePlayerStatType.Arena1PlusWins).value));
                    Assert.Equal(to, account.data.dailyCrownsData.currentCrowns);
                    Assert.True(run.Tap("continueButton"));
                    Assert.True(run.RunUntil(() => label.text == from + "/10", 10f));
                    Assert.True(run.RunUntil(() => label.text == to + "/10", 10f));

                    // A full bar: its collect button opens the crown chest the server gives.
                    run.api.state.Locked(() => account.data.dailyCrownsData.currentCrowns = 10);
                    long gold = account.data.softCurrency;
                    Restart(run);
                    // Refused once (collected from another device): the collect button comes back.
                    run.api.state.Locked(() => account.data.dailyCrownsData.collected = true);
                    Assert.True(run.Tap("BountyCollectContainer"));
                    Assert.True(run.WaitForApiIdle());
                    Assert.True(run.RunUntil(() => ScreenOverlay.instance.BountyCollectContainer_Transform.gameObject.activeSelf
                        && !ScreenOverlay.instance.BountySpinnerContainer_Transform.gameObject.activeSelf, 5f));
                    run.api.state.Locked(() => account.data.dailyCrownsData.collected = false);
                    Assert.True(run.Tap("BountyCollectContainer"));
                    Assert.True(run.RunUntil(() => GameRun.Showing<ScreenChestUnlock>(), 10f));
                    Assert.True(account.data.dailyCrownsData.collected && PlayerManager.playerData.dailyCrownsData.collected);
                    Assert.True(account.data.softCurrency > gold);

                    // Past the window's end the next one starts: a won match counts its crowns again.
                    run.api.options.timeOffsetSeconds += ArenaStars.SECONDS_IN_A_DAY;
                    Restart(run);
                    WinAMatch(run);
                    Assert.False(account.data.dailyCrownsData.collected);
                    Assert.InRange(account.data.dailyCrownsData.currentCrowns, 1, 9);
                    Assert.Equal(account.data.dailyCrownsData.currentCrowns, PlayerManager.playerData.dailyCrownsData.currentCrowns);
                    Assert.True(run.WaitForApiIdle());
                }
            }
            finally { stop(); }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        /// <summary>
        /// Plays from the play button, summoning whenever it can, until a match is won with crowns;
        /// the crowns before that match, which the main screen last noted.
        /// </summary>
        static int WinAMatch(GameRun run)
        {
            var data = PlayerManager.playerData;
            run.match.options.botSummonSeconds = 60f;
            for (int tries = 0; tries < 3; tries++)
            {
                int wins = data.wins, played = wins + data.losses + data.draws, crowns = data.dailyCrownsData.currentCrowns;
                Assert.True(run.Tap("PlayButton"));
                Assert.True(run.RunUntil(() => ArenaStars.InBattle && Game.instance.gameState == eGameState.Match, 40f));
                Assert.True(run.RunUntil(() =>
                {
                    UICamera.Tap("TeamFighterSprite");
                    UICamera.Tap("AbilitySprite");
                    return GameRun.Showing<PopupMatchResults>() && data.wins + data.losses + data.draws > played;
                }, 300f));
                if (data.wins > wins && data.dailyCrownsData.currentCrowns > crowns) return crowns;
                Assert.True(run.Tap("continueButton"));
                NavigationTests.Settle(run);
            }
            Assert.Fail("no match won with crowns");
            return 0;
        }

        /// <summary>The app closed and started again on the same data folder, up to its main screen.</summary>
        internal static void Restart(GameRun run)
        {
            Assert.True(run.WaitForApiIdle());
            var before = ScreenMain.instance;
            run.Start();
            Assert.True(run.RunUntil(() => ScreenMain.instance != before && ScreenMain.instance.gameObject.activeInHierarchy, 30f));
            NavigationTests.Settle(run);
        }
    }
}
