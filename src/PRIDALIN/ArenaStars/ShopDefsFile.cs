/*
 * Holds the store's definition lists and checks them after loading. Validate gathers all messages
 * into one list: duplicate ids within each list, chests whose chestDefId finds no ChestDef, each
 * package's rewards, and the own checks of enabled items and offers; rewardedAdsConfig is not
 * examined.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The store, loaded from ShopDefsFile.json: star shard packs and bundles for real money, gold
	/// for star shards, chests, items, offers, and the rewarded-ad ladder.
	/// </summary>
	[Serializable]
	public class ShopDefsFile : TinyJSONDefinitionFile<ShopDefsFile>
	{
		[Filter]
		public List<IAPStarShardItemDef> starShardItems = new List<IAPStarShardItemDef>();
		[Filter]
		public List<IAPGoldItemDef> goldItems = new List<IAPGoldItemDef>();
		[Filter]
		public List<IAPPackageDef> packages = new List<IAPPackageDef>();
		[Filter]
		public List<IAPChestDef> chests = new List<IAPChestDef>();
		[Filter]
		public List<IAPItemDef> items = new List<IAPItemDef>();
		[Filter]
		public List<IAPOfferDef> offers = new List<IAPOfferDef>();
		public RewardedAdsConfig rewardedAdsConfig = new RewardedAdsConfig();

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(starShardItems.ToArray(), messages);
			CheckForDuplicateDefIds(goldItems.ToArray(), messages);
			CheckForDuplicateDefIds(packages.ToArray(), messages);
			CheckForDuplicateDefIds(chests.ToArray(), messages);
			CheckForDuplicateDefIds(items.ToArray(), messages);
			CheckForDuplicateDefIds(offers.ToArray(), messages);

			// Every chest entry is checked here, enabled or not, while the items and offers below
			// skip disabled entries.
			for (int i = 0; i < chests.Count; i++)
			{
				if (TinyDefinition.LookupDefinition<ChestDef>(chests[i].chestDefId) == null)
				{
					messages.Add(new TinyDataErrorMessage("IAPChestDef id " + chests[i].id + " at index " + i + " has an invalid chestDefId of " + chests[i].chestDefId + ", ChestDef not found!"));
				}
			}
			for (int i = 0; i < packages.Count; i++)
			{
				// The prefix names the package id and its index, so each reward error can be
				// traced back to its package.
				RewardInst.ValidateRewardInsts("IAPPackageDef id " + packages[i].id + " at index " + i, packages[i].rewards.ToArray(), messages);
			}
			AddErrorChecks(items, messages);
			AddErrorChecks(offers, messages);

			return new TinyDataValidationResults(messages);
		}

		/// <summary>
		/// Shared by items and offers: a disabled def is skipped, and each error gets its list
		/// index appended, so an error on the fourth entry ends with (index 3).
		/// </summary>
		static void AddErrorChecks<T>(List<T> defs, List<TinyDataMessage> messages) where T : TinyDefinition
		{
			for (int i = 0; i < defs.Count; i++)
			{
				if (!defs[i].enabled)
				{
					continue;
				}
				List<string> errors = defs[i].ErrorCheck();
				for (int j = 0; j < errors.Count; j++)
				{
					messages.Add(new TinyDataErrorMessage(errors[j] + " (index " + i + ")"));
				}
			}
		}
	}
}
