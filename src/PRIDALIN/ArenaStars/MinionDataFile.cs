using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The units the match spawns by itself. Loaded from MinionDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class MinionDataFile : TinyJSONDefinitionFile<MinionDataFile>
	{
		[Filter]
		public MinionDef[] minionDefs = new MinionDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(minionDefs, messages);

			for (int i = 0; i < minionDefs.Length; i++)
			{
				MinionDef def = minionDefs[i];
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
