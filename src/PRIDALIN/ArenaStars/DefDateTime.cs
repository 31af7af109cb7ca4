using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A date and time as the definition files write it (UTC), field by field.
	/// </summary>
	[Serializable]
	public class DefDateTime
	{
		public int year = 2000;
		public Month month = Month.January;
		public int day = 1;
		public int hour;
		public int minute;

		public DateTime ToDateTime
		{
			get { return new DateTime(year, (int)month, day, hour, minute, 0, DateTimeKind.Utc); }
		}

		/// <summary>
		/// The date as news shows it, e.g. "5 March 2026".
		/// </summary>
		public string GetDateString()
		{
			return ToDateTime.ToString("d MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
