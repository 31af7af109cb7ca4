/*
 * Collects every SpriteRenderer and ParticleSystem under this object once in Awake, then SetColor
 * and SetAlpha apply a tint or an alpha to each of them. Renderers and particle systems added
 * after Awake are not included.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class Renderers : MonoBehaviour
	{
		[System.NonSerialized]
		public SpriteRenderer[] renderers;
		[System.NonSerialized]
		public ParticleSystem[] particleSystems;
		[System.NonSerialized]
		public float currentAlpha = 1.0f;

		private void Awake()
		{
			renderers = this.transform.GetComponentsInChildren<SpriteRenderer>();
			particleSystems = this.transform.GetComponentsInChildren<ParticleSystem>();
			currentAlpha = 1.0f;
		}

		public void SetColor(Color color)
		{
			renderers.RunFuncOnAll(r =>
			{
				r.color = color;
			});
		}

		public void SetAlpha(float alpha)
		{
			// currentAlpha remembers the last alpha applied; SetColor does not update it.
			currentAlpha = alpha;
			renderers.RunFuncOnAll(r =>
			{
				r.color = r.color.SetAlpha(alpha);
			});

			particleSystems.RunFuncOnAll(p =>
			{
				// MinMaxGradient is a struct copy, so the edited gradient has to be written back
				// to startColor for the alpha change to reach the particle system.
				var m = p.main;
				ParticleSystem.MinMaxGradient c = m.startColor;
				c.colorMin = c.colorMin.SetAlpha(alpha);
				c.colorMax = c.colorMax.SetAlpha(alpha);
				m.startColor = c;
			});
		}
	}
}
