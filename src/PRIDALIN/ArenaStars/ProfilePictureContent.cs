/*
 * Holds a profile icon definition together with the sprite name to show for it.
 */
namespace PRIDALIN.ArenaStars
{
	using UnityEngine;
	public class ProfilePictureContent
	{
		public PlayerProfileIconDef def;
		public string spriteName;
	}
}
