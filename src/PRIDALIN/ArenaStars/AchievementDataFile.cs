/*
 * Validates the achievement definitions in the same way. Duplicate ids are checked across the
 * whole array first. Then each enabled def's ErrorCheck errors become error messages, and disabled
 * defs are left out of that second pass.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The platform achievements. Loaded from AchievementDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class AchievementDataFile : TinyJSONDefinitionFile<AchievementDataFile>
	{
		[Filter]
		public AchievementDef[] achievementDefs = new AchievementDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(achievementDefs, messages);

			for (int i = 0; i < achievementDefs.Length; i++)
			{
				AchievementDef def = achievementDefs[i];
				if (!def.enabled)
				{
					continue;
				}
				List<string> errors = def.ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					// Each error is tagged with its position in achievementDefs, which is the raw
					// array index and still counts skipped disabled entries.
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}

			return new TinyDataValidationResults(messages);
		}
	}
}
