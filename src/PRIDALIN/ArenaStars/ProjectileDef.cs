using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A projectile units and engines fire in battle.
	/// </summary>
	[Serializable]
	public class ProjectileDef : TinyDefinition
	{
	}
}
