// Stand-in for the game's servers (not the real ones): the JSON shapes the client's request and response classes read and write, field for field.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    // ---- requests ----
    public class BaseRequest { public int requestId; public string version; public string function; }
    public class AuthRequest : BaseRequest { public uint playerId; public string authToken; }
    public class AccountRequest : BaseRequest
    {
        public string guid;
        public string googlePlayId;
        public string gameCenterId;
        public string name;
        public Settings settings;
        public long tutorialId;
    }
    public class LinkRequest : AuthRequest { public string guid; public string googlePlayId; }
    public class ChestRequest : AuthRequest { public long chestId; public bool purchasedOpen; }
    public class UpgradeCardRequest : AuthRequest { public int cardDefId; }
    public class SetCurrentTeamRequest : AuthRequest { public int teamIndex; }
    public class SaveTeamRequest : AuthRequest { public int teamIndex; public int princessCardDefId; public int engineCardDefId; public int[] equippedCardsDefIds; }
    public class SaveSettingsRequest : AuthRequest
    {
        public bool musicEnabled, soundEnabled, preferLeftSide, enableTapFx, notificationsDisabled, initialLanguageSelected;
        public int language;
    }
    public class ChangeProfileIconRequest : AuthRequest { public int newId; }
    public class CollectQuestRequest : AuthRequest { public long questId; }
    public class PurchaseIapChestRequest : AuthRequest { public int iapChestDefId; }
    public class PurchaseGoldItemRequest : AuthRequest { public int id; }

    // ---- responses ----
    public class BaseResponse
    {
        public bool success;
        public int serverTime;
        public int maintenanceStartUnixTime = -1;
        public int newVersionStartUnixTime = -1;
        public string newAuthToken = string.Empty;
    }
    /// <summary>SpecialCaseServerResponse: the client stops at the first flag set, in this order.</summary>
    public class SpecialCaseResponse
    {
        public bool inMaintenance;
        public bool highLoad;
        public bool invalidSession;
        public bool versionMismatch;
        public string currentServerVersion;
        public bool error;
        public bool localizedMessage;
        public string message;
        public bool banned;
        public int bannedPlayerId;
    }
    public class ServerSettingsDto { public string serverAddress; public ushort serverPort; }
    public class ServerDataDto { public ServerSettingsDto[] matchMakingServers = new ServerSettingsDto[0]; public string[] staticUrls = new string[0]; }
    public class GetServerListResponse : BaseResponse { public ServerDataDto serverData; }
    public class StartTutorialResponse : BaseResponse { public long tutorialId; }
    public class CreateAccountResponse : BaseResponse { public bool alreadyExists; public PlayerData playerData; public string guid; public string nameErrorToken; }
    public class LoadPlayerResponse : BaseResponse { public bool notFound; public PlayerData playerData; }
    public class CheckForAccountResponse : BaseResponse { public bool foundAccount; public string guid; public PlayerData playerData; }
    public class LinkAccountResponse : BaseResponse { public bool platformIdInUse; }
    public class VerifyPurchaseResponse : BaseResponse { public PurchaseResult purchaseResult; }
    public class ChestResponse : BaseResponse { public ChestInst[] chests; }
    public class ChestRewardResponse : BaseResponse { public ChestInst[] chests; public RewardData rewardData; public long hardCurrencyBalance = -1; }
    public class UpgradeCardResponse : BaseResponse { public CardInst card; public long newSoftCurrencyBalance; public uint newLevel; public ulong newXp; public PlayerStat[] stats; }
    public class SaveTeamResponse : BaseResponse { public TeamInst team; }
    public class ChangeProfileIconResponse : BaseResponse { public int finalIconId; }
    public class RewardResponse : BaseResponse { public RewardData rewardData; }
    public class DailyCrownsResponse : BaseResponse { public DailyCrownData dailyCrownsData; public RewardData rewardData; }
    public class PurchaseGoldItemResponse : BaseResponse { public long newHardCurrencyBalance; public long newSoftCurrencyBalance; }
    public class LeaderboardResponse : BaseResponse { public LBEntry ourEntry; public LBEntry[] lbEntries; }
    public class AdDataResponse : BaseResponse { public AdData ourEntry; public RewardData rewardData; }
    public class MatchResultsResponse : BaseResponse
    {
        public bool notReady;
        public long newChestId;
        public long softCurrency;
        public long newSoftCurrencyBalance;
        public int newTier;
        public long newTrophyAmount;
        public long newHighestTrophies;
        public int newWins, newLosses, newDraws;
        public bool maxGoldReached;
        public int trainingBattlesWon;
        public ChestInst[] chests;
        public OfferData[] offerData;
        public PackageData[] packageData;
        public DailyCrownData dailyCrownsData;
        public PlayerStat[] stats;
        public QuestInst[] quests;
    }

    // ---- player data (PlayerClientData and what it holds) ----
    public class Settings
    {
        public bool musicEnabled = true, soundEnabled = true, preferLeftSide = true, enableTapFx = true, enableShowPing, notificationsDisabled;
        public int language;
        public bool initialLanguageSelected;
        public JsonNode tipData;
    }
    public class CardInst { public int cardDefId; public int level; public int progress; }
    public class TeamInst { public int teamIndex; public int princessCardDefId; public int engineCardDefId; public int[] equippedCardsDefIds = new int[0]; }
    public class ChestInst { public long id; public int chestDefId; public int tier; public int createdAtUnixTime; public int openedAfterUnixTime = -1; }
    public class RewardInst { public int rewardType; public int defId = -1; public int amount = -1; public int tier = -1; }
    public class ChestRewardData { public int defId; public RewardData rewardData; }
    public class RewardData
    {
        public bool valid;
        public RewardInst[] rewards = new RewardInst[0];
        public ChestRewardData[] chestRewards = new ChestRewardData[0];
        public long serverSoftCurrencyBalance, serverHardCurrencyBalance, updatedSoftCurrencyBalance, updatedHardCurrencyBalance;
        public CardInst[] updatedCards = new CardInst[0];
    }
    public class PurchaseData { public string identifier; public int purchaseCount; public int firstPurchaseUnixTimestamp; public int lastPurchaseUnixTimestamp; }
    public class OfferData { public int offerId; public int packageTier; public int purchasesLeft; public int shownAtUnixTimestamp; public int visibleUntilUnixTimestamp; public int representUnixTimestamp; public int representUntilUnixTimestamp; public bool newTierBundle; }
    public class PackageData { public int packageId; public int purchasesLeft; }
    public class DailyStoreData { public int expiresAtUnixTimestamp; public DailyStoreItem[] items = new DailyStoreItem[0]; }
    public class DailyStoreItem { public RewardInst reward; public int currencyType; public int cost; public bool stockLimited; public int stockRemaining; }
    public class DailyCrownData { public int currentCrowns; public int requiredCrowns; public bool collected; public int endUnixTimestamp; }
    public class QuestRewardDef { public int goal; public RewardInst reward; }
    public class QuestInst { public long id; public string nameToken; public string descToken; public int styleDefId; public int endTime; public int level; public int progress; public bool collected; public QuestRewardDef[] rewards = new QuestRewardDef[0]; }
    public class PlayerStat { public int stat; public int value; public bool changed; }
    public class PurchaseResult { public bool success; public RewardData[] rewardData = new RewardData[0]; public OfferData[] offerData = new OfferData[0]; public PackageData[] packageData = new PackageData[0]; public PurchaseData[] purchaseData = new PurchaseData[0]; }
    public class LBEntry { public string name; public int rank; public int score; public int profileId; public int rowId; }
    public class AdData { public int rewardIndex; public int rewardsLeft; public int nextDatetimeUNIX; public int nextDayDatetimeUNIX; }

    public class PlayerData
    {
        public uint id;
        public string authToken;
        public string clientWriteKeyEncoded;
        public string serverWriteKeyEncoded;
        public string playerCode;
        public bool connectedWithPlatform;
        public string name;
        public Settings settings = new Settings();
        public int teamId;
        public int tier;
        public int highestTier;
        public long trophies;
        public long highestTrophies;
        public int trainingBattlesWon;
        public int firstTutorialChestStep;
        public uint level = 1;
        public ulong xp;
        public int wins, losses, draws;
        public int profileIconId;
        public int[] ownedProfileIconIds = new int[0];
        public long softCurrency;
        public long hardCurrency;
        public CardInst[] cards = new CardInst[0];
        public TeamInst[] teams = new TeamInst[0];
        public ChestInst[] chests = new ChestInst[0];
        public PurchaseData[] purchases = new PurchaseData[0];
        public OfferData[] offerData = new OfferData[0];
        public PackageData[] packageData = new PackageData[0];
        public DailyStoreData dailyStoreData = new DailyStoreData();
        public DailyCrownData dailyCrownsData = new DailyCrownData();
        public QuestInst[] quests = new QuestInst[0];
        public PlayerStat[] stats = new PlayerStat[0];
    }
}
