using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The engines, the buildings each side defends. Loaded from EngineDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class EngineDataFile : TinyJSONDefinitionFile<EngineDataFile>
	{
		[Filter]
		public EngineDef[] engineDefs = new EngineDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(engineDefs, messages);

			for (int i = 0; i < engineDefs.Length; i++)
			{
				EngineDef def = engineDefs[i];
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
