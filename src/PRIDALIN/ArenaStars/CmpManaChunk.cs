using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars {
/// <summary>
/// One mana point's chunk of the battle HUD's mana bar: a glow over the bar that flashes as the
/// point fills or while the bar is full.
/// </summary>
public class CmpManaChunk : TinyCmp {

	#region Class Data
	
	private const string CMP_NAME = "CmpManaChunk"; 
	private static GameObject prefab = null;
	
	#endregion Class Data
	
	#region Public Data
	
	[NonSerialized] public bool instafound = false;
	
	[NonSerialized] public Transform CmpManaChunk_Transform = null;
	[NonSerialized] public Transform Glow_Transform = null;
	
	[NonSerialized] public UIWidget CmpManaChunk_UIWidget = null;
	[NonSerialized] public UISprite Glow_UISprite = null;

	/// <summary>Seconds a flash takes to fade out.</summary>
	public static float flashTime = 0.3f;
	#endregion Public Data

	Coroutine _flash;
	
	#region Private Functions
	
	void Instafind() {
		Dictionary<string, Component> d;
		InstaFinderUtils.Dic(gameObject, out d);
		instafound = true;
		InstaFinderUtils.Set(ref CmpManaChunk_Transform, "CmpManaChunk_Transform", d);
		InstaFinderUtils.Set(ref Glow_Transform, "Glow_Transform", d);
		InstaFinderUtils.Set(ref CmpManaChunk_UIWidget, "CmpManaChunk_UIWidget", d);
		InstaFinderUtils.Set(ref Glow_UISprite, "Glow_UISprite", d);
	}
	#endregion Private Functions
	
	#region Public Static
	
	public static CmpManaChunk Spawn (Transform parent) {
		var cmp = ObjFromPrefab<CmpManaChunk>(ref prefab, CMP_NAME, parent);

		if (!cmp.instafound) {
			cmp.Instafind();
		}
		// A pooled chunk may come back mid-flash or tinted.
		cmp.StopFlash();
		cmp.Glow_UISprite.color = Color.white;
		cmp.Glow_UISprite.alpha = 0;
		return cmp;
	}

	#endregion Public Static
	
	#region Public Functions
	/// <summary>Lights the glow at once and fades it out.</summary>
	public void Flash() {
		StopFlash();
		_flash = MonoBehaviorUtility.StartCR(TinyCR.Fade(x => { Glow_UISprite.alpha = x; }, 1, 0, flashTime, null, 0f, () => { _flash = null; }));
	}
	void StopFlash() {
		if (_flash != null) {
			MonoBehaviorUtility.StopCR(_flash);
			_flash = null;
		}
	}
	override public void Destroy() { 
		base.Destroy();
		StopFlash();
		TinyObjectPooling.Despawn(this, CMP_NAME);
	}
	#endregion Public Functions
}
}
