/*
 * Builds a clickable page-number button from a shared prefab and reports which page was chosen
 * through a callback. Spawn creates or reuses the object and wires it up the first time, and
 * SetContent then sets the number shown and the handler. A click passes a zero-based index to that
 * handler. SetSelected shows or hides the selection marker, and Destroy returns the object to the
 * pool under CMP_NAME.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	public class CmpPageNumber : TinyCmp
	{
		private const string CMP_NAME = "CmpPageNumber";

		/// <summary>
		/// Filled only in Spawn's first-time branch, so each wired instance appears once even when
		/// the object is reused after being despawned.
		/// </summary>
		public static List<CmpPageNumber> currentPageNumbers = new List<CmpPageNumber>();

		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D buttonBacking_BoxCollider2D;
		[NonSerialized] public TinyButton buttonBacking_TinyButton;
		[NonSerialized] public TinyLabel pageNumber_TinyLabel;
		[NonSerialized] public Transform CmpPageNumber_Transform;
		[NonSerialized] public Transform buttonBacking_Transform;
		[NonSerialized] public Transform border_Transform;
		[NonSerialized] public Transform pageNumber_Transform;
		[NonSerialized] public Transform selector_Transform;
		[NonSerialized] public Transform selectedButtonBacking_Transform;
		[NonSerialized] public Transform selectedBorder_Transform;
		[NonSerialized] public UILabel pageNumber_UILabel;
		[NonSerialized] public UISprite buttonBacking_UISprite;
		[NonSerialized] public UISprite border_UISprite;
		[NonSerialized] public UISprite selector_UISprite;
		[NonSerialized] public UISprite selectedButtonBacking_UISprite;
		[NonSerialized] public UISprite selectedBorder_UISprite;
		public int pageNumber;
		public Action<int> onSelected;
		public UIWidget[] widgets;

		/// <summary>
		/// Gathers the object's child components into a lookup keyed by name, then fills each field
		/// from the entry whose key matches the field's name.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> dicOfNameToComponents;
			InstaFinderUtils.Dic(gameObject, out dicOfNameToComponents);

			instafound = true;

			InstaFinderUtils.Set(ref buttonBacking_BoxCollider2D, "buttonBacking_BoxCollider2D", dicOfNameToComponents);
			InstaFinderUtils.Set(ref buttonBacking_TinyButton, "buttonBacking_TinyButton", dicOfNameToComponents);
			InstaFinderUtils.Set(ref pageNumber_TinyLabel, "pageNumber_TinyLabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CmpPageNumber_Transform, "CmpPageNumber_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref buttonBacking_Transform, "buttonBacking_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref border_Transform, "border_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref pageNumber_Transform, "pageNumber_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref selector_Transform, "selector_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref selectedButtonBacking_Transform, "selectedButtonBacking_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref selectedBorder_Transform, "selectedBorder_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref pageNumber_UILabel, "pageNumber_UILabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref buttonBacking_UISprite, "buttonBacking_UISprite", dicOfNameToComponents);
			InstaFinderUtils.Set(ref border_UISprite, "border_UISprite", dicOfNameToComponents);
			InstaFinderUtils.Set(ref selector_UISprite, "selector_UISprite", dicOfNameToComponents);
			InstaFinderUtils.Set(ref selectedButtonBacking_UISprite, "selectedButtonBacking_UISprite", dicOfNameToComponents);
			InstaFinderUtils.Set(ref selectedBorder_UISprite, "selectedBorder_UISprite", dicOfNameToComponents);
		}

		/// <summary>
		/// The prefab is cached in the static field by ObjFromPrefab. When a reused object already
		/// has instafound set, the lookup, click wiring, widget list and registration are all
		/// skipped.
		/// </summary>
		public static CmpPageNumber Spawn(Transform parent)
		{
			CmpPageNumber cmp = TinyCmp.ObjFromPrefab<CmpPageNumber>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.buttonBacking_TinyButton.clickCallback = cmp.Clicked;
				// Captured once, after the lookup, so the widget array covers every child widget
				// present at first spawn.
				cmp.widgets = cmp.transform.GetComponentsInChildren<UIWidget>();
				if (!currentPageNumbers.Contains(cmp))
				{
					currentPageNumbers.Add(cmp);
				}
			}
			return cmp;
		}

		/// <summary>
		/// Call this after Spawn and before the first click, since Clicked relies on the page
		/// number and handler stored here.
		/// </summary>
		public void SetContent(int pageNumber, Action<int> onSelected)
		{
			pageNumber_UILabel.text = pageNumber.ToString();
			this.pageNumber = pageNumber;
			this.onSelected = onSelected;
		}

		public void SetSelected(bool selected)
		{
			selector_Transform.SetActive(selected);
		}

		/// <summary>
		/// The callback receives one less than the shown number: a button labelled 3 passes index
		/// 2.
		/// </summary>
		public void Clicked()
		{
			onSelected.SafeInvoke(pageNumber - 1);
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
