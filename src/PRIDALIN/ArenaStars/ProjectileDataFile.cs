/*
 * Checks the projectile definitions and returns one result. It gathers duplicate-id messages over
 * the full array, then the errors of each enabled def, each marked with the def's position.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The projectiles of battle. Loaded from ProjectileDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class ProjectileDataFile : TinyJSONDefinitionFile<ProjectileDataFile>
	{
		[Filter]
		public ProjectileDef[] projectileDefs = new ProjectileDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			// Disabled defs are still passed here; only the per-def check below skips them.
			CheckForDuplicateDefIds(projectileDefs, messages);

			for (int i = 0; i < projectileDefs.Length; i++)
			{
				ProjectileDef def = projectileDefs[i];
				if (!def.enabled)
				{
					continue;
				}
				List<string> errors = def.ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					// The position counts every entry, enabled or not, so it points straight at
					// the def in the file.
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}

			return new TinyDataValidationResults(messages);
		}
	}
}
