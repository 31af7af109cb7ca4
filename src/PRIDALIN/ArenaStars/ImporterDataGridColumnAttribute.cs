using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The spreadsheet column header a field is imported from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ImporterDataGridColumnAttribute : Attribute
	{
		public readonly string header;

		public ImporterDataGridColumnAttribute(string header)
		{
			this.header = header;
		}
	}
}
