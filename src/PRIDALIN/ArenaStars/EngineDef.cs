using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A team's engine, the building a side defends.
	/// </summary>
	[Serializable]
	public class EngineDef : UnitDef
	{
		public override UnitType UnitType
		{
			get { return UnitType.Engine; }
		}
	}
}
