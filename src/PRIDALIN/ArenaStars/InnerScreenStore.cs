using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The store page of the main screen: a vertical scroll of sections, one per tab of
	/// SelectedStoreTab in that order: featured (the packages of the player's running offers),
	/// deals (the daily items and the reward ad), chests and currency. A tab button scrolls its
	/// section to the top.
	/// </summary>
	public class InnerScreenStore : UIInnerScreen
	{
		#region instafind
		[System.NonSerialized] public InnerScreenStore Store_InnerScreenStore;
		[System.NonSerialized] public Transform Store_Transform;
		[System.NonSerialized] public UIPanel Store_UIPanel;
		[System.NonSerialized] public Transform BG_Transform;
		[System.NonSerialized] public UISprite BG_UISprite;
		[System.NonSerialized] public Transform Content_Transform;
		[System.NonSerialized] public UIPanel Content_UIPanel;
		[System.NonSerialized] public UIScrollView Content_UIScrollView;
		[System.NonSerialized] public Transform ContentGrid_Transform;
		[System.NonSerialized] public UITable ContentGrid_UITable;
		[System.NonSerialized] public TinyCenterOnChild ContentGrid_TinyCenterOnChild;
		[System.NonSerialized] public Transform FeaturedSection_Transform;
		[System.NonSerialized] public UIGrid FeaturedSection_UIGrid;
		[System.NonSerialized] public Transform DealsSection_Transform;
		[System.NonSerialized] public Transform ChestsSection_Transform;
		[System.NonSerialized] public Transform CurrencySection_Transform;
		[System.NonSerialized] public TinyButton FeaturedTab_TinyButton;
		[System.NonSerialized] public UILabel FeaturedTabLabel_UILabel;
		[System.NonSerialized] public TinyButton DealsTab_TinyButton;
		[System.NonSerialized] public UILabel DealsTabLabel_UILabel;
		[System.NonSerialized] public TinyButton ChestsTab_TinyButton;
		[System.NonSerialized] public UILabel ChestsTabLabel_UILabel;
		[System.NonSerialized] public TinyButton CurrencyTab_TinyButton;
		[System.NonSerialized] public UILabel CurrencyTabLabel_UILabel;
		#endregion

		public static InnerScreenStore instance;
		/// <summary>
		/// True while the overlay's not-enough-currency path scrolls the store to a currency pack;
		/// the page then keeps from scrolling back to its first tab.
		/// </summary>
		public static bool centeringToCurrencyFromNEC;

		/// <summary>Runs once, the next time the page comes to rest in the middle.</summary>
		[System.NonSerialized] public Action onCentered;
		[System.NonSerialized] public SelectedStoreTab selectedTab = SelectedStoreTab.NONE;

		[System.NonSerialized] public List<CmpHeroPackage> heroPackages = new List<CmpHeroPackage>();
		[System.NonSerialized] public CmpIAPDailyGroup cmpDailyGroup;
		[System.NonSerialized] public CmpIAPRewardAd cmpRewardAd;
		[System.NonSerialized] public CmpIAPChestGroup cmpChestGroup;
		[System.NonSerialized] public CmpIAPCurrencyGroup cmpCurrencyGroup;

		/// <summary>Space kept above a section scrolled to by its tab.</summary>
		public float tabTopPadding = 0.1f;

		private void Awake()
		{
			Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);
			InstaFinderUtils.Set(ref Store_InnerScreenStore, "Store_InnerScreenStore", d);
			InstaFinderUtils.Set(ref Store_Transform, "Store_Transform", d);
			InstaFinderUtils.Set(ref Store_UIPanel, "Store_UIPanel", d);
			InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", d);
			InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", d);
			InstaFinderUtils.Set(ref Content_Transform, "Content_Transform", d);
			InstaFinderUtils.Set(ref Content_UIPanel, "Content_UIPanel", d);
			InstaFinderUtils.Set(ref Content_UIScrollView, "Content_UIScrollView", d);
			InstaFinderUtils.Set(ref ContentGrid_Transform, "ContentGrid_Transform", d);
			InstaFinderUtils.Set(ref ContentGrid_UITable, "ContentGrid_UITable", d);
			InstaFinderUtils.Set(ref ContentGrid_TinyCenterOnChild, "ContentGrid_TinyCenterOnChild", d);
			InstaFinderUtils.Set(ref FeaturedSection_Transform, "FeaturedSection_Transform", d);
			InstaFinderUtils.Set(ref FeaturedSection_UIGrid, "FeaturedSection_UIGrid", d);
			InstaFinderUtils.Set(ref DealsSection_Transform, "DealsSection_Transform", d);
			InstaFinderUtils.Set(ref ChestsSection_Transform, "ChestsSection_Transform", d);
			InstaFinderUtils.Set(ref CurrencySection_Transform, "CurrencySection_Transform", d);
			InstaFinderUtils.Set(ref FeaturedTab_TinyButton, "FeaturedTab_TinyButton", d);
			InstaFinderUtils.Set(ref FeaturedTabLabel_UILabel, "FeaturedTabLabel_UILabel", d);
			InstaFinderUtils.Set(ref DealsTab_TinyButton, "DealsTab_TinyButton", d);
			InstaFinderUtils.Set(ref DealsTabLabel_UILabel, "DealsTabLabel_UILabel", d);
			InstaFinderUtils.Set(ref ChestsTab_TinyButton, "ChestsTab_TinyButton", d);
			InstaFinderUtils.Set(ref ChestsTabLabel_UILabel, "ChestsTabLabel_UILabel", d);
			InstaFinderUtils.Set(ref CurrencyTab_TinyButton, "CurrencyTab_TinyButton", d);
			InstaFinderUtils.Set(ref CurrencyTabLabel_UILabel, "CurrencyTabLabel_UILabel", d);

			instance = this;
			FeaturedTab_TinyButton.clickCallback = () => SelectTab(SelectedStoreTab.Featured);
			DealsTab_TinyButton.clickCallback = () => SelectTab(SelectedStoreTab.Deals);
			ChestsTab_TinyButton.clickCallback = () => SelectTab(SelectedStoreTab.Chests);
			CurrencyTab_TinyButton.clickCallback = () => SelectTab(SelectedStoreTab.Currency);
		}

		public override void Init()
		{
			base.Init();
			TinyUI.OnScreenResize -= SetBGSize;
			TinyUI.OnScreenResize += SetBGSize;
			SetBGSize();
			SetTabLabels();
			RebuildSections();
			initialized = true;
		}

		private void SetBGSize()
		{
			TinyUI.SetMaxDimensions(BG_UISprite);
		}

		void SetTabLabels()
		{
			FeaturedTabLabel_UILabel.text = TinyLoc.GetText("ui_store_tab_featured");
			DealsTabLabel_UILabel.text = TinyLoc.GetText("ui_store_tab_daily");
			ChestsTabLabel_UILabel.text = TinyLoc.GetText("ui_store_tab_chests");
			CurrencyTabLabel_UILabel.text = TinyLoc.GetText("ui_store_tab_currency");
		}

		public override void OnLanguageChanged()
		{
			base.OnLanguageChanged();
			SetTabLabels();
			RebuildSections();
		}

		/// <summary>
		/// Every section is emptied and filled again from the shop definitions and the player's
		/// offers, then the sections are stacked again.
		/// </summary>
		public void RebuildSections()
		{
			// The goods are the account's: the scripted battle's stand-in player has none to fetch.
			if (TutorialManager.InScriptedBattle) return;
			TinyCmp.CleanupTinyCmpList(heroPackages);
			List<PlayerOfferData> offers = PlayerManager.offerData.GetList();
			long now = TinyApiServer.CurrentUnixTime;
			for (int i = 0; i < offers.Count; i++)
			{
				PlayerOfferData offerData = offers[i];
				IAPOfferDef offerDef = TinyDefinition.LookupDefinition<IAPOfferDef>(offerData.offerId);
				// Offers the player has used up or whose time ran out are not on sale.
				if (offerDef == null || (offerDef.purchaseLimit > 0 && offerData.purchasesLeft <= 0))
					continue;
				if (offerDef.availableForMinutes > 0 && now >= offerData.visibleUntilUnixTimestamp)
					continue;
				if (offerData.packageTier < 0 || offerData.packageTier >= offerDef.packageSpendTiers.Length)
					continue;
				int[] packageIds = offerDef.packageSpendTiers[offerData.packageTier].packageIds;
				for (int p = 0; p < packageIds.Length; p++)
				{
					IAPPackageDef packageDef = TinyDefinition.LookupDefinition<IAPPackageDef>(packageIds[p]);
					if (packageDef == null)
						continue;
					CmpHeroPackage cmp = CmpHeroPackage.Spawn(FeaturedSection_Transform);
					cmp.SetContent(offerDef, packageDef, p);
					heroPackages.Add(cmp);
				}
			}
			FeaturedSection_UIGrid.Reposition();

			if (cmpDailyGroup == null) cmpDailyGroup = CmpIAPDailyGroup.Spawn(DealsSection_Transform);
			cmpDailyGroup.Init();
			if (cmpRewardAd == null) cmpRewardAd = CmpIAPRewardAd.Spawn(DealsSection_Transform);
			cmpRewardAd.Init();
			if (cmpChestGroup == null) cmpChestGroup = CmpIAPChestGroup.Spawn(ChestsSection_Transform);
			cmpChestGroup.Init();
			if (cmpCurrencyGroup == null) cmpCurrencyGroup = CmpIAPCurrencyGroup.Spawn(CurrencySection_Transform);
			cmpCurrencyGroup.Init();

			// With no running offer the featured section takes no room.
			FeaturedSection_Transform.SetActive(heroPackages.Count > 0);
			ContentGrid_UITable.Reposition();
		}

		/// <summary>Scrolls the tab's section to the top of the page.</summary>
		public void SelectTab(SelectedStoreTab tab)
		{
			Transform section = SectionOf(tab);
			if (section == null)
				return;
			// An empty featured section is skipped for the deals after it.
			if (!section.gameObject.activeSelf)
			{
				SelectTab(tab + 1);
				return;
			}
			selectedTab = tab;
			CenterOnTransform(section, tabTopPadding);
		}

		Transform SectionOf(SelectedStoreTab tab)
		{
			switch (tab)
			{
				case SelectedStoreTab.Featured: return FeaturedSection_Transform;
				case SelectedStoreTab.Deals: return DealsSection_Transform;
				case SelectedStoreTab.Chests: return ChestsSection_Transform;
				case SelectedStoreTab.Currency: return CurrencySection_Transform;
			}
			return null;
		}

		public void CenterOnTransform(Transform target, float topPadding)
		{
			ContentGrid_TinyCenterOnChild.CenterOn(target, topPadding);
		}

		public override void OnCentered()
		{
			base.OnCentered();
			if (onCentered != null)
			{
				Action callback = onCentered;
				onCentered = null;
				callback();
			}
			else if (!centeringToCurrencyFromNEC && selectedTab == SelectedStoreTab.NONE)
			{
				SelectTab(SelectedStoreTab.Featured);
			}
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			if (cmpDailyGroup != null) cmpDailyGroup.Tick(dt);
			if (cmpRewardAd != null) cmpRewardAd.Tick(dt);
		}
	}
}
