using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The battle camera's move on the match's last knock-out: zoom in on the fallen princess,
	/// pause, let the losing team fall, zoom back out.
	/// </summary>
	[Serializable]
	public class LastKOData
	{
		public float zoomInFactor = 0.6f;
		public float zoomInTime = 0.5f;
		public float zoomInPauseTime = 1f;
		public float losingTeamDeathDelay = 0.5f;
		public float zoomOutTime = 0.5f;
		/// <summary>The time scale the battle runs at through the last knock-out.</summary>
		public float slowMoTimeScale = 0.3f;
	}
}
