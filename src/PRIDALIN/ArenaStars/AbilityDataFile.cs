/*
 * Validates the ability definitions. It reports duplicate ids across the whole array, then runs
 * each enabled def's own ErrorCheck and adds every error it returns as an error message. Disabled
 * defs are skipped for the per-def check only.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The princesses' abilities. Loaded from AbilityDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class AbilityDataFile : TinyJSONDefinitionFile<AbilityDataFile>
	{
		[Filter]
		public AbilityDef[] abilityDefs = new AbilityDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(abilityDefs, messages);

			for (int i = 0; i < abilityDefs.Length; i++)
			{
				AbilityDef def = abilityDefs[i];
				if (!def.enabled)
				{
					continue;
				}
				List<string> errors = def.ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					// The array index is appended so that one error can be traced to its entry;
					// for example, an error from the def at position 3 ends with "(index 3)".
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}

			return new TinyDataValidationResults(messages);
		}
	}
}
