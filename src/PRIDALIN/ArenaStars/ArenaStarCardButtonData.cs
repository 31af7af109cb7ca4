namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One team fighter card slot of a player in battle: which card sits there, how long until it
	/// can be summoned again, and whether it can be summoned now.
	/// </summary>
	public class ArenaStarCardButtonData
	{
		public int cardDefId;
		public int slotIndex;
		public float cooldown;
		public bool canUse;
	}
}
