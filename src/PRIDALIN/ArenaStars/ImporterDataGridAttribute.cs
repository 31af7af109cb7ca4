using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Names the spreadsheet tab a definition class is imported from: the tab, the number of
	/// header rows, and the headers of the leading columns (id, name, notes). Read only by the
	/// data import tools; it changes nothing at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class ImporterDataGridAttribute : Attribute
	{
		public readonly string tabName;
		public readonly int headerRows;
		public readonly string[] keyHeaders;

		public ImporterDataGridAttribute(string tabName, int headerRows, params string[] keyHeaders)
		{
			this.tabName = tabName;
			this.headerRows = headerRows;
			this.keyHeaders = keyHeaders;
		}
	}
}
