/*
 * Shows one skin choice as a sprite and reports taps to a callback set by the owner. Spawn builds
 * the slot from a shared prefab and, on an instance's first use, looks up its components and hooks
 * the sprite's button to OnClick. SetContent sets the sprite, a stored string and the callback,
 * and SetSelected shows or hides the selection frame. Destroy hands the object back to the pool
 * under the same name used to load it.
 */
namespace PRIDALIN.ArenaStars
{
	using UnityEngine;

	public class CmpPrincessSkinSlot : TinyCmp
	{
		private const string CMP_NAME = "CmpPrincessSkinSlot";


		/// <summary>
		/// Static and shared by every skin slot; passed by ref to ObjFromPrefab, which can fill it
		/// in.
		/// </summary>
		static GameObject prefab;




		/// <summary>
		/// Set when Instafind starts, so Spawn runs the lookups and click wiring only once per
		/// instance.
		/// </summary>
		[System.NonSerialized]
		public bool instafound;



		/// <summary>
		/// This and each reference field below is assigned by Instafind using a key equal to the
		/// field's own name.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D PrincessSprite_BoxCollider2D;


		[System.NonSerialized]
		public TinyButton PrincessSprite_TinyButton;


		[System.NonSerialized]
		public Transform CmpPrincessSkinSlot_Transform;


		[System.NonSerialized]
		public Transform PrincessSprite_Transform;


		[System.NonSerialized]
		public Transform Selected_Transform;


		[System.NonSerialized]
		public Transform SelectedSprite_Transform;


		[System.NonSerialized]
		public Transform SelectedSpriteBG_Transform;


		[System.NonSerialized]
		public Transform SelectedSpriteR_Transform;


		[System.NonSerialized]
		public Transform SelectedSpriteBGR_Transform;


		[System.NonSerialized]
		public UICenterOnClick PrincessSprite_UICenterOnClick;


		[System.NonSerialized]
		public UIDragScrollView PrincessSprite_UIDragScrollView;


		[System.NonSerialized]
		public UISprite PrincessSprite_UISprite;


		[System.NonSerialized]
		public UISprite SelectedSprite_UISprite;


		[System.NonSerialized]
		public UISprite SelectedSpriteBG_UISprite;


		[System.NonSerialized]
		public UISprite SelectedSpriteR_UISprite;


		[System.NonSerialized]
		public UISprite SelectedSpriteBGR_UISprite;


		[System.NonSerialized]
		public UIWidget CmpPrincessSkinSlot_UIWidget;


		[System.NonSerialized]
		public UIWidget Selected_UIWidget;





		/// <summary>
		/// Builds a name-to-component lookup for this object and assigns each reference field from
		/// it by name.
		/// </summary>
		void Instafind()
		{
			System.Collections.Generic.Dictionary<System.String, UnityEngine.Component> dic; InstaFinderUtils.Dic(gameObject, out dic); instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref PrincessSprite_BoxCollider2D, "PrincessSprite_BoxCollider2D", dic);
			InstaFinderUtils.Set<TinyButton>(ref PrincessSprite_TinyButton, "PrincessSprite_TinyButton", dic);
			InstaFinderUtils.Set<Transform>(ref CmpPrincessSkinSlot_Transform, "CmpPrincessSkinSlot_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref PrincessSprite_Transform, "PrincessSprite_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref Selected_Transform, "Selected_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref SelectedSprite_Transform, "SelectedSprite_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref SelectedSpriteBG_Transform, "SelectedSpriteBG_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref SelectedSpriteR_Transform, "SelectedSpriteR_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref SelectedSpriteBGR_Transform, "SelectedSpriteBGR_Transform", dic);
			InstaFinderUtils.Set<UICenterOnClick>(ref PrincessSprite_UICenterOnClick, "PrincessSprite_UICenterOnClick", dic);
			InstaFinderUtils.Set<UIDragScrollView>(ref PrincessSprite_UIDragScrollView, "PrincessSprite_UIDragScrollView", dic);
			InstaFinderUtils.Set<UISprite>(ref PrincessSprite_UISprite, "PrincessSprite_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref SelectedSprite_UISprite, "SelectedSprite_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref SelectedSpriteBG_UISprite, "SelectedSpriteBG_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref SelectedSpriteR_UISprite, "SelectedSpriteR_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref SelectedSpriteBGR_UISprite, "SelectedSpriteBGR_UISprite", dic);
			InstaFinderUtils.Set<UIWidget>(ref CmpPrincessSkinSlot_UIWidget, "CmpPrincessSkinSlot_UIWidget", dic);
			InstaFinderUtils.Set<UIWidget>(ref Selected_UIWidget, "Selected_UIWidget", dic);


		}



		/// <summary>
		/// Gets an instance from the shared prefab under parent and wires the sprite button only
		/// the first time, because instafound stays set on that instance.
		/// </summary>
		public static CmpPrincessSkinSlot Spawn(Transform parent)
		{
			var cmp = TinyCmp.ObjFromPrefab<CmpPrincessSkinSlot>( ref prefab, CMP_NAME, parent );

			if (!cmp.instafound)
			{
				cmp.Instafind();
				// The button always calls OnClick, which reads onClickCallback at tap time, so
				// SetContent can swap the callback without rewiring.
				cmp.PrincessSprite_TinyButton.clickCallback = cmp.OnClick;
			}

			return cmp;
		}

		/// <summary>
		/// Runs the base teardown, then despawns into the pool keyed by CMP_NAME.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();

			TinyObjectPooling.Despawn(this, CMP_NAME);
		}


		public System.Action<CmpPrincessSkinSlot> onClickCallback;
		/// <summary>
		/// Only stored here; since the callback receives the slot itself, its owner can read this
		/// back.
		/// </summary>
		public string selectedString;

		/// <summary>
		/// Replaces the sprite, stored string and callback; selection state is left as it was, so
		/// callers set it with SetSelected.
		/// </summary>
		public void SetContent(string skinSprite, string selectedString, System.Action<CmpPrincessSkinSlot> onClick)
		{
			this.selectedString = selectedString;
			PrincessSprite_UISprite.spriteName = skinSprite;
			onClickCallback = onClick;
		}
		/// <summary>
		/// Shows or hides the whole selection frame together.
		/// </summary>
		public void SetSelected(bool selected)
		{
			Selected_Transform.SetActive(selected);
		}
		public void OnClick()
		{
			onClickCallback.SafeInvoke(this);
		}
	}
}
