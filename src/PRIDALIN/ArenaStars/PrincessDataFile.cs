/*
 * Checks the princess definitions and returns every problem as one result. The duplicate-id check
 * covers the whole array, and each enabled def's own error check adds its errors, each tagged with
 * that def's index.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The princesses (heroes). Loaded from PrincessDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class PrincessDataFile : TinyJSONDefinitionFile<PrincessDataFile>
	{
		[Filter]
		public PrincessDef[] princessDefs = new PrincessDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			// Runs over the whole array, disabled defs included, before any per-def check.
			CheckForDuplicateDefIds(princessDefs, messages);

			for (int i = 0; i < princessDefs.Length; i++)
			{
				PrincessDef def = princessDefs[i];
				if (!def.enabled)
				{
					continue;
				}
				List<string> errors = def.ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					// The index counts disabled entries too, so the third entry in the file reads
					// "(index 2)".
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}

			return new TinyDataValidationResults(messages);
		}
	}
}
