using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One material of a unit's skeleton that an alternate skin draws with another.
	/// </summary>
	[Serializable]
	public class UnitMaterialSwap
	{
		public Material OriginalMaterial;
		public Material NewMaterial;
	}
}
