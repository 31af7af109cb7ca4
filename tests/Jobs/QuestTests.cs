using System.Linq;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Job 5: the quest on the home screen. Its progress shows as the server keeps it, and a quest
    /// whose tiers are all reached gives its prize when tapped. The server's quest is moved on
    /// through its state, and the app restarted to read it, as battles are another job.
    /// </summary>
    public class QuestTests
    {
        [Fact]
        public void QuestShowsItsProgressAndACompletedQuestsRewardIsCollected()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer();
                Assert.True(run.RunUntil(() => Label("QuestTitleLabel") == "Win battles" && Active("InProgressContainer"), 5f));
                Assert.Equal("0/1", Label("InProgressFillLabel"));
                Assert.Equal("1", Label("InProgressLevelLabel"));
                Assert.Matches("^Ends in 2[34]:[0-5][0-9]:[0-5][0-9]$", Label("InProgressTimeLabel"));

                // One win on the server: the first tier reached, the second begun.
                var account = run.api.state.FindById(PlayerManager.playerData.id);
                var quest = account.data.quests.Single();
                quest.level = 1;
                quest.progress = 1;
                Restart(run);
                Assert.True(run.RunUntil(() => Label("InProgressFillLabel") == "1/3" && Active("InProgressContainer"), 30f));
                Assert.Equal("2", Label("InProgressLevelLabel"));
                Assert.False(Active("QuestPrizeContainer"));

                // Every tier reached: the prize (a chest) waits to be collected.
                quest.level = quest.rewards.Length;
                quest.progress = 0;
                Restart(run);
                Assert.True(run.RunUntil(() => Label("QuestTitleLabel") == "Win battles" && Active("QuestPrizeContainer") && !Active("InProgressContainer"), 30f));
                long soft = account.data.softCurrency;
                Assert.True(run.Tap("QuestPrizeBackingDark"));
                Assert.True(run.RunUntil(() => GameRun.Showing<ScreenChestUnlock>(), 10f));
                Assert.True(quest.collected);
                Assert.DoesNotContain(account.data.quests, q => q.id == quest.id);
                Assert.True(account.data.softCurrency > soft);
                Assert.Equal(account.data.softCurrency, PlayerManager.SoftCurrency);
                Assert.Empty(PlayerManager.FilterAndGetQuests());

                // The next quest runs out before its first tier: the next login brings a new one.
                var unreached = account.data.quests.Single();
                run.api.options.timeOffsetSeconds += GameServer.GameState.QUEST_SECONDS + 60;
                Restart(run);
                Assert.True(run.RunUntil(() => Label("QuestTitleLabel") == "Win battles" && Active("InProgressContainer"), 30f));
                Assert.NotEqual(unreached.id, account.data.quests.Single().id);
                Assert.Matches("^Ends in 2[34]:", Label("InProgressTimeLabel"));

                // A quest that runs out after its first tier gives that tier's prize, the gold.
                var firstTier = account.data.quests.Single();
                firstTier.level = 1;
                run.api.options.timeOffsetSeconds += GameServer.GameState.QUEST_SECONDS + 60;
                Restart(run);
                Assert.True(run.RunUntil(() => Active("QuestPrizeContainer") && !Active("InProgressContainer"), 30f));
                Assert.Equal("Icon_Reward_Coins", GameObject.Find("QuestPrizeChest").GetComponent<UISprite>().spriteName);
                soft = account.data.softCurrency;
                Assert.True(run.Tap("QuestPrizeBackingDark"));
                Assert.True(run.RunUntil(() => firstTier.collected && PlayerManager.SoftCurrency == soft + 50, 10f));
                Assert.True(run.WaitForApiIdle());
            }
        }

        /// <summary>The app closed and started again on the same data folder, once the game's requests are answered.</summary>
        static void Restart(GameRun run)
        {
            Assert.True(run.WaitForApiIdle());
            run.Start();
        }

        static bool Active(string name)
        {
            var go = GameObject.Find(name);
            return go != null && go.activeInHierarchy;
        }

        static string Label(string name)
        {
            var go = GameObject.Find(name);
            return go != null ? go.GetComponent<UILabel>().text : null;
        }
    }
}
