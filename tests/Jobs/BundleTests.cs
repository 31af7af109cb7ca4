using System;
using System.Linq;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Job 7: the new-tier bundle. The win that moves a player up to an arena not reached before
    /// brings the server's new-tier offer: after the arena ladder's unlock display the bundle pops
    /// up once, the store's featured section lists it, and its purchase ends unpaid.
    /// </summary>
    public class BundleTests
    {
        [Fact]
        public void TheWinIntoANewArenaBringsTheBundleOnceAfterTheLadderAndItEndsUnpaid()
        {
            var errors = NavigationTests.WatchErrors(out var stop);
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer();
                    var account = run.api.state.FindById(PlayerManager.PlayerId);
                    // One training battle won already (its chest opened): the next win moves up.
                    run.api.state.Locked(() => { account.data.trainingBattlesWon = 1; return account.data.trophies = 30; });
                    DailyCrownsTests.Restart(run);

                    Assert.True(run.PlayAMatchByTaps());
                    Assert.True(run.RunUntil(() => PlayerManager.ArenaTier == 1, 10f));
                    var offer = account.data.offerData.Single();
                    Assert.False(offer.newTierBundle);
                    Assert.InRange(offer.visibleUntilUnixTimestamp - run.api.state.Now, 1440 * 60 - 30, 1440 * 60);

                    // Back on the main screen the ladder's unlock display comes first, from the trophies.
                    Assert.True(run.Tap("continueButton"));
                    NavigationTests.Settle(run);
                    Assert.False(GameRun.Showing<PopupNewTierBundle>());
                    Assert.True(run.Tap("trophyCurIcon"));
                    Assert.True(run.RunUntil(() => !PlayerManager.persistentDeviceData.showUnlockedTier, 20f));
                    Assert.True(run.RunUntil(() => { UICamera.Tap("backButton"); return !GameRun.Showing<PopupArenaLadder>(); }, 20f));
                    Assert.True(run.RunUntil(() =>
                    {
                        UICamera.Tap("OffscreenAutomatedTestButton");
                        return GameRun.Showing<PopupNewTierBundle>();
                    }, 20f));
                    run.Run(1f);
                    var bundle = PopupNewTierBundle.instance;
                    Assert.Equal("Ember", bundle.NameLabel_UILabel.text);
                    Assert.StartsWith("Ends in 23:59:", bundle.TimeLabel_UILabel.text);
                    var parts = bundle.BundleGrid_Transform.GetComponentsInChildren<Transform>();
                    Assert.Equal("+2,000", Array.Find(parts, t => t.name == "CoinLabel").GetComponent<UILabel>().text);

                    // It costs real money: billing answers unpaid, the store's error shows once the
                    // bundle is closed, nothing is granted.
                    long hard = PlayerManager.HardCurrency, soft = PlayerManager.SoftCurrency;
                    UICamera.Tap(Array.Find(parts, t => t.name == "PurchaseButton").gameObject);
                    run.Run(1f);
                    UICamera.Tap(bundle.ExitButtonBacking_TinyButton.gameObject);
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupDialogue>(), 5f));
                    Assert.True(run.Tap("yesButton"));
                    Assert.True(run.RunUntil(() => !GameRun.Showing<PopupDialogue>(), 5f));
                    Assert.Empty(account.data.packageData);
                    Assert.Equal(1, account.data.offerData.Single().purchasesLeft);
                    Assert.Equal(hard, PlayerManager.HardCurrency);
                    Assert.Equal(soft, PlayerManager.SoftCurrency);
                    Assert.DoesNotContain(account.data.cards, c => c.cardDefId == 2);

                    Assert.True(run.Tap("storeButton"));
                    Assert.Single(InnerScreenStore.instance.heroPackages);
                    Assert.True(InnerScreenStore.instance.FeaturedSection_Transform.gameObject.activeSelf);

                    // The popup came once: a restart does not bring it again.
                    DailyCrownsTests.Restart(run);
                    run.Run(3f);
                    Assert.False(GameRun.Showing<PopupNewTierBundle>());
                }
            }
            finally { stop(); }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }
    }
}
