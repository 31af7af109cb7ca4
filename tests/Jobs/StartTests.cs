using System.Collections.Generic;
using System.Linq;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Job 1: the start, from the loading screen to the main screen.</summary>
    public class StartTests
    {
        /// <summary>
        /// A new player wins the scripted battle (two hits of the ability bring the dummies down),
        /// opens its chest without being granted it, names the account (the name as typed, accent and
        /// all) and reaches the main screen; on the next start the main screen comes straight away.
        /// </summary>
        [Fact]
        public void ANewPlayerWinsTheScriptedBattleOpensItsChestAndNamesTheAccount()
        {
            using (var run = new GameRun())
            {
                TutorialManager tutorial = null;
                var dummiesHealth = new List<float>();
                bool fanfare = false, chestShownNotGranted = false;
                run.StartNewPlayer("Zoé", target =>
                {
                    tutorial = TutorialManager.Instance ?? tutorial;
                    if (target == "TapButton" && GameRun.Showing<ScreenGame>())
                        dummiesHealth.Add(Object.FindObjectsOfType<TutorialUnit>().Sum(d => d.health));
                    if (target == null && TinyAudio.musicSources != null)
                        fanfare |= TinyAudio.musicSources.Any(s => s.isPlaying && s.clip.name == "VictoryFanFare");
                    if (target == "OffscreenAutomatedTestButton" && GameRun.Showing<ScreenChestUnlock>())
                        chestShownNotGranted |= PlayerManager.SoftCurrency == 0 && PlayerManager.PlayerId == 0;
                });

                Assert.Equal(new[] { 300f, 150f }, dummiesHealth);
                Assert.True(fanfare);
                Assert.True(chestShownNotGranted);
                Assert.Equal(new[] { "scripted battle started", "battle started", "ability used", "ability used", "battle won", "chest opened", "account created and slideout hidden", "account created" },
                    tutorial.steps.Select(s => s.Substring(s.IndexOf(' ') + 1)));
                Assert.Null(TutorialManager.Instance);
                run.Run(1f);
                Assert.False(GameRun.Showing<PopupDialogue>()); // no request went out without the account
                Assert.Equal("Zoé", PlayerManager.Name);
                Assert.Equal("Zoé", run.api.state.FindById(PlayerManager.PlayerId).data.name);

                var before = ScreenMain.instance;
                run.Start();
                bool tutorialAgain = false;
                Assert.True(run.RunUntil(() => (tutorialAgain |= TutorialManager.InScriptedBattle) || ScreenMain.instance != before && ScreenMain.instance.gameObject.activeInHierarchy, 30f));
                Assert.False(tutorialAgain);
                Assert.Equal("Zoé", PlayerManager.Name);
            }
        }
    }
}
