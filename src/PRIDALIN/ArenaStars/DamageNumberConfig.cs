using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// How damage or heal numbers show over a unit: one text colour per colour variation (1 for
	/// ours, 2 for theirs), a random spread around the unit, how far they rise over their life,
	/// and the curves of rise, scale and alpha over that life (0 to 1).
	/// </summary>
	[Serializable]
	public class DamageNumberConfig
	{
		public Color[] colorVariations = new Color[] { Color.white, Color.white };
		public int fontSize = 36;
		public float lifeTime = 0.8f;
		public Vector2 spawnOffset = new Vector2(0f, 40f);
		public Vector2 randomSpread = new Vector2(20f, 10f);
		public float riseAmount = 60f;
		public AnimationCurve riseCurve;
		public AnimationCurve scaleCurve;
		public AnimationCurve alphaCurve;

		/// <summary>
		/// Variations count from 1; one outside the list takes the nearest colour there is.
		/// </summary>
		public Color GetColor(int colorVariation)
		{
			if (colorVariations == null || colorVariations.Length == 0)
			{
				return Color.white;
			}
			return colorVariations[Mathf.Clamp(colorVariation - 1, 0, colorVariations.Length - 1)];
		}
	}
}
