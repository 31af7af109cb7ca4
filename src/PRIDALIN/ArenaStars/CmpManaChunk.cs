using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars {
/// <summary>
/// One chunk of the mana bar, one for each point of mana. Its glow sits over it unseen and flashes
/// up when the chunk fills or the full bar runs its flash along the chunks.
/// </summary>
public class CmpManaChunk : TinyCmp {

	#region Class Data
	
	private const string CMP_NAME = "CmpManaChunk"; 
	private static GameObject prefab = null;
	/// <summary>Seconds the glow takes to fade out after a flash.</summary>
	private const float FLASH_TIME = 0.35f;
	
	#endregion Class Data
	
	#region Public Data
	
	[NonSerialized] public bool instafound = false;
	
	[NonSerialized] public Transform CmpManaChunk_Transform = null;
	[NonSerialized] public Transform Glow_Transform = null;
	
	[NonSerialized] public UIWidget CmpManaChunk_UIWidget = null;
	[NonSerialized] public UISprite Glow_UISprite = null;

	private Coroutine _flashCR;
	#endregion Public Data
	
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

	void StopFlash() {
		if (_flashCR != null) {
			MonoBehaviorUtility.StopCR(_flashCR);
			_flashCR = null;
		}
	}
	#endregion Private Functions

	#region Public Static
	
	public static CmpManaChunk Spawn (Transform parent) {
		var cmp = ObjFromPrefab<CmpManaChunk>(ref prefab, CMP_NAME, parent);

		if (!cmp.instafound) {
			cmp.Instafind();
		}
		// A pooled chunk may come back mid-flash, so its glow starts hidden again.
		cmp.StopFlash();
		cmp.Glow_UISprite.alpha = 0;
        return cmp;
	}

	#endregion Public Static
	
	#region Public Functions
	/// <summary>
	/// Shows the glow at full strength and fades it out; a flash still running starts over.
	/// </summary>
	public void Flash() {
		StopFlash();
		_flashCR = MonoBehaviorUtility.StartCR(TinyCR.Fade(alpha => Glow_UISprite.alpha = alpha, 1, 0, FLASH_TIME, null, 0f, () => _flashCR = null));
	}

	override public void Destroy() { 
		StopFlash();
		base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
	}
	#endregion Public Functions
}
}
