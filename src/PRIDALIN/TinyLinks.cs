/*
 * Builds a grid of link buttons from TinyLink data and records the grid's bounds. Init returns
 * previous buttons through the cleanup helper, spawns one CmpLink per entry, repositions the grid
 * and stores its absolute widget bounds. A null array leaves an empty grid that is still
 * repositioned and measured.
 */
using System.Collections.Generic;

namespace PRIDALIN {
	public class TinyLinks {
		public UIGrid linkGrid;
		public UnityEngine.Bounds bounds;
		public List<CmpLink> cmpLinks = new List<CmpLink>();

        public TinyLinks () {}

		public void Init(UIGrid grid, TinyLink[] tinyLinks) {
			TinyCmp.CleanupTinyCmpList(cmpLinks);
			linkGrid = grid;

			if (tinyLinks != null) {
				for (int i = 0; i < tinyLinks.Length; i++) {
					var link = tinyLinks[i];

					var cmpLink = CmpLink.Spawn(grid.transform);
					cmpLink.SetContent(link);
					cmpLinks.Add(cmpLink);
				}
			}
			linkGrid.Reposition();
			bounds = NGUIMath.CalculateAbsoluteWidgetBounds(linkGrid.transform);
		}
	}
}
