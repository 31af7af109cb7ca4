using System.Linq;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Jobs
{
    /// <summary>Job 3: chests on the home screen.</summary>
    public class ChestTests
    {
        readonly ITestOutputHelper output;
        public ChestTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void StartingChestUnlocksSpeedsUpWithGemsAndOpensToItsRewards()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer();
                var slot = InnerScreenHome.instance.chestSlots[0];
                Assert.Equal(ChestState.Locked, slot.chest.CurrentState);
                long chestId = slot.chest.id;

                UICamera.Tap(slot.chestBorder_Transform.gameObject);
                Assert.True(run.RunUntil(() => slot.chest != null && slot.chest.CurrentState == ChestState.Unlocking, 10f), "unlock");
                var account = run.api.state.FindById(PlayerManager.playerData.id);
                Assert.True(account.data.chests.Single().openedAfterUnixTime > run.api.state.Now);
                output.WriteLine("time " + slot.UnlockingTimeVal_UILabel.text + " cost " + slot.UnlockingCurrencyLabel_UILabel.text);

                UICamera.Tap(slot.chestBorder_Transform.gameObject);
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupChestInfo>() && PopupChestInfo.instance.BuyButton_TinyButton.clickCallback != null, 10f), "info");
                int cost = slot.chest.SpeedUpUnlockingGemCost;
                output.WriteLine("cost " + cost + " label " + PopupChestInfo.instance.CostLabel_UILabel.text);
                Assert.True(run.Tap("BuyButton"));
                Assert.True(run.RunUntil(() => GameRun.Showing<ScreenChestUnlock>(), 10f), "unlock screen");
                System.IO.File.WriteAllText("/tmp/jc-screen.txt", UICamera.DescribeScreen());
                Assert.Empty(PlayerManager.playerData.chests);
                Assert.Equal(500 - cost, PlayerManager.HardCurrency);
                var screen = Object.FindObjectOfType<ScreenChestUnlock>();
                Assert.True(run.RunUntil(() => { UICamera.Tap("OffscreenAutomatedTestButton"); return screen.finishedTransition; }, 30f), "reveal");
                UICamera.Tap("OffscreenAutomatedTestButton");
                Assert.True(run.RunUntil(() => !GameRun.Showing<ScreenChestUnlock>(), 10f), "closed");
                Assert.True(ScreenMain.instance.gameObject.activeInHierarchy);
            }
        }
    }
}
