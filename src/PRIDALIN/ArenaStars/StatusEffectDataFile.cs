using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The statuses units carry in battle. Loaded from StatusEffectDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class StatusEffectDataFile : TinyJSONDefinitionFile<StatusEffectDataFile>
	{
		[Filter]
		public StatusEffectDef[] statusEffectDefs = new StatusEffectDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(statusEffectDefs, messages);

			for (int i = 0; i < statusEffectDefs.Length; i++)
			{
				StatusEffectDef def = statusEffectDefs[i];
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
