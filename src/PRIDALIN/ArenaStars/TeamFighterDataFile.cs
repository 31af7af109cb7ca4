using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The team fighters (troops) and the smallest number a team must field. Loaded from TeamFighterDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class TeamFighterDataFile : TinyJSONDefinitionFile<TeamFighterDataFile>
	{
		[Filter]
		public TeamFighterDef[] teamFighterDefs = new TeamFighterDef[0];
		public int minTeamFighters = 4;

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(teamFighterDefs, messages);

			for (int i = 0; i < teamFighterDefs.Length; i++)
			{
				TeamFighterDef def = teamFighterDefs[i];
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
