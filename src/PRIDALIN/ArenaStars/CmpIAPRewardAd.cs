/*
 * Drives a pooled store panel for rewarded video ads: a grid of reward rows, a watch button, a
 * cooldown label and a spinner. Spawn sets the panel up once per instance, Init builds up to ten
 * rows and fetches the player's ad state if none has been fetched, and Tick, called each frame,
 * shows or hides the button and labels from that state. TryWatchAd plays a video and, on success,
 * WatchedAd reports it to the server, grants the returned reward and refreshes the rows. The ad
 * state and the request flag are static, so all instances share them.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpIAPRewardAd : TinyCmp
	{
		/// <summary>
		/// Key used both to load the prefab and to return the instance to the pool in Destroy.
		/// </summary>
		const string CMP_NAME = "CmpIAPRewardAd";
		
		static GameObject prefab;
		
		/// <summary>
		/// Set by Instafind; a reused instance keeps it, so Spawn's one-time setup is not repeated.
		/// </summary>
		[System.NonSerialized]public bool instafound;
		[System.NonSerialized]public BoxCollider2D WatchButton_BoxCollider2D;
		[System.NonSerialized]public TinyButton WatchButton_TinyButton;
		[System.NonSerialized]public TinyLabel WaitLabel_TinyLabel;
		[System.NonSerialized]public TinyLabel NoAdsAvailable_TinyLabel;
		
		[System.NonSerialized]public Transform CmpIAPRewardAd_Transform;
		[System.NonSerialized]public Transform SizeContainer_Transform;
		[System.NonSerialized]public Transform SpinnerContainer_Transform;
		[System.NonSerialized]public Transform BGSpinner_Transform;
		[System.NonSerialized]public Transform BG_Transform;
		[System.NonSerialized]public Transform WaitLabel_Transform;
		[System.NonSerialized]public Transform NoAdsAvailable_Transform;
		[System.NonSerialized]public Transform NoAdsBG_Transform;
		[System.NonSerialized]public Transform Grid_Transform;
		[System.NonSerialized]public Transform WatchButton_Transform;
		[System.NonSerialized]public Transform Backing_Transform;
		[System.NonSerialized]public Transform BackingInner_Transform;
		[System.NonSerialized]public Transform AdIcon_Transform;
		
		[System.NonSerialized]public UIGrid Grid_UIGrid;
		[System.NonSerialized]public UILabel WaitLabel_UILabel;
		[System.NonSerialized]public UILabel NoAdsAvailable_UILabel;
		[System.NonSerialized]public UISprite BGSpinner_UISprite;
		[System.NonSerialized]public UISprite BG_UISprite;
		[System.NonSerialized]public UISprite NoAdsBG_UISprite;
		[System.NonSerialized]public UISprite WatchButton_UISprite;
		[System.NonSerialized]public UISprite Backing_UISprite;
		[System.NonSerialized]public UISprite BackingInner_UISprite;
		[System.NonSerialized]public UISprite AdIcon_UISprite;
		
		[System.NonSerialized]public UIWidget CmpIAPRewardAd_UIWidget;
		
		public CmpIAPTopper topper;
		public CmpSpinner spinner;
		public System.TimeSpan nextWatch;
		public System.Collections.Generic.List<CmpAdReward> cmps = new System.Collections.Generic.List<CmpAdReward>();

		/// <summary>
		/// Null until the first successful server response; no shown code resets it to null.
		/// </summary>
		public static AdData currentAdData;
		/// <summary>
		/// Static, so a request started by one panel makes WatchedAd and FetchCurrentAdData return
		/// early on every panel until the response arrives.
		/// </summary>
		public static bool waitingOnRequest; //while true, just hang and don't respond to ad events, etc.
		public static bool fetchedInitialData;
		/// <summary>
		/// Limits the day-rollover refetch in Tick to one attempt; only a successful fetch clears
		/// it.
		/// </summary>
		public static bool triedRefetchingWhenDayTimedOut;
		/// <summary>
		/// Row chosen by SetCurrentData for the reward just granted; WatchedAd plays the gather
		/// effect on it.
		/// </summary>
		public int currentRewardSpawnIndex;
		
		/// <summary>
		/// Fills every reference field by name from the dictionary, then records each child
		/// UIWidget's starting depth, which needs CmpIAPRewardAd_Transform already assigned.
		/// </summary>
		void Instafind()
		{
			System.Collections.Generic.Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			
			instafound = true;
			InstaFinderUtils.Set(ref WatchButton_BoxCollider2D, "WatchButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref WatchButton_TinyButton, "WatchButton_TinyButton", dic);
			InstaFinderUtils.Set(ref WaitLabel_TinyLabel, "WaitLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref NoAdsAvailable_TinyLabel, "NoAdsAvailable_TinyLabel", dic);
			
			InstaFinderUtils.Set(ref CmpIAPRewardAd_Transform, "CmpIAPRewardAd_Transform", dic);
			InstaFinderUtils.Set(ref SizeContainer_Transform, "SizeContainer_Transform", dic);
			InstaFinderUtils.Set(ref SpinnerContainer_Transform, "SpinnerContainer_Transform", dic);
			InstaFinderUtils.Set(ref BGSpinner_Transform, "BGSpinner_Transform", dic);
			InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", dic);
			InstaFinderUtils.Set(ref WaitLabel_Transform, "WaitLabel_Transform", dic);
			InstaFinderUtils.Set(ref NoAdsAvailable_Transform, "NoAdsAvailable_Transform", dic);
			InstaFinderUtils.Set(ref NoAdsBG_Transform, "NoAdsBG_Transform", dic);
			InstaFinderUtils.Set(ref Grid_Transform, "Grid_Transform", dic);
			InstaFinderUtils.Set(ref WatchButton_Transform, "WatchButton_Transform", dic);
			InstaFinderUtils.Set(ref Backing_Transform, "Backing_Transform", dic);
			InstaFinderUtils.Set(ref BackingInner_Transform, "BackingInner_Transform", dic);
			InstaFinderUtils.Set(ref AdIcon_Transform, "AdIcon_Transform", dic);
			
			InstaFinderUtils.Set(ref Grid_UIGrid, "Grid_UIGrid", dic);
			InstaFinderUtils.Set(ref WaitLabel_UILabel, "WaitLabel_UILabel", dic);
			InstaFinderUtils.Set(ref NoAdsAvailable_UILabel, "NoAdsAvailable_UILabel", dic);
			InstaFinderUtils.Set(ref BGSpinner_UISprite, "BGSpinner_UISprite", dic);
			InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", dic);
			InstaFinderUtils.Set(ref NoAdsBG_UISprite, "NoAdsBG_UISprite", dic);
			InstaFinderUtils.Set(ref WatchButton_UISprite, "WatchButton_UISprite", dic);
			InstaFinderUtils.Set(ref Backing_UISprite, "Backing_UISprite", dic);
			InstaFinderUtils.Set(ref BackingInner_UISprite, "BackingInner_UISprite", dic);
			InstaFinderUtils.Set(ref AdIcon_UISprite, "AdIcon_UISprite", dic);
			
			InstaFinderUtils.Set(ref CmpIAPRewardAd_UIWidget, "CmpIAPRewardAd_UIWidget", dic);

			UIWidget[] widgets = CmpIAPRewardAd_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => _initialDepths.Add(w, w.depth));
		}

		/// <summary>
		/// Only for an instance not yet set up: resolves references, adds a titled topper, moves
		/// content down 150 units, adds a hidden spinner and binds the button to TryWatchAd. Rows
		/// are built by Init, not here.
		/// </summary>
		public static CmpIAPRewardAd Spawn(Transform parent)
		{
			CmpIAPRewardAd cmp = ObjFromPrefab<CmpIAPRewardAd>(ref prefab, CMP_NAME, parent);
			
			if(!cmp.instafound)
			{
				cmp.Instafind();
				cmp.topper = CmpIAPTopper.Spawn(cmp.transform, TinyLoc.GetText("ui_store_tab_reward_ad"));
				cmp.SizeContainer_Transform.SetLocalY(-150);
				cmp.spinner = CmpSpinner.Spawn(cmp.SpinnerContainer_Transform);
				cmp.Spinner(false);
				cmp.WatchButton_TinyButton.clickCallback = cmp.TryWatchAd;
			}

			return cmp;
		}

		public void Spinner(bool active)
		{
			SpinnerContainer_Transform.SetActive(active);
		}
		
		/// <summary>
		/// Only a successful video result reaches WatchedAd; on failure nothing else happens here.
		/// </summary>
		public void TryWatchAd()
		{
			GAME.ShowOverlayBits(OverlayElementType.None);
			
			TinyPlatform.platform.Ads_ShowVideo((bool success) =>
			{
				if(success)
				{
					WatchedAd();
				}
			}, eAdNetwork.Auto);
			
		}
		
		/// <summary>
		/// The reward at the current index is read before the request because the response replaces
		/// currentAdData with the advanced index.
		/// </summary>
		public void WatchedAd()
		{
			if(waitingOnRequest) return;
			
			Spinner(true);
			WatchButton_Transform.SetActive(false);
			
			GAME.ShowOverlayBits(OverlayElementType.currencies);
			GetAdDataRequest sendData = new GetAdDataRequest();
			waitingOnRequest = true;
			
			int rewardIndex = currentAdData.rewardIndex;
			AdRewardContent currentReward = DefManager.shopDefsFile.rewardedAdsConfig.adRewards.ClampedElement(rewardIndex);
			ScreenOverlay.instance.ShowPurchasingClickShield(true);
			
			TinyApiServer.SendRequest("rewardedAds/watchedAd", sendData, (jsonData) => 
			{
				AdDataResponse responseData = JsonUtility.FromJson<AdDataResponse>(jsonData);
				ScreenOverlay.instance.ShowPurchasingClickShield(false);
				waitingOnRequest = false;

				Spinner(false);
				// On failure only the spinner, shield and wait flag are reset; Tick shows the
				// button again once a watch is allowed.
				if(responseData.success)
				{
					currentAdData = responseData.ourEntry;
					PlayerManager.ProcessRewardData(new RewardData[] { responseData.rewardData });
					
					SetCurrentData(true);
					CmpAdReward adReward = cmps.ClampedElement(currentRewardSpawnIndex);
					adReward.GatherEffect();
					
					// The growth value is passed only for hard-currency rewards; other currencies
					// pass -1.
					int growthPrices = DefManager.shopDefsFile.rewardedAdsConfig.GetGrowthValue(currentReward);
					ArenaStars.SpawnVisualRewards(responseData.rewardData, adReward.CheckIcon_Transform, currentReward.currency == eCurrencyType.HardCurrency ? growthPrices : -1);
				}
			},
			null);
		}
		
		/// <summary>
		/// Like WatchedAd but with no click shield or reward; success also re-arms the day-rollover
		/// refetch.
		/// </summary>
		public void FetchCurrentAdData()
		{
			if(waitingOnRequest) return;
			
			Spinner(true);
			WatchButton_Transform.SetActive(false);
			
			GetAdDataRequest sendData = new GetAdDataRequest();
			waitingOnRequest = true;
			
			TinyApiServer.SendRequest("rewardedAds/getRewardedAdData", sendData, (jsonData) => 
			{
				AdDataResponse responseData = JsonUtility.FromJson<AdDataResponse>(jsonData);
				waitingOnRequest = false;

				Spinner(false);
				if(responseData.success)
				{
					fetchedInitialData = true;
					currentAdData = responseData.ourEntry;
					
					SetCurrentData();
					triedRefetchingWhenDayTimedOut = false;
				}
			},
			null);
		}
		
		/// <summary>
		/// Fills every row from a window of consecutive rewards. Example with 30 rewards, 10 rows
		/// and rewardIndex 12: maxReward = min(30, 17) = 17, minReward = 17 - 10 = 7, rows show 7
		/// to 16, and the row holding 11 (i = 4) becomes currentRewardSpawnIndex.
		/// </summary>
		public void SetCurrentData(bool showGather = false)
		{
			AdRewardContent[] contents = DefManager.shopDefsFile.rewardedAdsConfig.adRewards;
			int itemCount = cmps.Count;
			int maxReward = Mathf.Min(contents.Length, currentAdData.rewardIndex + (itemCount / 2));
			// maxReward only picks the start: with rewardIndex 2 the start is max(0, -3) = 0 and
			// rows still run 0 to 9.
			int minReward = contents.Length > itemCount ? Mathf.Max(0, maxReward - itemCount) : 0;
			int curReward = minReward;
			for(int i = 0; i < cmps.Count; i++)
			{
				CmpAdReward spawner = cmps[i];
				// When rewardIndex is the last reward this passes on every row, so the last row
				// wins; if no row matches, the old index stays.
				if(curReward == currentAdData.rewardIndex-1 || currentAdData.rewardIndex == contents.Length-1)
				{
					currentRewardSpawnIndex = i;
				}
				
				AdRewardContent content = contents.ClampedElement(curReward);
				spawner.SetContent(content, curReward, currentAdData.rewardIndex, showGather);
				curReward++;
			}
		}
		
		/// <summary>
		/// Rows start with -1 as the current index; cached static data from an earlier panel is
		/// applied at once, before the fetch answers.
		/// </summary>
		public void Init()
		{
			CleanupTinyCmpList(cmps);
			
			AdRewardContent[] contents = DefManager.shopDefsFile.rewardedAdsConfig.adRewards;
			int itemCount = Mathf.Min(10, contents.Length); //we want this list to be 10 at a time
			for(int i = 0; i < itemCount; i++)
			{
				CmpAdReward spawner = CmpAdReward.Spawn(Grid_Transform);
				int curReward = i;
				spawner.SetContent(contents[i], curReward, -1);
				cmps.Add(spawner);
			}
			Grid_UIGrid.Reposition();
			
			if(!fetchedInitialData)
			{
				FetchCurrentAdData();
			}
			if(currentAdData != null)
			{
				SetCurrentData();
			}
		}
		
		public void Tick(float dt)
		{
			if(spinner != null)
			{
				spinner.Tick(dt);
			}
			
			if(currentAdData != null)
			{
				System.TimeSpan nextDay = TinyApiServer.GetTimeSpanUntil(currentAdData.nextDayDatetimeUNIX);
				nextWatch = TinyApiServer.GetTimeSpanUntil(currentAdData.nextDatetimeUNIX);
				// A -0.5 second result still counts as cooldown; it ends only past -1.
				bool watchOnCooldown = nextWatch.TotalSeconds > -1;
				bool canWatchAd = currentAdData.rewardsLeft > 0 && !watchOnCooldown;
				bool wasSpinning = canWatchAd && !SpinnerContainer_Transform.gameObject.activeInHierarchy;
				bool becameActive = wasSpinning && !WatchButton_Transform.gameObject.activeInHierarchy; //oce spinner goes away, we're gonna show the button!
				WatchButton_Transform.SetActive(wasSpinning);
				// True only on the frame the button turns on, so the flash and scale-in play once
				// per appearance.
				if(becameActive)
				{
					// let them know they can watch an ad
					ScreenMain.instance.FullFlash(WatchButton_Transform, ArenaStars.GameDefinition.fullFlashHighlight);
					ScreenMain.instance.StartCoroutine(TinyCR.Scale(WatchButton_Transform, Vector3.zero, Vector3.one, 0.3f, TinyUI.curves.hugeOverShoot));
				}
				
				WaitLabel_UILabel.SetActive(watchOnCooldown);
				if(watchOnCooldown)
				{
					WaitLabel_UILabel.text = TinyLoc.GetText("ui_common_available_in_time").Replace("{TIME}", nextWatch.ToHMSTimeLeftString());
				}

				// A failed refetch leaves the flag set, so Tick sends no further retry.
				if(nextDay.TotalSeconds < -1)
				{
					if(!triedRefetchingWhenDayTimedOut)
					{
						triedRefetchingWhenDayTimedOut = true;
						FetchCurrentAdData();
					}
				}
				NoAdsAvailable_Transform.SetActive(false);
			}
			else
			{
				Spinner(false);
				NoAdsAvailable_Transform.SetActive(true);
				WatchButton_TinyButton.transform.SetActive(false);
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}

	[System.Serializable]
	public class GetAdDataRequest : AuthenticatedServerRequest
	{
	}
	
	[System.Serializable]
	public class WatchedAdDataRequest : AuthenticatedServerRequest
	{
	}
	
	[System.Serializable]
	public class AdDataResponse : BaseServerResponse
	{
		public AdData ourEntry;
		public RewardData rewardData;
	}

	[System.Serializable]
	public class AdData
	{
		public int rewardIndex;
		public int rewardsLeft;
		public int nextDatetimeUNIX;
		public int nextDayDatetimeUNIX;
	}
}
