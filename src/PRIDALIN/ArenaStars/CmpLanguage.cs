/*
 * Flag tile in a language picker: it shows the flag sprite for one language, marks itself selected
 * when that language is current, and reports flag clicks to a callback. Spawn takes a pooled
 * instance. Only on first use does it cache child components, record widget depths and wire the
 * flag button. SetContent stores the language and callback and redraws, and Refresh can be called
 * again whenever the current language changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars {
public class CmpLanguage : TinyCmp {

	#region Class Data
	
	private const string CMP_NAME = "CmpLanguage"; 
	private static GameObject prefab = null;
	
	#endregion Class Data
	
	#region Public Data
	
	[NonSerialized] public bool instafound = false;
	
	[System.NonSerialized] public BoxCollider2D Selected_BoxCollider2D = null;
	[System.NonSerialized] public BoxCollider2D Purple_BoxCollider2D = null;
	[System.NonSerialized] public BoxCollider2D Flag_BoxCollider2D = null;
	
	[System.NonSerialized] public TinyButton Selected_TinyButton = null;
	[System.NonSerialized] public TinyButton Purple_TinyButton = null;
	[System.NonSerialized] public TinyButton Flag_TinyButton = null;
	
	[System.NonSerialized] public Transform CmpLanguage_Transform = null;
	[System.NonSerialized] public Transform Selected_Transform = null;
	[System.NonSerialized] public Transform Purple_Transform = null;
	[System.NonSerialized] public Transform Flag_Transform = null;
	
	[NonSerialized] public UISprite Selected_UISprite = null;
	[NonSerialized] public UISprite Purple_UISprite = null;
	[NonSerialized] public UISprite Flag_UISprite = null;
	
	public eTinyLocLanguage language;
	public Action<eTinyLocLanguage> clickCallback;
	
	#endregion Public Data
	
	#region Private Functions
	
	void Instafind() {
		Dictionary<string, Component> d;
		InstaFinderUtils.Dic(gameObject, out d);
		instafound = true;
		InstaFinderUtils.Set(ref Selected_BoxCollider2D, "Selected_BoxCollider2D", d);
		InstaFinderUtils.Set(ref Purple_BoxCollider2D, "Purple_BoxCollider2D", d);
		InstaFinderUtils.Set(ref Flag_BoxCollider2D, "Flag_BoxCollider2D", d);
		InstaFinderUtils.Set(ref Selected_TinyButton, "Selected_TinyButton", d);
		InstaFinderUtils.Set(ref Purple_TinyButton, "Purple_TinyButton", d);
		InstaFinderUtils.Set(ref Flag_TinyButton, "Flag_TinyButton", d);
		InstaFinderUtils.Set(ref CmpLanguage_Transform, "CmpLanguage_Transform", d);
		InstaFinderUtils.Set(ref Selected_Transform, "Selected_Transform", d);
		InstaFinderUtils.Set(ref Purple_Transform, "Purple_Transform", d);
		InstaFinderUtils.Set(ref Flag_Transform, "Flag_Transform", d);
		InstaFinderUtils.Set(ref Selected_UISprite, "Selected_UISprite", d);
		InstaFinderUtils.Set(ref Purple_UISprite, "Purple_UISprite", d);
		InstaFinderUtils.Set(ref Flag_UISprite, "Flag_UISprite", d);

		var widgets = CmpLanguage_Transform.GetComponentsInChildren<UIWidget>();
		// Records each child widget's starting depth in _initialDepths. Instafind runs once per
		// instance, so a widget is never added twice.
		widgets.Foreach(w => _initialDepths.Add(w, w.depth));
	}

	#endregion Private Functions
	
	#region Public Static
	
	public static CmpLanguage Spawn (Transform parent) {
		var cmp = ObjFromPrefab<CmpLanguage>(ref prefab, CMP_NAME, parent);

		if (!cmp.instafound) {
			cmp.Instafind();
			// Initialize sits inside the first-use branch, so the click handler is bound once per
			// pooled instance.
			cmp.Initialize();
		}
		return cmp;
	}

	void Initialize () {
		Flag_TinyButton.clickCallback = FlagClicked;
	}
	#endregion Public Static

	#region Public Functions

	override public void Destroy () {
		base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
	}

	/// <summary>
	/// Call this after Spawn. The callback is replaced each time, so a reused tile reports only to
	/// its latest owner.
	/// </summary>
	public void SetContent(eTinyLocLanguage language, Action<eTinyLocLanguage> clickCallback) {
		this.language = language;
		this.clickCallback = clickCallback;
		Refresh();
	}

	public void Refresh() {
		var active = language == TinyLoc.currentLanguage;
		// The sprite name is built from the enum member's name: a member named X gives
		// LanguageUI_XIcon. Each language therefore needs a matching atlas sprite.
		var spriteName = string.Format("LanguageUI_{0}Icon",language.ToString());
		Flag_UISprite.spriteName = spriteName;
		// Only the Selected overlay toggles; the flag stays visible either way.
		Selected_Transform.gameObject.SetActive(active);
	}

	#endregion Public Functions
	
	#region Event Handlers

	void FlagClicked() {
		// Passes this tile's own language, not the current one; SafeInvoke covers a tile that
		// never received a callback.
		clickCallback.SafeInvoke(language);
	}

	#endregion Event Handlers
}
}
