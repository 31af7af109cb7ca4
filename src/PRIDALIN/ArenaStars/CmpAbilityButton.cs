/*
 * Pooled NGUI button for one ability slot that shows the ability icon, a radial cooldown overlay
 * with a whole-second countdown, and Spine animations. Spawn creates or reuses an instance from
 * the prefab. Only on an instance's first spawn does it wire the named child components, hook the
 * click callback and wrap every child widget as a highlight effect. SetContent must run before
 * Tick or Clicked do anything, since both skip while no data is set. Tick, called with the frame
 * time, redraws the cooldown and detects the moment the cooldown ends. Destroy hands the object
 * back to TinyObjectPooling under the same name Spawn uses.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars {

	public class CmpAbilityButton : TinyCmp {

		private const string CMP_NAME = "CmpAbilityButton";
		static GameObject prefab;

		[System.NonSerialized]
		public bool instafound = false;

		[System.NonSerialized]
		public BoxCollider2D AbilitySprite_BoxCollider2D;

		[System.NonSerialized]
		public MeshFilter SpineAnim_MeshFilter;

		[System.NonSerialized]
		public MeshRenderer SpineAnim_MeshRenderer;

		[System.NonSerialized]
		public Spine.Unity.SkeletonAnimation SpineAnim_SkeletonAnimation;

		[System.NonSerialized]
		public TinyButton AbilitySprite_TinyButton;

		[System.NonSerialized]
		public TinyLabel CooldownLabel_TinyLabel;

		[System.NonSerialized]
		public Transform CmpAbilityButton_Transform;

		[System.NonSerialized]
		public Transform AbilitySprite_Transform;

		[System.NonSerialized]
		public Transform AbilitySpriteDisabled_Transform;

		[System.NonSerialized]
		public Transform CooldownLabel_Transform;

		[System.NonSerialized]
		public Transform SpineAnim_Transform;

		[System.NonSerialized]
		public UILabel CooldownLabel_UILabel;

		[System.NonSerialized]
		public UISprite AbilitySprite_UISprite;

		[System.NonSerialized]
		public UISprite AbilitySpriteDisabled_UISprite;

		/// <summary>
		/// Null until SetContent runs. Tick and Clicked check it, but the tutorial methods do not.
		/// </summary>
		PrincessAbilityButtonData _abilityButtonData;
		AbilityDef _abilityDef;

		/// <summary>
		/// Remembers whether the previous Tick saw a positive cooldown, so the Ready animation and
		/// highlight fire once per cooldown end rather than every frame.
		/// </summary>
		private bool _wasOnCooldown = false;

		/// <summary>
		/// Filled once in Spawn on first wiring, and used by both Tick and TutorialActivate to
		/// highlight every child widget together.
		/// </summary>
		TinySprite[] effects;

		/// <summary>
		/// Fills each public reference from a dictionary keyed "Child_Type", then marks the
		/// instance as found so Spawn never repeats the lookup for a reused object.
		/// </summary>
		void Instafind() {
			System.Collections.Generic.Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);

			this.instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref this.AbilitySprite_BoxCollider2D, "AbilitySprite_BoxCollider2D", d);
			InstaFinderUtils.Set<MeshFilter>(ref this.SpineAnim_MeshFilter, "SpineAnim_MeshFilter", d);
			InstaFinderUtils.Set<MeshRenderer>(ref this.SpineAnim_MeshRenderer, "SpineAnim_MeshRenderer", d);
			InstaFinderUtils.Set<Spine.Unity.SkeletonAnimation>(ref this.SpineAnim_SkeletonAnimation, "SpineAnim_SkeletonAnimation", d);
			InstaFinderUtils.Set<TinyButton>(ref this.AbilitySprite_TinyButton, "AbilitySprite_TinyButton", d);
			InstaFinderUtils.Set<TinyLabel>(ref this.CooldownLabel_TinyLabel, "CooldownLabel_TinyLabel", d);
			InstaFinderUtils.Set<Transform>(ref this.CmpAbilityButton_Transform, "CmpAbilityButton_Transform", d);
			InstaFinderUtils.Set<Transform>(ref this.AbilitySprite_Transform, "AbilitySprite_Transform", d);
			InstaFinderUtils.Set<Transform>(ref this.AbilitySpriteDisabled_Transform, "AbilitySpriteDisabled_Transform", d);
			InstaFinderUtils.Set<Transform>(ref this.CooldownLabel_Transform, "CooldownLabel_Transform", d);
			InstaFinderUtils.Set<Transform>(ref this.SpineAnim_Transform, "SpineAnim_Transform", d);
			InstaFinderUtils.Set<UILabel>(ref this.CooldownLabel_UILabel, "CooldownLabel_UILabel", d);
			InstaFinderUtils.Set<UISprite>(ref this.AbilitySprite_UISprite, "AbilitySprite_UISprite", d);
			InstaFinderUtils.Set<UISprite>(ref this.AbilitySpriteDisabled_UISprite, "AbilitySpriteDisabled_UISprite", d);
		}

		public static CmpAbilityButton Spawn(Transform parent) {
			CmpAbilityButton cmp = TinyCmp.ObjFromPrefab<CmpAbilityButton>(ref prefab, CMP_NAME, parent);

			// A reused instance keeps its references, click hook and effects, so only a fresh one
			// needs this setup.
			if (!cmp.instafound) { 
				cmp.Instafind();  
				cmp.Initialize();
				cmp.effects = TinySprite.Init(cmp.CmpAbilityButton_Transform.GetComponentsInChildren<UIWidget>());
			}
			return cmp;
		}

		public void Cleanup() {
			SpineAnim_SkeletonAnimation.ClearState();
		}

		void Initialize() {
			AbilitySprite_TinyButton.clickCallback = Clicked;
		}

		public override void Destroy() {
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// Calling Initialize again restores the click callback that TutorialInitialize may have
		/// cleared.
		/// </summary>
		public void SetContent(PrincessAbilityButtonData abilityButtonData) {
			Initialize();

			_abilityButtonData = abilityButtonData;
			_abilityDef = TinyDefinition.LookupDefinition<AbilityDef>(_abilityButtonData.abilityDefId);

			AbilitySprite_UISprite.spriteName = _abilityDef.uiAbilityIcon;
			AbilitySpriteDisabled_UISprite.spriteName = _abilityDef.uiAbilityIconDisabled;
		}

		public void Tick(float dt) {
			if (_abilityButtonData != null) {

				// If one tick sees cooldown 0.4, the flag is set. When a later tick sees 0, the
				// looping Ready animation starts and the widgets flash.
				if (_wasOnCooldown && _abilityButtonData.cooldown <= 0) {
					_wasOnCooldown = false;
					SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Ready", true);
					effects.RunFuncOnAll(x => {
						x.Highlight(GameDefinition.buttonClickHighlight);
					});
				}

				if (!_wasOnCooldown && _abilityButtonData.cooldown > 0) {
					_wasOnCooldown = true;
				}

				if (_abilityButtonData.cooldown > 0) {
					// This is the remaining cooldown as stored, not a fraction. For example, 3.2
					// remaining against a defined coolDown of 8 gives fill 0.4, and the label
					// shows 4 after rounding up.
					float normalizedCooldown = _abilityButtonData.cooldown;
					float fill = Mathf.Clamp01(normalizedCooldown / _abilityDef.coolDown);

					// While lerping, the fill comes from LerpPercent instead of the plain ratio,
					// but the label still uses the stored cooldown.
					if (_abilityButtonData.lerping) {
						fill = _abilityButtonData.LerpPercent(dt, _abilityDef);
					}
					
					AbilitySpriteDisabled_UISprite.fillAmount = fill;
					CooldownLabel_UILabel.text = Mathf.CeilToInt(normalizedCooldown).ToString();
				}
				else {
					// With no cooldown, the overlay fully covers the icon whenever the ability
					// cannot be used.
					AbilitySpriteDisabled_UISprite.fillAmount = this._abilityButtonData.canUse ? 0f : 1f;
					CooldownLabel_UILabel.text = string.Empty;
				}
			}
		}

		/// <summary>
		/// A usable ability plays the ability sound, sends this slot index to the game and plays
		/// Tap once without looping. Otherwise only the negative click sound plays.
		/// </summary>
		public void Clicked() {
			if (_abilityButtonData != null) {
				if (_abilityButtonData.canUse) {
					Game.PlaySound(eSoundFXType.UI_Ability_Button);
					Game.instance.SendAbilityData(_abilityButtonData.slotIndex);
					SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Tap", false);
				}
				else {
					Game.PlaySound(eSoundFXType.UI_Click_Negative);
				}
			}
		}

		// Tutorial stuff
		public void TutorialInitialize() {
			// Removes the normal click handling so that tutorial code can drive the button through
			// TutorialActivate and TutorialClicked instead.
			AbilitySprite_TinyButton.clickCallback = null;
			AbilitySprite_TinyButton.bulgeOnClick = false;
		}
		public void TutorialActivate() {
			_abilityButtonData.canUse = true;
			SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Ready", true);
			effects.RunFuncOnAll(x => {
				x.Highlight(GameDefinition.buttonClickHighlight);
			});
		}

		public void TutorialClicked() {
			AbilitySprite_TinyButton.ButtonBulge();
			_abilityButtonData.canUse = false;
			Game.PlaySound(eSoundFXType.UI_Ability_Button);
			SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Tap", false);
		}
	}
}
