/*
 * Pooled clickable icon that previews one ability definition and reports it, together with an
 * ultimate flag, to a callback supplied by the caller. Spawn wires the child components, the click
 * hook and a TinySprite wrapper for the icon only on an instance's first spawn. SetContent then
 * replaces the definition, callback, icon and flag, so a reused instance reports whatever was set
 * last. ShowEffect highlights the icon and briefly pops its scale.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars {

	public class CmpAbilityPreview : TinyCmp {
		private const string CMP_NAME = "CmpAbilityPreview";
		static GameObject prefab;

		[System.NonSerialized]
		public bool instafound = false;

		[System.NonSerialized]
		public BoxCollider2D CmpAbilityPreview_BoxCollider2D;

		[System.NonSerialized]
		public TinyButton CmpAbilityPreview_TinyButton;

		[System.NonSerialized]
		public Transform CmpAbilityPreview_Transform;

		[System.NonSerialized]
		public UISprite CmpAbilityPreview_UISprite;

        public TinySprite sprite;
        public AbilityDef curDef;
		/// <summary>
		/// Replaced on every SetContent call. It receives curDef and isUltimate when the button is
		/// clicked.
		/// </summary>
		public System.Action<AbilityDef, bool> onClick;
		public bool isUltimate;

		void Instafind() {
			System.Collections.Generic.Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);

			this.instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref this.CmpAbilityPreview_BoxCollider2D, "CmpAbilityPreview_BoxCollider2D", d);
			InstaFinderUtils.Set<TinyButton>(ref this.CmpAbilityPreview_TinyButton, "CmpAbilityPreview_TinyButton", d);
			InstaFinderUtils.Set<Transform>(ref this.CmpAbilityPreview_Transform, "CmpAbilityPreview_Transform", d);
			InstaFinderUtils.Set<UISprite>(ref this.CmpAbilityPreview_UISprite, "CmpAbilityPreview_UISprite", d);
		}

		public static CmpAbilityPreview Spawn(Transform parent) {
			CmpAbilityPreview cmp = TinyCmp.ObjFromPrefab<CmpAbilityPreview>(ref prefab, CMP_NAME, parent);

			if (!cmp.instafound) {
				cmp.Instafind();
				cmp.CmpAbilityPreview_TinyButton.clickCallback = cmp.OnClick;

				cmp.sprite = new TinySprite();
				cmp.sprite.Init(cmp.CmpAbilityPreview_UISprite);

				cmp.CmpAbilityPreview_TinyButton.clickCallback = cmp.OnClick;
			}

			return cmp;
		}

		public override void Destroy() {
			base.Destroy();

			TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		public void SetContent(AbilityDef abilityDef, System.Action<AbilityDef, bool> onClick, bool isUltimate) {
			this.curDef = abilityDef;
			this.onClick = onClick;
			CmpAbilityPreview_UISprite.spriteName = this.curDef.uiAbilityIcon;
			this.isUltimate = isUltimate;
		}

        public void ShowEffect() {
            sprite.Highlight(GameDefinition.buttonClickHighlight);
            TinyCR.Pop(CmpAbilityPreview_Transform, 0.1f, 0.1f);
        }

		/// <summary>
		/// Passes the definition and flag as they stood after the most recent SetContent.
		/// </summary>
		void OnClick() {
			TinyDelegateExtensions.SafeInvoke(onClick, curDef, isUltimate);
		}
	}
}
