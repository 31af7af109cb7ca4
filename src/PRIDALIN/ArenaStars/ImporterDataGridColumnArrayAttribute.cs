using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// An array field imported from a run of column groups: the group's header prefix and how
	/// many groups there are (for example "Rarity", 5 for one entry per rarity).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ImporterDataGridColumnArrayAttribute : Attribute
	{
		public readonly string headerPrefix;
		public readonly int count;

		public ImporterDataGridColumnArrayAttribute(string headerPrefix, int count)
		{
			this.headerPrefix = headerPrefix;
			this.count = count;
		}
	}
}
