/*
 * Shows a popup for an in-app purchase offer. It lists the packages of the player's current spend
 * tier, shows the hero found among those packages' card rewards with its looping animation and its
 * UI-activated abilities, and keeps a time label current every frame. Awake caches the child
 * components and wires the two buttons; SetContent then builds both grids and parks the info panel
 * offscreen. The static ShowPurchasingPopup consumes an offer stored by SetPurchasingOffer and
 * queues the popup only if that offer is neither sold out nor past its visibility time. TransInCR
 * and TransOutCR hide and restore the screen overlay and set and clear the static instance around
 * the window's move.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;

namespace PRIDALIN.ArenaStars
{
	public class PopupNewTierBundle : UIBase
	{
		/// <summary>
		/// Extra distance past the screen's left edge, beyond half the info container's width, so
		/// the panel is fully hidden. For example, a mid-left x of -640 and a width of 400 give
		/// -640 - 200 - 150 = -990.
		/// </summary>
		private const float INFO_CONTAINER_X_OFFSET = 150f;

		/// <summary>
		/// These references are filled in Awake by looking up each name in a component dictionary
		/// built from this object. NonSerialized keeps Unity from saving them with the prefab.
		/// </summary>
		[NonSerialized]
		public BoxCollider2D ExitButtonBacking_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D InfoButton_BoxCollider2D;

		[NonSerialized]
		public MeshFilter HeroAnimation_MeshFilter;

		[NonSerialized]
		public MeshRenderer HeroAnimation_MeshRenderer;

		[NonSerialized]
		public PopupNewTierBundle PopupNewTierBundle_PopupNewTierBundle;

		[NonSerialized]
		public SkeletonAnimation HeroAnimation_SkeletonAnimation;

		[NonSerialized]
		public TinyButton ExitButtonBacking_TinyButton;

		[NonSerialized]
		public TinyButton InfoButton_TinyButton;

		[NonSerialized]
		public TinyLabel TitleLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel TimeLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel NameLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel DescriptionLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel InfoLabel_TinyLabel;

		[NonSerialized]
		public Transform PopupNewTierBundle_Transform;

		[NonSerialized]
		public Transform Dim_Transform;

		[NonSerialized]
		public Transform Window_Transform;

		[NonSerialized]
		public Transform BlackBacking_Transform;

		[NonSerialized]
		public Transform ExitButton_Transform;

		[NonSerialized]
		public Transform ExitButtonBacking_Transform;

		[NonSerialized]
		public Transform ExitButton2_Transform;

		[NonSerialized]
		public Transform ExitIcon_Transform;

		[NonSerialized]
		public Transform TitleContainer_Transform;

		[NonSerialized]
		public Transform TitleLabel_Transform;

		[NonSerialized]
		public Transform TitaleBlackBacking_Transform;

		[NonSerialized]
		public Transform TimeLabel_Transform;

		[NonSerialized]
		public Transform BundleContainer_Transform;

		[NonSerialized]
		public Transform BundleGrid_Transform;

		[NonSerialized]
		public Transform HeroContainer_Transform;

		[NonSerialized]
		public Transform HeroAnimation_Transform;

		[NonSerialized]
		public Transform FGPanel_Transform;

		[NonSerialized]
		public Transform HeroName_Transform;

		[NonSerialized]
		public Transform CrownBack_Transform;

		[NonSerialized]
		public Transform CrownFront_Transform;

		[NonSerialized]
		public Transform NameLabel_Transform;

		[NonSerialized]
		public Transform InfoContainer_Transform;

		[NonSerialized]
		public Transform InfoBlackLine_Transform;

		[NonSerialized]
		public Transform InfoFill_Transform;

		[NonSerialized]
		public Transform DescriptionLabel_Transform;

		[NonSerialized]
		public Transform AbilityContainer_Transform;

		[NonSerialized]
		public Transform AbilityGrid_Transform;

		[NonSerialized]
		public Transform InfoButton_Transform;

		[NonSerialized]
		public Transform InfoBlackOutline_Transform;

		[NonSerialized]
		public Transform InfoLightFill_Transform;

		[NonSerialized]
		public Transform InfoLabel_Transform;

		[NonSerialized]
		public UIGrid BundleGrid_UIGrid;

		[NonSerialized]
		public UIGrid AbilityGrid_UIGrid;

		[NonSerialized]
		public UILabel TitleLabel_UILabel;

		[NonSerialized]
		public UILabel TimeLabel_UILabel;

		[NonSerialized]
		public UILabel NameLabel_UILabel;

		[NonSerialized]
		public UILabel DescriptionLabel_UILabel;

		[NonSerialized]
		public UILabel InfoLabel_UILabel;

		[NonSerialized]
		public UIPanel PopupNewTierBundle_UIPanel;

		[NonSerialized]
		public UIPanel FGPanel_UIPanel;

		[NonSerialized]
		public UISprite Dim_UISprite;

		[NonSerialized]
		public UISprite BlackBacking_UISprite;

		[NonSerialized]
		public UISprite ExitButtonBacking_UISprite;

		[NonSerialized]
		public UISprite ExitButton2_UISprite;

		[NonSerialized]
		public UISprite ExitIcon_UISprite;

		[NonSerialized]
		public UISprite TitaleBlackBacking_UISprite;

		[NonSerialized]
		public UISprite HeroName_UISprite;

		[NonSerialized]
		public UISprite CrownBack_UISprite;

		[NonSerialized]
		public UISprite CrownFront_UISprite;

		[NonSerialized]
		public UISprite InfoContainer_UISprite;

		[NonSerialized]
		public UISprite InfoBlackLine_UISprite;

		[NonSerialized]
		public UISprite InfoFill_UISprite;

		[NonSerialized]
		public UISprite InfoButton_UISprite;

		[NonSerialized]
		public UISprite InfoBlackOutline_UISprite;

		[NonSerialized]
		public UISprite InfoLightFill_UISprite;

		/// <summary>
		/// Set at the end of SetContent and cleared once TransOutCR finishes, so it is non-null
		/// only while a populated popup is on screen.
		/// </summary>
		public static PopupNewTierBundle instance;

		/// <summary>
		/// One spawned component per package id of the current spend tier; emptied and rebuilt on
		/// every SetContent.
		/// </summary>
		private List<CmpHeroPackage> _packageComponents = new List<CmpHeroPackage> ();
		/// <summary>
		/// Static, so a pending offer is shared across instances and survives until
		/// ShowPurchasingPopup consumes it.
		/// </summary>
		private static IAPOfferDef _purchasingOffer;
		private PopupNewTierBundleContent _content;
		private TinySpineAnimationInst _princessAnimation;
		/// <summary>
		/// Overlay mask in effect before this popup opened; saved in TransInCR and restored in
		/// TransOutCR.
		/// </summary>
		private OverlayElementType _previousMask;

		private List<CmpBundleAbility> _abilityComponents = new List<CmpBundleAbility> ();

		/// <summary>
		/// The showing position comes from the prefab layout in Awake; the offscreen one is
		/// computed in SetContent from the screen's left edge.
		/// </summary>
		private Vector3 _infoContainerShowingPos;
		private Vector3 _infoContainerOffscreenPos;
		/// <summary>
		/// The running slide coroutine is kept so a new toggle can stop it; otherwise two moves
		/// would pull the panel at once.
		/// </summary>
		private Coroutine _infoContainerCR;
		private bool _infoContainerShowing;

		public void Awake ()
		{
			Dictionary<string, Component> _loc_dic;

			// Builds the name-to-component map that each Set call below reads from.
			InstaFinderUtils.Dic( base.gameObject, out _loc_dic );

			InstaFinderUtils.Set( ref ExitButtonBacking_BoxCollider2D, "ExitButtonBacking_BoxCollider2D", _loc_dic );
			InstaFinderUtils.Set( ref InfoButton_BoxCollider2D, "InfoButton_BoxCollider2D", _loc_dic );
			InstaFinderUtils.Set( ref HeroAnimation_MeshFilter, "HeroAnimation_MeshFilter", _loc_dic );
			InstaFinderUtils.Set( ref HeroAnimation_MeshRenderer, "HeroAnimation_MeshRenderer", _loc_dic );
			InstaFinderUtils.Set( ref PopupNewTierBundle_PopupNewTierBundle, "PopupNewTierBundle_PopupNewTierBundle", _loc_dic );
			InstaFinderUtils.Set( ref HeroAnimation_SkeletonAnimation, "HeroAnimation_SkeletonAnimation", _loc_dic );
			InstaFinderUtils.Set( ref ExitButtonBacking_TinyButton, "ExitButtonBacking_TinyButton", _loc_dic );
			InstaFinderUtils.Set( ref InfoButton_TinyButton, "InfoButton_TinyButton", _loc_dic );
			InstaFinderUtils.Set( ref TitleLabel_TinyLabel, "TitleLabel_TinyLabel", _loc_dic );
			InstaFinderUtils.Set( ref TimeLabel_TinyLabel, "TimeLabel_TinyLabel", _loc_dic );
			InstaFinderUtils.Set( ref NameLabel_TinyLabel, "NameLabel_TinyLabel", _loc_dic );
			InstaFinderUtils.Set( ref DescriptionLabel_TinyLabel, "DescriptionLabel_TinyLabel", _loc_dic );
			InstaFinderUtils.Set( ref InfoLabel_TinyLabel, "InfoLabel_TinyLabel", _loc_dic );
			InstaFinderUtils.Set( ref PopupNewTierBundle_Transform, "PopupNewTierBundle_Transform", _loc_dic );
			InstaFinderUtils.Set( ref Dim_Transform, "Dim_Transform", _loc_dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", _loc_dic );
			InstaFinderUtils.Set( ref BlackBacking_Transform, "BlackBacking_Transform", _loc_dic );
			InstaFinderUtils.Set( ref ExitButton_Transform, "ExitButton_Transform", _loc_dic );
			InstaFinderUtils.Set( ref ExitButtonBacking_Transform, "ExitButtonBacking_Transform", _loc_dic );
			InstaFinderUtils.Set( ref ExitButton2_Transform, "ExitButton2_Transform", _loc_dic );
			InstaFinderUtils.Set( ref ExitIcon_Transform, "ExitIcon_Transform", _loc_dic );
			InstaFinderUtils.Set( ref TitleContainer_Transform, "TitleContainer_Transform", _loc_dic );
			InstaFinderUtils.Set( ref TitleLabel_Transform, "TitleLabel_Transform", _loc_dic );
			InstaFinderUtils.Set( ref TitaleBlackBacking_Transform, "TitaleBlackBacking_Transform", _loc_dic );
			InstaFinderUtils.Set( ref TimeLabel_Transform, "TimeLabel_Transform", _loc_dic );
			InstaFinderUtils.Set( ref BundleContainer_Transform, "BundleContainer_Transform", _loc_dic );
			InstaFinderUtils.Set( ref BundleGrid_Transform, "BundleGrid_Transform", _loc_dic );
			InstaFinderUtils.Set( ref HeroContainer_Transform, "HeroContainer_Transform", _loc_dic );
			InstaFinderUtils.Set( ref HeroAnimation_Transform, "HeroAnimation_Transform", _loc_dic );
			InstaFinderUtils.Set( ref FGPanel_Transform, "FGPanel_Transform", _loc_dic );
			InstaFinderUtils.Set( ref HeroName_Transform, "HeroName_Transform", _loc_dic );
			InstaFinderUtils.Set( ref CrownBack_Transform, "CrownBack_Transform", _loc_dic );
			InstaFinderUtils.Set( ref CrownFront_Transform, "CrownFront_Transform", _loc_dic );
			InstaFinderUtils.Set( ref NameLabel_Transform, "NameLabel_Transform", _loc_dic );
			InstaFinderUtils.Set( ref InfoContainer_Transform, "InfoContainer_Transform", _loc_dic );
			InstaFinderUtils.Set( ref InfoBlackLine_Transform, "InfoBlackLine_Transform", _loc_dic );
			InstaFinderUtils.Set( ref InfoFill_Transform, "InfoFill_Transform", _loc_dic );
			InstaFinderUtils.Set( ref DescriptionLabel_Transform, "DescriptionLabel_Transform", _loc_dic );
			InstaFinderUtils.Set( ref AbilityContainer_Transform, "AbilityContainer_Transform", _loc_dic );
			InstaFinderUtils.Set( ref AbilityGrid_Transform, "AbilityGrid_Transform", _loc_dic );
			InstaFinderUtils.Set( ref InfoButton_Transform, "InfoButton_Transform", _loc_dic );
			InstaFinderUtils.Set( ref InfoBlackOutline_Transform, "InfoBlackOutline_Transform", _loc_dic );
			InstaFinderUtils.Set( ref InfoLightFill_Transform, "InfoLightFill_Transform", _loc_dic );
			InstaFinderUtils.Set( ref InfoLabel_Transform, "InfoLabel_Transform", _loc_dic );
			InstaFinderUtils.Set( ref BundleGrid_UIGrid, "BundleGrid_UIGrid", _loc_dic );
			InstaFinderUtils.Set( ref AbilityGrid_UIGrid, "AbilityGrid_UIGrid", _loc_dic );
			InstaFinderUtils.Set( ref TitleLabel_UILabel, "TitleLabel_UILabel", _loc_dic );
			InstaFinderUtils.Set( ref TimeLabel_UILabel, "TimeLabel_UILabel", _loc_dic );
			InstaFinderUtils.Set( ref NameLabel_UILabel, "NameLabel_UILabel", _loc_dic );
			InstaFinderUtils.Set( ref DescriptionLabel_UILabel, "DescriptionLabel_UILabel", _loc_dic );
			InstaFinderUtils.Set( ref InfoLabel_UILabel, "InfoLabel_UILabel", _loc_dic );
			InstaFinderUtils.Set( ref PopupNewTierBundle_UIPanel, "PopupNewTierBundle_UIPanel", _loc_dic );
			InstaFinderUtils.Set( ref FGPanel_UIPanel, "FGPanel_UIPanel", _loc_dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref BlackBacking_UISprite, "BlackBacking_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref ExitButtonBacking_UISprite, "ExitButtonBacking_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref ExitButton2_UISprite, "ExitButton2_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref ExitIcon_UISprite, "ExitIcon_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref TitaleBlackBacking_UISprite, "TitaleBlackBacking_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref HeroName_UISprite, "HeroName_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref CrownBack_UISprite, "CrownBack_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref CrownFront_UISprite, "CrownFront_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref InfoContainer_UISprite, "InfoContainer_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref InfoBlackLine_UISprite, "InfoBlackLine_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref InfoFill_UISprite, "InfoFill_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref InfoButton_UISprite, "InfoButton_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref InfoBlackOutline_UISprite, "InfoBlackOutline_UISprite", _loc_dic );
			InstaFinderUtils.Set( ref InfoLightFill_UISprite, "InfoLightFill_UISprite", _loc_dic );

			// Tapping the exit backing closes the popup, and tapping the info button slides the
			// info panel in or out.
			ExitButtonBacking_TinyButton.clickCallback = Close;
			InfoButton_TinyButton.clickCallback = ToggleInfoSlider;

			// This captures the authored position before SetContent moves the panel offscreen, so
			// it depends on Awake running first.
			_infoContainerShowingPos = InfoContainer_Transform.localPosition;
		}

		public override void Init ()
		{
			base.Init ();
		}

		/// <summary>
		/// Order of precedence for the label: sold out, then the visible window, then the represent
		/// window, then expired. The label is left untouched when the offer has no minute limit or
		/// no visible-until timestamp.
		/// </summary>
		public override void Tick (float dt)
		{
			base.Tick (dt);

			if (_content != null && _content.playerOfferData != null && _content.offerDef != null) {
				// A purchase limit of zero or less counts as unlimited, so the sold-out text
				// appears only for a positive limit with no purchases left.
				if (_content.offerDef.purchaseLimit > 0 && _content.playerOfferData.purchasesLeft <= 0) {
					TimeLabel_UILabel.text = TinyLoc.GetText ("ui_offer_purcahsed");
				} else {
					if (_content.offerDef.availableForMinutes > 0 && _content.playerOfferData.visibleUntilUnixTimestamp > 0) {
						var _loc_time_span = TinyApiServer.GetTimeSpanUntil(_content.playerOfferData.visibleUntilUnixTimestamp);
						// A non-negative span means the visible window is still open, and the
						// remaining hours, minutes and seconds go into the {TIMESPAN} token.
						if (_loc_time_span.TotalSeconds >= 0d) {
							TimeLabel_UILabel.text = TinyLoc.GetText ("ui_bundle_popup_time_left").Replace ("{TIMESPAN}", _loc_time_span.ToHMSTimeLeftString());
						} else {
							// Once the visible window has passed, an offer with represent hours
							// gets a second countdown. The return keeps the expired text below
							// from overwriting it.
							if (_content.offerDef.representHours > 0) {
								_loc_time_span = TinyApiServer.GetTimeSpanUntil(_content.playerOfferData.representUntilUnixTimestamp);
								if (_loc_time_span.TotalSeconds >= 0d) {
									TimeLabel_UILabel.text = TinyLoc.GetText ("ui_bundle_popup_time_left").Replace ("{TIMESPAN}", _loc_time_span.ToHMSTimeLeftString());
									return;
								}
							}

							TimeLabel_UILabel.text = TinyLoc.GetText ("ui_bundle_popup_expired");
						}
					}
				}
			}
		}

		/// <summary>
		/// Re-renders each package component, for example after purchase state changes.
		/// </summary>
		public void Refresh ()
		{
			_packageComponents.ForEach (c => { c.Refresh (); } );
		}

		/// <summary>
		/// Only stores the offer; nothing is shown until ShowPurchasingPopup is called.
		/// </summary>
		public void SetPurchasingOffer (IAPOfferDef offerDef)
		{
			_purchasingOffer = offerDef;
		}

		/// <summary>
		/// Clears the pending offer before checking it, so an offer rejected here is not retried by
		/// a later call. Only the visible-until timestamp is checked here; the represent window
		/// that Tick uses is not consulted.
		/// </summary>
		public static void ShowPurchasingPopup ()
		{
			if (_purchasingOffer != null) {
				IAPOfferDef _loc_offer_def = _purchasingOffer;
				_purchasingOffer = null;

				PlayerOfferData _loc_player_offer_data = PlayerManager.offerData.GetInst (_loc_offer_def.id);
				if (_loc_offer_def.purchaseLimit > 0 && _loc_player_offer_data.purchasesLeft <= 0) {
					return;
				} else {
					var _loc_current_unixtime = TinyApiServer.CurrentUnixTime;
					// For example, with availableForMinutes 30 and visibleUntil 1000, a current
					// time of 1000 or later stops here, and 999 still queues the popup.
					if (_loc_offer_def.availableForMinutes > 0 && _loc_current_unixtime >= _loc_player_offer_data.visibleUntilUnixTimestamp) {
						return;
					} else {
						// The content pairs the static offer definition with the player's
						// per-offer state, which Tick and SetContent both read.
						PopupNewTierBundleContent _loc_content = new PopupNewTierBundleContent () {
							offerDef = _loc_offer_def,
							playerOfferData = _loc_player_offer_data
						};
						TinyUI.Queue < PopupNewTierBundle > ( true, _loc_content );
					}
				}
			}
		}

		public override void Cleanup ()
		{
			base.Cleanup ();
		}

		/// <summary>
		/// Order matters: the grids and hero come first, then the info panel is reset offscreen,
		/// and instance is published last once the popup is populated.
		/// </summary>
		public override void SetContent(object content = null)
		{
			base.SetContent(content);
			_content = content as PopupNewTierBundleContent;
			
			CreateOfferComponents ();
			SetPrincessDetails ();

			// Starts from the current position so only x changes and y and z keep their layout
			// values.
			_infoContainerOffscreenPos = InfoContainer_Transform.localPosition;
			var _loc_mid_left = TinyUI.LocalMidLeft ();
			_infoContainerOffscreenPos.x = _loc_mid_left.x - (InfoContainer_UISprite.width / 2f) - INFO_CONTAINER_X_OFFSET;
			InfoContainer_Transform.localPosition = _infoContainerOffscreenPos;
			// Reset to hidden so the first tap on the info button slides the panel in.
			_infoContainerShowing = false;

			TitleLabel_UILabel.text = TinyLoc.GetText (_content.offerDef.titleToken);
			instance = this;
		}

		/// <summary>
		/// The player's packageTier indexes packageSpendTiers to pick which package ids are shown.
		/// Each package is spawned under the bundle grid with its index and a depth offset of 100,
		/// and the grid is repositioned once after all are added.
		/// </summary>
		private void CreateOfferComponents ()
		{
			// Old package components are cleaned up first so repeated SetContent calls do not
			// stack duplicates.
			TinyCmp.CleanupTinyCmpList (_packageComponents);

			int[] _loc_package_ids = _content.offerDef.packageSpendTiers [_content.playerOfferData.packageTier].packageIds;
			for (int i = 0; i < _loc_package_ids.Length; i++) {
				int _loc_package_id = _loc_package_ids [i];
				var _loc_package_def = TinyDefinition.LookupDefinition < IAPPackageDef > (_loc_package_id);

				var _loc_cmp = CmpHeroPackage.Spawn (BundleGrid_Transform);
				_loc_cmp.SetContent (_content.offerDef, _loc_package_def, i);
				_loc_cmp.SetDepthOffset (100);
				_packageComponents.Add (_loc_cmp);
			}

			BundleGrid_UIGrid.Reposition ();
		}

		/// <summary>
		/// Finds the hero, fills its name and description, starts its animation with the player's
		/// equipped skin, and builds the ability grid.
		/// </summary>
		private void SetPrincessDetails ()
		{
			PrincessDef _loc_princess_def = null;
			// The break only leaves the inner loop, so later packages are still scanned. The
			// result is the first hero card of the last package that holds one.
			foreach (int _loc_package_id in _content.offerDef.packageSpendTiers[_content.playerOfferData.packageTier].packageIds) {
				var _loc_package_def = TinyDefinition.LookupDefinition < IAPPackageDef > (_loc_package_id);
				for (int i = 0; i < _loc_package_def.rewards.Count; i++) {
					RewardInst _loc_reward_inst = _loc_package_def.rewards[i];
					if (_loc_reward_inst.rewardType == eRewardType.Card) {
						CardDef _loc_card_def = TinyDefinition.LookupDefinition < CardDef > (_loc_reward_inst.defId);
						if (_loc_card_def.cardType == eCardType.Hero) {
							_loc_princess_def = TinyDefinition.LookupDefinition < PrincessDef > (_loc_card_def.typeDefId);
							break;
						}
					}
				}
			}

			// This assumes a hero card was found among the tier's packages.
			NameLabel_UILabel.text = _loc_princess_def.Name;
			DescriptionLabel_UILabel.text = _loc_princess_def.Description;
			_princessAnimation = new TinySpineAnimationInst (null, _loc_princess_def.animationDef, _loc_princess_def, HeroAnimation_SkeletonAnimation, false);

			string _loc_princess_skin_name = PlayerManager.GetEquippedSkinNameForHero (_loc_princess_def.id);
			_princessAnimation.Initialize (eUnitFacingDirection.Right, _loc_princess_skin_name);
			// Plays the bundle-screen animation on loop at normal speed from time zero.
			_princessAnimation.PlayAnimation (eSpineAnimationType.ScreenBundle, 0f, 1f, true, null );

			// Ability components from a previous SetContent are cleaned up before rebuilding.
			TinyCmp.CleanupTinyCmpList (_abilityComponents);
			List < AbilityDef > _loc_abilities = new List < AbilityDef > ();
			for (int i = 0; i < _loc_princess_def.abilityDefIds.Length; i++) {
				int _loc_ability_id = _loc_princess_def.abilityDefIds [i];
				AbilityDef _loc_ability_def = TinyDefinition.LookupDefinition < AbilityDef > (_loc_ability_id);
				// Ids with no definition are skipped, and only abilities activated from the UI are
				// shown.
				if (_loc_ability_def != null && _loc_ability_def.activatedFromUi) {
						_loc_abilities.Add (_loc_ability_def);
				}
			}
			// OrderBy is stable, so abilities with equal uiSortOrder keep their order from
			// abilityDefIds.
			_loc_abilities = _loc_abilities.OrderBy (x => x.uiSortOrder).ToList ();
			for (int i = 0; i < _loc_abilities.Count; i++) {
				AbilityDef _loc_ability_def = _loc_abilities [i];
				var _loc_cmp = CmpBundleAbility.Spawn (AbilityGrid_Transform);
				_loc_cmp.SetContent (_loc_ability_def);
				_abilityComponents.Add (_loc_cmp);
			}
			AbilityGrid_UIGrid.Reposition ();
		}

		/// <summary>
		/// Flips the state and restarts the slide from the panel's current position. A tap in the
		/// middle of a slide therefore reverses it smoothly instead of snapping.
		/// </summary>
		private void ToggleInfoSlider ()
		{
			if (_infoContainerCR != null) {
				MonoBehaviorUtility.StopCR (_infoContainerCR);
				_infoContainerCR = null;
			}

			_infoContainerShowing = !_infoContainerShowing;
			if (_infoContainerShowing) {
				_infoContainerCR = MonoBehaviorUtility.StartCR (ShowInfoContainerCR ());
			} else {
				_infoContainerCR = MonoBehaviorUtility.StartCR (HideInfoContainerCR ());
			}
		}

		/// <summary>
		/// Slides in over 0.2 seconds on an overshoot curve.
		/// </summary>
		private IEnumerator ShowInfoContainerCR ()
		{
			yield return TinyCR.Move (InfoContainer_Transform, InfoContainer_Transform.localPosition, _infoContainerShowingPos, .2f, TinyUI.curves.hugeOverShoot );
		}

		/// <summary>
		/// Slides back to the offscreen x computed in SetContent over 0.2 seconds.
		/// </summary>
		private IEnumerator HideInfoContainerCR ()
		{
			yield return TinyCR.Move (InfoContainer_Transform, InfoContainer_Transform.localPosition, _infoContainerOffscreenPos, .2f, TinyUI.curves.transOut );
		}

		/// <summary>
		/// Toggles the foreground panel that holds the hero's name and crown.
		/// </summary>
		public void ShowInfoPanel (bool show)
		{
			FGPanel_Transform.SetActive (show);
		}

		/// <summary>
		/// The hero's mesh is drawn one sorting order above the popup panel so the Spine animation
		/// renders over the NGUI widgets. The overlay is then hidden while the popup is open.
		/// </summary>
		public override IEnumerator TransInCR ()
		{
			HeroAnimation_MeshRenderer.sortingOrder = PopupNewTierBundle_UIPanel.sortingOrder + 1;
			_previousMask = ScreenOverlay.currentMask;
			ScreenOverlay.instance.ShowElementBits (OverlayElementType.None);
			yield return MoveInCR (Window_Transform);
		}

		/// <summary>
		/// The overlay mask is restored only after the window has moved out, and then the static
		/// instance is cleared.
		/// </summary>
		public override IEnumerator TransOutCR ()
		{
			yield return MoveOutCR (Window_Transform);
			
			ScreenOverlay.instance.ShowElementBits (_previousMask);
			instance = null;
		}
	}

	/// <summary>
	/// Carries what SetContent needs: the offer definition and the player's state for that offer.
	/// </summary>
	public class PopupNewTierBundleContent
	{
		public IAPOfferDef offerDef;
		public PlayerOfferData playerOfferData;
	}
}
