/*
 * Holds the client's copy of the player profile sent by the server: keys, currencies, arena tier,
 * trophies, cards, teams, quests, chests, stats and purchase records. Initialize must run first
 * with the server's PlayerClientData; it decodes the two packet keys, builds keyed collections
 * over the data's arrays, syncs stats and achievement progress, loads per-device data and
 * refreshes the UI. Later server replies flow in through the Set*FromServer, Update* and
 * ProcessRewardData methods, which write into the shared playerData object and fire its update
 * notifications. Most accessors dereference playerData with no null check, so they need Initialize
 * to have run; PlayerId and PlayerCode fall back to 0 and an empty string instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public static class PlayerManager
	{
		/// <summary>
		/// SetChests hands out slot indexes 0 to 3 from this count, and AreChestSlotsFull and
		/// TooManyChests compare the chest array length against it.
		/// </summary>
		public const int MAX_CHEST_SLOTS = 4; 
		
		public static PlayerClientData playerData;
		/// <summary>
		/// Each wrapper is built in Initialize from a playerData array, with a key selector
		/// (cardDefId, teamIndex, offerId, packageId) and that type's OverwriteInst.
		/// </summary>
		public static InstWrapper<int, CardInst> cards;
		public static InstWrapper<int, TeamInst> teams;
		public static InstWrapper<int, PlayerOfferData> offerData;
		public static InstWrapper<int, PlayerPackageData> packageData;
		/// <summary>
		/// Keyed by quest id; FilterAndGetQuests replaces the whole dictionary with the quests it
		/// keeps.
		/// </summary>
		private static Dictionary<long, PlayerQuestInst> _quests;
		/// <summary>
		/// Keyed by store identifier and rebuilt from scratch by SetPurchaseData.
		/// </summary>
		private static Dictionary<string, PlayerPurchaseData> _purchaseDataByIdentifier;
		/// <summary>
		/// Replaced on every SyncStats call and null before the first one, which GetPlayerStat
		/// checks for.
		/// </summary>
		public static Dictionary<ePlayerStatType, PlayerStat> currentStats; // current client-side session stats
		
		// sync'd key used to sign packets sent up to the server
		public static byte[] clientWriteKey;
		// synced key used to verify packets are coming from the server
		public static byte[] serverWriteKey;

		/// <summary>
		/// Never null after Initialize, since a null load result is replaced with a new instance;
		/// ProcessRewardData records first-time cards here.
		/// </summary>
		public static DevicePersistentData persistentDeviceData;

		public static void Initialize(PlayerClientData playerData)
		{
			PlayerManager.playerData = playerData;
			// Both keys arrive as base64 text; FromBase64String throws on null or malformed input,
			// which would stop Initialize before any collection is built.
			PlayerManager.clientWriteKey = System.Convert.FromBase64String(playerData.clientWriteKeyEncoded);
			PlayerManager.serverWriteKey = System.Convert.FromBase64String(playerData.serverWriteKeyEncoded);
			
			cards = new InstWrapper<int, CardInst>(playerData.cards, c => c.cardDefId, CardInst.OverwriteInst);
			teams = new InstWrapper<int, TeamInst>(playerData.teams, t => t.teamIndex, TeamInst.OverwriteInst);
			offerData = new InstWrapper<int, PlayerOfferData>(playerData.offerData, b => b.offerId, PlayerOfferData.OverwriteInst);
			packageData = new InstWrapper<int, PlayerPackageData>(playerData.packageData, p => p.packageId, PlayerPackageData.OverwriteInst);
			
			_quests = new Dictionary<long, PlayerQuestInst>();
			for (int i = 0; i < playerData.quests.Length; i++)
			{
				PlayerQuestInst quest = playerData.quests[i];
				// Dictionary.Add throws on a repeated id, so duplicate quest ids in the server
				// data abort Initialize at this point.
				_quests.Add(quest.id, quest);
			}
			
			// Besides filling currentStats, this pushes achievement progress to the platform, so
			// it runs on every login.
			SyncStats(playerData.stats);
			
			// sync store purchase data
			SetPurchaseData(playerData.purchases);

			for (int i = 0; i < playerData.chests.Length; i++)
			{
				// Slot indexes start as array positions, so the first chest from the server sits
				// in slot 0; SetChests later keeps these indexes for chests that survive an
				// update.
				playerData.chests[i].slotIndex = i;
			}

			string path = ArenaStars.GetDevicePersistentDataPath();
			persistentDeviceData = TinyUtils.LoadDataFile<DevicePersistentData>(path, false);
			if (persistentDeviceData == null)
			{
				persistentDeviceData = new DevicePersistentData();
			}
			
			// ui stuff
			ScreenOverlay.instance.RefreshPlayerDataUI();
		}

		/// <summary>
		/// Prunes _quests in place and returns a new list, so a caller can change the list without
		/// touching the stored quests.
		/// </summary>
		public static List<PlayerQuestInst> FilterAndGetQuests()
		{
			int now = TinyApiServer.CurrentUnixTime;
			Dictionary<long, PlayerQuestInst> keptQuests = new Dictionary<long, PlayerQuestInst>();
			foreach (PlayerQuestInst questInst in _quests.Values)
			{
				// && binds tighter than ||, so a quest is dropped if collected, or if it is both
				// expired and at level 0. With endTime 100 and now 200, level 0 is dropped while
				// level 1 is kept.
				if (questInst.collected || questInst.endTime < now && questInst.level == 0)
					continue; // we dont keep quests the user has collected or expired and has no level (can never change since collecting auto-adds a quest with a new questdef)
				keptQuests.Add(questInst.id, questInst);
			}
			PlayerManager._quests = keptQuests;
			return new List<PlayerQuestInst>(_quests.Values);
		}

		/// <summary>
		/// Counts whatever is stored, including quests that the next FilterAndGetQuests call would
		/// drop.
		/// </summary>
		public static int GetNumQuests()
		{
			return _quests.Count;
		}

		public static void UpdateQuests(PlayerQuestInst[] updatedQuestInsts)
		{
			for (int i = 0; i < updatedQuestInsts.Length; i++)
			{
				PlayerQuestInst updatedQuestInst = updatedQuestInsts[i];
				// A known id passes the stored object and the update to OverwriteInst, so the
				// stored object stays in the dictionary; an unknown id stores the incoming object
				// itself.
				if (_quests.ContainsKey(updatedQuestInst.id))
					PlayerQuestInst.OverwriteInst(_quests[updatedQuestInst.id], updatedQuestInst);
				else
					_quests.Add(updatedQuestInst.id, updatedQuestInst);
			}
		}

		public static string GetEquippedSkinNameForHero(int heroDefId)
		{
			return "Standard";
		}

    // basic profile info
    public static bool IsConnectedWithPlatformAccount { get { return playerData.connectedWithPlatform; } set { playerData.connectedWithPlatform = value; } }
    public static uint PlayerId { get { return playerData != null ? playerData.id : 0; } } // server assigned, uniquely identifies this save profile
    public static string PlayerCode { get { return playerData != null ? playerData.playerCode : string.Empty; } } // server assigned, unique and typeable string for connecting friends
		public static string Name { get { return playerData.name; } }

		// arena stuff
		public static int ArenaTier { get { return playerData.tier; } }
		/// <summary>
		/// Tier 0 is the training arena.
		/// </summary>
		public static bool InTrainingArena { get { return playerData.tier == 0; } }
		public static int HighestArenaTier { get { return playerData.highestTier; } }

		public static long Trophies { get { return playerData.trophies; } }

		public static float WinRatio
		{
			get
			{
				// Summed as a float so the division below is floating point. With 3 wins, 1 loss
				// and 0 draws the ratio is 3 / 4 = 0.75; with no matches it returns 0 rather than
				// dividing by zero.
				float totalMatches = playerData.wins + playerData.losses + playerData.draws;
				return totalMatches != 0.0f ? Mathf.Max(0.0f, playerData.wins / totalMatches) : 0.0f;
			}
		}

		public static string WinRatioString
		{
			get
			{
				// P1 gives a percent with one decimal, for example 0.75 becomes "75.0%" under a
				// culture that uses '.' as the decimal separator; the Replace then trims it to
				// "75%", while 0.705 stays "70.5%".
				var formatted = string.Format("{0:P1}", WinRatio);
				return formatted.Replace(".0", string.Empty);
			}
		}

		public static void SetPlayerLevelAndXpFromServer(uint level, ulong xp)
		{
			playerData.level = level;
			playerData.xp = xp;
		}

		public static uint PlayerLevel { get { return playerData.level; } }

		public static ulong XP { get { return playerData.xp; } }

		public static int ProfileIconId { get { return playerData.profileIconId; } }
		
		public static void SetArenaTierFromServer(int tier)
		{
			playerData.tier = tier;
			// Raises the record to at least the new tier and never lowers it, so a drop to tier 2
			// from a record of 5 leaves 5.
			playerData.highestTier = Mathf.Max(playerData.highestTier, tier); // just a failsafe, wouldn't make sense if the highest tier was lower than the new player tier.
		}

		public static void SetTrophiesFromServer(long amount, long highestAmount)
		{
			playerData.trophies = amount;
			playerData.highestTrophies = highestAmount;
			// Both values are written before the notification, so listeners see the current and
			// the record amounts together.
			playerData.TrophiesUpdated();
		}

		public static void SetPlayerProfileIdFromServer(int id)
		{
			playerData.profileIconId = id;
		}

		public static PlayerProfileIconDef PlayerProfileDef
		{
			get
			{
				PlayerProfileIconDef def = TinyDefinition.LookupDefinition<PlayerProfileIconDef>(ProfileIconId);
				return def;
			}
		}

		public static string PlayerProfileIcon
		{
			get
			{
				PlayerProfileIconDef def = PlayerProfileDef;
				// A missing icon definition yields the fixed sprite name rather than null.
				return def != null ? def.SpriteName : "Icon_21"; // default is for safety only
			}
		}

		// soft currency stuff
		public static long SoftCurrency { get { return playerData.softCurrency; } }

		/// <summary>
		/// Only used when we get an update call from the server.
		/// </summary>
		public static void ModifySoftCurrency(long amount)
		{
			// Takes a signed delta, so a negative amount spends currency; it notifies listeners
			// after the change.
			playerData.softCurrency += amount;
			playerData.SoftCurrencyUpdated();
		}

		public static void SetSoftCurrencyFromServer(long amount)
		{
			playerData.softCurrency = amount;
			playerData.SoftCurrencyUpdated();
		}
		
		// hard currency stuff
		public static long HardCurrency { get { return playerData.hardCurrency; } }
		
		/// <summary>
		/// A cost equal to the balance counts as affordable.
		/// </summary>
		public static bool CanAffordHardCurrencyCost(long amount)
		{
			return amount <= playerData.hardCurrency;
		}

		public static bool CanAffordSoftCurrencyCost(long amount)
		{
			return amount <= playerData.softCurrency;
		}
		
		/// <summary>
		/// Only used when we get an update call from the server.
		/// </summary>
		public static void ModifyHardCurrency(long amount)
		{
			playerData.hardCurrency += amount;
			playerData.HardCurrencyUpdated();
		}

		public static void SetHardCurrencyFromServer(long amount)
		{
			playerData.hardCurrency = amount;
			playerData.HardCurrencyUpdated();
		}

		public static void SetSoftAndHardCurrencyFromServer(long softAmount, long hardAmount)
		{
			playerData.softCurrency = softAmount;
			playerData.hardCurrency = hardAmount;
			// Both balances are assigned before either notification fires, so a soft-currency
			// listener already sees the new hard currency too.
			playerData.SoftCurrencyUpdated();
			playerData.HardCurrencyUpdated();
		}

		// team stuff
		public static TeamInst CurrentTeam { get { return teams.GetInst(playerData.teamId); } }

		/// <summary>
		/// Follows the current team's princessCardDefId into the cards collection.
		/// </summary>
		public static CardInst CurrentPrincessCardInst
		{
			get { return cards.GetInst(PlayerManager.CurrentTeam.princessCardDefId); }
		}
	
	    public static CardDef CurrentPrincessCardDef
	    {
		    get { return PlayerManager.CurrentPrincessCardInst.CardDef; }
	    }
	
	    /// <summary>
	    /// Goes from card to CardDef.typeDefId to PrincessDef and reads the attribute at the card's
	    /// level; returns 0 if the card or the definition is missing.
	    /// </summary>
	    public static float GetCurrentPrincessAttribVal(Attrib attrib)
	    {
		    float val = 0.0f;
		    CardInst heroCardInst = CurrentPrincessCardInst;
		    if (heroCardInst != null)
		    {
			    PrincessDef princessDef = TinyDefinition.LookupDefinition<PrincessDef>(heroCardInst.CardDef.typeDefId);
			    if (princessDef != null)
				    val = princessDef.GetAttribVal(attrib, heroCardInst.level);
		    }
		    return val;
	    }
	
	    /// <summary>
	    /// Same lookup chain as GetCurrentPrincessAttribVal but reads the level-independent
	    /// maximum; returns 0 when anything is missing.
	    /// </summary>
	    public static float GetCurrentPrincessMaxAttribVal(Attrib attrib)
	    {
		    float val = 0.0f;
		    CardInst heroCardInst = CurrentPrincessCardInst;
		    if (heroCardInst != null)
		    {
			    PrincessDef princessDef = TinyDefinition.LookupDefinition<PrincessDef>(heroCardInst.CardDef.typeDefId);
			    if (princessDef != null)
				    val = princessDef.GetMaxAttribVal(attrib);
		    }
		    return val;
	    }
	
	    /// <summary>
	    /// Takes the definition id and level directly instead of reading them from the current
	    /// team's card.
	    /// </summary>
	    public static float GetPrincessAttribVal(Attrib attrib, int defId, int level)
	    {
		    float val = 0.0f;
		    PrincessDef princessDef = TinyDefinition.LookupDefinition<PrincessDef>(defId);
		    if (princessDef != null)
			    val = princessDef.GetAttribVal(attrib, level);
		    return val;
	    }
	
	    public static float GetPrincessMaxAttribVal(Attrib attrib, int defId)
	    {
		    float val = 0.0f;
		    PrincessDef heroDef = TinyDefinition.LookupDefinition<PrincessDef>(defId);
		    if (heroDef != null)
			    val = heroDef.GetMaxAttribVal(attrib);
		    return val;
	    }

	    /// <summary>
	    /// Works for any UnitDef subtype and returns 0 when the definition lookup fails.
	    /// </summary>
	    public static float GetAttribVal<T>(Attrib attrib, int defId, int level) where T : UnitDef
	    {
		    float val = 0.0f;
		    T unitDef = TinyDefinition.LookupDefinition<T>(defId);
		    if (unitDef != null)
			    val = unitDef.GetAttribVal(attrib, level);
		    return val;
	    }

	    public static float GetMaxAttribVal<T>(Attrib attrib, int defId, int level) where T : UnitDef
	    {
		    float val = 0.0f;
		    T unitDef = TinyDefinition.LookupDefinition<T>(defId);
		    if (unitDef != null)
			    val = unitDef.GetMaxAttribVal(attrib);
		    return val;
	    }

		// card stuff
		public static void UpdateCardInstance(CardInst cardInst)
		{
			// ProcessRewardData passes every updated card through here.
			cards.AddInst(cardInst, true);
		}

		public static void CreateUpdateTeamInstance(TeamInst team)
		{
			teams.AddInst(team, true);
		}

		public static void DeleteTeam(TeamInst team)
		{
			// Removes by teamIndex, the same key the teams wrapper was built with in Initialize.
			teams.RemoveByKey(team.teamIndex);
		}

		// rewards stuff
		public static void ProcessRewardData(RewardData[] rewardData)
		{
			// A null or empty array changes nothing.
			if (rewardData.IsNullOrEmpty())
				return;

			for (int i = 0; i < rewardData.Length; i++)
			{
				RewardData data = rewardData[i];
				// A return, not a continue: the first invalid entry also stops every entry after
				// it from being applied.
				if (!data.valid)
					return;

				// The server balances carried in each entry overwrite the local balances and fire
				// both currency notifications.
				SetSoftAndHardCurrencyFromServer(data.serverSoftCurrencyBalance, data.serverHardCurrencyBalance);
				for (int j = 0; j < data.updatedCards.Length; j++)
				{
					CardInst cardInst = data.updatedCards[j];
					// The new-card check must come before UpdateCardInstance, because once the
					// card is inserted this lookup would find it.
					if (PlayerManager.cards.GetInst(cardInst.cardDefId) == null)
					{
						PlayerManager.persistentDeviceData.AddNewCard(cardInst.cardDefId);
					}
					PlayerManager.UpdateCardInstance(cardInst);
				}
			}
		}

		/// <summary>
		/// Linear search by chest id; returns null when no chest matches.
		/// </summary>
		public static ChestInst GetChest(long id)
		{
			for (int i = 0; i < playerData.chests.Length; i++)
			{
				ChestInst c = playerData.chests[i];
				if (c.id == id)
				{
					return c;
				}
			}

			return null;
		}

		/// <summary>
		/// Runs two passes: chests already held keep their slot and take it out of the free list,
		/// then chests whose slotIndex is still -1 take the lowest free slots in order. Example:
		/// free slots [0,1,2,3]; held chest A sits in slot 2; incoming A and new B give A slot 2,
		/// leaving [0,1,3], and B gets slot 0. New chests beyond the free slots keep -1.
		/// </summary>
		public static void SetChests(ChestInst[] newChests)
		{
			// grab all the availible slot indexes
			var availibleSlots = Enumerable.Range(0, MAX_CHEST_SLOTS).ToList();
			for (int i = 0; i < newChests.Length; i++)
			{
				ChestInst newInst = newChests[i];
				ChestInst existing = GetChest(newInst.id);

				// update the new chest instance in this loop with their existing slot indexes
				if (existing != null)
				{
					newInst.slotIndex = existing.slotIndex;
					// List.Remove drops the first matching value and does nothing if that slot is
					// not in the list.
					availibleSlots.Remove(newInst.slotIndex);
				}
			}

			for (int i = 0; i < newChests.Length; i++)
			{
				ChestInst newInst = newChests[i];
				// update the just handle new chest instances
				if (newInst.slotIndex == -1 && availibleSlots.Count > 0)
				{
					newInst.slotIndex = availibleSlots[0];
					availibleSlots.RemoveAt(0);
				}
			}

			playerData.chests = newChests;
		}

		/// <summary>
		/// Returns the first chest with that slot index, or null when the slot is empty.
		/// </summary>
		public static ChestInst GetChestBySlotIndex(int slot)
		{
			for (int i = 0; i < playerData.chests.Length; i++)
			{
				ChestInst c = playerData.chests[i];
				if (c.slotIndex == slot)
				{
					return c;
				}
			}

			return null;
		}

		/// <summary>
		/// True as soon as any chest reports the Unlocking state.
		/// </summary>
		public static bool ChestsUnlocking()
		{
			for (int i = 0; i < playerData.chests.Length; i++)
			{
				ChestInst c = playerData.chests[i];
				if (c.CurrentState == ChestState.Unlocking)
				{
					return true;
				}
			}

			return false;
		}
		
		public static bool AreChestSlotsFull()
		{
			// Uses the array length, so 4 or more chests count as full whatever their slot indexes
			// are.
			return playerData.chests.Length >= MAX_CHEST_SLOTS;
		}

		/// <summary>
		/// The extra chest is taken by array position (index 4, the fifth entry), not by slot
		/// index; the method returns true only when more than four chests exist and that entry is
		/// non-null.
		/// </summary>
		public static bool TooManyChests(out ChestInst extra)
		{
			extra = null;
			if (playerData.chests.Length > MAX_CHEST_SLOTS)
			{
				extra = playerData.chests[MAX_CHEST_SLOTS];
				return extra != null;
			}

			return false;
		}
		
		// stats
		public static void SyncStats(PlayerStat[] statsIn)
		{
			// The dictionary is replaced before the null check, so a null input clears all stats.
			currentStats = new Dictionary<ePlayerStatType, PlayerStat>();
			if (statsIn == null)
				return;

			for (int i = 0; i < statsIn.Length; ++i)
			{
				PlayerStat playerStat = statsIn[i];
				// On repeated stat types the first entry is kept and later ones are ignored.
				if (!currentStats.ContainsKey(playerStat.stat))
				{
					currentStats.Add(playerStat.stat, playerStat);
				}
			}

			List<AchievementDef> achDefs = TinyDefinition.GetDefs<AchievementDef>();
			if (achDefs != null)
			{
				// sync platform achievement progress
				for (int achIndex = 0; achIndex < achDefs.Count; achIndex++)
				{
					PlayerStat playerStat = null;
					// Skips disabled achievements and those whose goal stat the player has no
					// entry for.
					if (!achDefs[achIndex].enabled || !currentStats.TryGetValue(achDefs[achIndex].goalType, out playerStat))
						continue;

					// Submits the fraction of the goal reached, clamped to 0..1: a stat of 20
					// against a goal of 10 is sent as 1, and a stat of 0 is sent as 0.
					var perc = Mathf.Clamp01((float) (playerStat.value / achDefs[achIndex].goalAmount));
					TinyPlatform.SubmitAchProgress(achDefs[achIndex].platformId, perc);
				}
			}
		}
		
		public static PlayerStat GetPlayerStat(ePlayerStatType statType)
		{
			PlayerStat stat = null;
			// not all calls to get stats happen after we sync the stats.
			if (currentStats != null)
				currentStats.TryGetValue(statType, out stat);
			return stat;
		}

        // bounty stuff
        public static bool CanShowBountys()
        {
            // Bounties unlock once the Arena1PlusWins stat reaches the required wins in the global
            // daily crowns definition; a missing stat counts as locked.
            PlayerStat crownStat = GetPlayerStat(ePlayerStatType.Arena1PlusWins);

            bool unlocked = (crownStat != null && crownStat.value >= DefManager.globalGameDefs.dailyCrownsDef.requiredArea1Wins);

            return unlocked;
        }
        
        // iap/purchase data stuff
        private static void SetPurchaseData(PlayerPurchaseData[] purchases)
        {
	        // The dictionary is always recreated, so a null purchases array leaves it empty rather
	        // than null.
	        _purchaseDataByIdentifier = new Dictionary<string, PlayerPurchaseData>();
	        if (purchases == null)
		        return;
	        for (int i = 0; i < purchases.Length; i++)
	        {
		        PlayerPurchaseData data = purchases[i];
		        // Add throws on a repeated identifier.
		        _purchaseDataByIdentifier.Add(data.identifier, data);
	        }
        }

        public static PlayerPurchaseData GetPurchaseDataForIdentifier(string identifier)
        {
	        // Returns null for an identifier that has no record.
	        if (_purchaseDataByIdentifier.ContainsKey(identifier))
	        {
		        return _purchaseDataByIdentifier[identifier];
	        }
	        return null;
        }

        public static void UpdatePurchaseData(PlayerPurchaseData[] purchaseData)
        {
	        for (int i = 0; i < purchaseData.Length; i++)
	        {
		        PlayerPurchaseData updatedData = purchaseData[i];
		        // Replace-or-insert: unlike UpdateQuests, the incoming object replaces the stored
		        // one instead of being merged into it.
		        if (_purchaseDataByIdentifier.ContainsKey(updatedData.identifier))
		        {
			        _purchaseDataByIdentifier.Remove(updatedData.identifier);
		        }
		        _purchaseDataByIdentifier.Add(updatedData.identifier, updatedData);
	        }
        }
	}
}
