/*
 * Serializable records of a player's store state: purchase history per identifier, package and
 * offer counters with their visibility windows, the daily store's items with costs and stock, and
 * daily crown progress. The OverwriteInst helpers copy the changing fields from a fresh record
 * into an existing one, so the existing object keeps its identity.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class PlayerPurchaseData
	{
		public string identifier;
		public int purchaseCount;
		public int firstPurchaseUnixTimestamp;
		public int lastPurchaseUnixTimestamp;
	}

	[Serializable]
	public class PlayerPackageData
	{
		public int packageId;
		public int purchasesLeft;
        
        /// <summary>
        /// Only purchasesLeft is copied and oldInst keeps its own packageId, so the caller pairs
        /// records for the same package.
        /// </summary>
        public static void OverwriteInst(PlayerPackageData oldInst, PlayerPackageData newInst)
        {
            oldInst.purchasesLeft = newInst.purchasesLeft;
        }
	}

	[Serializable]
	public class PlayerOfferData
	{
		public int offerId;
		public int packageTier;
		public int purchasesLeft;
		public int shownAtUnixTimestamp;
		public int visibleUntilUnixTimestamp;
		// Represent data
		public int representUnixTimestamp;
		public int representUntilUnixTimestamp;
		public bool newTierBundle;

        /// <summary>
        /// Every field except offerId is copied, because offerId identifies the record being
        /// updated.
        /// </summary>
        public static void OverwriteInst(PlayerOfferData oldInst, PlayerOfferData newInst)
        {
            oldInst.purchasesLeft = newInst.purchasesLeft;
            oldInst.shownAtUnixTimestamp = newInst.shownAtUnixTimestamp;
            oldInst.visibleUntilUnixTimestamp = newInst.visibleUntilUnixTimestamp;
            oldInst.representUnixTimestamp = newInst.representUnixTimestamp;
            oldInst.representUntilUnixTimestamp = newInst.representUntilUnixTimestamp;
            oldInst.newTierBundle = newInst.newTierBundle;
            oldInst.packageTier = newInst.packageTier;
        }
	}

	[Serializable]
	public class PlayerDailyStoreData
	{
		public int expiresAtUnixTimestamp;
		public PlayerDailyStoreItem[] items;
	}

	[Serializable]
	public class PlayerDailyStoreItem
	{
		public RewardInst reward;
		public eCurrencyType currencyType;
		public int cost;
		public bool stockLimited;
		/// <summary>
		/// stockRemaining is only meaningful when stockLimited is true.
		/// </summary>
		public int stockRemaining;
	}

	[Serializable]
	public class PlayerDailyCrownData: System.ICloneable
	{
		public int currentCrowns;
		public int requiredCrowns;
		public bool collected;
		public int endUnixTimestamp;

        /// <summary>
        /// MemberwiseClone makes a shallow copy. All fields here are value types, so the copy
        /// shares nothing with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public PlayerDailyCrownData GetClone()
        {
            return Clone() as PlayerDailyCrownData;
        }
	}
}
