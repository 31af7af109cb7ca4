using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A developer news entry: shown from showTime for availableMinutes, with an optional banner
	/// (a sprite name, or an image address when iconIsURL) and a reminder notification at notifTime.
	/// </summary>
	[Serializable]
	public class NewsDef : TinyDefinition
	{
		public string titleToken;
		public string bodyToken;
		public string icon;
		public bool iconIsURL;
		public DefDateTime showTime = new DefDateTime();
		public int availableMinutes;
		public bool showAvailableFor;
		public bool showNotifyMe;
		public DefDateTime notifTime = new DefDateTime();
		/// <summary>Links listed under the text; none when null.</summary>
		public TinyLink[] tinyLinks;

		public string Title
		{
			get { return TinyLoc.GetText(titleToken); }
		}

		public string Body
		{
			get { return TinyLoc.GetText(bodyToken); }
		}

		/// <summary>
		/// Shown from showTime until availableMinutes later.
		/// </summary>
		public bool IsAvailableAt(DateTime utcNow)
		{
			DateTime start = showTime.ToDateTime;
			return utcNow >= start && utcNow < start.AddMinutes(availableMinutes);
		}

		public override List<string> ErrorCheck()
		{
			var errors = base.ErrorCheck();
			if (availableMinutes <= 0)
			{
				errors.Add("NewsDef id " + id + " has an invalid availableMinutes of " + availableMinutes + ", requires > 0");
			}
			return errors;
		}
	}
}
