using PRIDALIN.ArenaStars.fb;
using UnityEngine;

namespace PRIDALIN.ArenaStars {
	/// <summary>
	/// One of the battle screen's three team fighter buttons: the card's icon and mana cost, dimmed
	/// while the princess lacks the mana or the slot cools down. A tap asks the match server to
	/// summon the slot's fighter; the server's SummonTeamFighterResponse plays the summon.
	/// </summary>
	public class CmpTeamFighterButton : TinyCmp {

		private const string CMP_NAME = "CmpTeamFighterButton";
		static GameObject prefab;

		[System.NonSerialized]
		public bool instafound = false;

		[System.NonSerialized]
		public BoxCollider2D TeamFighterSprite_BoxCollider2D;

		[System.NonSerialized]
		public TinyButton TeamFighterSprite_TinyButton;

		[System.NonSerialized]
		public UISprite TeamFighterSprite_UISprite;

		[System.NonSerialized]
		public UISprite TeamFighterSpriteDim_UISprite;

		[System.NonSerialized]
		public UIWidget ManaContainer_UIWidget;

		[System.NonSerialized]
		public Transform ManaContainer_Transform;

		[System.NonSerialized]
		public MeshRenderer ReadyAnim_MeshRenderer;

		[System.NonSerialized]
		public Spine.Unity.SkeletonAnimation ReadyAnim_SkeletonAnimation;

		[System.NonSerialized]
		public Transform CmpTeamFighterButton_Transform;

		/// <summary>
		/// The icon's sprites, greyed while the battle waits on the engine's death.
		/// </summary>
		[System.NonSerialized]
		public TinySprite[] iconEffects = new TinySprite[0];

		PrincessPlayerData _playerData;
		ArenaStarCardButtonData _cardButtonData;
		CardDef _cardDef;
		int _index;
		CmpManaCostDisplay _manaCost;

		/// <summary>
		/// Whether the button could be used on the previous tick, so the ready animation plays once
		/// when it becomes usable.
		/// </summary>
		bool _wasReady = false;

		void Instafind() {
			System.Collections.Generic.Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);

			this.instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref this.TeamFighterSprite_BoxCollider2D, "TeamFighterSprite_BoxCollider2D", d);
			InstaFinderUtils.Set<TinyButton>(ref this.TeamFighterSprite_TinyButton, "TeamFighterSprite_TinyButton", d);
			InstaFinderUtils.Set<UISprite>(ref this.TeamFighterSprite_UISprite, "TeamFighterSprite_UISprite", d);
			InstaFinderUtils.Set<UISprite>(ref this.TeamFighterSpriteDim_UISprite, "TeamFighterSpriteDim_UISprite", d);
			InstaFinderUtils.Set<UIWidget>(ref this.ManaContainer_UIWidget, "ManaContainer_UIWidget", d);
			InstaFinderUtils.Set<Transform>(ref this.ManaContainer_Transform, "ManaContainer_Transform", d);
			InstaFinderUtils.Set<MeshRenderer>(ref this.ReadyAnim_MeshRenderer, "ReadyAnim_MeshRenderer", d);
			InstaFinderUtils.Set<Spine.Unity.SkeletonAnimation>(ref this.ReadyAnim_SkeletonAnimation, "ReadyAnim_SkeletonAnimation", d);
			InstaFinderUtils.Set<Transform>(ref this.CmpTeamFighterButton_Transform, "CmpTeamFighterButton_Transform", d);
		}

		/// <summary>
		/// Lookup, click wiring and the mana cost display are set up only the first time an
		/// instance comes out of the pool.
		/// </summary>
		public static CmpTeamFighterButton Spawn(Transform parent) {
			CmpTeamFighterButton cmp = TinyCmp.ObjFromPrefab<CmpTeamFighterButton>(ref prefab, CMP_NAME, parent);

			if (!cmp.instafound) {
				cmp.Instafind();
				cmp.TeamFighterSprite_TinyButton.clickCallback = cmp.Clicked;
				cmp.iconEffects = TinySprite.Init(new UIWidget[] { cmp.TeamFighterSprite_UISprite, cmp.TeamFighterSpriteDim_UISprite });
				cmp._manaCost = CmpManaCostDisplay.Spawn(cmp.ManaContainer_Transform);
			}
			return cmp;
		}

		public void SetContent(PrincessPlayerData playerData, ArenaStarCardButtonData cardButtonData, int index) {
			_playerData = playerData;
			_cardButtonData = cardButtonData;
			_index = index;
			_wasReady = false;
			_cardDef = TinyDefinition.LookupDefinition<CardDef>(cardButtonData.cardDefId);

			TeamFighterSprite_UISprite.spriteName = _cardDef.IconName;
			TeamFighterSpriteDim_UISprite.spriteName = _cardDef.IconName;
			_manaCost.SetContent(_cardDef.manaCost);
		}

		bool Ready {
			get { return _cardButtonData.canUse && _cardButtonData.cooldown <= 0 && _playerData.Mana >= _cardDef.manaCost; }
		}

		/// <summary>
		/// Dims the icon by the share of the mana cost still missing, or fully while cooling down.
		/// </summary>
		public void Tick(float dt) {
			if (_cardButtonData == null) {
				return;
			}

			bool ready = Ready;
			float fill = 0f;
			if (!ready) {
				fill = (_cardButtonData.cooldown > 0 || _cardDef.manaCost <= 0) ? 1f : 1f - Mathf.Clamp01(_playerData.Mana / _cardDef.manaCost);
			}
			TeamFighterSpriteDim_UISprite.fillAmount = fill;

			if (ready && !_wasReady) {
				ReadyAnim_SkeletonAnimation.state.SetAnimation(0, "Ready", true);
				iconEffects.RunFuncOnAll(x => x.Highlight(GameDefinition.buttonClickHighlight));
			}
			_wasReady = ready;
		}

		public void Clicked() {
			if (_cardButtonData == null) {
				return;
			}
			// A tap without the mana or while cooling down plays a negative sound and sends nothing.
			if (Ready) {
				Game.PlaySound(eSoundFXType.UI_Ability_Button);
				Game.instance.SendSummonData(_index);
			}
			else {
				Game.PlaySound(eSoundFXType.UI_Click_Negative);
			}
		}

		/// <summary>
		/// The server summoned this slot's fighter: the button taps and waits for the next ready.
		/// </summary>
		public void HandleSummonTeamFighterResponse(SummonTeamFighterResponse msg) {
			TeamFighterSprite_TinyButton.ButtonBulge();
			ReadyAnim_SkeletonAnimation.state.SetAnimation(0, "Tap", false);
			_wasReady = false;
		}

		public void Cleanup() {
			ReadyAnim_SkeletonAnimation.ClearState();
			_cardButtonData = null;
		}

		public override void Destroy() {
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
