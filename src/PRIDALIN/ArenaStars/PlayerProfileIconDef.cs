using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A profile picture the player can pick, and how it is unlocked.
	/// </summary>
	[Serializable]
	public class PlayerProfileIconDef : TinyDefinition
	{
		public string spriteName;
		public ePlayerProfileUnlockType unlockType;

		public string SpriteName
		{
			get { return spriteName; }
		}
	}
}
