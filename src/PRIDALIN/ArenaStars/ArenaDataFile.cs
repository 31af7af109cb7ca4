using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The arena ladder, loaded from ArenaDataFile.json.
	/// </summary>
	[Serializable]
	public class ArenaDataFile : TinyJSONDefinitionFile<ArenaDataFile>
	{
		[Filter]
		public ArenaDefinition[] arenas = new ArenaDefinition[0];

		/// <summary>
		/// The enabled arena of a tier. A tier above the ladder gives the top arena. isTopArena
		/// is true when the arena returned is the top one. A tier below the ladder, or missing
		/// from it, gives null.
		/// </summary>
		public ArenaDefinition GetArenaForTierNumber(int tierNumber, out bool isTopArena)
		{
			ArenaDefinition found = null;
			ArenaDefinition top = null;
			for (int i = 0; i < arenas.Length; i++)
			{
				ArenaDefinition arena = arenas[i];
				if (!arena.enabled)
				{
					continue;
				}
				if (top == null || arena.tierNumber > top.tierNumber)
				{
					top = arena;
				}
				if (arena.tierNumber == tierNumber && found == null)
				{
					found = arena;
				}
			}

			if (found == null && top != null && tierNumber > top.tierNumber)
			{
				found = top;
			}
			isTopArena = found != null && found == top;
			return found;
		}

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(arenas, messages);

			Dictionary<int, ArenaDefinition> byTier = new Dictionary<int, ArenaDefinition>();
			for (int i = 0; i < arenas.Length; i++)
			{
				ArenaDefinition arena = arenas[i];
				if (!arena.enabled)
				{
					continue;
				}
				string prefix = "ArenaDefinition id " + arena.id + " at index " + i;
				if (byTier.ContainsKey(arena.tierNumber))
				{
					messages.Add(new TinyDataErrorMessage(prefix + " has tierNumber " + arena.tierNumber + ", already used by id " + byTier[arena.tierNumber].id));
				}
				else
				{
					byTier.Add(arena.tierNumber, arena);
				}
				List<string> errors = arena.ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}

			return new TinyDataValidationResults(messages);
		}
	}
}
