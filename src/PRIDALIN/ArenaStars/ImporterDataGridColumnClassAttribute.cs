using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A field of a plain class whose own columns are imported under a header prefix (for example
	/// "Gold" for the gold reward's Chance, Base, Grow columns).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ImporterDataGridColumnClassAttribute : Attribute
	{
		public readonly string headerPrefix;

		public ImporterDataGridColumnClassAttribute(string headerPrefix)
		{
			this.headerPrefix = headerPrefix;
		}
	}
}
