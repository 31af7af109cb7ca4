using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

// The overlay's battle HUD pieces that are in the build (ScreenOverlay itself waits for ArenaStars).
public class OverlayTests
{
	// InitManaContainers lays one chunk on each division of the mana bar's divider: the bar's
	// rectangle split into equal parts, left to right, in the divider's local space.
	[Fact]
	public void ManaBarDividerSplitsTheBarIntoEqualChunksLeftToRight()
	{
		EngineLoop.ResetScene();
		var divider = new GameObject("ManaBarDivider");
		var widget = divider.AddComponent<UIWidget>();
		widget.pivot = UIWidget.Pivot.Left;
		widget.SetDimensions(200, 20);
		var cmp = divider.AddComponent<TinyCmpDivider>();

		cmp.Init(4);

		Assert.Equal(4, cmp.boundsDivisions.Length);
		for (int i = 0; i < 4; i++)
		{
			Assert.Equal(25f + 50f * i, cmp.boundsDivisions[i].center.x, 3);
			Assert.Equal(0f, cmp.boundsDivisions[i].center.y, 3);
			Assert.Equal(50f, cmp.boundsDivisions[i].size.x, 3);
			Assert.Equal(20f, cmp.boundsDivisions[i].size.y, 3);
		}

		// A new count replaces the divisions rather than adding to them.
		cmp.Init(2);
		Assert.Equal(2, cmp.boundsDivisions.Length);
		Assert.Equal(150f, cmp.boundsDivisions[1].center.x, 3);
	}
}
