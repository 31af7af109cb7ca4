using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars {
/// <summary>
/// One chevron of a player's rank in the battle HUD: lit up to the rank, dark past it. A lit
/// chevron takes its colour from its place along the row.
/// </summary>
public class CmpRankChevron : TinyCmp {

	#region Class Data
	
	private const string CMP_NAME = "CmpRankChevron"; 
	private static GameObject prefab = null;
	
	#endregion Class Data
	
	#region Public Data
	
	[NonSerialized] public bool instafound = false;
	
	[NonSerialized] public Transform CmpRankChevron_Transform = null;
	[NonSerialized] public Transform Chevron_Transform = null;
	
	[NonSerialized] public UISprite Chevron_UISprite = null;

	/// <summary>Lit colours from the first chevron (0) to the last (1).</summary>
	public static Gradient litColors = new Gradient();
	/// <summary>The colour of a chevron past the rank.</summary>
	public static Color darkColor = new Color(0.1792453f, 0.1792453f, 0.1792453f, 1);

	public TinySprite[] effects;
	public bool active;
	#endregion Public Data
	
	#region Private Functions
	
	void Instafind() {
		Dictionary<string, Component> d;
		InstaFinderUtils.Dic(gameObject, out d);
		instafound = true;
		InstaFinderUtils.Set(ref CmpRankChevron_Transform, "CmpRankChevron_Transform", d);
		InstaFinderUtils.Set(ref Chevron_Transform, "Chevron_Transform", d);
		InstaFinderUtils.Set(ref Chevron_UISprite, "Chevron_UISprite", d);
	}
	#endregion Private Functions
	
	#region Public Static
	
	public static CmpRankChevron Spawn (Transform parent) {
		var cmp = ObjFromPrefab<CmpRankChevron>(ref prefab, CMP_NAME, parent);

		if (!cmp.instafound) {
			cmp.Instafind();
			cmp.effects = TinySprite.Init(new UIWidget[] { cmp.Chevron_UISprite });
		}
		cmp.SetActive(false, 0, false);
		return cmp;
	}

	#endregion Public Static
	
	#region Public Functions
	/// <summary>
	/// Lights or darkens the chevron; ratio is its place along the row (0 first, 1 last). A
	/// chevron that changes colour flashes and pops when playActiveEffect is set.
	/// </summary>
	public void SetActive(bool active, float ratio, bool playActiveEffect = true) {
		this.active = active;
		var newColor = active ? litColors.Evaluate(float.IsNaN(ratio) ? 0 : Mathf.Clamp01(ratio)) : darkColor;
		if (Chevron_UISprite.color != newColor) {
			Chevron_UISprite.color = newColor;
			// The flash returns to the colour the chevron has now.
			effects.RunFuncOnAll(x => { x.originalColor = newColor; });
			if (playActiveEffect) {
				effects.RunFuncOnAll(x => { x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight); });
				TinyCR.Pop(CmpRankChevron_Transform, .2f, .2f);
			}
		}
	}
	override public void Destroy() { 
		base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
	}
	#endregion Public Functions
}
}
