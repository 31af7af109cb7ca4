/*
 * Inspector settings, under PATH and POP headers, for a star effect's offset ranges, rotation
 * ranges, timing, gradient, curve and pop.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	[System.Serializable]
	public class KOStarArgs
	{
		public Vector2 spawnOffset;
		[Header("PATH")]
		public float offsetMin = 1, offsetMax = 1;
		public float rotationMin = 90, rotationMax = 90;
		public float startDelay;
		public float pathTime = 1;
		public Gradient gradient;
		public AnimationCurve pathCurve;

		[Header("POP")]
		public float popAmount = 0.4f;
		public float popTime = 0.3f;
	}
}
