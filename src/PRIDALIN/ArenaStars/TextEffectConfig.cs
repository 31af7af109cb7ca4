using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// How a floating text shows: its colours, how far it drifts over its life, and the curves
	/// that shape the drift, its scale and its alpha over that life (0 to 1).
	/// </summary>
	[Serializable]
	public class TextEffectConfig
	{
		public Color color = Color.white;
		public Color outlineColor = Color.black;
		public int fontSize = 40;
		public float lifeTime = 1f;
		public Vector2 moveOffset = new Vector2(0f, 80f);
		public AnimationCurve moveCurve;
		public AnimationCurve scaleCurve;
		public AnimationCurve alphaCurve;
	}
}
