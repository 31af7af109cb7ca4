/*
 * Life slot whose inner sprite is white when active and dark grey when spent. On first spawn it
 * wraps the inner sprite in TinySprite effects and sets itself inactive without playing effects.
 * Every spawn resets X scale to 1. SetActive changes the colour only when it differs and, unless
 * told not to, highlights and pops the slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars {
public class CmpLifeContainer : TinyCmp {

	#region Class Data
	
	private const string CMP_NAME = "CmpLifeContainer"; 
	private static GameObject prefab = null;
	
	#endregion Class Data
	
	#region Public Data
	
	[NonSerialized] public bool instafound = false;
	
	[NonSerialized] public Transform CmpLifeContainer_Transform = null;
	[NonSerialized] public Transform CmpLifeContainerInner_Transform = null;
	
	[NonSerialized] public UISprite CmpLifeContainer_UISprite = null;
	[NonSerialized] public UISprite CmpLifeContainerInner_UISprite = null;

	public TinySprite[] effects;
	public bool active;
	#endregion Public Data
	
	#region Private Functions
	
	void Instafind() {
		Dictionary<string, Component> d;
		InstaFinderUtils.Dic(gameObject, out d);
		instafound = true;
		InstaFinderUtils.Set(ref CmpLifeContainer_Transform, "CmpLifeContainer_Transform", d);
		InstaFinderUtils.Set(ref CmpLifeContainerInner_Transform, "CmpLifeContainerInner_Transform", d);
		InstaFinderUtils.Set(ref CmpLifeContainer_UISprite, "CmpLifeContainer_UISprite", d);
		InstaFinderUtils.Set(ref CmpLifeContainerInner_UISprite, "CmpLifeContainerInner_UISprite", d);
	}
	#endregion Private Functions
	
	#region Public Static
	
	
	public static CmpLifeContainer Spawn (Transform parent) {
		var cmp = ObjFromPrefab<CmpLifeContainer>(ref prefab, CMP_NAME, parent);

		if (!cmp.instafound) {
			cmp.Instafind();
			cmp.effects = TinySprite.Init(cmp.CmpLifeContainerInner_UISprite);
			// The initial inactive state is set silently, so a newly built slot does not flash.
			cmp.SetActive(false, false);
		}
		// Runs on every spawn, including reuse, so a pooled slot always starts with X scale 1.
		cmp.transform.SetScaleX(1);
        return cmp;
	}

	#endregion Public Static
	
	#region Public Functions
	public void SetActive(bool active, bool playActiveEffect = true) {
		this.active = active;
		var curColor = CmpLifeContainerInner_UISprite.color;
		// The spent colour is a fixed grey of about 0.18 on each channel at full alpha.
		var newColor = active ? Color.white : new Color(0.1792453f, 0.1792453f, 0.1792453f, 1);
		// Comparing first makes a repeated call with the same state do nothing visible; active is
		// still stored either way.
		if (curColor != newColor) {
			CmpLifeContainerInner_UISprite.color = newColor;
			if (playActiveEffect) {
				effects.RunFuncOnAll( x => {x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight); });
				TinyCR.Pop(CmpLifeContainer_Transform, .2f, .2f);
			}
		}
	}
	override public void Destroy() { 
		base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
	}
	#endregion Public Functions
	
	#region Event Handlers
	#endregion Event Handlers
}
}
