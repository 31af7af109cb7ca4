using System;
using System.Collections.Generic;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Job 7: the store page, from the main screen's store button.</summary>
    public class StoreTests
    {
        [Fact]
        public void TheBundleEndsUnpaidNoAdIsFilledAndGemsBuyGoldAndAChest()
        {
            var exceptions = new List<string>();
            Action<LogType, string> logged = (type, message) => { if (type == LogType.Exception) exceptions.Add(message); };
            Debug.LogMessage += logged;
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer();
                    // The store is shut in the training arena: this player has left it, and the
                    // server holds the new arena's bundle for a day. The app starts again.
                    var account = run.api.state.FindById(PlayerManager.PlayerId);
                    account.data.tier = account.data.highestTier = 1;
                    account.data.offerData = new[] { new GameServer.OfferData { offerId = 1, purchasesLeft = 1, visibleUntilUnixTimestamp = run.api.state.Now + 86400, newTierBundle = true } };
                    run.Start();
                    Assert.True(run.RunUntil(() => ScreenMain.instance != null && ScreenMain.instance.gameObject.activeInHierarchy));
                    long hard = PlayerManager.HardCurrency, soft = PlayerManager.SoftCurrency;

                    // The bundle pops up; it costs real money: billing answers unpaid, the store's
                    // error shows once the bundle is closed, nothing is granted.
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupNewTierBundle>(), 10f));
                    run.Run(1f);
                    var bundle = PopupNewTierBundle.instance;
                    UICamera.Tap(Array.Find(bundle.BundleGrid_Transform.GetComponentsInChildren<Transform>(), t => t.name == "PurchaseButton").gameObject);
                    run.Run(1f);
                    Assert.Empty(account.data.packageData);
                    Assert.Equal(hard, PlayerManager.HardCurrency);
                    Assert.Equal(soft, PlayerManager.SoftCurrency);
                    UICamera.Tap(bundle.ExitButtonBacking_TinyButton.gameObject);
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupDialogue>(), 5f));
                    Assert.True(run.Tap("yesButton"));
                    Assert.True(run.RunUntil(() => !GameRun.Showing<PopupDialogue>(), 5f));

                    Assert.True(run.Tap("storeButton"));
                    var store = InnerScreenStore.instance;
                    Assert.Equal(eMainSelectionType.Store, ScreenMain.instance.selected);

                    // The reward ad: the watch button shows, but no ad is filled, so nothing is paid.
                    var ad = store.cmpRewardAd;
                    Assert.True(run.RunUntil(() => ad.WatchButton_Transform.gameObject.activeInHierarchy, 10f));
                    UICamera.Tap(ad.WatchButton_Transform.gameObject);
                    run.Run(1f);
                    Assert.Equal(3, account.adRewardsLeft);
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
                    Assert.Empty(exceptions);
                }
            }
            finally
            {
                Debug.LogMessage -= logged;
            }
        }

        /// <summary>The buy button of the currency pack under that name token.</summary>
        static GameObject CurrencyTile(InnerScreenStore store, string nameToken)
        {
            return store.cmpCurrencyGroup.currencyComponents.Find(c => c.Title_UILabel.text == TinyLoc.GetText(nameToken)).BG_Transform.gameObject;
        }
    }
}
