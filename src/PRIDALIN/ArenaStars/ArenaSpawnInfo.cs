using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Where one team's princess starts in an arena; entry 0 is team 0's.
	/// </summary>
	[Serializable]
	public class ArenaSpawnInfo
	{
		public Vector3 princessPosition;
	}
}
