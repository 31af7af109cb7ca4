using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Developer switches the definitions can turn on.
	/// </summary>
	[Serializable]
	public class DebugFlags
	{
		public bool showSearchingCount;
		public bool showMakeAiGoNow;
	}
}
