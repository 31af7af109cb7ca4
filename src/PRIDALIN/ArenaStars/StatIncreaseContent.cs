namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One attribute row of the level-up screen: its name and icon, the value before the level-up,
	/// the value after it, whether going up is good, and how many decimals the values show.
	/// </summary>
	public class StatIncreaseContent
	{
		public string statName;
		public string statIcon;
		public float currentAmount;
		public float finalValue;
		public bool positive;
		public int decimalPoints;
	}
}
