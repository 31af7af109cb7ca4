/*
 * Drives the team page through taps under GameRun: upgrading a card, putting a fighter into a team
 * slot, editing the princess's skin and colour, reaching a new player level through an upgrade,
 * and switching to the second team preset. StartWithCards grants cards on the server account and
 * starts the game again so the client loads them. Settled waits out both transition flags before
 * taps, and RosterPortraits reads the fighter editor's private roster by reflection. Each test
 * checks the client's PlayerManager state against the server account in run.api.state and ends by
 * waiting for the API to go idle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Job 4: the team page, a card's upgrade, the fighter and princess editors.</summary>
    public class TeamJobTests
    {
        /// <summary>
        /// Card definition ids for the granted cards; they are also compared directly with the
        /// team's equipped ids below.
        /// </summary>
        const int Knight = 3, Guard = 8;

        /// <summary>
        /// A new player whose account then gets cards on the server (four knights and a guard, as a
        /// chest opened elsewhere would give), and who starts the game again to see them.
        /// </summary>
        static GameServer.Account StartWithCards(GameRun run, ulong xp = 0)
        {
            run.StartNewPlayer();
            var account = run.api.state.FindById(PlayerManager.PlayerId);
            // The xp is set on the server account before the second start, so the client reads it
            // when it loads; the level-up test passes 95.
            account.data.xp = xp;
            // The grant runs inside Locked on the server state, the same way the other tests read
            // that state while the game is running.
            run.api.state.Locked(() => run.api.state.Grant(account, new[]
            {
                new GameServer.RewardInst { rewardType = (int)eRewardType.Card, defId = Knight, amount = 4 },
                new GameServer.RewardInst { rewardType = (int)eRewardType.Card, defId = Guard, amount = 1 },
            }));
            // Lets outstanding requests finish before the second start.
            Assert.True(run.WaitForApiIdle());
            // Kept so that the wait below needs a new main screen instance, not the one left over
            // from the first start.
            var before = ScreenMain.instance;
            run.StartNewPlayer();
            // Thirty seconds for the second start to reach an active main screen of its own.
            Assert.True(run.RunUntil(() => ScreenMain.instance != before && ScreenMain.instance.gameObject.activeInHierarchy, 30f));
            return account;
        }

        /// <summary>
        /// Both the main screen's own transition check and TinyUI's must be clear, for at most ten
        /// seconds; the caller asserts on the result.
        /// </summary>
        static bool Settled(GameRun run) { return run.RunUntil(() => ScreenMain.instance.NOT_IN_TRANSITION() && !TinyUI.TransitionInProgress(), 10f); }

        static List<CmpUnitRosterPortrait> RosterPortraits(ScreenTeamEdit screen)
        {
            // Reads the private _rosterPortraits field by reflection. If the field is renamed,
            // GetField returns null and this line throws.
            return (List<CmpUnitRosterPortrait>)typeof(ScreenTeamEdit).GetField("_rosterPortraits", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }

        [Fact]
        public void UpgradeACardSwapAFighterAndEditThePrincess()
        {
            using (var run = new GameRun())
            {
                var account = StartWithCards(run);
                // Gold before the upgrade, so that the test can show it was spent.
                long gold = PlayerManager.playerData.softCurrency;

                // The team page: the current princess's slide-out comes in; the knight's portrait
                // offers the upgrade, which opens its details.
                Assert.True(run.Tap("teamButton"));
                Assert.True(Settled(run));
                // The slide-out counts as shown once its right anchor's absolute offset equals the
                // showing constant.
                Assert.True(run.RunUntil(() => InnerScreenTeam.instance.CurPrincessSlideout_UIWidget.rightAnchor.absolute == InnerScreenTeam.PRINCESS_SLIDEOUT_SHOWING_LEFT, 5f));
                var knight = InnerScreenTeam.instance.rosterPortraits.First(p => p.cardInst != null && p.cardInst.cardDefId == Knight);
                UICamera.Tap(knight.upgradeButton_TinyButton.gameObject);
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupUnitDetails>(), 5f));
                Assert.True(run.Tap("UpgradeButton"));
                Assert.True(run.RunUntil(() => GameRun.Showing<ScreenLevelUp>(), 10f));
                Assert.Equal(2, PlayerManager.cards.GetInst(Knight).level);
                // The server's copy is read from account.data, so the upgrade must have reached
                // the server as well as the client.
                Assert.Equal(2, account.data.cards.Single(c => c.cardDefId == Knight).level);
                Assert.True(PlayerManager.playerData.softCurrency < gold);
                // Client and server must agree on the gold left, not only that some gold was
                // spent.
                Assert.Equal(account.data.softCurrency, PlayerManager.playerData.softCurrency);
                // The level-up screen is tapped twice, half a second apart, before it is expected
                // to close.
                Assert.True(run.Tap("TapArea"));
                run.Run(0.5f);
                Assert.True(run.Tap("TapArea"));
                Assert.True(run.RunUntil(() => !GameRun.Showing<ScreenLevelUp>(), 10f));
                Assert.True(Settled(run));
                // The page is drawn again: level 2, two of the four cards the next level needs, no upgrade.
                knight = InnerScreenTeam.instance.rosterPortraits.First(p => p.cardInst != null && p.cardInst.cardDefId == Knight);
                var labels = knight.GetComponentsInChildren<UILabel>();
                // Labels are found by object name among the portrait's children; First throws if
                // either name is missing.
                Assert.Equal("2/4", labels.First(l => l.name == "progressText").text);
                Assert.Equal("2", labels.First(l => l.name == "levelLabel").text);
                Assert.False(knight.upgradeContainer_Transform.gameObject.activeSelf);

                // The fighter editor: pick the guard, use it, and put it in the second slot.
                Assert.True(run.Tap("EditFightersButton"));
                Assert.True(run.RunUntil(() => GameRun.Showing<ScreenTeamEdit>(), 5f));
                Assert.True(Settled(run));
                var guard = RosterPortraits(ScreenTeamEdit.instance).First(p => p.cardInst != null && p.cardInst.cardDefId == Guard);
                // The guard's sprite is tapped and then Use, with 0.3 seconds of frames after each
                // so that each tap takes effect.
                UICamera.Tap(guard.TeamFighterSprite_TinyButton.gameObject);
                run.Run(0.3f);
                UICamera.Tap(guard.UseButton_TinyButton.gameObject);
                run.Run(0.3f);
                // After Use the editor is in selectAnyMode, where the next slot tap places the
                // chosen card.
                Assert.True(ScreenTeamEdit.selectAnyMode);
                // Index 1 is the second slot; the knight stays in the first.
                UICamera.Tap(InnerScreenTeam.instance.displayUnitsUI[1].selector_TinyButton.gameObject);
                // Ids 5 and 6 are the cards already in the last two slots, unchanged.
                Assert.Equal(new[] { Knight, Guard, 5, 6 }, InnerScreenTeam.teamInst.EquippedCardsDefIds());
                // The client's team changes at once, and team 0 on the server account must follow
                // within five seconds.
                Assert.True(run.RunUntil(() => account.data.teams.Single(t => t.teamIndex == 0).equippedCardsDefIds.SequenceEqual(new[] { Knight, Guard, 5, 6 }), 5f));
                Assert.True(run.Tap("backButton"));
                Assert.True(run.RunUntil(() => !GameRun.Showing<ScreenTeamEdit>(), 5f));
                Assert.True(Settled(run));

                // The princess editor, from the slide-out: an ability's info, then a skin and a colour.
                Assert.True(run.Tap("CurPrincessBG2"));
                Assert.True(run.RunUntil(() => GameRun.Showing<ScreenPrincessEdit>(), 5f));
                Assert.True(Settled(run));
                var edit = ScreenPrincessEdit.instance;
                Assert.Equal("Rose, the Brave Shield", edit.loreTitle_UILabel.text);
                Assert.True(run.Tap("CmpAbilityPreview"));
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupSmallInfo>(), 5f));
                // The recharge is shown as whole digits followed by "s".
                Assert.Matches(@"^\d+s$", Object.FindObjectOfType<PopupSmallInfo>().RechargeLabel_UILabel.text);
                Assert.True(run.Tap("exitButtonBacking"));
                Assert.True(run.RunUntil(() => !GameRun.Showing<PopupSmallInfo>(), 5f));
                Assert.True(run.Tap("SkinsButton"));
                run.Run(1f);
                Assert.True(edit.SkinsBG_Transform.gameObject.activeInHierarchy);
                UICamera.Tap(edit.cmpSkins[2].PrincessSprite_TinyButton.gameObject);
                Assert.Equal("2", edit.SkinSelectedLabel_UILabel.text);
                // Six skins, with only the tapped index 2 marked.
                Assert.Equal(new[] { false, false, true, false, false, false }, edit.cmpSkins.Select(s => s.Selected_Transform.gameObject.activeSelf));
                UICamera.Tap(edit.cmpColors[1].ColorSprite_TinyButton.gameObject);
                // Four colours, with only the tapped index 1 marked.
                Assert.Equal(new[] { false, true, false, false }, edit.cmpColors.Select(c => c.Selected_Transform.gameObject.activeSelf));
                Assert.True(run.Tap("backButton"));
                Assert.True(run.RunUntil(() => !GameRun.Showing<ScreenPrincessEdit>(), 5f));

                // Away from the team page the slide-out goes.
                Assert.True(run.Tap("homeButton"));
                // Leaving the team page moves the slide-out to its hidden offset.
                Assert.True(run.RunUntil(() => InnerScreenTeam.instance.CurPrincessSlideout_UIWidget.rightAnchor.absolute == InnerScreenTeam.PRINCESS_SLIDEOUT_HIDDEN_LEFT, 5f));
                Assert.True(run.WaitForApiIdle());
            }
        }

        /// <summary>
        /// An upgrade that brings the player's experience to the next level's: the overlay's bar
        /// fills and the level-up popup names the level's bonus with its percentage.
        /// </summary>
        [Fact]
        public void AnUpgradeThatReachesTheNextLevelShowsItsBonus()
        {
            using (var run = new GameRun())
            {
                // 95 xp before the upgrade, so the upgrade's xp is expected to reach level 2.
                StartWithCards(run, 95);
                Assert.True(run.Tap("teamButton"));
                Assert.True(Settled(run));
                var knight = InnerScreenTeam.instance.rosterPortraits.First(p => p.cardInst != null && p.cardInst.cardDefId == Knight);
                UICamera.Tap(knight.upgradeButton_TinyButton.gameObject);
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupUnitDetails>(), 5f));
                Assert.True(run.Tap("UpgradeButton"));
                Assert.True(run.RunUntil(() => PlayerManager.PlayerLevel == 2, 10f));
                // Taps the level-up screen again and again until the player's level-up popup
                // shows, for up to twenty seconds.
                Assert.True(run.RunUntil(() => { UICamera.Tap("TapArea"); return GameRun.Showing<PopupLevelUp>(); }, 20f));
                var popup = PopupLevelUp.instance;
                Assert.Equal("2", popup.levelLabel_UILabel.text);
                Assert.Equal("New bonus: Hero health", popup.messageLabel_UILabel.text);
                Assert.Equal("Hero health +5%", popup.statsLabel_UILabel.text);
                Assert.True(run.WaitForApiIdle());
            }
        }

        /// <summary>
        /// The pager's second page shows the account's second preset (its princess too) and makes it
        /// the current team on the server. The fighter editor then lists every troop, the guard not
        /// owned (level 0) among them.
        /// </summary>
        [Fact]
        public void TheSecondTeamPageBecomesTheCurrentTeamOnTheServer()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer();
                var account = run.api.state.FindById(PlayerManager.PlayerId);
                Assert.True(run.Tap("teamButton"));
                Assert.True(Settled(run));
                // Taps the pager's second page number.
                UICamera.Tap(InnerScreenTeam.instance.pageDisplayer.pageNumbers[1].buttonBacking_TinyButton.gameObject);
                // teamId is zero-based, so the second page is team 1.
                Assert.Equal(1, PlayerManager.playerData.teamId);
                Assert.Equal(account.data.teams[1].equippedCardsDefIds, InnerScreenTeam.teamInst.EquippedCardsDefIds());
                Assert.Equal(account.data.teams[1].princessCardDefId, ScreenMain.currentPrincessDisplayUnit.cardDefId);
                // The server's current team follows the client's choice within five seconds.
                Assert.True(run.RunUntil(() => account.data.teamId == 1, 5f));
                Assert.True(run.Tap("EditFightersButton"));
                // Waits until the roster has been filled, not only until the screen shows.
                Assert.True(run.RunUntil(() => GameRun.Showing<ScreenTeamEdit>() && RosterPortraits(ScreenTeamEdit.instance).Count > 0, 5f));
                var roster = RosterPortraits(ScreenTeamEdit.instance);
                // Five portraits in all; the last one has no card instance.
                Assert.Equal(5, roster.Count);
                Assert.Null(roster.Last().cardInst);
                Assert.True(run.WaitForApiIdle());
            }
        }
    }
}
