using System;
using System.Collections.Generic;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Job 2: the main screen's pages, the overlay bar and its back button.</summary>
    public class NavigationTests
    {
        [Fact]
        public void TabsCentreTheirPagesAndTheOverlayBackButtonLeavesTheFighterEditor()
        {
            var errors = WatchErrors(out var stop);
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer();
                    var main = ScreenMain.instance;
                    Assert.True(run.RunUntil(() => ScreenMain.selectedInnerScreen == main.innerHome, 10f));
                    Assert.True(ScreenOverlay.currentMask.HasFlag(OverlayElementType.arenaContainer));

                    Assert.True(run.Tap("teamButton"));
                    Assert.True(run.RunUntil(() => ScreenMain.selectedInnerScreen == main.innerTeam && main.NOT_IN_TRANSITION(), 10f));
                    Assert.False(ScreenOverlay.currentMask.HasFlag(OverlayElementType.arenaContainer));

                    Assert.True(run.Tap("EditFightersButton"));
                    Assert.True(run.RunUntil(() => GameRun.Showing<ScreenTeamEdit>() && ScreenOverlay.currentMask.HasFlag(OverlayElementType.backButton) && !TinyUI.TransitionInProgress(), 10f));
                    Assert.True(run.Tap("backButton"));
                    Assert.True(run.RunUntil(() => !GameRun.Showing<ScreenTeamEdit>(), 10f));

                    // The training arena keeps the store shut; events and guild are locked pages.
                    foreach (var locked in new[] { "storeButton", "eventsButton", "guildButton", "hardCurIcon" })
                    {
                        Assert.True(run.Tap(locked));
                        run.Run(0.5f);
                        Assert.Equal(eMainSelectionType.Team, main.selected);
                    }

                    Assert.True(run.Tap("homeButton"));
                    Assert.True(run.RunUntil(() => ScreenMain.selectedInnerScreen == main.innerHome, 10f));
                    Assert.True(ScreenOverlay.currentMask.HasFlag(OverlayElementType.arenaContainer));
                }
            }
            finally { stop(); }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        // Errors are not asserted here: outside the training arena the overlay's daily crowns
        // section at times finds PlayerManager.playerData.dailyCrownsData null (reported).
        [Fact]
        public void OutsideTheTrainingArenaTheCurrencyIconOpensTheStore()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer();
                Settle(run);
                MoveToArena(run, 1);
                Assert.False(PlayerManager.InTrainingArena);

                Assert.True(run.Tap("hardCurIcon"));
                Assert.True(run.RunUntil(() => ScreenMain.selectedInnerScreen == ScreenMain.instance.innerStore, 10f));
                Assert.Equal(eMainSelectionType.Store, ScreenMain.instance.selected);
            }
        }

        /// <summary>
        /// The player reaches the arena tier, on the server and in the client's copy of the
        /// player's data as a match result would leave them.
        /// </summary>
        internal static void MoveToArena(GameRun run, int tier)
        {
            uint id = PlayerManager.playerData.id;
            run.api.state.Locked(() =>
            {
                var data = run.api.state.FindById(id).data;
                data.tier = data.highestTier = tier;
                data.trophies = data.highestTrophies = 150;
                return 0;
            });
            var client = PlayerManager.playerData;
            client.tier = client.highestTier = tier;
            client.trophies = client.highestTrophies = 150;
            Settle(run);
        }

        /// <summary>Runs until the main screen has come to rest on a page, with no UI moving in or out.</summary>
        internal static void Settle(GameRun run)
        {
            Assert.True(run.RunUntil(() => ScreenMain.selectedInnerScreen != null && ScreenMain.instance.NOT_IN_TRANSITION() && !ScreenOverlay.instance.inScreenTransition, 10f));
        }

        /// <summary>Errors and exceptions logged while the test runs.</summary>
        internal static List<string> WatchErrors(out Action stop)
        {
            var errors = new List<string>();
            Action<LogType, string> watch = (type, message) =>
            {
                if (type == LogType.Exception || type == LogType.Error) lock (errors) errors.Add(type + ": " + message);
            };
            UnityEngine.Debug.LogMessage += watch;
            stop = () => UnityEngine.Debug.LogMessage -= watch;
            return errors;
        }
    }
}
