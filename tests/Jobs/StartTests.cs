using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Job 1: the start, from the loading screen to the main screen.</summary>
    public class StartTests
    {
        [Fact]
        public void NewPlayerGoesThroughTheGuideAndNameEntryToTheMainScreen()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer("Tester");
                Assert.True(ScreenMain.instance != null && ScreenMain.instance.gameObject.activeInHierarchy);
                Assert.Equal("Tester", PlayerManager.Name);
            }
        }
    }
}
