/*
 * Language picker panel that builds a grid of flag tiles, shows the current language's localized
 * name and switches localization when a tile is clicked. On first spawn it creates eight
 * CmpLanguage tiles for enum values 0 to 7, each reporting to LanguageChanged. LanguageChanged
 * updates TinyLoc and the UI only when the language really differs. Refresh then redraws the
 * change-language popup, the label and every tile.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars {
public class CmpLanguageSelector : TinyCmp {

	#region Class Data
	
	private const string CMP_NAME = "CmpLanguageSelector"; 
	private static GameObject prefab = null;
	
	#endregion Class Data
	
	#region Public Data

	[NonSerialized] public bool instafound = false;
	
	[NonSerialized] public TinyLabel LanguageLabel_TinyLabel = null;
	[NonSerialized] public Transform CmpLanguageSelector_Transform = null;
	[NonSerialized] public Transform LanguageBacking_Transform = null;
	[NonSerialized] public Transform LanguageLabel_Transform = null;
	[NonSerialized] public Transform LanguageGrid_Transform = null;
	[NonSerialized] public UIGrid LanguageGrid_UIGrid = null;
	[NonSerialized] public UILabel LanguageLabel_UILabel = null;
	[NonSerialized] public UISprite LanguageBacking_UISprite = null;

	List<CmpLanguage> _languages = new List<CmpLanguage>();

	#endregion Public Data
	
	#region Private Functions
	
	void Instafind() {
		Dictionary<string, Component> d;
		InstaFinderUtils.Dic(gameObject, out d);
		instafound = true;
		InstaFinderUtils.Set(ref LanguageLabel_TinyLabel, "LanguageLabel_TinyLabel", d);
		InstaFinderUtils.Set(ref CmpLanguageSelector_Transform, "CmpLanguageSelector_Transform", d);
		InstaFinderUtils.Set(ref LanguageBacking_Transform, "LanguageBacking_Transform", d);
		InstaFinderUtils.Set(ref LanguageLabel_Transform, "LanguageLabel_Transform", d);
		InstaFinderUtils.Set(ref LanguageGrid_Transform, "LanguageGrid_Transform", d);
		InstaFinderUtils.Set(ref LanguageGrid_UIGrid, "LanguageGrid_UIGrid", d);
		InstaFinderUtils.Set(ref LanguageLabel_UILabel, "LanguageLabel_UILabel", d);
		InstaFinderUtils.Set(ref LanguageBacking_UISprite, "LanguageBacking_UISprite", d);

		var widgets = CmpLanguageSelector_Transform.GetComponentsInChildren<UIWidget>();
		widgets.Foreach(w => _initialDepths.Add(w, w.depth));
	}

	#endregion Private Functions
	
	#region Public Static
	
	public static CmpLanguageSelector Spawn (Transform parent) {
		var cmp = ObjFromPrefab<CmpLanguageSelector>(ref prefab, CMP_NAME, parent);

		if (!cmp.instafound) {
			cmp.Instafind();
			cmp.Initialize();
		}
		return cmp;
	}
	
	void Initialize() {
		// Tiles come from casting 0 through 7, so this count has to match the languages
		// eTinyLocLanguage defines. The sibling index keeps grid order equal to enum order before
		// Reposition lays the tiles out.
		for (int i = 0; i < 8; i++) {
			var lang = (eTinyLocLanguage)i;
			var cmpLang = CmpLanguage.Spawn(LanguageGrid_Transform);
			cmpLang.SetContent(lang, LanguageChanged);
			cmpLang.CmpLanguage_Transform.SetSiblingIndex(i);
			_languages.Add(cmpLang);
		}
		LanguageGrid_UIGrid.Reposition();

		Refresh();

	}

	#endregion Public Static
	
	#region Public Functions
	/// <summary>
	/// Tiles get ten more depth than the panel, so they draw above its backing; for example, depth
	/// 100 puts the tiles at 110.
	/// </summary>
	public override void SetDepthOffset (int depth)
	{
		base.SetDepthOffset (depth);
		for (int i = 0; i < _languages.Count; i++) {
			var cmp = _languages[i];
			cmp.SetDepthOffset(depth + 10);
		}
	}

	public void LanguageChanged(eTinyLocLanguage newLanguage) {

		// Clicking the already selected flag skips the language change but still refreshes.
		if (TinyLoc.currentLanguage != newLanguage) {
			TinyLoc.ChangeLanguage(newLanguage);
			TinyUI.LocalizationChanged(newLanguage);
		}
		Refresh();
	}

	public void Refresh() {
		// Read without a null check, so Refresh requires the change-language popup instance to
		// exist.
		var cmpPopup = PopupChangeLanguage.instance;
		cmpPopup.Refresh();
		LanguageLabel_UILabel.text = TinyLoc.currentLanguage.GetLocalizedLanguageName();

		for (int i = 0; i < _languages.Count; i++) {
			CmpLanguage cmpLang = _languages[i];
			cmpLang.Refresh();
		}
	}
	override public void Destroy() {
		base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
		// Child tiles are returned through the shared cleanup helper along with this panel.
		TinyCmp.CleanupTinyCmpList(_languages);
	}

	#endregion Public Functions
	
	#region Event Handlers
	
	#endregion Event Handlers
}
}
