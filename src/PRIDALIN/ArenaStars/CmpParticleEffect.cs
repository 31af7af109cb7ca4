/*
 * Shows a particle prefab as an overlay on the UI and keeps a static list of live effects that a
 * per-frame tick cleans up. Spawn instantiates the prefab inside a pooled holder, and SetToUI
 * rescales it, moves it to the UI layer and forces every renderer to a shared quad mesh. Each
 * particle system is set to destroy itself when it stops. Unless infiniteLife is set, looping is
 * switched off after args.lifeTime so the systems finish and vanish. TickCurrent then sees that
 * every recorded system is gone and fully kills the holder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Settings for one effect; rotation converts to Euler angles with a z angle of zero, and scale is
/// applied uniformly on all three axes.
/// </summary>
[Serializable]
public class ParticleEffectArgs
{
	public GameObject prefab;
	public Vector2 spawnOffset;
	public Vector2 rotation;
	public float lifeTime;
	public float sizeOffset;
	public float scale;
}

namespace PRIDALIN.ArenaStars
{
	public class CmpParticleEffect : TinyCmp
	{
		private const string CMP_NAME = "CmpParticleEffect";

		public static List<CmpParticleEffect> currentEffects = new List<CmpParticleEffect>();

		private static GameObject prefab;
		public static Mesh quad;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpParticleEffect_Transform;
		[NonSerialized] public UIWidget CmpParticleEffect_UIWidget;
		public ParticleEffectArgs args;
		public GameObject spawnedInEffect;
		public bool infiniteLife;
		public List<ParticleSystem.MinMaxCurve> originalStartSizes = new List<ParticleSystem.MinMaxCurve>();
		public Func<bool> isVisible;
		public List<ParticleSystem> systems = new List<ParticleSystem>();
		public List<ParticleSystemRenderer> renderers = new List<ParticleSystemRenderer>();

		/// <summary>
		/// Runs once per instance because of the instafound guard, which matters since adding the
		/// same widget to _initialDepths a second time would throw.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> dicOfNameToComponents;
			InstaFinderUtils.Dic(gameObject, out dicOfNameToComponents);

			instafound = true;

			InstaFinderUtils.Set(ref CmpParticleEffect_Transform, "CmpParticleEffect_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CmpParticleEffect_UIWidget, "CmpParticleEffect_UIWidget", dicOfNameToComponents);

			UIWidget[] widgets = CmpParticleEffect_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w =>
			{
				_initialDepths.Add(w, w.depth);
			});
		}

		public static CmpParticleEffect Spawn(ParticleEffectArgs args, Vector2 worldPos, bool infiniteLife = false, Func<bool> isVisible = null)
		{
			CmpParticleEffect cmp = TinyCmp.ObjFromPrefab<CmpParticleEffect>(ref prefab, CMP_NAME, ScreenOverlay.instance.transform);
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			cmp.isVisible = isVisible;
			// These lists are emptied because a reused holder still holds entries from its
			// previous effect.
			cmp.systems.Clear();
			cmp.renderers.Clear();
			cmp.originalStartSizes.Clear();
			cmp.infiniteLife = infiniteLife;
			cmp.transform.position = new Vector3(worldPos.x, worldPos.y, 0).AddOffset(args.spawnOffset);
			cmp.transform.rotation = Quaternion.Euler(args.rotation);
			cmp.args = args;
			// With no prefab the holder is returned to the pool right away and never enters
			// currentEffects.
			if (args.prefab == null)
			{
				cmp.Destroy();
			}
			else
			{
				cmp.spawnedInEffect = UnityEngine.Object.Instantiate(args.prefab, cmp.transform, false);
				if (cmp.spawnedInEffect != null)
				{
					cmp.SetToUI(cmp.spawnedInEffect);
					if (!infiniteLife)
					{
						// The lifetime callback checks that the holder still shows this same
						// instance, so a holder reused for a later effect is not cut short by an
						// old timer.
						GameObject effect = cmp.spawnedInEffect;
						MonoBehaviorUtility.DelayedFunction(() =>
						{
							if (cmp.spawnedInEffect == effect)
							{
								cmp.TurnOffLooping();
							}
						}, args.lifeTime);
					}
				}
				else
				{
					cmp.FullKill();
				}
				currentEffects.Add(cmp);
			}
			return cmp;
		}

		public static void TickCurrent(float dt)
		{
			// Iterates backwards so RemoveAt does not skip the next entry. An effect whose prefab
			// held no particle systems has zero systems and zero dead ones, so it is killed on the
			// first tick.
			for (int i = currentEffects.Count - 1; i > -1; i--)
			{
				CmpParticleEffect cmp = currentEffects[i];

				int deadEffectCount = 0;
				int systemsCount = cmp.systems.Count;
				for (int j = 0; j < systemsCount; j++)
				{
					deadEffectCount += cmp.systems[j] == null ? 1 : 0;
				}
				if (cmp.gameObject == null || deadEffectCount == systemsCount)
				{
					cmp.FullKill();
					currentEffects.RemoveAt(i);
				}
				else
				{
					if (cmp.isVisible != null)
					{
						cmp.SetEffectActive(cmp.isVisible());
					}
				}
			}
		}

		/// <summary>
		/// Only stops new emission cycles; existing particles play out, and the Destroy stop action
		/// set in SetToUI then removes each system.
		/// </summary>
		public void TurnOffLooping()
		{
			for (int i = 0; i < systems.Count; i++)
			{
				ParticleSystem system = systems[i];
				if (system == null)
				{
					continue;
				}
				ParticleSystem.MainModule main = system.main;
				if (main.loop)
				{
					main.loop = false;
				}
			}
		}

		public void SetEffectActive(bool active)
		{
			if (spawnedInEffect != null)
			{
				spawnedInEffect.transform.SetActive(active);
			}
		}

		void SetToUI(GameObject effect)
		{
			effect.transform.localScale = new Vector3(args.scale, args.scale, args.scale);

			Transform[] ts = effect.GetComponentsInChildren<Transform>();
			foreach (Transform t in ts)
			{
				t.gameObject.layer = LayerMask.NameToLayer("UI");

				ParticleSystem system = t.GetComponent<ParticleSystem>();
				ParticleSystemRenderer ren = t.GetComponent<ParticleSystemRenderer>();

				if (system)
				{
					systems.Add(system);

					ParticleSystem.MainModule main = system.main;
					// Self-destruction on stop is what later makes entries in systems compare
					// equal to null, which TickCurrent counts as dead.
					main.stopAction = ParticleSystemStopAction.Destroy;

					ParticleSystem.MinMaxCurve originalStartSize = main.startSize;
					originalStartSizes.Add(originalStartSize);
					// Only a positive constant start size is offset: a constant of 1.5 with
					// sizeOffset 0.2 becomes 1.7, while a constant of 0 is left unchanged.
					if (originalStartSize.constant > 0)
					{
						ParticleSystem.MinMaxCurve startSize = originalStartSize;
						startSize.constant += args.sizeOffset;
						main.startSize = startSize;
					}
				}

				if (ren)
				{
					renderers.Add(ren);

					ren.sortingLayerName = "FG";
					ren.renderMode = ParticleSystemRenderMode.Mesh;
					ren.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
					ren.receiveShadows = false;
					ren.maskInteraction = SpriteMaskInteraction.None;
					ren.sortMode = ParticleSystemSortMode.None;
					ren.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
					ren.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

					if (quad == null)
					{
						quad = GetQuad();
					}
					ren.mesh = quad;

					// Added to the renderer's existing order, so relative order between the
					// effect's own renderers is kept.
					ren.sortingOrder += 9999;
				}
			}
		}

		/// <summary>
		/// Builds a unit square centred on the origin from two triangles. Its normals face negative
		/// z, and its UV corners match the vertex positions.
		/// </summary>
		public Mesh GetQuad()
		{
			return new Mesh
			{
				name = "TinyQuad",
				vertices = new[]
				{
					new Vector3(-0.5f, -0.5f, 0f),
					new Vector3( 0.5f,  0.5f, 0f),
					new Vector3( 0.5f, -0.5f, 0f),
					new Vector3(-0.5f,  0.5f, 0f)
				},
				triangles = new[] { 0, 1, 2, 1, 0, 3 },
				normals = new[]
				{
					-Vector3.forward,
					-Vector3.forward,
					-Vector3.forward,
					-Vector3.forward
				},
				uv = new[]
				{
					new Vector2(0, 0),
					new Vector2(1, 1),
					new Vector2(1, 0),
					new Vector2(0, 1)
				}
			};
		}

		/// <summary>
		/// Destroys the instantiated effect first and then returns the holder to the pool.
		/// </summary>
		public void FullKill()
		{
			if (spawnedInEffect != null)
			{
				UnityEngine.Object.Destroy(spawnedInEffect);
			}
			Destroy();
		}
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
