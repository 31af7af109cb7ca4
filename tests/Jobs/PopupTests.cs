using System;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Job 8: the profile and the other popups, opened and closed as a player does.</summary>
    public class PopupTests
    {
        /// <summary>Taps the name, then waits until the UI shows and no UI is moving in or out.</summary>
        internal static void Open<T>(GameRun run, string tap) where T : UIBase
        {
            // Tap keeps trying for up to its default 20 s; false means the object was never there
            // or never tappable.
            Assert.True(run.Tap(tap), "nothing to tap: " + tap);
            // Waiting for the transition to end, not only for the show, keeps the next tap from
            // landing on UI that is still sliding in.
            Assert.True(run.RunUntil(() => GameRun.Showing<T>() && !TinyUI.TransitionInProgress(), 10f), typeof(T).Name + " did not open from " + tap);
        }

        /// <summary>
        /// Same as Open, but the wait ends once TinyUI no longer reports T as showing.
        /// </summary>
        internal static void Close<T>(GameRun run, string tap) where T : UIBase
        {
            Assert.True(run.Tap(tap), "nothing to tap: " + tap);
            Assert.True(run.RunUntil(() => !GameRun.Showing<T>() && !TinyUI.TransitionInProgress(), 10f), typeof(T).Name + " did not close from " + tap);
        }

        [Fact]
        public void OverlayPopupsOpenAndCloseByTaps()
        {
            // stop is called in finally, so a failed assertion still unhooks the log. The using
            // block ends first, so errors logged while the run is disposed are counted as well.
            var errors = NavigationTests.WatchErrors(out var stop);
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer("Popper");
                    NavigationTests.Settle(run);
                    Open<PopupProfile>(run, "ProfileIcon");
                    // The name comes from StartNewPlayer's name entry.
                    Assert.Equal("Popper", PopupProfile.instance.nameLabel_UILabel.text);
                    // The picture popup opens over the profile, so the two close in reverse order
                    // and each close tap lands on the topmost popup.
                    Open<PopupProfilePicture>(run, "picture");
                    Close<PopupProfilePicture>(run, "closeButton");
                    Close<PopupProfile>(run, "exitButton");

                    Open<PopupLeaderboards>(run, "LeaderboardButton");
                    Close<PopupLeaderboards>(run, "closeButton");

                    // The news closes with the back key as well as its button.
                    Open<PopupDevNews>(run, "NewsButton");
                    // Only the popup's absence is awaited here, because the key press is not a Tap
                    // and there is no name to check for.
                    Input.PressKey(KeyCode.Escape);
                    Assert.True(run.RunUntil(() => !GameRun.Showing<PopupDevNews>(), 5f));
                    Assert.Equal("Welcome to the arena", TinyLoc.GetText("news_title_1"));

                    Open<PopupOptions>(run, "SettingsButton");
                    Open<PopupChangeLanguage>(run, "languageButton");
                    Close<PopupChangeLanguage>(run, "exitButton");
                    Open<PopupHelp>(run, "helpButton");
                    Close<PopupHelp>(run, "closeButton");
                    Open<PopupBeta>(run, "betaButton");
                    Close<PopupBeta>(run, "yesButton");
                    // The options screen has its own lower-case newsButton, which opens the same
                    // popup over the options.
                    Open<PopupDevNews>(run, "newsButton");
                    Close<PopupDevNews>(run, "closeButton");
                    Close<PopupOptions>(run, "exitButton");
                    // With every popup closed, the main screen is back on top of TinyUI's stack.
                    Assert.True(TinyUI.IsTopUI<ScreenMain>());
                }
            }
            finally { stop(); }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void ConfirmChoiceDialogueAndSmallInfoAnswerTheirButtons()
        {
            var errors = NavigationTests.WatchErrors(out var stop);
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer();

                    // The popup is shown directly, with no tap, and noButton dismisses it.
                    GAME.ShowNotEnoughHardCurrency();
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupConfirmChoice>() && !TinyUI.TransitionInProgress(), 5f));
                    Close<PopupConfirmChoice>(run, "noButton");

                    bool yes = false, no = false;
                    // The callbacks record which button ran; after yesButton only yes may be set.
                    GAME.ShowYesNo(() => yes = true, () => no = true, "title", "yes", "no", "message");
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupConfirmChoice>() && !TinyUI.TransitionInProgress(), 5f));
                    Close<PopupConfirmChoice>(run, "yesButton");
                    Assert.True(yes);
                    Assert.False(no);

                    // A dialogue without its close button keeps the dim and the back key from closing it.
                    bool pressed = false;
                    // Neither a close button nor the back key is allowed, so the dialogue's
                    // yesButton is the only way out, and it runs buttonCallback.
                    ArenaStars.QueuePopupDialogue(new PopupDialogueContent { title = "t", message = "m", showCloseButton = false, canCloseWithEscape = false, buttonCallback = () => pressed = true });
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupDialogue>() && !TinyUI.TransitionInProgress(), 5f));
                    var dialogue = (PopupDialogue)TinyUI.uiStack.LastElement();
                    Assert.False(dialogue.CanCloseWithEscape());
                    // The tap succeeds because Dim is tappable. The half second then gives any
                    // close time to start before the dialogue is checked again.
                    Assert.True(run.Tap("Dim"));
                    run.Run(0.5f);
                    Assert.True(GameRun.Showing<PopupDialogue>());
                    Close<PopupDialogue>(run, "yesButton");
                    Assert.True(pressed);

                    // Unlike the dialogue above, the small info popup closes on a tap of its Dim.
                    TinyUI.Show<PopupSmallInfo>(false, true, new SmallInfoContent { title = "Shield", body = "Blocks a hit", iconName = "icon", rechargeLabel = "5s" });
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupSmallInfo>() && !TinyUI.TransitionInProgress(), 5f));
                    Close<PopupSmallInfo>(run, "Dim");
                }
            }
            finally { stop(); }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void ArenaLadderOpensFromTheTrophiesOnlyOutsideTheTrainingArena()
        {
            var errors = NavigationTests.WatchErrors(out var stop);
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer();
                    NavigationTests.Settle(run);
                    // A new player is still in the training arena, where the trophy icon opens
                    // nothing.
                    Assert.True(run.Tap("trophyCurIcon"));
                    run.Run(0.5f);
                    Assert.False(GameRun.Showing<PopupArenaLadder>());

                    // Tier 1 is set on the server and in the client's copy of the player's data.
                    NavigationTests.MoveToArena(run, 1);
                    // The mask is recorded so the test can check that closing the ladder restores
                    // the same overlay elements, including removing the back button it added.
                    var before = ScreenOverlay.currentMask;
                    Assert.True(run.Tap("trophyCurIcon"));
                    Assert.True(run.RunUntil(() => GameRun.Showing<PopupArenaLadder>() && ScreenOverlay.currentMask.HasFlag(OverlayElementType.backButton), 5f));
                    // The intro runs to its end: centred on the player's arena, no transition left.
                    Assert.True(run.RunUntil(() => !PopupArenaLadder.instance.waitingOnCenterOn && !TinyUI.TransitionInProgress(), 5f));
                    Close<PopupArenaLadder>(run, "Dim");
                    Assert.Equal(before, ScreenOverlay.currentMask);
                }
            }
            finally { stop(); }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        /// <summary>Nothing in the game opens these shells; shown directly they open empty and close.</summary>
        [Fact]
        public void PlaceholderScreensOpenEmptyAndClose()
        {
            var errors = NavigationTests.WatchErrors(out var stop);
            try
            {
                using (var run = new GameRun())
                {
                    run.StartNewPlayer();
                    // None of these screens is opened by a tap, so each one is shown directly.
                    ShowAndClose<PopupInbox>(run);
                    ShowAndClose<PopupAchievements>(run);
                    ShowAndClose<PopupEquipment>(run);
                    ShowAndClose<PopupEventInfo>(run);
                    ShowAndClose<PopupStoreItemInfo>(run);
                    ShowAndClose<ScreenEvents>(run);
                    ShowAndClose<ScreenGuild>(run);
                    ShowAndClose<PopupRateUs>(run);
                    ShowAndClose<PopupGDPR>(run);
                    Assert.True(TinyUI.IsTopUI<ScreenMain>());
                }
            }
            finally { stop(); }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        static void ShowAndClose<T>(GameRun run) where T : UIBase
        {
            TinyUI.Show<T>();
            // The wait is for state Open rather than the transition flag, so Close below acts on a
            // fully opened UI.
            Assert.True(run.RunUntil(() => GameRun.Showing<T>() && TinyUI.uiStack.LastElement().state == UIBase.State.Open, 5f), typeof(T).Name);
            // After the wait, the top of the stack is T.
            TinyUI.uiStack.LastElement().Close();
            Assert.True(run.RunUntil(() => !GameRun.Showing<T>(), 5f), typeof(T).Name);
        }
    }
}
