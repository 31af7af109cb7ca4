using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A sound that loops for as long as a unit plays the given animation.
	/// </summary>
	[Serializable]
	public class LoopSoundAnimPair
	{
		public eSpineAnimationType animation;
		public eSoundFXType sound;
	}
}
