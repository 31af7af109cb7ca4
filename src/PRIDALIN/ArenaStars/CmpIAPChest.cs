/*
 * Shows one purchasable chest in the store and carries out its purchase. SetContent binds an
 * IAPChestDef, looks up the ChestDef it points to and fills title, price, icon and rarity colors.
 * A click highlights and pops the tile and queues the chest info popup with TryPurchase as its
 * purchase action. TryPurchase checks the player's balance, closes that popup, raises the
 * purchasing shield and sends the request to the server; on a successful reply it lowers the
 * shield and shows the rewards. The request and response classes at the end are the bodies of that
 * exchange.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Pooled store tile; Spawn must be followed by SetContent, which binds the def that Clicked
	/// and TryPurchase read and attaches the click handler.
	/// </summary>
	public class cmpIAPChest : TinyCmp
	{
		[System.NonSerialized]
		public bool instafound = false;
		[System.NonSerialized]
		public BoxCollider2D BG_BoxCollider2D = null;
		[System.NonSerialized]
		public TinyButton BG_TinyButton = null;
		[System.NonSerialized]
		public TinyLabel Title_TinyLabel = null;
		[System.NonSerialized]
		public TinyLabel Cost_TinyLabel = null;
		[System.NonSerialized]
		public Transform cmpIAPChest_Transform = null;
		[System.NonSerialized]
		public Transform SizeContainer_Transform = null;
		[System.NonSerialized]
		public Transform BG_Transform = null;
		[System.NonSerialized]
		public Transform BGInner_Transform = null;
		[System.NonSerialized]
		public Transform BGColor_Transform = null;
		[System.NonSerialized]
		public Transform Icon_Transform = null;
		[System.NonSerialized]
		public Transform BGTitleBorder_Transform = null;
		[System.NonSerialized]
		public Transform BGTitle_Transform = null;
		[System.NonSerialized]
		public Transform Title_Transform = null;
		[System.NonSerialized]
		public Transform BGPrice_Transform = null;
		[System.NonSerialized]
		public Transform CurrencyIcon_Transform = null;
		[System.NonSerialized]
		public Transform Cost_Transform = null;
		[System.NonSerialized]
		public Transform BGRadial_Transform = null;
		[System.NonSerialized]
		public UILabel Title_UILabel = null;
		[System.NonSerialized]
		public UILabel Cost_UILabel = null;
		[System.NonSerialized]
		public UISprite BG_UISprite = null;
		[System.NonSerialized]
		public UISprite BGInner_UISprite = null;
		[System.NonSerialized]
		public UISprite BGColor_UISprite = null;
		[System.NonSerialized]
		public UISprite Icon_UISprite = null;
		[System.NonSerialized]
		public UISprite BGTitleBorder_UISprite = null;
		[System.NonSerialized]
		public UISprite BGTitle_UISprite = null;
		[System.NonSerialized]
		public UISprite BGPrice_UISprite = null;
		[System.NonSerialized]
		public UISprite CurrencyIcon_UISprite = null;
		[System.NonSerialized]
		public UISprite BGRadial_UISprite = null;
		[System.NonSerialized]
		public UIWidget cmpIAPChest_UIWidget = null;
		const string CMP_NAME = "cmpIAPChest";
		static GameObject prefab = null;
		/// <summary>
		/// The def bound by SetContent; its chestDefId selects the chest shown, and its id is what
		/// the purchase request sends.
		/// </summary>
		IAPChestDef _iapChestDef;
		/// <summary>
		/// The four sprites that flash together on a click.
		/// </summary>
		TinySprite[] _tinySprites;
		private void Instafind()
		{
			Dictionary<string,Component> dictionary;
			InstaFinderUtils.Dic(gameObject,out dictionary);
			instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref this.BG_BoxCollider2D,"BG_BoxCollider2D",dictionary);
			InstaFinderUtils.Set<TinyButton>(ref this.BG_TinyButton,"BG_TinyButton",dictionary);
			InstaFinderUtils.Set<TinyLabel>(ref this.Title_TinyLabel,"Title_TinyLabel",dictionary);
			InstaFinderUtils.Set<TinyLabel>(ref this.Cost_TinyLabel,"Cost_TinyLabel",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.cmpIAPChest_Transform,"cmpIAPChest_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.SizeContainer_Transform,"SizeContainer_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BG_Transform,"BG_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BGInner_Transform,"BGInner_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BGColor_Transform,"BGColor_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Icon_Transform,"Icon_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BGTitleBorder_Transform,"BGTitleBorder_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BGTitle_Transform,"BGTitle_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Title_Transform,"Title_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BGPrice_Transform,"BGPrice_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.CurrencyIcon_Transform,"CurrencyIcon_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Cost_Transform,"Cost_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BGRadial_Transform,"BGRadial_Transform",dictionary);
			InstaFinderUtils.Set<UILabel>(ref this.Title_UILabel,"Title_UILabel",dictionary);
			InstaFinderUtils.Set<UILabel>(ref this.Cost_UILabel,"Cost_UILabel",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BG_UISprite,"BG_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BGInner_UISprite,"BGInner_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BGColor_UISprite,"BGColor_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.Icon_UISprite,"Icon_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BGTitleBorder_UISprite,"BGTitleBorder_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BGTitle_UISprite,"BGTitle_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BGPrice_UISprite,"BGPrice_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.CurrencyIcon_UISprite,"CurrencyIcon_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BGRadial_UISprite,"BGRadial_UISprite",dictionary);
			InstaFinderUtils.Set<UIWidget>(ref this.cmpIAPChest_UIWidget,"cmpIAPChest_UIWidget",dictionary);
			// Records each child widget's depth as set in the prefab; Instafind runs only on an
			// instance's first spawn, so each widget is added once.
			UIWidget[] ws = cmpIAPChest_Transform.GetComponentsInChildren<UIWidget>();
			ws.Foreach(w=>_initialDepths.Add(w,w.depth));
		}
		
		public static cmpIAPChest Spawn(Transform parent)
		{
			cmpIAPChest newObj = TinyCmp.ObjFromPrefab<cmpIAPChest>(ref prefab, CMP_NAME, parent);
			
			if(!newObj.instafound)
			{
				newObj.Instafind();
				
				newObj._tinySprites = TinySprite.Init(new UIWidget[]{
					newObj.BGInner_UISprite,
					newObj.BG_UISprite,
					newObj.BGPrice_UISprite,
					newObj.Icon_UISprite	
				});
			}
			return newObj;
		}

		public void SetContent(IAPChestDef def)
		{
			_iapChestDef = def;
			// Title, currency, price and icon all come from the referenced ChestDef, not from the
			// IAPChestDef itself.
			ChestDef chestDef = TinyDefinition.LookupDefinition<ChestDef>(def.chestDefId);
			Title_UILabel.text = chestDef.GetLocalizedName();
			CurrencyIcon_UISprite.spriteName = chestDef.currencyType.IconName();
			Cost_UILabel.text = chestDef.cost.ToCommaString();

			Icon_UISprite.atlas = ArenaStars.GameDefinition.uiAtlas;
			Icon_UISprite.spriteName = chestDef.icon;

			GameDef gameDef = ArenaStars.GameDefinition;
			// Background colors start from the entry for the chest's own rarity.
			StoreItemColorLookupEntry rarity = gameDef.GetStoreItemColors(chestDef.rarity);
			Color innerColor = rarity.innerColor;

			// Chest ids 5, 6 and 7 replace both the inner color and the rarity entry with fixed
			// ones; any other id keeps the colors of its own rarity.
			switch (chestDef.id)
			{
				case 5:
					innerColor = gameDef.Magic;
					rarity = gameDef.GetStoreItemColors(eRarityType.Rare);
					break;
				case 6:
					innerColor = gameDef.Hero;
					rarity = gameDef.GetStoreItemColors(eRarityType.Epic);
					break;	
				case 7:
					innerColor = gameDef.Goddess;
					rarity = gameDef.GetStoreItemColors(eRarityType.Legendary);
					break;	
				
			}

			BGColor_UISprite.color = Color.white;
			BGColor_UISprite.gradientTop = rarity.gradientTop;
			BGColor_UISprite.gradientBottom = rarity.gradientBottom;
			BGRadial_UISprite.color = rarity.radialColor;
			// The inner panel takes the override color for ids 5 to 7, otherwise the rarity's
			// innerColor.
			BGInner_UISprite.color = innerColor;
			BG_TinyButton.clickCallback = Clicked;
		}

		void Clicked()
		{
			// All four sprites flash with the shared button highlight, and the tile pops briefly
			// before the popup is queued.
			_tinySprites.RunFuncOnAll(x=>x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight));
			TinyCR.Pop(cmpIAPChest_Transform,0.1f,0.1f);
			// The ChestDef is looked up again at click time from the stored id.
			var chestDef = TinyDefinition.LookupDefinition<ChestDef>(_iapChestDef.chestDefId);
			// The popup gets this tile's TryPurchase as its purchase action, so a purchase from
			// the popup runs against this tile's IAPChestDef.
			TinyUI.Queue<PopupChestInfo>(true,new ChestInfoContent
			{
				def = chestDef,
				onPurchaseClick = TryPurchase
			});
		}
		
		public void TryPurchase()
		{
			var chestDef = TinyDefinition.LookupDefinition<ChestDef>(_iapChestDef.chestDefId);
			// Each currency type is checked against its own balance: a hard-currency cost of 500
			// with 300 held shows the shortage message and sends nothing. A currency type that is
			// neither hard nor soft skips both checks.
			if (chestDef.currencyType == eCurrencyType.HardCurrency && PlayerManager.HardCurrency < chestDef.cost)
			{
				GAME.ShowNotEnoughHardCurrency();
				return;
			}

			if (chestDef.currencyType == eCurrencyType.SoftCurrency && PlayerManager.SoftCurrency < chestDef.cost)
			{
				GAME.ShowNotEnoughSoftCurrency();
				return;
			}

			if (TinyUI.IsShowingUI<PopupChestInfo>())
			{
				PopupChestInfo.instance.openingChest = true;
				PopupChestInfo.instance.Close();
			}
			// The purchasing shield is raised before the request goes out and is lowered in the
			// success branch below.
			ScreenOverlay.instance.ShowPurchasingClickShield(true);

			// The server is sent the IAPChestDef's own id, not the chestDefId used for display.
			var req = new PurchaseIAPChestRequest
			{
				iapChestDefId = _iapChestDef.id
			};
			
			TinyApiServer.SendRequest("store/purchaseIapChest", req, (jsonData) =>
			{
				// The reply is parsed with JsonUtility into PurchaseIAPChestResponse, which
				// carries the reward data next to the success flag inherited from
				// BaseServerResponse.
				var response = JsonUtility.FromJson<PurchaseIAPChestResponse>(jsonData);
				if (response.success)
				{
					ScreenOverlay.instance.ShowPurchasingClickShield(false);
					// Rewards are shown for the displayed chest under the store selection, and the
					// callback passed in shows the currencies overlay.
					ScreenOverlay.instance.ShowRewards(response.rewardData,_iapChestDef.chestDefId,eMainSelectionType.Store,()=>
					{
						GAME.ShowOverlayBits(OverlayElementType.currencies);
					});
				}
			}, null);
		}
		public override void Destroy()
		{
			// Base cleanup runs before the tile goes back to the pool under its component name.
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
	
	/// <summary>
	/// Request body for store/purchaseIapChest, adding the IAPChestDef id to the authenticated
	/// request fields.
	/// </summary>
	[System.Serializable]
	public class PurchaseIAPChestRequest:AuthenticatedServerRequest
	{
		public int iapChestDefId;
	}
	
	/// <summary>
	/// Reply to that request; on success its rewardData is passed straight to ShowRewards.
	/// </summary>
	[System.Serializable]
	public class PurchaseIAPChestResponse : BaseServerResponse
	{
		public RewardData rewardData;
	}
}
