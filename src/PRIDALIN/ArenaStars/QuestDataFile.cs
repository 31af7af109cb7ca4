/*
 * Checks the quest colour styles and returns one result. The duplicate-id check runs over all
 * styles, and each enabled style's own errors follow, each suffixed with that style's array index.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The quests' colour styles. Loaded from QuestDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class QuestDataFile : TinyJSONDefinitionFile<QuestDataFile>
	{
		[Filter]
		public QuestColorStyleDef[] questColorStyleDefs = new QuestColorStyleDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			// The whole array, disabled styles too, goes through the duplicate-id check.
			CheckForDuplicateDefIds(questColorStyleDefs, messages);

			for (int i = 0; i < questColorStyleDefs.Length; i++)
			{
				QuestColorStyleDef def = questColorStyleDefs[i];
				if (!def.enabled)
				{
					continue;
				}
				List<string> errors = def.ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					// Disabled styles still count toward the index, so the fourth entry reads
					// "(index 3)".
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}

			return new TinyDataValidationResults(messages);
		}
	}
}
