/*
 * Animates small reward pips that fly across the screen overlay toward a target point.
 * ChestPipArgs and VisualExplodeArgs hold inspector-tuned ranges. Spawn takes a pooled pip, styles
 * its icon and trail, then starts either a random burst from VisualExplodeArgs followed by the
 * flight, or the flight alone. The flight follows a three-point curve with a randomized middle
 * point and scales the pip and its trail width along a curve. It ends by destroying the pip, which
 * fires onDeath and returns it to the pool, while a static list shared by all instances tracks
 * live pips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars
{

//===PATH MATH===//
[Serializable]
public class ChestPipArgs { // THIS IS WHAT ALLOWS THE INSPECTOR TO SHOW THESE VALS
	[Header("PATH")]
	public float offsetMin = 1f;
	/// <summary>
	/// Min/max ranges from which FlyToCR picks a random offset and rotation for the curve's middle
	/// point.
	/// </summary>
	public float offsetMax = 1f;
	public float rotationMin = 90f;
	public float rotationMax = 90f;
	public float pathTime = 1f; 
	/// <summary>
	/// Added to the parent's position to get the starting point, both at spawn and on each frame
	/// the pip follows its parent.
	/// </summary>
	public Vector2 spawnOffset;
	/// <summary>
	/// When false, the curve's start is re-read from the parent every frame.
	/// </summary>
	public bool ignoreFollowParent;
	public AnimationCurve pathCurve; 
	public float startDelay;
	[Header("Scale")]
	public float scaleMin = 1f;
	public float scaleMax = 2f;
	public AnimationCurve scaleCurve;
	[Header("Toggles")]
	public bool useCircleMask;
	public bool useOutterBG;
	[Header("Start Explosion")]
	public VisualExplodeArgs visualExplodeStart;

	[Header("ItemSpawned")]
	public AnimationCurve itemPathCurve;
	public float itemPathTime;
	public float itemShowBulgeTime;
	public AnimationCurve itemShowBulgeCurveOut;
	public AnimationCurve itemShowBulgeCurveIn;
	public TinySprite.HighlightArgs itemShowHighlight;
	public TinySprite.HighlightArgs itemFinalShowHighlight;
	public Vector3 itemStartScale = new Vector3(1.5f,1.5f);
	public Vector3 itemBulgeToScale = new Vector3(2f,2f);
	public Vector3 itemBulgeToFinishedScale = new Vector3(1.4f,1.4f);
	public float itemWaitTime = 2f;

}



//===EXPLODE MATH===//
[Serializable]
public class VisualExplodeArgs 
{ 
	public float lifeTimeMin, lifeTimeMax;
	public Vector2 spawnOffsetMin, spawnOffsetMax;
	public bool randomFlipDirX;
	public Vector2 dirMin, dirMax;
	public float distanceMin, distanceMax;
	public float heightMin = 1f, heightMax = 1f;
	public AnimationCurve heightCurve, distanceCurve;
	public float scaleMin = 1f, scaleMax = 1f;
	
	// SETS UP STARTPOS, FINALDIR, GOTOPOS, THEN LERPS, ONE CR
	public IEnumerator ProcessCR( Transform t, Vector2 startPos,  float trailRendererStartWidth = 0, TrailRenderer trail = null, float scaleMult = 1)
	{
		// The start gets a random offset per axis, and then direction and distance are rolled
		// once, so each burst lands at its own fixed point.
		startPos = startPos.AddOffset( new Vector2( UnityEngine.Random.Range(spawnOffsetMin.x,spawnOffsetMax.x), UnityEngine.Random.Range(spawnOffsetMin.y,spawnOffsetMax.y) ) );
		Vector2 finalDir = new Vector2( UnityEngine.Random.Range(dirMin.x,dirMax.x), UnityEngine.Random.Range(dirMin.y,dirMax.y) );
		if( randomFlipDirX ) {
			finalDir = finalDir.RandomFlipX();
		}
		Vector2 GoToPos = startPos + finalDir*UnityEngine.Random.Range(distanceMin,distanceMax);
		
		float selfTime = 0;
		float lifeTime = UnityEngine.Random.Range(lifeTimeMin,lifeTimeMax);
		while( selfTime < lifeTime ) {
			selfTime += Time.deltaTime;
			float percent = Mathf.Clamp01( selfTime / lifeTime );
			// Missing or empty curves fall back to linear progress, and scale follows the height
			// curve rather than a curve of its own. Example: heightMin 0, heightMax 2 and a height
			// value of 0.5 lift the pip 1 unit above the straight line.
			float heightVal = heightCurve != null && heightCurve.length > 0 ? heightCurve.Evaluate( percent ) : percent;
			float distVal = distanceCurve != null && distanceCurve.length > 0 ? distanceCurve.Evaluate( percent ) : percent;
			float finalAddedHeight = Mathf.Lerp(heightMin,heightMax,heightVal);
			float finalScale = Mathf.Lerp(scaleMin,scaleMax,heightVal) * scaleMult;
			float finalWidth = finalScale * trailRendererStartWidth;
			if( trail != null ) {
				trail.startWidth = finalWidth;
			}
			t.localScale = new Vector3( finalScale, finalScale );
			// LerpUnclamped lets a distance curve value above 1 overshoot the target.
			Vector2 finalPos = Vector2.LerpUnclamped( startPos, GoToPos, distVal ).AddY( finalAddedHeight );
			t.position = finalPos;
			// There is no yield on the last step, so the final snap to GoToPos, which carries no
			// height lift, happens in the same frame. A lifetime of zero skips the loop and only
			// sets the position.
			if( selfTime < lifeTime ) { yield return null; }
		}
		t.position = GoToPos;
	}
}


//===CMP CHEST PIP w/ BEZIER IMPLEMENTATION===//
public class CmpChestPip : TinyCmp {
	
	private const string CMP_NAME = "CmpChestPip";
	private static GameObject prefab;
	/// <summary>
	/// Shared by every pip: Spawn adds each instance and Destroy removes it.
	/// </summary>
	public static List<CmpChestPip> currentChestPips = new List<CmpChestPip>();
	
	// Prefab Components //
	
	[System.NonSerialized]
	public bool instafound;
	[System.NonSerialized]
	public ParticleSystem KOTracer_ParticleSystem;
	[System.NonSerialized]
	public ParticleSystemRenderer KOTracer_ParticleSystemRenderer;
	[System.NonSerialized]
	public TrailRenderer KOTracer_TrailRenderer;
	[System.NonSerialized]
	public Transform CmpChestPip_Transform;
	[System.NonSerialized]
	public Transform MiniIcon_Transform;
	[System.NonSerialized]
	public Transform MiniIconBG_Transform;
	[System.NonSerialized]
	public Transform KOTracer_Transform;
	[System.NonSerialized]
	public UISprite MiniIcon_UISprite;
	[System.NonSerialized]
	public UISprite MiniIconBG_UISprite;
	[System.NonSerialized]
	public UIWidget CmpChestPip_UIWidget;
	void Instafind() {
		//===INSTAFINDER START - DO NOT CHANGE OR MOVE THIS LINE!===//
		Dictionary<string, Component> comps;
		InstaFinderUtils.Dic( this.gameObject, out comps );
		instafound = true;
		
		InstaFinderUtils.Set( ref KOTracer_ParticleSystem, "KOTracer_ParticleSystem", comps );
		InstaFinderUtils.Set( ref KOTracer_ParticleSystemRenderer, "KOTracer_ParticleSystemRenderer", comps );
		InstaFinderUtils.Set( ref KOTracer_TrailRenderer, "KOTracer_TrailRenderer", comps );
		InstaFinderUtils.Set( ref CmpChestPip_Transform, "CmpChestPip_Transform", comps );
		InstaFinderUtils.Set( ref MiniIcon_Transform, "MiniIcon_Transform", comps );
		InstaFinderUtils.Set( ref MiniIconBG_Transform, "MiniIconBG_Transform", comps );
		InstaFinderUtils.Set( ref KOTracer_Transform, "KOTracer_Transform", comps );
		InstaFinderUtils.Set( ref MiniIcon_UISprite, "MiniIcon_UISprite", comps );
		InstaFinderUtils.Set( ref MiniIconBG_UISprite, "MiniIconBG_UISprite", comps );
		InstaFinderUtils.Set( ref CmpChestPip_UIWidget, "CmpChestPip_UIWidget", comps );
		//===INSTAFINDER END===//
		
		
		UIWidget[] widgets = CmpChestPip_Transform.GetComponentsInChildren<UIWidget>();
		widgets.Foreach( w=>{ _initialDepths.Add( w, w.depth ); } );
	}
	
	public Action onDeath;
	public ChestPipArgs args;
	public Transform worldParent;
	public Vector2 start;
	public Vector2 end;
	public TinySprite ts;
	/// <summary>
	/// Trail width read from the prefab on first setup; each frame's width is this base times the
	/// current scale.
	/// </summary>
	public float startWidth;
	public float pathTime;
	public float speedMult = 1f;
	public float scaleMult = 1f;
	
	public static CmpChestPip Spawn( ChestPipArgs args, Transform worldParent, Vector2 end, Gradient tail, Gradient glow, Color iconColor, Action onDeath = null, float pathTime = -1, string alternateIcon = null, UIAtlas alternateAtlas = null, float scaleMult = 1f, bool useUIWorldPos = false, int index = 0 ) {
		var obj = ObjFromPrefab<CmpChestPip>(ref prefab, CMP_NAME, ScreenOverlay.instance.Center_Transform);
		// Runs once per instance, so a reused pip keeps its cached components, its base width and
		// its TinySprite wrapper.
		if( !obj.instafound ) {
			obj.Instafind();
			obj.startWidth = obj.KOTracer_TrailRenderer.startWidth;
			obj.ts = new TinySprite();
			obj.ts.Init( obj.MiniIcon_UISprite );
		}
		currentChestPips.Add(obj);
		// With no args the pip is listed but no flight starts, so it stays where it is until
		// something calls Destroy.
		if( args == null ) { return obj;  }
		obj.MiniIcon_UISprite.atlas = GameDefinition.uiAtlas;
		obj.speedMult = 1;
		obj.scaleMult = scaleMult;
		obj.KOTracer_TrailRenderer.Clear();
		obj.worldParent = worldParent;
		// useUIWorldPos treats the parent position as already in overlay space; otherwise the
		// position is converted with WorldToUI.
		Vector2 worldPos = (Vector2)( useUIWorldPos ? worldParent.position.AddOffset( args.spawnOffset ) : TinyUI.WorldToUI( worldParent.position.AddOffset( args.spawnOffset ) ) );
		obj.start = worldPos;
		obj.onDeath = onDeath;
		obj.args = args;
		// Any value above -1, zero included, overrides the inspector path time.
		obj.pathTime = pathTime > -1 ? pathTime : obj.args.pathTime;
		
		// Each index takes two depth slots so that icon and background pairs of different pips
		// never interleave. The background sits one below its icon.
		obj.MiniIcon_UISprite.depth = 55 + (index*2);
		obj.MiniIconBG_UISprite.depth = 54 + (index*2);
		obj.end = end;
		ParticleSystem.ColorOverLifetimeModule cm = obj.KOTracer_ParticleSystem.colorOverLifetime;
		cm.color = glow;
		obj.KOTracer_TrailRenderer.colorGradient = tail;
		obj.MiniIcon_UISprite.color = iconColor;
		obj.MiniIcon_UISprite.spriteName = !string.IsNullOrEmpty( alternateIcon ) ? alternateIcon : "UnitInfo_CloseButton_Icon";
		if( alternateAtlas != null ) {
			obj.MiniIcon_UISprite.atlas = alternateAtlas;
		}
		obj.ts.UseCircleMask( args.useCircleMask );
		obj.KOTracer_TrailRenderer.sortingLayerName = "FG";
		obj.MiniIconBG_Transform.SetActive( args.useOutterBG );
		// A positive minimum burst lifetime selects the burst-then-fly path.
		if( args.visualExplodeStart.lifeTimeMin > 0 ) {
			GAME.RunCR( obj.ExplodeThenFlyCR() );
		}
		else {
			GAME.RunCR( obj.FlyToCR() );
		}
		return obj;
	} 
	
	IEnumerator ExplodeThenFlyCR() {
		yield return GAME.RunCR( args.visualExplodeStart.ProcessCR( transform, start, startWidth, KOTracer_TrailRenderer, scaleMult ) );
		// The burst's landing spot becomes the curve start.
		start = transform.position;
		GAME.RunCR( FlyToCR() );
	}
	
	IEnumerator FlyToCR() {
		float offset = UnityEngine.Random.Range(args.offsetMin,args.offsetMax);
		float rot = UnityEngine.Random.Range(args.rotationMin,args.rotationMax);
		// The middle control point is set off from the line at a random distance and angle and
		// stays fixed for the whole flight; only the start may move.
		Vector2 mid = start.MidPointRandOffset( end, offset, rot );
		TinyBezier2 bz = new TinyBezier2( start, mid, end );
		float selfTime = 0;
		// A pathTime of zero skips the loop, so Finished runs without moving the pip.
		while( selfTime < pathTime) {
			selfTime += Time.deltaTime;
			float percent = Mathf.Clamp01( selfTime / pathTime );
			if( !args.ignoreFollowParent ) {
				Vector2 updatedStart = (Vector2)TinyUI.WorldToUI( worldParent.position.AddOffset( args.spawnOffset ) );
				start = updatedStart;
				bz.A = start;
			}
			float animVal = args.pathCurve != null && args.pathCurve.length > 0 ? args.pathCurve.Evaluate( percent ) : percent;
			float scaleVal = args.scaleCurve != null && args.scaleCurve.length > 0 ? args.scaleCurve.Evaluate( percent ) : percent;
			float finalScale = Mathf.Lerp( args.scaleMin, args.scaleMax, scaleVal ) * scaleMult;
			float finalWidth = finalScale * startWidth;
			KOTracer_TrailRenderer.startWidth = finalWidth;
			CmpChestPip_Transform.localScale = new Vector3( finalScale, finalScale );
			CmpChestPip_Transform.position = bz.Evaluate(animVal);
			// The last-frame rule matches the burst: there is no yield after reaching full
			// progress, so Finished runs in that frame.
			if( selfTime < pathTime) { yield return null; }
		}
		Finished();
	}
	
	public void Finished() {
		Destroy();                                    
	}
	
	/// <summary>
	/// Deregisters the pip and fires the callback before the base teardown and the return to the
	/// pool.
	/// </summary>
	public override void Destroy()
	{ 
		currentChestPips.Remove(this);
		onDeath.SafeInvoke();
		base.Destroy();
		TinyObjectPooling.Despawn(this,CMP_NAME);
	}
}

}
