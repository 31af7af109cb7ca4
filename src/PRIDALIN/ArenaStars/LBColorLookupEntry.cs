using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The colours of a leaderboard row for one rank: the row backing and the outline of its text.
	/// </summary>
	[Serializable]
	public class LBColorLookupEntry
	{
		public Color bgColor = Color.gray;
		public Color outlineColor = Color.black;
	}
}
