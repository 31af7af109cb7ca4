using System;
using PRIDALIN.ArenaStars;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Job 2: the server's notices, as the server stand-in's settings bring them.</summary>
    public class NoticesTests
    {
        static string DialogueText(GameRun run, string title)
        {
            Assert.True(run.RunUntil(() => GameRun.Showing<PopupDialogue>() && ((PopupDialogue)TinyUI.uiStack.LastElement()).titleLabel_UILabel.text == title, 60f), "no dialogue " + title);
            return ((PopupDialogue)TinyUI.uiStack.LastElement()).messageLabel_UILabel.text;
        }

        [Fact]
        public void MaintenanceBannerWarnsThenTheDialogueComesAndABannedPlayerIsStopped()
        {
            using (var run = new GameRun())
            {
                int serverStart = run.api.state.Now;
                run.StartNewPlayer("Noticed");
                NavigationTests.Settle(run);
                var options = run.api.options;
                var overlay = ScreenOverlay.instance;
                options.maintenanceStartSeconds = run.api.state.Now - serverStart + 90;
                Func<bool> bannerDown = () => overlay.MaintenanceModeContainer_Transform.gameObject.activeInHierarchy;

                // The leaderboard's request brings the start time: the banner comes down with the time left.
                PopupTests.Open<PopupLeaderboards>(run, "LeaderboardButton");
                PopupTests.Close<PopupLeaderboards>(run, "closeButton");
                Assert.True(run.RunUntil(bannerDown, 10f));
                Assert.Matches(@"^Maintenance starts in 1:\d\d\.$", overlay.MaintenanceModeLabel_UILabel.text);
                Assert.True(run.Tap("MaintenanceModeBg"));
                Assert.True(run.RunUntil(() => !bannerDown(), 5f));
                // The same start time in the next answer (the chest's unlock) leaves it up.
                var slot = InnerScreenHome.instance.chestSlots[0];
                UICamera.Tap(slot.chestBorder_Transform.gameObject);
                Assert.True(run.RunUntil(() => slot.chest.CurrentState == ChestState.Unlocking, 10f));
                Assert.False(run.RunUntil(bannerDown, 2f));

                // At a minute left it comes down again.
                Assert.True(run.RunUntil(bannerDown, 40f));
                Assert.Matches(@"^Maintenance starts in (1:00|0:[56]\d)\.$", overlay.MaintenanceModeLabel_UILabel.text);

                // Once it has started, the next request (here the first of a restart) brings the maintenance dialogue.
                options.timeOffsetSeconds += 120;
                run.Start();
                Assert.Equal("The servers are under maintenance. Please come back later.", DialogueText(run, "Maintenance"));

                // A banned player's next start ends on the ban dialogue with the account's id.
                options.maintenanceStartSeconds = -1;
                options.bannedName = "Noticed";
                run.Start();
                string message = DialogueText(run, "Account suspended");
                Assert.Equal("This account has been suspended. Write to support@example.com with your player id " + run.api.state.FindByGuid(TinyPlatform.saveData.guid).data.id + ".", message);
            }
        }
    }
}
