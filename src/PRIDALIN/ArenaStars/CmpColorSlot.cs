/*
 * Takes a colour slot from the pool and fills its component fields the first time that object is
 * used. A click on the colour sprite goes to whichever handler SetContent set last, and
 * SetSelected shows or hides the selection marker.
 */
namespace PRIDALIN.ArenaStars
{
	using UnityEngine;

	/// <summary>
	/// Pooled colour choice slot of the princess edit screen. The click is wired once, and
	/// SetContent swaps the handler, so a reused slot calls its newest owner.
	/// </summary>
	public class CmpColorSlot : TinyCmp
	{
		private const string CMP_NAME = "CmpColorSlot";

		/// <summary>
		/// One prefab shared by every slot. It is passed by ref to ObjFromPrefab, so the call can
		/// fill it in.
		/// </summary>
		static GameObject prefab;

		/// <summary>
		/// Set by Instafind. A slot reused from the pool keeps it, so Spawn skips the lookup and
		/// does not wire the click again.
		/// </summary>
		[System.NonSerialized]
		public bool instafound;

		[System.NonSerialized]
		public BoxCollider2D ColorSprite_BoxCollider2D;

		[System.NonSerialized]
		public TinyButton ColorSprite_TinyButton;

		[System.NonSerialized]
		public Transform CmpColorSlot_Transform;

		[System.NonSerialized]
		public Transform ColorSprite_Transform;

		[System.NonSerialized]
		public Transform Selected_Transform;

		[System.NonSerialized]
		public UICenterOnClick ColorSprite_UICenterOnClick;

		[System.NonSerialized]
		public UIDragScrollView ColorSprite_UIDragScrollView;

		[System.NonSerialized]
		public UISprite ColorSprite_UISprite;

		[System.NonSerialized]
		public UISprite Selected_UISprite;

		[System.NonSerialized]
		public UIWidget CmpColorSlot_UIWidget;

		void Instafind()
		{
			// Builds a map of the slot's components keyed by name. Each Set below takes one
			// field's component from that map under the key it passes.
			System.Collections.Generic.Dictionary<System.String, UnityEngine.Component> dic; InstaFinderUtils.Dic(gameObject, out dic); instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref ColorSprite_BoxCollider2D, "ColorSprite_BoxCollider2D", dic);
			InstaFinderUtils.Set<TinyButton>(ref ColorSprite_TinyButton, "ColorSprite_TinyButton", dic);
			InstaFinderUtils.Set<Transform>(ref CmpColorSlot_Transform, "CmpColorSlot_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref ColorSprite_Transform, "ColorSprite_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref Selected_Transform, "Selected_Transform", dic);
			InstaFinderUtils.Set<UICenterOnClick>(ref ColorSprite_UICenterOnClick, "ColorSprite_UICenterOnClick", dic);
			InstaFinderUtils.Set<UIDragScrollView>(ref ColorSprite_UIDragScrollView, "ColorSprite_UIDragScrollView", dic);
			InstaFinderUtils.Set<UISprite>(ref ColorSprite_UISprite, "ColorSprite_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref Selected_UISprite, "Selected_UISprite", dic);
			InstaFinderUtils.Set<UIWidget>(ref CmpColorSlot_UIWidget, "CmpColorSlot_UIWidget", dic);
		}

		public static CmpColorSlot Spawn(Transform parent)
		{
			var cmp = TinyCmp.ObjFromPrefab<CmpColorSlot>(ref prefab, CMP_NAME, parent);

			// The click is wired inside this check, so each object gets clickCallback assigned
			// only once. OnClick reads onClickCallback at the moment of the click, so a later
			// SetContent takes effect without rewiring.
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.ColorSprite_TinyButton.clickCallback = cmp.OnClick;
			}

			return cmp;
		}

		public override void Destroy()
		{
			base.Destroy();

			// Runs after base.Destroy and hands the slot back under CMP_NAME, the same name Spawn
			// passes to ObjFromPrefab.
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		public System.Action<CmpColorSlot> onClickCallback;

		public void SetContent(System.Action<CmpColorSlot> onClick)
		{
			// This is an assignment, so a handler left by a previous owner of a reused slot is
			// dropped, not kept alongside.
			onClickCallback = onClick;
		}
		public void SetSelected(bool selected)
		{
			Selected_Transform.SetActive(selected);
		}
		public void OnClick()
		{
			// Passes the slot itself, so one handler shared by many slots can tell which one was
			// clicked.
			onClickCallback.SafeInvoke(this);
		}
	}
}
