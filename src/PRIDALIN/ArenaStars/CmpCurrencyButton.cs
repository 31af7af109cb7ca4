/*
 * Takes a priced button from the pool and finds its child components when the object is first
 * used. It also wires the TinyButton click to Clicked once at that point. SetContent then sets the
 * currency icon, the cost text and the title, and stores the action that Clicked runs. Destroy
 * hands the button back to the pool under the same CMP_NAME that Spawn takes it by.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A pooled priced button: a caption over the cost and its currency icon. The click is wired
	/// once; SetContent swaps the action a reused button runs.
	/// </summary>
	public class CmpCurrencyButton : TinyCmp
	{
		private const string CMP_NAME = "CmpCurrencyButton";

		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D Button_BoxCollider2D;
		[NonSerialized] public TinyButton Button_TinyButton;
		[NonSerialized] public TinyLabel Title_TinyLabel;
		[NonSerialized] public TinyLabel Cost_TinyLabel;
		[NonSerialized] public Transform CmpCurrencyButton_Transform;
		[NonSerialized] public Transform Button_Transform;
		[NonSerialized] public Transform Title_Transform;
		[NonSerialized] public Transform CurrencyIcon_Transform;
		[NonSerialized] public Transform Cost_Transform;
		[NonSerialized] public UILabel Title_UILabel;
		[NonSerialized] public UILabel Cost_UILabel;
		[NonSerialized] public UISprite Button_UISprite;
		[NonSerialized] public UISprite CurrencyIcon_UISprite;
		[NonSerialized] public UIWidget CmpCurrencyButton_UIWidget;

		/// <summary>
		/// The action from the latest SetContent. Each call replaces it rather than adding to it.
		/// </summary>
		private Action _onClick;

		private void Instafind()
		{
			Dictionary<string, Component> dicOfNameToComponents;
			InstaFinderUtils.Dic(gameObject, out dicOfNameToComponents);

			// Set before the fields are filled, so the flag is true from the first Instafind
			// onward.
			instafound = true;

			InstaFinderUtils.Set(ref Button_BoxCollider2D, "Button_BoxCollider2D", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Button_TinyButton, "Button_TinyButton", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Title_TinyLabel, "Title_TinyLabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Cost_TinyLabel, "Cost_TinyLabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CmpCurrencyButton_Transform, "CmpCurrencyButton_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Button_Transform, "Button_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Title_Transform, "Title_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CurrencyIcon_Transform, "CurrencyIcon_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Cost_Transform, "Cost_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Title_UILabel, "Title_UILabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Cost_UILabel, "Cost_UILabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Button_UISprite, "Button_UISprite", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CmpCurrencyButton_UIWidget, "CmpCurrencyButton_UIWidget", dicOfNameToComponents);
		}

		public static CmpCurrencyButton Spawn(Transform parent)
		{
			CmpCurrencyButton cmp = TinyCmp.ObjFromPrefab<CmpCurrencyButton>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound)
			{
				cmp.Instafind();
				// Clicked reads _onClick each time it runs, so wiring the click once still reaches
				// whatever action SetContent stored later.
				cmp.Button_TinyButton.clickCallback = cmp.Clicked;
			}
			return cmp;
		}

		public void SetContent(eCurrencyType currencyType, int cost, Action onClick, string title)
		{
			// Only HardCurrency gets the star icon. Every other currency type falls to the coin
			// icon.
			CurrencyIcon_UISprite.spriteName = currencyType == eCurrencyType.HardCurrency ? "Currency_Star_Icon" : "Currency_Coin_Icon";
			// The cost is formatted by the ToCommaString extension. Title and action are both
			// replaced on each call.
			Cost_UILabel.text = cost.ToCommaString();
			Title_UILabel.text = title;
			_onClick = onClick;
		}

		public void Clicked()
		{
			_onClick.SafeInvoke();
		}

		public override void Destroy()
		{
			base.Destroy();
			// Returns the button to the pool under CMP_NAME after the base teardown has run.
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
