using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Bit flags, so overlay elements can be combined with | to show several at once.
	/// </summary>
	[Flags]
	public enum OverlayElementType
	{
		/// <summary>
		/// None, being zero, hides every overlay element.
		/// </summary>
		None = 0,
		currencies = 1 << 0,
		playerProfileTab = 1 << 1,
		debugButton = 1 << 2,
		debugSlideout = 1 << 3,
		backButton = 1 << 4,
		leftInfo = 1 << 5,
		rightInfo = 1 << 6,
		timer = 1 << 7,
		abilities = 1 << 8,
		teamFighters = 1 << 9,
		overtime = 1 << 10,
		KOContainers = 1 << 11,
		arenaContainer = 1 << 12,
		bountiesContainer = 1 << 13,
		/// <summary>
		/// The battle HUD's two info panels, which hold the princess and engine HP bars; taken out
		/// of a mask to hide the bars.
		/// </summary>
		HideHPBars = leftInfo | rightInfo,
		/// <summary>
		/// The tab with the player's profile picture; taken out of a mask to hide it.
		/// </summary>
		HideProfilePics = playerProfileTab
	}
}
