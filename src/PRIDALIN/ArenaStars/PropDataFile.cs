/*
 * Checks the prop definitions: a duplicate-id check over the full array, then each enabled def's
 * errors, each tagged with the def's index. All of them go into one result.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The battle props. Loaded from PropDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class PropDataFile : TinyJSONDefinitionFile<PropDataFile>
	{
		[Filter]
		public PropDef[] propDefs = new PropDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			// Sees the full array, disabled props included.
			CheckForDuplicateDefIds(propDefs, messages);

			for (int i = 0; i < propDefs.Length; i++)
			{
				PropDef def = propDefs[i];
				if (!def.enabled)
				{
					continue;
				}
				List<string> errors = def.ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					// The index is the def's place in the array, with skipped defs counted.
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}

			return new TinyDataValidationResults(messages);
		}
	}
}
