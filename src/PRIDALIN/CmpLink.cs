/*
 * Shows a TinyLink as a tappable button: Spawn gets the object through ObjFromPrefab, looks up its
 * named child components once, and points the button's click at Clicked. SetContent stores the
 * link and sets the label, so it must come after Spawn has filled the fields. Clicked reads the
 * stored link when tapped, and Destroy hands the object to TinyObjectPooling under the same name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN {
	/// <summary>
	/// One pooled link button of a TinyLinks grid: shows the link's caption and opens its address
	/// when tapped.
	/// </summary>
	public class CmpLink : TinyCmp {
		/// <summary>
		/// Passed both to ObjFromPrefab and to TinyObjectPooling.Despawn.
		/// </summary>
		private const string CMP_NAME = "CmpLink";

		/// <summary>
		/// Static and passed by ref to ObjFromPrefab, so one field serves every CmpLink.
		/// </summary>
		private static GameObject prefab;

		/// <summary>
		/// Set by Instafind, so a reused object skips the lookup and does not wire its click a
		/// second time.
		/// </summary>
		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D LinkButton_BoxCollider2D;
		[NonSerialized] public TinyButton LinkButton_TinyButton;
		[NonSerialized] public TinyLabel LinkLabel_TinyLabel;
		[NonSerialized] public Transform CmpLink_Transform;
		[NonSerialized] public Transform LinkButton_Transform;
		[NonSerialized] public Transform LinkLabel_Transform;
		[NonSerialized] public UILabel LinkLabel_UILabel;
		[NonSerialized] public UISprite LinkButton_UISprite;
		[NonSerialized] public UIWidget CmpLink_UIWidget;

		public TinyLink link;

		private void Instafind() {
			Dictionary<string, Component> dicOfNameToComponents;
			InstaFinderUtils.Dic(gameObject, out dicOfNameToComponents);

			instafound = true;

			InstaFinderUtils.Set(ref LinkButton_BoxCollider2D, "LinkButton_BoxCollider2D", dicOfNameToComponents);
			InstaFinderUtils.Set(ref LinkButton_TinyButton, "LinkButton_TinyButton", dicOfNameToComponents);
			InstaFinderUtils.Set(ref LinkLabel_TinyLabel, "LinkLabel_TinyLabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CmpLink_Transform, "CmpLink_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref LinkButton_Transform, "LinkButton_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref LinkLabel_Transform, "LinkLabel_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref LinkLabel_UILabel, "LinkLabel_UILabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref LinkButton_UISprite, "LinkButton_UISprite", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CmpLink_UIWidget, "CmpLink_UIWidget", dicOfNameToComponents);
		}

		/// <summary>
		/// The click is wired on the first spawn only; SetContent swaps the link a reused button opens.
		/// </summary>
		public static CmpLink Spawn(Transform parent) {
			CmpLink cmp = TinyCmp.ObjFromPrefab<CmpLink>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound) {
				cmp.Instafind();
				cmp.LinkButton_TinyButton.clickCallback = cmp.Clicked;
			}
			return cmp;
		}

		public void SetContent(TinyLink link) {
			this.link = link;
			// A null link empties the label; a link without a text token shows its address.
			LinkLabel_UILabel.text = link != null ? link.Text : string.Empty;
		}

		/// <summary>
		/// A link without an address opens nothing.
		/// </summary>
		public void Clicked() {
			if (link != null && !string.IsNullOrEmpty(link.url)) {
				Application.OpenURL(link.url);
			}
		}

		public override void Destroy() {
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
