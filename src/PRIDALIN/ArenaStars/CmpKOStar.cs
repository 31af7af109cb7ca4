/*
 * Spawns a pooled star on the screen overlay that flies along a Bezier curve from a point near a
 * world transform to a fixed UI position, then despawns itself. Spawn reuses or creates the
 * instance and caches its child components once. It converts the world spawn point to UI space,
 * tints the tracer particles with the args gradient and starts the flight coroutine. FlyToCR
 * projects the start point again every frame, so the curve stays attached to the moving world
 * parent. On arrival it calls Finished, which fires onDeath before the object goes back to the
 * pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars {
public class CmpKOStar : TinyCmp {

	#region Class Data
	
	private const string CMP_NAME = "CmpKOStar"; 
	private static GameObject prefab = null;
	
	#endregion Class Data
	
	#region Public Data
	
	/// <summary>
	/// Set by Instafind; a reused instance that already has it true skips the component lookup in
	/// Spawn.
	/// </summary>
	[NonSerialized] public bool instafound = false;
	
	[NonSerialized] public ParticleSystem KOTracer_ParticleSystem = null;
	[NonSerialized] public ParticleSystem MagicDust_ParticleSystem = null;
	
	[NonSerialized] public ParticleSystemRenderer KOTracer_ParticleSystemRenderer = null;
	[NonSerialized] public ParticleSystemRenderer MagicDust_ParticleSystemRenderer = null;
	
	[NonSerialized] public TrailRenderer KOTracer_TrailRenderer = null;
	
	[NonSerialized] public Transform CmpKOStar_Transform = null;
	[NonSerialized] public Transform KOTracer_Transform = null;
	[NonSerialized] public Transform MagicDust_Transform = null;
	
	[NonSerialized] public UIWidget CmpKOStar_UIWidget = null;
	
	public Action onDeath;
	public KOStarArgs args;
	public Transform worldParent;
	public Vector2 start;
	public Vector2 end;

	#endregion Public Data
	
	#region Private Functions
	
	void Instafind() {
		Dictionary<string, Component> d;
		InstaFinderUtils.Dic(gameObject, out d);
		instafound = true;
		InstaFinderUtils.Set(ref KOTracer_ParticleSystem, "KOTracer_ParticleSystem", d);
		InstaFinderUtils.Set(ref MagicDust_ParticleSystem, "MagicDust_ParticleSystem", d);
		InstaFinderUtils.Set(ref KOTracer_ParticleSystemRenderer, "KOTracer_ParticleSystemRenderer", d);
		InstaFinderUtils.Set(ref MagicDust_ParticleSystemRenderer, "MagicDust_ParticleSystemRenderer", d);
		InstaFinderUtils.Set(ref KOTracer_TrailRenderer, "KOTracer_TrailRenderer", d);
		InstaFinderUtils.Set(ref CmpKOStar_Transform, "CmpKOStar_Transform", d);
		InstaFinderUtils.Set(ref KOTracer_Transform, "KOTracer_Transform", d);
		InstaFinderUtils.Set(ref MagicDust_Transform, "MagicDust_Transform", d);
		InstaFinderUtils.Set(ref CmpKOStar_UIWidget, "CmpKOStar_UIWidget", d);

	}
	#endregion Private Functions

	#region Public Static
	/// <summary>
	/// The star is always parented to the overlay centre; worldParent only supplies the start
	/// point, which moves with it.
	/// </summary>
	public static CmpKOStar Spawn(KOStarArgs args, Transform worldParent, Vector2 end, Action onDeath = null) {
		var cmp = ObjFromPrefab<CmpKOStar>(ref prefab, CMP_NAME, ScreenOverlay.instance.Center_Transform);

		if (!cmp.instafound) {
			cmp.Instafind();
		}
		// With null args the star is returned idle: no fields are set and no flight is started.
		if (args == null) {
			return cmp;
		}

		cmp.worldParent = worldParent;
		// start is in UI space: worldParent.position offset by spawnOffset, projected through
		// TinyUI.WorldToUI and cut to 2D.
		var worldSpawn = worldParent.position.AddOffset(args.spawnOffset);
		var uiPos = (Vector2) TinyUI.WorldToUI(worldSpawn);
		cmp.start = uiPos;
		cmp.onDeath = onDeath;
		cmp.args = args;
		cmp.end = end;
		// A particle module struct is a handle to the live system, so setting color on this local
		// copy changes the tracer itself.
		ParticleSystem.ColorOverLifetimeModule colorOverLifetime = cmp.KOTracer_ParticleSystem.colorOverLifetime;
		colorOverLifetime.color = args.gradient;

		// The flight starts only after every field it reads has been set.
		GAME.RunCR(cmp.FlyToCR());

		return cmp;
	}

	#endregion Public Static
	
	#region Public Functions
	
	private IEnumerator FlyToCR () {
		var t = 0f;
		TinyCR.Pop(CmpKOStar_Transform, args.popTime, args.popAmount);
		// offset and rot feed MidPointRandOffset, so each star gets its own arc between start and
		// end.
		float offset = UnityEngine.Random.Range(args.offsetMin, args.offsetMax).RandFlip();
		float rot = UnityEngine.Random.Range(args.rotationMin, args.rotationMax);
		var mid = start.MidPointRandOffset(end, offset, rot);
		var bz = new TinyBezier2(start, mid, end);
		// t advances by frame time, and percent is clamped so the overshooting last frame lands
		// exactly on 1. For example, pathTime 0.5 with 0.2s frames gives percent 0.4, 0.8, then
		// 1.0.
		while (t < args.pathTime) {
			t += Time.deltaTime;
			float percent = Mathf.Clamp01(t / args.pathTime);
			// The start point is recomputed and written into bz.A every frame, so the tail of the
			// arc follows worldParent; mid and end stay fixed.
			var worldSpawn = worldParent.position.AddOffset(args.spawnOffset);
			var uiPos = (Vector2)TinyUI.WorldToUI(worldSpawn);
			start = uiPos;
			bz.A = start;
			// A pathCurve with keys remaps linear progress into eased progress; a null or empty
			// curve falls back to linear.
			var animVal = args.pathCurve != null && args.pathCurve.length > 0 ? args.pathCurve.Evaluate(percent) : percent;
			CmpKOStar_Transform.position = bz.Evaluate(animVal);
			// Skipping the yield on the final step lets Finished run in the same frame the star
			// reaches end.
			if (t < args.pathTime) {
				yield return null;
			}
		}
		Finished();
	}

	public void Finished() {
		Destroy();
	}
	
	/// <summary>
	/// onDeath fires before base teardown and despawn; SafeInvoke is used because onDeath defaults
	/// to null.
	/// </summary>
	override public void Destroy() {
		onDeath.SafeInvoke();
		base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
	}

	#endregion Public Functions
	
	#region Event Handlers

	#endregion Event Handlers
}
}
