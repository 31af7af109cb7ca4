using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class RewardInst
	{
		public eRewardType rewardType;
		public int defId;
		public int amount;
		public int tier;
		
		/// <summary>
		/// -1 marks every field unset, so an unfilled reward fails the amount &gt; 0 check.
		/// </summary>
		public RewardInst()
		{
			rewardType = eRewardType.None;
			defId = -1;
			amount = -1;
			tier = -1;
		}

		/// <summary>
		/// Appends an error message for every problem found and does not stop at the first, so one
		/// call can report several problems.
		/// </summary>
		public static void ValidateRewardInsts(string prefix, RewardInst[] rewards, List<TinyDataMessage> messages)
		{
			// we do and dont care if the reward insts array is null or empty, its null safe at the moment nothings crashes because of either.
			// but I did add errors messages here since we should never see any of these scenarios when we have complete RewardInst arrays within our definitions.
			
			if (rewards.IsNullOrEmpty())
			{
				messages.Add(new TinyDataErrorMessage($"{prefix} has an invalid rewards array, its null/empty!"));
				return;
			}

			for (int i = 0; i < rewards.Length; i++)
			{
				RewardInst reward = rewards[i];
				
				// validate amounts
				if (reward.amount <= 0)
				{
					messages.Add(new TinyDataErrorMessage($"{prefix} has an invalid amount of {reward.amount} for rewardType {reward.rewardType}, requires amount > 0"));
				}
				
				// validate the defId and tier per reward type
				switch (reward.rewardType)
				{
					// Currency rewards are checked only for their amount; defId and tier are not
					// read.
					case eRewardType.HardCurrency:
						break;
					case eRewardType.SoftCurrency:
						break;
					case eRewardType.Chest:
						ChestDef chestDef = TinyDefinition.LookupDefinition<ChestDef>(reward.defId);
						if (chestDef == null)
						{
							messages.Add(new TinyDataErrorMessage($"{prefix} has an invalid defId of {reward.defId} for rewardType {reward.rewardType}, that ChestDef wasnt found"));
						}
						// A tier of -1 means no tier, so only an explicit tier is checked against
						// the arena definitions.
						if (reward.tier != -1)
						{
							bool isTopArena;
							ArenaDefinition arenaDef = DefManager.arenaDefs.GetArenaForTierNumber(reward.tier, out isTopArena);
							if (arenaDef == null)
							{
								messages.Add(new TinyDataErrorMessage($"{prefix} has an invalid tier of {reward.tier} for rewardType {reward.rewardType}, that ArenaDefinition wasnt found for that tier"));
							}
						}
						break;
					case eRewardType.Card:
						CardDef cardDef = TinyDefinition.LookupDefinition<CardDef>(reward.defId);
						if (cardDef == null)
						{
							messages.Add(new TinyDataErrorMessage($"{prefix} has an invalid defId of {reward.defId} for rewardType {reward.rewardType}, that CardDef wasnt found"));
						}
						else if (!cardDef.enabled)
						{
							messages.Add(new TinyDataErrorMessage($"{prefix} has an invalid defId of {reward.defId} for rewardType {reward.rewardType}, that CardDef is disabled"));
						}
						break;
					// Any reward type without a case here, None included, is reported as
					// unhandled.
					default:
						messages.Add(new TinyDataErrorMessage($"{prefix} has an unhandled rewardType of {reward.rewardType}"));
						break;
				}
			}
		}
	}
	
	[Serializable]
	public class ChestRewardData
	{
		public int defId;
		public RewardData rewardData;
	}
	
	[Serializable]
	public class RewardData
	{
		/// <summary>
		/// When false, ProcessRewardData stops at this entry and skips it and everything after it.
		/// </summary>
		public bool valid;
		public RewardInst[] rewards;
		public ChestRewardData[] chestRewards;
		// two used to validate  versus what we currently have on the client
		public long serverSoftCurrencyBalance;
		public long serverHardCurrencyBalance;
		// the final updated amounts client with the rewards info applied, we replace the client currencies with these values (after the above are validated)
		public long updatedSoftCurrencyBalance;
		public long updatedHardCurrencyBalance;
		// holds all updated cards, including level downs
		public CardInst[] updatedCards;
	}
}
