/*
 * Token icon for a level-up upgrade that starts greyed out and can later light up with a flash.
 * SetContent picks the sprite from the upgrade type's numeric value, always applies the disabled
 * colour and stores ownership. ShowEffect then applies the real state with a flash-and-pop, so an
 * owned token turns white only when ShowEffect is called after SetContent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars {
	public class CmpLevelUpBonus : TinyCmp {

		#region Class Data

		private const string CMP_NAME = "CmpLevelUpBonus";
		private static GameObject prefab = null;

		#endregion Class Data

		#region Public Data

		[System.NonSerialized] public bool instafound = false;

		[System.NonSerialized] public BoxCollider2D sprite_BoxCollider2D = null;

		[System.NonSerialized] public TinyButton sprite_TinyButton = null;

		[System.NonSerialized] public Transform CmpLevelUpBonus_Transform = null;
		[System.NonSerialized] public Transform sprite_Transform = null;

		[System.NonSerialized] public UISprite sprite_UISprite = null;

		[System.NonSerialized] public UIWidget CmpLevelUpBonus_UIWidget = null;

		/// <summary>
		/// Stored by SetContent and read only by ShowEffect.
		/// </summary>
		public bool owned;

		#endregion Public Data

		#region Private Functions

		void Instafind() {
			Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);
			instafound = true;
			InstaFinderUtils.Set(ref sprite_BoxCollider2D, "sprite_BoxCollider2D", d);
			InstaFinderUtils.Set(ref sprite_TinyButton, "sprite_TinyButton", d);
			InstaFinderUtils.Set(ref CmpLevelUpBonus_Transform, "CmpLevelUpBonus_Transform", d);
			InstaFinderUtils.Set(ref sprite_Transform, "sprite_Transform", d);
			InstaFinderUtils.Set(ref sprite_UISprite, "sprite_UISprite", d);
			InstaFinderUtils.Set(ref CmpLevelUpBonus_UIWidget, "CmpLevelUpBonus_UIWidget", d);

			var widgets = CmpLevelUpBonus_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => _initialDepths.Add(w, w.depth));
		}
		#endregion Private Functions

		#region Public Static
		public static CmpLevelUpBonus Spawn(Transform parent) {
			var cmp = ObjFromPrefab<CmpLevelUpBonus>(ref prefab, CMP_NAME, parent);

			if (!cmp.instafound) {
				cmp.Instafind();
			}
			return cmp;
		}
		#endregion Public Static

		#region Public Functions
		public void SetContent(ePlayerLevelUpgradeType type, bool owned) {
			this.owned = owned;
			// The enum's numeric value becomes part of the sprite name: a type with value 3 uses
			// Icon_LevelToken3, so the atlas needs one sprite per value.
			string lvlSprite = "Icon_LevelToken" + (int)type;
			sprite_UISprite.spriteName = lvlSprite;
			sprite_UISprite.color = Colors.DISABLED_COLOR;
		}

		public void ShowEffect() {
			// Unowned tokens keep the disabled colour but still flash and pop.
			sprite_UISprite.color = owned ? Color.white : Colors.DISABLED_COLOR;

			sprite_UISprite.FlashAndPop(0.2f, 0.2f, null);
		}

		override public void Destroy() {
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
		#endregion Public Functions

		#region Event Handlers
		#endregion Event Handlers
	}
}
