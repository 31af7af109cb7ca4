/*
 * Takes a mana-cost badge from the pool. On first use it finds the components and records the
 * depth of every child widget, inactive ones included. SetContent shows a cost as text and keeps
 * the number in mana.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The mana drop with a card's cost on it, docked on a roster portrait or slot. The cost set
	/// last stays readable in mana, which the team screen adds up for its average.
	/// </summary>
	public class CmpManaCostDisplay : TinyCmp
	{
		private const string CMP_NAME = "CmpManaCostDisplay";

		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyLabel ManaCost_TinyLabel;
		[NonSerialized] public Transform CmpManaCostDisplay_Transform;
		[NonSerialized] public Transform ManaIcon_Transform;
		[NonSerialized] public Transform ManaCost_Transform;
		[NonSerialized] public UILabel ManaCost_UILabel;
		[NonSerialized] public UISprite ManaIcon_UISprite;
		[NonSerialized] public UIWidget CmpManaCostDisplay_UIWidget;

		/// <summary>
		/// Only SetContent writes this. A badge reused from the pool keeps its old value until
		/// SetContent is called again.
		/// </summary>
		public int mana;

		private void Instafind()
		{
			Dictionary<string, Component> dicOfNameToComponents;
			InstaFinderUtils.Dic(gameObject, out dicOfNameToComponents);

			instafound = true;

			InstaFinderUtils.Set(ref ManaCost_TinyLabel, "ManaCost_TinyLabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CmpManaCostDisplay_Transform, "CmpManaCostDisplay_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref ManaIcon_Transform, "ManaIcon_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref ManaCost_Transform, "ManaCost_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref ManaCost_UILabel, "ManaCost_UILabel", dicOfNameToComponents);
			InstaFinderUtils.Set(ref ManaIcon_UISprite, "ManaIcon_UISprite", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CmpManaCostDisplay_UIWidget, "CmpManaCostDisplay_UIWidget", dicOfNameToComponents);

			// Passing true includes inactive children, so widgets that start hidden also get their
			// depth recorded.
			UIWidget[] widgets = CmpManaCostDisplay_Transform.GetComponentsInChildren<UIWidget>(true);
			widgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
		}

		public static CmpManaCostDisplay Spawn(Transform parent)
		{
			CmpManaCostDisplay cmp = TinyCmp.ObjFromPrefab<CmpManaCostDisplay>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		public void SetContent(int manaCost)
		{
			mana = manaCost;
			// The plain integer is shown with no comma formatting, unlike the prices on the
			// currency buttons.
			ManaCost_UILabel.text = manaCost.ToString();
		}

		public override void Destroy()
		{
			base.Destroy();
			// Returns the badge to the pool under CMP_NAME. The mana field is not cleared here.
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
