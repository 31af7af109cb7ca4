/*
 * Builds the store's currency section. Spawn gets a CmpIAPCurrencyGroup from the prefab. On an
 * instance's first setup, it fills the component references, adds a header topper and lowers the
 * grid. Init then rebuilds the grid: one cmpIAPCurrency entry for each star shard item, followed
 * by one for each gold item, and then lays the grid out. Destroy hands the group back to pooling
 * under the same name Spawn uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace PRIDALIN.ArenaStars
{
    public class CmpIAPCurrencyGroup : TinyCmp
    {
		[NonSerialized] public bool instafound;

		[NonSerialized] public Transform CmpIAPCurrencyGroup_Transform;
		[NonSerialized] public Transform Grid_Transform;
		[NonSerialized] public UIGrid Grid_UIGrid;
		
		/// <summary>
		/// Fills each reference field from the component dictionary using the matching key, sets
		/// instafound, and records every child widget's starting depth in _initialDepths.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> c;
			InstaFinderUtils.Dic(gameObject,out c);
			this.instafound = true;
			InstaFinderUtils.Set<Transform>(ref CmpIAPCurrencyGroup_Transform,"CmpIAPCurrencyGroup_Transform",c);
			InstaFinderUtils.Set<Transform>(ref Grid_Transform,"Grid_Transform",c);
			InstaFinderUtils.Set<UIGrid>(ref Grid_UIGrid,"Grid_UIGrid",c);
			UIWidget[] widgets = CmpIAPCurrencyGroup_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach((w) => { _initialDepths.Add(w, w.depth); });
		}

		private const string CMP_NAME = "CmpIAPCurrencyGroup";
		/// <summary>
		/// Static, so one prefab reference is shared by all instances; it is passed by ref so
		/// ObjFromPrefab can assign it.
		/// </summary>
		private static GameObject prefab;

        public List<cmpIAPCurrency> currencyComponents = new List<cmpIAPCurrency>();
        public CmpIAPTopper topper;

        public static CmpIAPCurrencyGroup Spawn(Transform parent)
        {
            var cmp = ObjFromPrefab<CmpIAPCurrencyGroup>(ref prefab, CMP_NAME, parent);

			// The topper and grid offset are set in the same branch as Instafind, so they are not
			// created again for an instance whose instafound is already set.
			if (!cmp.instafound)
			{
                cmp.Instafind();
			    cmp.topper = CmpIAPTopper.Spawn(cmp.transform, TinyLoc.GetText("ui_store_tab_currency"));
				cmp.Grid_Transform.SetLocalY(-250f);
			}

            return cmp;
        }

        public void Init()
        {
			// Hands the entries from any earlier Init to CleanupTinyCmpList before new ones are
			// added to the same list.
			TinyCmp.CleanupTinyCmpList(currencyComponents);
            
            // star shard items
            for(var i = 0; i < DefManager.shopDefsFile.starShardItems.Count; i++)
            {
                var item = DefManager.shopDefsFile.starShardItems[i];
				var comp = cmpIAPCurrency.Spawn(Grid_Transform);
                comp.SetContent(item);
				comp.currencyType = eCurrencyType.HardCurrency;
				currencyComponents.Add(comp);
            }

            // gold items
            var sortedGoldDefs = DefManager.shopDefsFile.goldItems.OrderBy((g) => { return g.sortOrder; }).ToList();
            // Gold items appear in ascending sortOrder. OrderBy is stable, so items with equal
            // sortOrder keep their order from the defs file. Star shard items above keep file
            // order.
            for (int i = 0; i < sortedGoldDefs.Count; i++)
            {
                var item = sortedGoldDefs[i];
				var comp = cmpIAPCurrency.Spawn(Grid_Transform);
				comp.SetContent(item);
				comp.currencyType = eCurrencyType.SoftCurrency;
				currencyComponents.Add(comp);
            }

            // Runs once after both loops, so the grid lays out every spawned entry together.
            Grid_UIGrid.Reposition();
        }

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
