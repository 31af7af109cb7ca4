/*
 * Holds the news defs, picks out the ones to show and checks them. GetSortedAvailableNews keeps
 * the enabled entries whose window includes the current UTC time and sorts them. Validate runs the
 * shared duplicate id check, then each enabled def's own check, and tags every error with its
 * index.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The developer news, loaded from NewsDataFile.json.
	/// </summary>
	[Serializable]
	public class NewsDataFile : TinyJSONDefinitionFile<NewsDataFile>
	{
		[Filter]
		public NewsDef[] newsDefs = new NewsDef[0];

		/// <summary>
		/// The enabled news showing now, newest first.
		/// </summary>
		public List<NewsDef> GetSortedAvailableNews()
		{
			DateTime now = DateTime.UtcNow;
			List<NewsDef> result = new List<NewsDef>();
			for (int i = 0; i < newsDefs.Length; i++)
			{
				NewsDef def = newsDefs[i];
				if (def.enabled && def.IsAvailableAt(now))
				{
					result.Add(def);
				}
			}
			// Comparing b to a reverses the order, so a later showTime comes first; List.Sort is
			// not stable, so equal show times keep no set order.
			result.Sort((a, b) => b.showTime.ToDateTime.CompareTo(a.showTime.ToDateTime));
			return result;
		}

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(newsDefs, messages);
			for (int i = 0; i < newsDefs.Length; i++)
			{
				if (!newsDefs[i].enabled)
				{
					continue;
				}
				List<string> errors = newsDefs[i].ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}
			return new TinyDataValidationResults(messages);
		}
	}
}
