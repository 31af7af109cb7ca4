/*
 * Builds the store's chest section: a title topper above a grid holding one chest tile per chest
 * entry in the shop definitions. Spawn creates the topper and moves the grid down only on an
 * instance's first spawn. Init then clears any previous tiles, spawns new ones ordered by
 * sortOrder and lays out the grid.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace PRIDALIN.ArenaStars
{
	public class CmpIAPChestGroup : TinyCmp
	{
		[System.NonSerialized]
		public bool instafound = false;
		[System.NonSerialized]
		public Transform CmpIAPChestGroup_Transform = null;
		[System.NonSerialized]
		public Transform Grid_Transform = null;
		[System.NonSerialized]
		public UIGrid Grid_UIGrid = null;
		public CmpIAPTopper topper;
		const string CMP_NAME = "CmpIAPChestGroup";
		static GameObject prefab = null;
		List<cmpIAPChest> _chestComponents = new List<cmpIAPChest>();
		private void Instafind()
		{
			Dictionary<string,Component> dictionary;
			InstaFinderUtils.Dic(gameObject,out dictionary);
			instafound = true;
			InstaFinderUtils.Set<Transform>(ref this.CmpIAPChestGroup_Transform,"CmpIAPChestGroup_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Grid_Transform,"Grid_Transform",dictionary);
			InstaFinderUtils.Set<UIGrid>(ref this.Grid_UIGrid,"Grid_UIGrid",dictionary);
			UIWidget[] ws = CmpIAPChestGroup_Transform.GetComponentsInChildren<UIWidget>();
			// Records each child widget's prefab depth once, on the first spawn.
			ws.Foreach(w=>_initialDepths.Add(w,w.depth));

		}
	
		public static CmpIAPChestGroup Spawn(Transform parent)
		{
			CmpIAPChestGroup newObj = TinyCmp.ObjFromPrefab<CmpIAPChestGroup>(ref prefab, CMP_NAME, parent);
			
			if(!newObj.instafound)
			{
				newObj.Instafind();
				newObj.topper = CmpIAPTopper.Spawn(newObj.transform, TinyLoc.GetText("ui_store_tab_chests"));
				newObj.Grid_Transform.SetLocalY(-350);
			}
			
			return newObj;
		}
		
		public void Init()
		{
			// Tiles from an earlier Init are cleaned up first, so calling Init again rebuilds the
			// grid rather than adding to it.
			TinyCmp.CleanupTinyCmpList(_chestComponents);
			var chestDefs = new List<IAPChestDef>(DefManager.shopDefsFile.chests);
			// OrderBy is stable, so entries with the same sortOrder keep their order from the shop
			// file.
			chestDefs = chestDefs.OrderBy(c => c.sortOrder).ToList();
			for (int i = 0; i < chestDefs.Count; i++)
			{
				var packDef = chestDefs[i];
				cmpIAPChest chestComponent = cmpIAPChest.Spawn(Grid_Transform);
				chestComponent.SetContent(packDef);
				_chestComponents.Add(chestComponent);
			}
			// The grid is laid out once, after every tile has been added.
			Grid_UIGrid.Reposition();
		}
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
