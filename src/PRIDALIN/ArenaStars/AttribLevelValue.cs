using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One attribute of a unit: its value at level 1 and what each further level adds.
	/// </summary>
	[Serializable]
	public class AttribLevelValue
	{
		public Attrib attrib;
		public float baseValue;
		public float growthPerLevel;

		public float ValueAtLevel(int level)
		{
			return baseValue + growthPerLevel * (Math.Max(1, level) - 1);
		}
	}
}
