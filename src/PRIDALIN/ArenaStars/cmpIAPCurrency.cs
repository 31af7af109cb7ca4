/*
 * Shows one store entry: either a star shard pack bought through TinyIAP or a gold pack paid for
 * with star shards. SetContent picks the branch by the def's runtime type. The branch stores that
 * def, wires the button's click callback, and fills labels, icons and background colours for that
 * currency. A star shard click starts a TinyIAP purchase while ScreenOverlay currency updates are
 * paused. A gold click checks the local star shard balance, posts a PurchaseGoldItemRequest and
 * applies the balances from the PurchaseGoldItemResponse. Both success paths spawn reward
 * particles whose count rises with the pack amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Marked Serializable so JsonUtility can handle its public fields; id is the gold item def's
	/// id.
	/// </summary>
	[Serializable]
	public class PurchaseGoldItemRequest : AuthenticatedServerRequest
	{
		public int id;
	}
	
	/// <summary>
	/// Parsed from the server's JSON; on success both balances replace the player's stored
	/// currency.
	/// </summary>
	[Serializable]
	public class PurchaseGoldItemResponse : BaseServerResponse
	{
		public long newHardCurrencyBalance;
		public long newSoftCurrencyBalance;
	}

	public class cmpIAPCurrency : TinyCmp
	{
		[NonSerialized] public bool instafound;

		[NonSerialized] public BoxCollider2D BG_BoxCollider2D;
		[NonSerialized] public TinyButton BG_TinyButton;
		[NonSerialized] public TinyLabel Cost_TinyLabel;
		[NonSerialized] public TinyLabel Reward_TinyLabel;
		[NonSerialized] public TinyLabel Title_TinyLabel;
		[NonSerialized] public Transform cmpIAPCurrency_Transform;
		[NonSerialized] public Transform SizeContainer_Transform;
		[NonSerialized] public Transform BG_Transform;
		[NonSerialized] public Transform BGInner_Transform;
		[NonSerialized] public Transform BGColor_Transform;
		[NonSerialized] public Transform BGRadial_Transform;
		[NonSerialized] public Transform BGPrice_Transform;
		[NonSerialized] public Transform Icon_Transform;
		[NonSerialized] public Transform CurrencyIcon_Transform;
		[NonSerialized] public Transform Cost_Transform;
		[NonSerialized] public Transform Reward_Transform;
		[NonSerialized] public Transform Title_Transform;
		[NonSerialized] public UIDragScrollView BG_UIDragScrollView;
		[NonSerialized] public UILabel Cost_UILabel;
		[NonSerialized] public UILabel Reward_UILabel;
		[NonSerialized] public UILabel Title_UILabel;
		[NonSerialized] public UISprite BG_UISprite;
		[NonSerialized] public UISprite BGInner_UISprite;
		[NonSerialized] public UISprite BGColor_UISprite;
		[NonSerialized] public UISprite BGRadial_UISprite;
		[NonSerialized] public UISprite BGPrice_UISprite;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite CurrencyIcon_UISprite;
		[NonSerialized] public UIWidget cmpIAPCurrency_UIWidget;
		
		/// <summary>
		/// Fills every reference field from the component dictionary by key, sets instafound, and
		/// records each child widget's starting depth.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> c;
			InstaFinderUtils.Dic(gameObject,out c);
			this.instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref BG_BoxCollider2D,"BG_BoxCollider2D",c);
			InstaFinderUtils.Set<TinyButton>(ref BG_TinyButton,"BG_TinyButton",c);
			InstaFinderUtils.Set<TinyLabel>(ref Cost_TinyLabel,"Cost_TinyLabel",c);
			InstaFinderUtils.Set<TinyLabel>(ref Reward_TinyLabel,"Reward_TinyLabel",c);
			InstaFinderUtils.Set<TinyLabel>(ref Title_TinyLabel,"Title_TinyLabel",c);
			InstaFinderUtils.Set<Transform>(ref cmpIAPCurrency_Transform,"cmpIAPCurrency_Transform",c);
			InstaFinderUtils.Set<Transform>(ref SizeContainer_Transform,"SizeContainer_Transform",c);
			InstaFinderUtils.Set<Transform>(ref BG_Transform,"BG_Transform",c);
			InstaFinderUtils.Set<Transform>(ref BGInner_Transform,"BGInner_Transform",c);
			InstaFinderUtils.Set<Transform>(ref BGColor_Transform,"BGColor_Transform",c);
			InstaFinderUtils.Set<Transform>(ref BGRadial_Transform,"BGRadial_Transform",c);
			InstaFinderUtils.Set<Transform>(ref BGPrice_Transform,"BGPrice_Transform",c);
			InstaFinderUtils.Set<Transform>(ref Icon_Transform,"Icon_Transform",c);
			InstaFinderUtils.Set<Transform>(ref CurrencyIcon_Transform,"CurrencyIcon_Transform",c);
			InstaFinderUtils.Set<Transform>(ref Cost_Transform,"Cost_Transform",c);
			InstaFinderUtils.Set<Transform>(ref Reward_Transform,"Reward_Transform",c);
			InstaFinderUtils.Set<Transform>(ref Title_Transform,"Title_Transform",c);
			InstaFinderUtils.Set<UIDragScrollView>(ref BG_UIDragScrollView,"BG_UIDragScrollView",c);
			InstaFinderUtils.Set<UILabel>(ref Cost_UILabel,"Cost_UILabel",c);
			InstaFinderUtils.Set<UILabel>(ref Reward_UILabel,"Reward_UILabel",c);
			InstaFinderUtils.Set<UILabel>(ref Title_UILabel,"Title_UILabel",c);
			InstaFinderUtils.Set<UISprite>(ref BG_UISprite,"BG_UISprite",c);
			InstaFinderUtils.Set<UISprite>(ref BGInner_UISprite,"BGInner_UISprite",c);
			InstaFinderUtils.Set<UISprite>(ref BGColor_UISprite,"BGColor_UISprite",c);
			InstaFinderUtils.Set<UISprite>(ref BGRadial_UISprite,"BGRadial_UISprite",c);
			InstaFinderUtils.Set<UISprite>(ref BGPrice_UISprite,"BGPrice_UISprite",c);
			InstaFinderUtils.Set<UISprite>(ref Icon_UISprite,"Icon_UISprite",c);
			InstaFinderUtils.Set<UISprite>(ref CurrencyIcon_UISprite,"CurrencyIcon_UISprite",c);
			InstaFinderUtils.Set<UIWidget>(ref cmpIAPCurrency_UIWidget,"cmpIAPCurrency_UIWidget",c);
			UIWidget[] widgets = cmpIAPCurrency_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach((w) => { _initialDepths.Add(w, w.depth); });
		}

		private const string CMP_NAME = "cmpIAPCurrency";
		private static GameObject prefab;

        public static cmpIAPCurrency Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<cmpIAPCurrency>(ref prefab, CMP_NAME, parent);

			// Component lookup runs only on the first setup of an instance.
			if (!cmp.instafound)
            {
                cmp.Instafind();
			}

            return cmp;
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// Assigned by the group after SetContent. SetContent chooses colours from the def's type,
		/// not from this field.
		/// </summary>
		public eCurrencyType currencyType;

		private IAPStarShardItemDef _starShardDef;
		private IAPGoldItemDef _goldItemDef;
		
		/// <summary>
		/// Both defs are cleared first, so at most one is set afterwards. Null or an object of any
		/// other type leaves both null and the visuals unchanged.
		/// </summary>
		public void SetContent(object def)
		{
			_starShardDef = null;
			_goldItemDef = null;
			if (def is IAPStarShardItemDef)
			{
				SetContentForStarShardDef(def as IAPStarShardItemDef);
			}
			else if (def is IAPGoldItemDef)
			{
				SetContentForGoldItemDef(def as IAPGoldItemDef);
			}
		}
		
		private void SetContentForStarShardDef(IAPStarShardItemDef def)
		{
			_starShardDef = def;
			// Star shard packs are priced in real money, so the currency icon beside the cost is
			// cleared and hidden.
			CurrencyIcon_UISprite.spriteName = string.Empty;
			CurrencyIcon_Transform.gameObject.SetActive(false);

			BG_TinyButton.clickCallback = StarShardItemClick;
			
			Reward_UILabel.text = def.amount.ToCommaString();
			// The cost text is the localized price TinyIAP reports for the product identifier, not
			// a number from the def.
			Cost_UILabel.text = TinyIAP.GetProduct(def.identifier).metadata.localizedPriceString;
			Icon_UISprite.spriteName = def.iconName;
			Title_UILabel.text = def.Name;
			
			var backgroundColors = ArenaStars.GameDefinition.GetStoreCurrencyItemColors(eCurrencyType.HardCurrency);
			// The tint is reset to white before the gradient is applied, because a reused entry
			// may still carry the other currency's colours.
			BGColor_UISprite.color = Color.white;
			BGColor_UISprite.gradientTop = backgroundColors.gradientTop;
			BGColor_UISprite.gradientBottom = backgroundColors.gradientBottom;
			BGRadial_UISprite.color = backgroundColors.radialColor;
			BGInner_UISprite.color = backgroundColors.innerColor;
		}
		
		private void StarShardItemClick()
		{
			TinyCR.Pop(cmpIAPCurrency_Transform, 0.1f, 0.1f);
			// Currency updates on the overlay are paused while the purchase runs; the last
			// callback given to PurchaseIdentifier turns them back on.
			ScreenOverlay.instance.pauseCurrencyUpdates = true;
			TinyIAP.PurchaseIdentifier(_starShardDef.identifier, true, (rewardDatas) =>
			{
				// The particle count steps up with amount using strict greater-than checks, and
				// each later match overrides the earlier one. For example, 500 gives 5, 2500 gives
				// 20 and 9000 gives 40.
				int numParticles = 5;
				if(_starShardDef.amount > 500) numParticles = 10;
				if(_starShardDef.amount > 1000) numParticles = 20;
				if(_starShardDef.amount > 3000) numParticles = 30;
				if(_starShardDef.amount > 8000) numParticles = 40;
				if(_starShardDef.amount > 100000) numParticles = 50;
				// Particles start at this entry's transform and show the def's amount as hard
				// currency; rewardDatas is not read.
				ArenaStars.SpawnVisualRewards(new RewardData(){rewards = new []{new RewardInst(){rewardType = eRewardType.HardCurrency, amount = _starShardDef.amount}}}, transform, numParticles);
			}, null, (() => { ScreenOverlay.instance.pauseCurrencyUpdates = false; }));
		}
		
		private void SetContentForGoldItemDef(IAPGoldItemDef def)
		{
			_goldItemDef = def;
			// Gold packs cost star shards, so the star icon is shown beside the cost.
			CurrencyIcon_UISprite.spriteName = "Currency_Star_Icon";
			CurrencyIcon_Transform.gameObject.SetActive(true);

			BG_TinyButton.clickCallback = GoldItemClicked;
			Reward_UILabel.text = def.amount.ToCommaString();
			Cost_UILabel.text = _goldItemDef.starShardCost.ToCommaString();
			Icon_UISprite.spriteName = def.iconName;
			Title_UILabel.text = def.Name;

			var backgroundColors = ArenaStars.GameDefinition.GetStoreCurrencyItemColors(eCurrencyType.SoftCurrency);
			BGColor_UISprite.color = Color.white;
			BGColor_UISprite.gradientTop = backgroundColors.gradientTop;
			BGColor_UISprite.gradientBottom = backgroundColors.gradientBottom;
			BGRadial_UISprite.color = backgroundColors.radialColor;
			BGInner_UISprite.color = backgroundColors.innerColor;
		}

		private void GoldItemClicked()
		{
			// Starshard check
            if (PlayerManager.HardCurrency < _goldItemDef.starShardCost)
            {
                GAME.ShowNotEnoughHardCurrency();
                return;
            }

			// The click shield blocks input while the request is out; the success branch hides it
			// once the balances are applied.
			ScreenOverlay.instance.ShowPurchasingClickShield(true);
			PurchaseGoldItemRequest request = new PurchaseGoldItemRequest
			{
				id = _goldItemDef.id,
			};

			TinyApiServer.SendRequest("store/purchaseGoldItem", request, (jsonResponse) =>
			{ 
				PurchaseGoldItemResponse response = JsonUtility.FromJson<PurchaseGoldItemResponse>(jsonResponse);
				// On success, the balances come from the server response rather than being
				// computed from starShardCost and amount.
				if (response.success)
				{
					// Set currency
					PlayerManager.SetSoftAndHardCurrencyFromServer(response.newSoftCurrencyBalance, response.newHardCurrencyBalance);

					// Stop waiting for the server, and start cash out visuals
					ScreenOverlay.instance.ShowPurchasingClickShield(false);

					// This reward data only drives the visual effect, since the balances were
					// already set from the response.
					var rewardData = new RewardData();
					rewardData.rewards = new [] {new RewardInst() {rewardType = eRewardType.SoftCurrency, amount = _goldItemDef.amount}};

					// This uses the same stepped scheme as star shards with fewer steps. For
					// example, 1000 gives 10, 5000 gives 20 and 200000 gives 50.
					var numParticles = 10;
					if(_goldItemDef.amount > 1000) numParticles = 20;
					if(_goldItemDef.amount > 100000) numParticles = 50;
					ArenaStars.SpawnVisualRewards(rewardData, transform, numParticles);
				}
			}, null);
		}
	}
}
