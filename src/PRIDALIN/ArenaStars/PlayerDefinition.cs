using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A battle player's starting settings.
	/// </summary>
	[Serializable]
	public class PlayerDefinition
	{
		public float maxMana = 10f;
	}
}
