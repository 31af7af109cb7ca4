using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The card upgrade table, one row per rarity and level, loaded from UnitProgressionsFile.json.
	/// </summary>
	[Serializable]
	public class UnitProgressionsFile : TinyJSONDefinitionFile<UnitProgressionsFile>
	{
		public UnitLevelRarityProgression[] progressions = new UnitLevelRarityProgression[0];

		/// <summary>
		/// The row for a level of a rarity. foundTopLevel is true when that level is the rarity's
		/// highest, or above it; then the highest row comes back. Null when the rarity has no rows.
		/// </summary>
		public UnitLevelRarityProgression GetProgressionForLevelAndRarity(int level, eRarityType rarity, out bool foundTopLevel)
		{
			UnitLevelRarityProgression found = null;
			UnitLevelRarityProgression top = null;
			for (int i = 0; i < progressions.Length; i++)
			{
				UnitLevelRarityProgression p = progressions[i];
				if (p.rarity != rarity)
				{
					continue;
				}
				if (top == null || p.level > top.level)
				{
					top = p;
				}
				if (p.level == level)
				{
					found = p;
				}
			}

			if (top != null && level >= top.level)
			{
				found = top;
			}
			foundTopLevel = top != null && found == top;
			return found;
		}

		/// <summary>
		/// The highest level a card of the rarity reaches; 1 when the rarity has no rows.
		/// </summary>
		public int GetMaxLevel(eRarityType rarity)
		{
			int max = 1;
			for (int i = 0; i < progressions.Length; i++)
			{
				if (progressions[i].rarity == rarity && progressions[i].level > max)
				{
					max = progressions[i].level;
				}
			}
			return max;
		}

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			HashSet<long> seen = new HashSet<long>();
			for (int i = 0; i < progressions.Length; i++)
			{
				UnitLevelRarityProgression p = progressions[i];
				if (!seen.Add(((long)p.rarity << 32) | (uint)p.level))
				{
					messages.Add(new TinyDataErrorMessage("UnitLevelRarityProgression at index " + i + " repeats level " + p.level + " of rarity " + p.rarity));
				}
				if (p.amount <= 0)
				{
					messages.Add(new TinyDataErrorMessage("UnitLevelRarityProgression at index " + i + " has an invalid amount of " + p.amount + ", requires amount > 0"));
				}
			}
			return new TinyDataValidationResults(messages);
		}
	}
}
