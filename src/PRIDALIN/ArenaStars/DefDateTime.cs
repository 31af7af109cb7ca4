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
	}
}
