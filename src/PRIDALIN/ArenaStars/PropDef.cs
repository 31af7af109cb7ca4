using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A prop placed in a battle.
	/// </summary>
	[Serializable]
	public class PropDef : TinyDefinition
	{
	}
}
