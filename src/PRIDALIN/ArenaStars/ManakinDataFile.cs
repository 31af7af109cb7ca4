/*
 * Checks the training dummy defs in one pass. The whole array first goes through the shared
 * duplicate id check, then each enabled def runs its own error check, and every error is tagged
 * with its array index.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The training dummies. Loaded from ManakinDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class ManakinDataFile : TinyJSONDefinitionFile<ManakinDataFile>
	{
		[Filter]
		public ManakinDef[] manakinDefs = new ManakinDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(manakinDefs, messages);

			for (int i = 0; i < manakinDefs.Length; i++)
			{
				ManakinDef def = manakinDefs[i];
				// Disabled defs still go through the duplicate id check above, but their own error
				// check is skipped.
				if (!def.enabled)
				{
					continue;
				}
				List<string> errors = def.ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}

			return new TinyDataValidationResults(messages);
		}
	}
}
