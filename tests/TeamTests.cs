using UnityEngine;
using Xunit;

public class TeamTests
{
	// A screen starts with closeWithEscape off (the team editor turns it on after its fade-in); the
	// level-up popup and the bundle purchase turn it off while they must not be left: an open,
	// focused UI refuses the back key while it is off.
	[Fact]
	public void OpenFocusedScreenRefusesEscapeWhileItsFlagIsOff()
	{
		EngineLoop.ResetScene();
		TinyUI.Init(ScriptableObject.CreateInstance<TinyUISettings>());
		TinyUI.Show<TestScreenA>();
		var screen = TinyUI.uiStack[0];
		for (int i = 0; i < 30 && screen.state != UIBase.State.Open; i++)
		{
			EngineLoop.Tick();
			TinyUI.Tick(EngineLoop.DefaultDeltaTime);
		}
		Assert.Equal(UIBase.State.Open, screen.state);
		Assert.False(screen.CanCloseWithEscape());

		screen.closeWithEscape = true;
		Assert.True(screen.CanCloseWithEscape());
		screen.closeWithEscape = false;
		Assert.False(screen.CanCloseWithEscape());
	}
}
