using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The computer opponents' settings, loaded from AIDataFile.json. The match server plays the
	/// opponents, so the client reads nothing from it yet.
	/// </summary>
	[Serializable]
	public class AIDataFile : TinyJSONDefinitionFile<AIDataFile>
	{
		public override TinyDataValidationResults Validate()
		{
			return new TinyDataValidationResults(new List<TinyDataMessage>());
		}
	}
}
