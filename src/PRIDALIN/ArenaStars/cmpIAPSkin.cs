/*
 * Shows one store skin offer as a clickable tile with the rarity name, currency icon, cost and
 * rarity colors. Spawn loads the prefab once and instantiates a new copy each time, Awake fills
 * every reference field, and SetContent must follow to fill the visuals and bind the click. A
 * click pops the tile and passes the stored def to the caller.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class cmpIAPSkin : MonoBehaviour
	{
		[System.NonSerialized]public BoxCollider2D BG_BoxCollider2D;
		[System.NonSerialized]public cmpIAPSkin cmpIAPSkin_cmpIAPSkin;
		[System.NonSerialized]public TinyButton BG_TinyButton;
		[System.NonSerialized]public TinyLabel Title_TinyLabel;
		[System.NonSerialized]public TinyLabel Cost_TinyLabel;
		[System.NonSerialized]public Transform cmpIAPSkin_Transform;
		[System.NonSerialized]public Transform SizeContainer_Transform;
		[System.NonSerialized]public Transform BG_Transform;
		[System.NonSerialized]public Transform BGInner_Transform;
		[System.NonSerialized]public Transform BGColor_Transform;
		[System.NonSerialized]public Transform BGRadial_Transform;
		[System.NonSerialized]public Transform Icon_Transform;
		[System.NonSerialized]public Transform BGTitleBorder_Transform;
		[System.NonSerialized]public Transform BGTitle_Transform;
		[System.NonSerialized]public Transform Title_Transform;
		[System.NonSerialized]public Transform BGPrice_Transform;
		[System.NonSerialized]public Transform CurrencyIcon_Transform;
		[System.NonSerialized]public Transform Cost_Transform;
		[System.NonSerialized]public Transform infoIcon_Transform;
		[System.NonSerialized]public UILabel Title_UILabel;
		[System.NonSerialized]public UILabel Cost_UILabel;
		[System.NonSerialized]public UISprite BG_UISprite;
		[System.NonSerialized]public UISprite BGInner_UISprite;
		[System.NonSerialized]public UISprite BGColor_UISprite;
		[System.NonSerialized]public UISprite BGRadial_UISprite;
		[System.NonSerialized]public UISprite Icon_UISprite;
		[System.NonSerialized]public UISprite BGTitleBorder_UISprite;
		[System.NonSerialized]public UISprite BGTitle_UISprite;
		[System.NonSerialized]public UISprite BGPrice_UISprite;
		[System.NonSerialized]public UISprite CurrencyIcon_UISprite;
		[System.NonSerialized]public UISprite infoIcon_UISprite;
		[System.NonSerialized]public UIWidget cmpIAPSkin_UIWidget;
		
		/// <summary>
		/// Loaded on first Spawn and shared by all tiles; if loading fails it stays null and is
		/// tried again next Spawn.
		/// </summary>
		public static cmpIAPSkin prefab;
		
		/// <summary>
		/// Read at click time, so a later SetContent changes what the callback receives.
		/// </summary>
		public IAPSkinDef def;
		
		/// <summary>
		/// Runs during Instantiate, so references are ready when Spawn returns; each tile is a new
		/// object, so no instafound guard is needed.
		/// </summary>
		void Awake()
		{
			System.Collections.Generic.Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			
			InstaFinderUtils.Set(ref BG_BoxCollider2D, "BG_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref cmpIAPSkin_cmpIAPSkin, "cmpIAPSkin_cmpIAPSkin", dic);
			InstaFinderUtils.Set(ref BG_TinyButton, "BG_TinyButton", dic);
			InstaFinderUtils.Set(ref Title_TinyLabel, "Title_TinyLabel", dic);
			InstaFinderUtils.Set(ref Cost_TinyLabel, "Cost_TinyLabel", dic);
			InstaFinderUtils.Set(ref cmpIAPSkin_Transform, "cmpIAPSkin_Transform", dic);
			InstaFinderUtils.Set(ref SizeContainer_Transform, "SizeContainer_Transform", dic);
			InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", dic);
			InstaFinderUtils.Set(ref BGInner_Transform, "BGInner_Transform", dic);
			InstaFinderUtils.Set(ref BGColor_Transform, "BGColor_Transform", dic);
			InstaFinderUtils.Set(ref BGRadial_Transform, "BGRadial_Transform", dic);
			InstaFinderUtils.Set(ref Icon_Transform, "Icon_Transform", dic);
			InstaFinderUtils.Set(ref BGTitleBorder_Transform, "BGTitleBorder_Transform", dic);
			InstaFinderUtils.Set(ref BGTitle_Transform, "BGTitle_Transform", dic);
			InstaFinderUtils.Set(ref Title_Transform, "Title_Transform", dic);
			InstaFinderUtils.Set(ref BGPrice_Transform, "BGPrice_Transform", dic);
			InstaFinderUtils.Set(ref CurrencyIcon_Transform, "CurrencyIcon_Transform", dic);
			InstaFinderUtils.Set(ref Cost_Transform, "Cost_Transform", dic);
			InstaFinderUtils.Set(ref infoIcon_Transform, "infoIcon_Transform", dic);
			InstaFinderUtils.Set(ref Title_UILabel, "Title_UILabel", dic);
			InstaFinderUtils.Set(ref Cost_UILabel, "Cost_UILabel", dic);
			InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", dic);
			InstaFinderUtils.Set(ref BGInner_UISprite, "BGInner_UISprite", dic);
			InstaFinderUtils.Set(ref BGColor_UISprite, "BGColor_UISprite", dic);
			InstaFinderUtils.Set(ref BGRadial_UISprite, "BGRadial_UISprite", dic);
			InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", dic);
			InstaFinderUtils.Set(ref BGTitleBorder_UISprite, "BGTitleBorder_UISprite", dic);
			InstaFinderUtils.Set(ref BGTitle_UISprite, "BGTitle_UISprite", dic);
			InstaFinderUtils.Set(ref BGPrice_UISprite, "BGPrice_UISprite", dic);
			InstaFinderUtils.Set(ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", dic);
			InstaFinderUtils.Set(ref infoIcon_UISprite, "infoIcon_UISprite", dic);
			InstaFinderUtils.Set(ref cmpIAPSkin_UIWidget, "cmpIAPSkin_UIWidget", dic);
		}

		/// <summary>
		/// Returns null when the prefab cannot be loaded.
		/// </summary>
		public static cmpIAPSkin Spawn(Transform parent)
		{
			cmpIAPSkin cmp = null;
			if (prefab == null) { prefab = TinyRes.LoadRes<cmpIAPSkin>("UI/Components/cmpIAPSkin"); }

			if (prefab != null) { cmp = Instantiate(prefab, parent); }
			return cmp;
		}
		
		/// <summary>
		/// A null def throws here at def.rarity; a null onClick throws only when the tile is
		/// clicked.
		/// </summary>
		public void SetContent(IAPSkinDef def, System.Action<IAPSkinDef> onClick)
		{
			this.def = def;
			
			Title_UILabel.text = def.rarity.LocalizedName();
			CurrencyIcon_UISprite.spriteName = def.currencyType.IconName();
			Cost_UILabel.text = def.cost.ToCommaString();

			StoreItemColorLookupEntry colors = ArenaStars.GameDefinition.GetStoreItemColors(def.rarity);
			// Base color goes back to white before the rarity gradient and radial color are
			// applied.
			BGColor_UISprite.color = Color.white;
			BGColor_UISprite.gradientTop = colors.gradientTop;
			BGColor_UISprite.gradientBottom = colors.gradientBottom;
			BGRadial_UISprite.color = colors.radialColor;
			
			// Assigning replaces any earlier handler, so repeat SetContent calls leave exactly
			// one.
			BG_TinyButton.clickCallback = ()=>
			{
				ClickEffect();
				onClick(this.def);
			};
		}
		
		/// <summary>
		/// Plays a short pop on the tile's root transform.
		/// </summary>
		void ClickEffect()
		{
			cmpIAPSkin_Transform.Pop(0.1f, 0.1f);
		}
	}

	/// <summary>
	/// Adds nothing to IAPItemDef; it is the type SetContent stores and hands to the click
	/// callback.
	/// </summary>
	[System.Serializable]
	public class IAPSkinDef : IAPItemDef
	{
	}
}
