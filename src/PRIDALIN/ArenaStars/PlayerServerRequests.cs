/*
 * Serializable payloads for the player endpoints. Requests inherit from AuthenticatedServerRequest
 * and responses from BaseServerResponse, which carries the success flag that the mediator checks.
 * JsonUtility reads and writes only public fields matched by name, so renaming a field changes the
 * JSON key. A field missing from a response keeps its default value.
 */
using System;
using PRIDALIN;

namespace PRIDALIN.ArenaStars
{
	/////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class MatchCompleteRequest : AuthenticatedServerRequest
	{
		public int winnerId;
		public int loserId;
	}

	[System.Serializable()]
	public class TemporaryRewardUpdateRequest : AuthenticatedServerRequest
	{
		public int trophies;
		public RewardInst[] rewards;
	}

	/////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class RewardResponse : BaseServerResponse
	{
		public RewardData reward;
	}

	[System.Serializable()]
	public class ChestRequest : AuthenticatedServerRequest
	{
		/// <summary>
		/// The chest instance's id, taken from ChestInst.id when the request is built.
		/// </summary>
		public long chestId;
	}
	[System.Serializable()]
	public class ChestOpenRequest : ChestRequest
	{
		/// <summary>
		/// Passed straight from OpenChest's purchasedOpen argument.
		/// </summary>
		public bool purchasedOpen;
	}

	/////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class ChestResponse : BaseServerResponse
	{
		public ChestInst[] chests;
	}

	/////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class ChestRewardResponse : BaseServerResponse
	{
		public ChestInst[] chests;
		public RewardData rewardData;
		/// <summary>
		/// The mediator treats -1 as no balance sent and skips the update.
		/// </summary>
		public long hardCurrencyBalance;
	}

	/////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class MatchResultsResponse : BaseServerResponse
	{
		/// <summary>
		/// CheckMatchResults applies the tier, trophies, currency, win/loss/draw counts, quests,
		/// chests, offers, packages and crown data from this response, and only when success is
		/// true.
		/// </summary>
		public bool notReady;
		public long newChestId;
		public long softCurrency;
		public long newSoftCurrencyBalance;
		public int newTier;
		public long newTrophyAmount;
		public long newHighestTrophies;
		public int newWins;
		public int newLosses;
		public int newDraws;
		public bool maxGoldReached;
		public int trainingBattlesWon;
		public ChestInst[] chests;
		/// <summary>
		/// Each entry is merged by key into the existing offer collection, not used to replace it.
		/// </summary>
		public PlayerOfferData[] offerData;
		public PlayerPackageData[] packageData;
		public PlayerDailyCrownData dailyCrownsData;
		public PlayerStat[] stats;
		public PlayerQuestInst[] quests;
	}

	[System.Serializable()]
	public class SaveTeamRequestData : AuthenticatedServerRequest
	{
		public int teamIndex;
		public int princessCardDefId;
		public int engineCardDefId;
		/// <summary>
		/// Built from TeamInst.EquippedCardsDefIds() as an array.
		/// </summary>
		public int[] equippedCardsDefIds;
	}

	///////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class CollectDailyCrownsRewardRequest : AuthenticatedServerRequest
	{

	}

	///////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class CollectDailyCrownsRewardResponse : BaseServerResponse
	{
		public PlayerDailyCrownData dailyCrownsData;
		public RewardData rewardData;
	}

	///////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class UpgradeCardRequest : AuthenticatedServerRequest
	{
		public int cardDefId;
	}

	///////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class UpgradeCardResponse : BaseServerResponse
	{
		/// <summary>
		/// Merged into the player's card collection with overwrite, so the existing instance takes
		/// the new level and progress.
		/// </summary>
		public CardInst card;
		public long newSoftCurrencyBalance;
		/// <summary>
		/// Applied together with newXp in a single call.
		/// </summary>
		public uint newLevel;
		public ulong newXp;
		public PlayerStat[] stats;
	}

	///////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class TrackTabClickRequest : AuthenticatedServerRequest
	{
		public int tabId;
		/// <summary>
		/// The only way to set tabId at construction; the class has no parameterless constructor.
		/// </summary>
		public TrackTabClickRequest(int tabId)
		{
			this.tabId = tabId;
		}
	}

	///////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class CollectQuestRewardRequest : AuthenticatedServerRequest
	{
		public long questId;
	}

	[System.Serializable()]
	public class CollectQuestRewardResponse : BaseServerResponse
	{
		public RewardData rewardData;
	}
}
