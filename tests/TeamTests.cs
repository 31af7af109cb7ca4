using UnityEngine;
using Xunit;

public class TeamTests
{
	// The team editor, the level-up popup and the bundle purchase turn closeWithEscape off while
	// the UI must not be left: an open, focused UI then refuses the back key until it is on again.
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
		Assert.True(screen.CanCloseWithEscape());

		screen.closeWithEscape = false;
		Assert.False(screen.CanCloseWithEscape());
		screen.closeWithEscape = true;
		Assert.True(screen.CanCloseWithEscape());
	}
}
