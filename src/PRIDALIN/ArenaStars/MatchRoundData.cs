using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One round of a match; it begins once the match time passes roundTime.
	/// </summary>
	[Serializable]
	public class MatchRoundData
	{
		public float roundTime;
	}
}
