using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A row of numbered page buttons (CmpPageNumber) in a grid. Tapping a number selects that
	/// page and reports its zero-based index; Tick moves the highlight onto the selected page.
	/// </summary>
	public class CmpPageDisplay : TinyCmp
	{
		private const string CMP_NAME = "CmpPageDisplay";

		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpPageDisplay_Transform;
		[NonSerialized] public Transform PageGrid_Transform;
		[NonSerialized] public UIGrid PageGrid_UIGrid;

		public List<CmpPageNumber> pageNumbers = new List<CmpPageNumber>();
		public int selectedIndex;
		private int _shownIndex = -1;
		private Action<int> _onPageSelected;

		private void Instafind()
		{
			Dictionary<string, Component> dicOfNameToComponents;
			InstaFinderUtils.Dic(gameObject, out dicOfNameToComponents);

			instafound = true;

			InstaFinderUtils.Set(ref CmpPageDisplay_Transform, "CmpPageDisplay_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref PageGrid_Transform, "PageGrid_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref PageGrid_UIGrid, "PageGrid_UIGrid", dicOfNameToComponents);
		}

		public static CmpPageDisplay Spawn(Transform parent)
		{
			CmpPageDisplay cmp = TinyCmp.ObjFromPrefab<CmpPageDisplay>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		/// <summary>
		/// Builds pageCount numbers, 1 to pageCount, with startIndex (zero-based) selected. Setting
		/// the start page does not call onPageSelected.
		/// </summary>
		public void SetContent(int pageCount, Action<int> onPageSelected, int startIndex)
		{
			TinyCmp.CleanupTinyCmpList(pageNumbers);
			_onPageSelected = onPageSelected;
			for (int i = 0; i < pageCount; i++)
			{
				CmpPageNumber number = CmpPageNumber.Spawn(PageGrid_Transform);
				number.SetContent(i + 1, OnNumberSelected);
				number.SetSelected(false);
				pageNumbers.Add(number);
			}
			PageGrid_UIGrid.Reposition();
			selectedIndex = Mathf.Clamp(startIndex, 0, Mathf.Max(0, pageCount - 1));
			_shownIndex = -1;
			Tick();
		}

		private void OnNumberSelected(int index)
		{
			selectedIndex = index;
			_onPageSelected.SafeInvoke(index);
		}

		/// <summary>
		/// The highlight changes only when the selection has.
		/// </summary>
		public void Tick()
		{
			if (_shownIndex == selectedIndex)
			{
				return;
			}
			_shownIndex = selectedIndex;
			for (int i = 0; i < pageNumbers.Count; i++)
			{
				pageNumbers[i].SetSelected(i == selectedIndex);
			}
		}

		public override void Destroy()
		{
			TinyCmp.CleanupTinyCmpList(pageNumbers);
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
