/*
 * Starts a new player through GameRun and checks the Escape key. On a yes/no popup, Escape runs
 * the popup's second callback. On the team editor, Escape is ignored while the screen is still
 * transitioning in, and closes the editor once it has settled.
 */
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>The device's back key: the UI on top does what its close button does, when it may be left.</summary>
    public class BackKeyTests
    {
        [Fact]
        public void BackAnswersAConfirmChoiceAsItsExitButtonAndLeavesTheTeamEditorOnlyAfterItsFadeIn()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer();
                // Set only by the second callback, so it shows which choice Escape made.
                bool no = false;
                GAME.ShowYesNo(() => { }, () => no = true, "title", "yes", "no", "message");
                // Escape is pressed only after the popup's transition has finished.
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupConfirmChoice>() && !TinyUI.TransitionInProgress(), 5f));
                Input.PressKey(KeyCode.Escape);
                Assert.True(run.RunUntil(() => !GameRun.Showing<PopupConfirmChoice>(), 5f));
                Assert.True(no);

                Assert.True(run.Tap("teamButton"));
                Assert.True(run.RunUntil(() => ScreenMain.instance.NOT_IN_TRANSITION() && !TinyUI.TransitionInProgress(), 10f));
                Assert.True(run.Tap("EditFightersButton"));
                // This press comes right after the tap, while the editor is still fading in, so
                // the editor should stay open.
                Input.PressKey(KeyCode.Escape);
                Assert.True(run.RunUntil(() => !TinyUI.TransitionInProgress(), 5f));
                Assert.True(GameRun.Showing<ScreenTeamEdit>());
                Input.PressKey(KeyCode.Escape);
                Assert.True(run.RunUntil(() => !GameRun.Showing<ScreenTeamEdit>(), 5f));
            }
        }
    }
}
