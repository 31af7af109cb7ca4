/*
 * Builds the store's daily-offer section. Spawn gets the group from the prefab and, on first
 * setup, fills its references, adds a topper and lowers the grid. Init spawns one CmpIAPDailyItem
 * for each entry in the player's daily store data and passes each its index. Tick refreshes the
 * topper with the time left until that data expires. Destroy hands the group back to pooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace PRIDALIN.ArenaStars
{
    public class CmpIAPDailyGroup : TinyCmp
    {
		[NonSerialized] public bool instafound;

		[NonSerialized] public Transform CmpIAPDailyGroup_Transform;
		[NonSerialized] public Transform Grid_Transform;
		[NonSerialized] public UIGrid Grid_UIGrid;
		[NonSerialized] public UIWidget Grid_UIWidget;
		
		/// <summary>
		/// Fills the reference fields by key, sets instafound so later spawns skip the lookup, and
		/// records each child widget's starting depth.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> c;
			InstaFinderUtils.Dic(gameObject,out c);
			this.instafound = true;
			InstaFinderUtils.Set<Transform>(ref CmpIAPDailyGroup_Transform,"CmpIAPDailyGroup_Transform",c);
			InstaFinderUtils.Set<Transform>(ref Grid_Transform,"Grid_Transform",c);
			InstaFinderUtils.Set<UIGrid>(ref Grid_UIGrid,"Grid_UIGrid",c);
			InstaFinderUtils.Set<UIWidget>(ref Grid_UIWidget,"Grid_UIWidget",c);
			UIWidget[] widgets = CmpIAPDailyGroup_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach((w) => { _initialDepths.Add(w, w.depth); });
		}

		private const string CMP_NAME = "CmpIAPDailyGroup";
		private static GameObject prefab;

        public static CmpIAPDailyGroup Spawn(Transform parent)
        {
            var cmp = ObjFromPrefab<CmpIAPDailyGroup>(ref prefab, CMP_NAME, parent);

			if (!cmp.instafound)
            {
                cmp.Instafind();
			    cmp.topper = CmpIAPTopper.Spawn(cmp.transform, TinyLoc.GetText("ui_store_tab_daily"));
				// This grid sits lower than the currency group's grid: -300 instead of -250.
				cmp.Grid_Transform.SetLocalY(-300f);
			}

            return cmp;
        }

        private List<CmpIAPDailyItem> _dailyItemComponents = new List<CmpIAPDailyItem>();
        public CmpIAPTopper topper;

        public void Init()
        {
            // Entries from an earlier Init go to CleanupTinyCmpList before new ones are spawned.
            TinyCmp.CleanupTinyCmpList(_dailyItemComponents);

            var data = PlayerManager.playerData.dailyStoreData;
            for (int i = 0; i < data.items.Length; i++)
            {
                var item = data.items[i];

                var comp = CmpIAPDailyItem.Spawn(Grid_Transform);
                // The index passed with each item is its position in data.items.
                comp.SetContent(item, i);
                _dailyItemComponents.Add(comp);
            }
        }

        public void Tick(float dt)
        {
            // Recomputed on every Tick so the countdown follows the current time.
            var timeSpan = TinyApiServer.GetTimeSpanUntil(PlayerManager.playerData.dailyStoreData.expiresAtUnixTimestamp);

            // A negative span means expiresAtUnixTimestamp has passed, so a localized next-login
            // message replaces the countdown. A span of exactly zero still shows as a countdown.
            topper.SetTimeString(timeSpan.TotalSeconds >= 0f ? timeSpan.ToHMSTimeLeftString() : TinyLoc.GetText("ui_daily_items_next_login"));
        }

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
