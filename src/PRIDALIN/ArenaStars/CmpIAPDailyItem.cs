/*
 * Takes a daily-store tile from the pool. On first use it finds the components, records the widget
 * depths, wraps the background, price-backing and icon sprites for highlighting, and wires the
 * background button to Clicked. SetContent keeps the item and its slot index, picks the reward
 * icon through IconOf, and fills in the amount, price, stock count and sold-out marker. Clicked
 * plays only visual feedback: it highlights the three wrapped sprites and pops the tile.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One pooled store tile of the daily items: the reward with its amount, its price, and how
	/// many are left when the stock is limited. A tap flashes and pops the tile; the code holds no
	/// purchase request for daily items.
	/// </summary>
	public class CmpIAPDailyItem : TinyCmp
	{
		[System.NonSerialized]
		public bool instafound = false;
		[System.NonSerialized]
		public BoxCollider2D BG_BoxCollider2D = null;
		[System.NonSerialized]
		public TinyButton BG_TinyButton = null;
		[System.NonSerialized]
		public TinyLabel Amount_TinyLabel = null;
		[System.NonSerialized]
		public TinyLabel Cost_TinyLabel = null;
		[System.NonSerialized]
		public TinyLabel Stock_TinyLabel = null;
		[System.NonSerialized]
		public Transform CmpIAPDailyItem_Transform = null;
		[System.NonSerialized]
		public Transform BG_Transform = null;
		[System.NonSerialized]
		public Transform Icon_Transform = null;
		[System.NonSerialized]
		public Transform Amount_Transform = null;
		[System.NonSerialized]
		public Transform BGPrice_Transform = null;
		[System.NonSerialized]
		public Transform CurrencyIcon_Transform = null;
		[System.NonSerialized]
		public Transform Cost_Transform = null;
		[System.NonSerialized]
		public Transform Stock_Transform = null;
		[System.NonSerialized]
		public Transform SoldOut_Transform = null;
		[System.NonSerialized]
		public UILabel Amount_UILabel = null;
		[System.NonSerialized]
		public UILabel Cost_UILabel = null;
		[System.NonSerialized]
		public UILabel Stock_UILabel = null;
		[System.NonSerialized]
		public UISprite BG_UISprite = null;
		[System.NonSerialized]
		public UISprite Icon_UISprite = null;
		[System.NonSerialized]
		public UISprite BGPrice_UISprite = null;
		[System.NonSerialized]
		public UISprite CurrencyIcon_UISprite = null;
		[System.NonSerialized]
		public UIWidget CmpIAPDailyItem_UIWidget = null;
		const string CMP_NAME = "CmpIAPDailyItem";
		static GameObject prefab = null;

		/// <summary>
		/// The store item SetContent was last given, replaced on every call.
		/// </summary>
		PlayerDailyStoreItem _item;
		/// <summary>The tile's place in the day's list.</summary>
		public int slotIndex;
		/// <summary>
		/// Highlight wrappers for the three sprites, built once per object in Spawn.
		/// </summary>
		TinySprite[] _tinySprites;

		private void Instafind()
		{
			Dictionary<string,Component> dictionary;
			InstaFinderUtils.Dic(gameObject,out dictionary);
			instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref this.BG_BoxCollider2D,"BG_BoxCollider2D",dictionary);
			InstaFinderUtils.Set<TinyButton>(ref this.BG_TinyButton,"BG_TinyButton",dictionary);
			InstaFinderUtils.Set<TinyLabel>(ref this.Amount_TinyLabel,"Amount_TinyLabel",dictionary);
			InstaFinderUtils.Set<TinyLabel>(ref this.Cost_TinyLabel,"Cost_TinyLabel",dictionary);
			InstaFinderUtils.Set<TinyLabel>(ref this.Stock_TinyLabel,"Stock_TinyLabel",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.CmpIAPDailyItem_Transform,"CmpIAPDailyItem_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BG_Transform,"BG_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Icon_Transform,"Icon_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Amount_Transform,"Amount_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BGPrice_Transform,"BGPrice_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.CurrencyIcon_Transform,"CurrencyIcon_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Cost_Transform,"Cost_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Stock_Transform,"Stock_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.SoldOut_Transform,"SoldOut_Transform",dictionary);
			InstaFinderUtils.Set<UILabel>(ref this.Amount_UILabel,"Amount_UILabel",dictionary);
			InstaFinderUtils.Set<UILabel>(ref this.Cost_UILabel,"Cost_UILabel",dictionary);
			InstaFinderUtils.Set<UILabel>(ref this.Stock_UILabel,"Stock_UILabel",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BG_UISprite,"BG_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.Icon_UISprite,"Icon_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BGPrice_UISprite,"BGPrice_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.CurrencyIcon_UISprite,"CurrencyIcon_UISprite",dictionary);
			InstaFinderUtils.Set<UIWidget>(ref this.CmpIAPDailyItem_UIWidget,"CmpIAPDailyItem_UIWidget",dictionary);
			// Records each child widget's depth once, at its value when this object is first
			// found.
			UIWidget[] ws = CmpIAPDailyItem_Transform.GetComponentsInChildren<UIWidget>();
			ws.Foreach(w=>_initialDepths.Add(w,w.depth));
		}
		
		public static CmpIAPDailyItem Spawn(Transform parent)
		{
			CmpIAPDailyItem newObj = TinyCmp.ObjFromPrefab<CmpIAPDailyItem>(ref prefab, CMP_NAME, parent);
			if(!newObj.instafound)
			{
				newObj.Instafind();
				// Built only on the first spawn, so a reused tile keeps the same wrappers over the
				// same three sprites.
				newObj._tinySprites = TinySprite.Init(new UIWidget[]{
					newObj.BG_UISprite,
					newObj.BGPrice_UISprite,
					newObj.Icon_UISprite
				});
				// Wired once per object. Clicked reads _tinySprites, which was built just above.
				newObj.BG_TinyButton.clickCallback = newObj.Clicked;
			}
			return newObj;
		}

		public void SetContent(PlayerDailyStoreItem item, int index)
		{
			_item = item;
			slotIndex = index;

			RewardInst reward = item.reward;
			// The atlas is set every time because the card, chest and currency icon names are all
			// looked up in the game's UI atlas.
			Icon_UISprite.atlas = ArenaStars.GameDefinition.uiAtlas;
			Icon_UISprite.spriteName = IconOf(reward);
			// With no reward, the amount label goes empty, and IconOf gives an empty sprite name
			// as well.
			Amount_UILabel.text = reward != null ? "x" + reward.amount.ToCommaString() : string.Empty;

			// HardCurrency shows the star icon, and any other currency type shows the coin.
			CurrencyIcon_UISprite.spriteName = item.currencyType == eCurrencyType.HardCurrency ? "Currency_Star_Icon" : "Currency_Coin_Icon";
			Cost_UILabel.text = item.cost.ToCommaString();

			// Stock shows only when it is limited; none left marks the tile sold out.
			Stock_Transform.SetActive(item.stockLimited);
			// Unlimited stock clears the label as well as hiding it, so a reused tile shows no
			// leftover count.
			Stock_UILabel.text = item.stockLimited ? item.stockRemaining.ToString() : string.Empty;
			// A stockRemaining below zero also counts as sold out. Unlimited stock is never marked
			// sold out, whatever stockRemaining holds.
			SoldOut_Transform.SetActive(item.stockLimited && item.stockRemaining <= 0);
		}

		/// <summary>
		/// Currencies show their coin, cards and chests their own icon; anything else none.
		/// </summary>
		static string IconOf(RewardInst reward)
		{
			// With no reward, the tile gets an empty sprite name.
			if (reward == null)
			{
				return string.Empty;
			}
			switch (reward.rewardType)
			{
				case eRewardType.HardCurrency:
					return "Currency_Star_Icon";
				case eRewardType.SoftCurrency:
					return "Currency_Coin_Icon";
				case eRewardType.Card:
					// The card is looked up by the reward's defId. If no CardDef has that id, the
					// sprite name is empty rather than an error.
					CardDef cardDef = TinyDefinition.LookupDefinition<CardDef>(reward.defId);
					return cardDef != null ? cardDef.IconName : string.Empty;
				case eRewardType.Chest:
					// Chests take their sprite from ChestDef.icon, with the same empty fallback
					// when the id is unknown.
					ChestDef chestDef = TinyDefinition.LookupDefinition<ChestDef>(reward.defId);
					return chestDef != null ? chestDef.icon : string.Empty;
			}
			// Every other reward type reaches here and gets no icon.
			return string.Empty;
		}

		void Clicked()
		{
			// Flashes each wrapped sprite with the game's shared button-click highlight.
			_tinySprites.RunFuncOnAll(x=>x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight));
			// Pops the tile's root transform. Nothing here touches the item or its stock.
			TinyCR.Pop(CmpIAPDailyItem_Transform,0.1f,0.1f);
		}

		public override void Destroy()
		{
			base.Destroy();
			// Returns the tile to the pool under CMP_NAME after the base teardown.
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
