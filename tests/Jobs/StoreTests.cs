using System;
using System.Collections.Generic;
using System.Linq;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Job 7: the store page, from the main screen's store button.</summary>
    public class StoreTests
    {
        [Fact]
        public void NoAdIsFilledGemsBuyGoldAndAChestWhoseCardsArriveAndTheDaysItemsShow()
        {
            var exceptions = new List<string>();
            Action<LogType, string> logged = (type, message) => { if (type == LogType.Exception) exceptions.Add(message); };
            Debug.LogMessage += logged;
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer();
                    // The store is shut in the training arena: this player has left it. The app starts again.
                    var account = run.api.state.FindById(PlayerManager.PlayerId);
                    account.data.tier = account.data.highestTier = 1;
                    run.Start();
                    Assert.True(run.RunUntil(() => ScreenMain.instance != null && ScreenMain.instance.gameObject.activeInHierarchy));
                    long hard = PlayerManager.HardCurrency, soft = PlayerManager.SoftCurrency;

                    Assert.True(run.Tap("storeButton"));
                    var store = InnerScreenStore.instance;
                    Assert.Equal(eMainSelectionType.Store, ScreenMain.instance.selected);

                    // The reward ad: the watch button shows, but no ad is filled, so nothing is paid.
                    var ad = store.cmpRewardAd;
                    Assert.True(run.RunUntil(() => ad.WatchButton_Transform.gameObject.activeInHierarchy, 10f));
                    UICamera.Tap(ad.WatchButton_Transform.gameObject);
                    run.Run(1f);
                    Assert.Equal(GameServer.GameState.ADS_A_DAY, account.adRewardsLeft);
                    Assert.Equal(hard, PlayerManager.HardCurrency);

                    // Gold for gems.
                    UICamera.Tap(CurrencyTile(store, "store_gold_small"));
                    Assert.True(run.RunUntil(() => PlayerManager.SoftCurrency == soft + 1000, 5f));
                    Assert.Equal(hard - 60, PlayerManager.HardCurrency);

                    // Too few gems for the large pack: the confirm popup offers the gem packs.
                    UICamera.Tap(CurrencyTile(store, "store_gold_large"));
                    Assert.True(GameRun.Showing<PopupConfirmChoice>());
                    Assert.True(run.Tap("yesButton"));
                    Assert.True(run.RunUntil(() => !GameRun.Showing<PopupConfirmChoice>(), 5f));
                    Assert.Equal(hard - 60, account.data.hardCurrency);

                    // A chest for gems: its info popup, buy, and it opens.
                    var chest = Array.Find(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "cmpIAPChest" && t.gameObject.activeInHierarchy);
                    UICamera.Tap(chest.Find("BG").gameObject);
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupChestInfo>(), 5f));
                    run.Run(1f);
                    Assert.True(run.Tap("BuyButton"));
                    Assert.True(run.RunUntil(() => GameRun.Showing<ScreenChestUnlock>(), 5f));
                    Assert.Equal(hard - 60 - 300, account.data.hardCurrency);
                    // It reveals what it holds, and the cards count at once, as the server has them.
                    Assert.True(run.RunUntil(() => { UICamera.Tap("OffscreenAutomatedTestButton"); return !GameRun.Showing<ScreenChestUnlock>(); }, 30f));
                    Assert.All(account.data.cards, c => Assert.Equal(c.progress, PlayerManager.cards.GetInst(c.cardDefId).progress));
                    Assert.Contains(account.data.cards, c => c.progress > 0);

                    // The day's items, until midnight (UTC).
                    var daily = store.cmpDailyGroup;
                    Assert.Equal(account.data.dailyStoreData.items.Length, daily.Grid_Transform.GetComponentsInChildren<Transform>().Count(t => t.name == "CmpIAPDailyItem"));
                    Assert.Equal((run.api.state.Now / ArenaStars.SECONDS_IN_A_DAY + 1) * ArenaStars.SECONDS_IN_A_DAY, account.data.dailyStoreData.expiresAtUnixTimestamp);
                    Assert.Matches(@"^[\d:]+\d:\d\d$", daily.topper.timeVal_UILabel.text);
                    Assert.Empty(exceptions);
                }
            }
            finally
            {
                Debug.LogMessage -= logged;
            }
        }

        /// <summary>
        /// On the editor, whose platform reports each video watched, a watched ad pays the amount its
        /// step shows on the ladder; after the cooldown the next step pays its own, and the next day
        /// the ladder starts over.
        /// </summary>
        [Fact]
        public void OnTheEditorAWatchedAdPaysItsStepAndTheLadderStartsOverTheNextDay()
        {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Editor");
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer();
                    var account = run.api.state.FindById(PlayerManager.PlayerId);
                    account.data.tier = account.data.highestTier = 1;
                    for (int step = 0; step < 2; step++)
                    {
                        DailyCrownsTests.Restart(run);
                        Assert.True(run.Tap("storeButton"));
                        var ad = InnerScreenStore.instance.cmpRewardAd;
                        Assert.True(run.RunUntil(() => ad.WatchButton_Transform.gameObject.activeInHierarchy, 10f));
                        Assert.Equal(step, CmpIAPRewardAd.currentAdData.rewardIndex);
                        int shown = int.Parse(ad.cmps.Single(c => c.Highlight_Transform.gameObject.activeSelf).AmountLabel_UILabel.text);
                        long soft = PlayerManager.SoftCurrency;
                        UICamera.Tap(ad.WatchButton_Transform.gameObject);
                        Assert.True(run.RunUntil(() => account.adRewardIndex == step + 1 && PlayerManager.SoftCurrency != soft, 10f));
                        Assert.Equal(soft + shown, PlayerManager.SoftCurrency);
                        Assert.Equal(account.data.softCurrency, PlayerManager.SoftCurrency);
                        run.api.options.timeOffsetSeconds += 301;
                    }

                    // The next day: every ad of the day again, from the first step.
                    run.api.options.timeOffsetSeconds += ArenaStars.SECONDS_IN_A_DAY;
                    DailyCrownsTests.Restart(run);
                    Assert.True(run.Tap("storeButton"));
                    Assert.True(run.RunUntil(() => InnerScreenStore.instance.cmpRewardAd.WatchButton_Transform.gameObject.activeInHierarchy, 10f));
                    Assert.Equal(0, CmpIAPRewardAd.currentAdData.rewardIndex);
                    Assert.Equal(GameServer.GameState.ADS_A_DAY, CmpIAPRewardAd.currentAdData.rewardsLeft);
                    Assert.True(run.WaitForApiIdle());
                }
            }
            finally { Environment.SetEnvironmentVariable("UNITY_PLATFORM", null); }
        }

        /// <summary>The buy button of the currency pack under that name token.</summary>
        static GameObject CurrencyTile(InnerScreenStore store, string nameToken)
        {
            return store.cmpCurrencyGroup.currencyComponents.Find(c => c.Title_UILabel.text == TinyLoc.GetText(nameToken)).BG_Transform.gameObject;
        }
    }
}
