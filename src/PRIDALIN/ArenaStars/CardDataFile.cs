/*
 * Validates the card definitions after loading. Duplicate ids are checked across every card, then
 * each enabled card runs its own ErrorCheck, and every error it returns gets the card's array
 * index added.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The collectable cards. Loaded from CardDataFile.json; every def is registered for lookup by id.
	/// </summary>
	[Serializable]
	public class CardDataFile : TinyJSONDefinitionFile<CardDataFile>
	{
		[Filter]
		public CardDef[] cardDefs = new CardDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(cardDefs, messages);

			for (int i = 0; i < cardDefs.Length; i++)
			{
				CardDef def = cardDefs[i];
				// A disabled card skips ErrorCheck, so a bad typeDefId on it raises no error, but
				// its id still counts in the duplicate check above.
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
