/*
 * Serializable player records. PlayerStat pairs a stat type with a value and a changed flag.
 * PlayerClientData holds the player's account, progression, currency and collection data. It also
 * holds three change events that are raised only through the matching Updated methods.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
	/////////////////////////////////////////////////////////////
	[System.Serializable]
	public class PlayerStat
	{
		public ePlayerStatType stat;
		public int value;
		/// <summary>
		/// Per-entry marker stored next to the stat's value.
		/// </summary>
		public bool changed;
	}

	/////////////////////////////////////////////////////////////
	[System.Serializable]
	public class PlayerClientData
	{

	    /// <summary>
	    /// Events are not serialized fields; subscribers attach at runtime.
	    /// </summary>
	    public event Action TrophiesChanged;
	    public event Action SoftCurrencyChanged;
	    public event Action HardCurrencyChanged;

		/// <summary>
		/// Raises TrophiesChanged; with no subscribers the null check makes this a no-op. The two
		/// methods below follow the same pattern for the currencies.
		/// </summary>
		public void TrophiesUpdated()
		{
			if( TrophiesChanged != null )
			{
				TrophiesChanged();
			}
		}

		public void SoftCurrencyUpdated()
		{
			if (SoftCurrencyChanged != null)
			{
				SoftCurrencyChanged();
			}
		}

		public void HardCurrencyUpdated()
		{
			if (HardCurrencyChanged != null)
			{
				HardCurrencyChanged();
			}
		}


		public uint id;
		public string authToken;
		public string clientWriteKeyEncoded;
		public string serverWriteKeyEncoded;

		public string playerCode;
		public bool connectedWithPlatform;

		public string name;
		public ArenaStarPlayerSettings settings;

		public int teamId;
		/// <summary>
		/// Kept alongside highestTier, which is stored separately from the current value.
		/// </summary>
		public int tier;		//current league tier
		public int highestTier;
		public long trophies;
		public long highestTrophies;
		public int trainingBattlesWon;
		public int firstTutorialChestStep;

		public uint level;
		public ulong xp;
		public int wins;
		public int losses;
		public int draws;

		public int profileIconId;
		public int[] ownedProfileIconIds;

		public long softCurrency;
		public long hardCurrency;

		/// <summary>
		/// Arrays, as they come from serialization; other code may wrap them in keyed collections.
		/// </summary>
		public CardInst[] cards;
		public TeamInst[] teams;
		public ChestInst[] chests;
		public PlayerPurchaseData[] purchases;

		public PlayerOfferData[] offerData;
		public PlayerPackageData[] packageData;

		public PlayerDailyStoreData dailyStoreData;
		public PlayerDailyCrownData dailyCrownsData;

		public PlayerQuestInst[] quests;

		public PlayerStat[] stats;

	}
}
