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

		/// <summary>
		/// Whether the player may use the icon: default icons always, others once the server lists
		/// them among the player's icons. lockedText says how the icon is unlocked.
		/// </summary>
		public bool PlayerOwns(out string lockedText)
		{
			lockedText = TinyLoc.GetText("ui_profile_icon_unlock_" + unlockType.ToString().ToLowerInvariant());
			if (unlockType == ePlayerProfileUnlockType.DefaultOwned)
			{
				return true;
			}
			int[] owned = PlayerManager.playerData != null ? PlayerManager.playerData.ownedProfileIconIds : null;
			return owned != null && Array.IndexOf(owned, id) >= 0;
		}
	}
}
