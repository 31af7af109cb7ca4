using System;
using System.Collections.Generic;
using System.Linq;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Job 6: matchmaking and the battle, from the play button back to the main screen.</summary>
    public class BattleJobTests
    {
        [Fact]
        public void PlaySummonAFighterAndComeBackWithTheResult()
        {
            var errors = new List<string>();
            Action<LogType, string> log = (type, message) => { if (type == LogType.Exception) errors.Add(message); };
            Debug.LogMessage += log;
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer("Tester");
                    Assert.True(run.Tap("PlayButton"));
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupVersus>(), 5));

                    // Ping, queue, a bot after the wait, the join: the battle screen with both princesses.
                    Assert.True(run.RunUntil(() => ArenaStars.InBattle && GameRun.Showing<ScreenGame>(), 20));
                    Assert.IsType<JoinMultiServerState>(ArenaStars.instance.serverConnection.state);
                    Assert.True(run.RunUntil(() => Game.instance.gameState == eGameState.Match && Game.currentPrincessAvatar != null && Game.opponentPrincessAvatar != null, 20));
                    Assert.Equal("Tester", ScreenOverlay.instance.LeftPrincessLabel_UILabel.text);

                    // Once the mana is there, a tap on a fighter card summons it: the server's unit comes back.
                    var me = Game.instance.myPlayerData;
                    Assert.True(run.RunUntil(() => me.cardButtons.All(c => c.canUse) && me.Mana >= 5f, 20));
                    float manaBefore = me.Mana;
                    Assert.True(run.Tap("TeamFighterSprite"));
                    Assert.True(run.RunUntil(() => Game.instance.GetUnits().Any(u => u.TeamId == Game.instance.OurTeamId && u.UnitType == UnitType.TeamFighter), 10));
                    Assert.True(me.mana < manaBefore);

                    // The rest of the match at a faster clock, to its end and the results.
                    run.match.options.speed = 150f;
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupMatchResults>(), 60));
                    Assert.NotNull(Game.instance.results);
                    var account = run.api.state.Locked(() => run.api.state.FindById(PlayerManager.playerData.id));
                    Assert.True(run.RunUntil(() => PlayerManager.playerData.wins + PlayerManager.playerData.losses + PlayerManager.playerData.draws == 1, 10));
                    Assert.Equal(run.api.state.Locked(() => account.data.trophies), PlayerManager.Trophies);

                    Assert.True(run.Tap("continueButton"));
                    Assert.True(run.RunUntil(() => ArenaStars.State == ApplicationState.MainScreen && ScreenMain.instance.gameObject.activeInHierarchy && UICamera.IsTappable("PlayButton"), 10));
                }
            }
            finally
            {
                Debug.LogMessage -= log;
            }
            Assert.Empty(errors);
        }
    }
}
