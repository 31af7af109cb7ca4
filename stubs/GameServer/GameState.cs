// Stand-in for the game's servers (not the real ones): accounts and player data kept in memory, and the rules the API applies to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using PRIDALIN.ArenaStars;

namespace GameServer
{
    /// <summary>An account: the player data the client sees, and what only the server keeps.</summary>
    public class Account
    {
        public string guid;
        public string platformId;
        public PlayerData data;
        /// <summary>Fixed contents of chests that have them (the starting and tutorial chests), by chest id.</summary>
        public Dictionary<long, RewardInst[]> chestContents = new Dictionary<long, RewardInst[]>();
        public int chestSequenceIndex;
        public int adRewardIndex;
        public int adRewardsLeft = GameState.ADS_A_DAY;
        public int nextAdUnixTime;
        /// <summary>When the day of the ad rewards ends (the next midnight, UTC); then they start over.</summary>
        public int adDayEndUnixTime;
        /// <summary>Match results the match server has reported and checkMatchResults has not handed out yet.</summary>
        public Queue<MatchResult> pendingResults = new Queue<MatchResult>();
    }

    public class MatchResult { public bool won; public bool draw; public int crowns; }

    /// <summary>
    /// Thrown by a rule to answer the request with a special case (SpecialCaseServerResponse) instead
    /// of the normal response.
    /// </summary>
    public class SpecialCaseException : Exception
    {
        public readonly SpecialCaseResponse response;
        public SpecialCaseException(SpecialCaseResponse response) : base(response.message) { this.response = response; }
    }

    public class GameState
    {
        public const int MAX_CHEST_SLOTS = 4;
        public const int TROPHIES_PER_WIN = 30;
        public const int TROPHIES_PER_LOSS = 20;
        public const int QUEST_SECONDS = 24 * 3600;
        /// <summary>The rewarded ads a player may watch a day.</summary>
        public const int ADS_A_DAY = 3;

        readonly Defs defs;
        readonly ServerOptions options;
        readonly object gate = new object();
        readonly Dictionary<uint, Account> byId = new Dictionary<uint, Account>();
        readonly Dictionary<string, Account> byGuid = new Dictionary<string, Account>();
        uint nextPlayerId = 1;
        long nextChestId = 1;
        long nextQuestId = 1;
        long nextTutorialId = 1;
        readonly Random random;

        public GameState(Defs defs, ServerOptions options)
        {
            this.defs = defs;
            this.options = options;
            random = options.seed.HasValue ? new Random(options.seed.Value) : new Random();
        }

        /// <summary>The server clock in Unix seconds, moved on by options.timeOffsetSeconds.</summary>
        public int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + options.timeOffsetSeconds; } }

        public T Locked<T>(Func<T> f) { lock (gate) return f(); }

        // ---------------------------------------------------------------- accounts
        public long StartTutorial() { return nextTutorialId++; }

        public Account FindByGuid(string guid) { return guid != null && byGuid.TryGetValue(guid, out var a) ? a : null; }
        public Account FindByPlatformId(string platformId)
        {
            return string.IsNullOrEmpty(platformId) ? null : byId.Values.FirstOrDefault(a => a.platformId == platformId);
        }
        public Account FindById(uint id) { return byId.TryGetValue(id, out var a) ? a : null; }

        /// <summary>Finds the player of an authenticated request; a wrong id or token is an invalid session.</summary>
        public Account Authenticate(AuthRequest request)
        {
            var account = FindById(request.playerId);
            if (account == null || string.IsNullOrEmpty(request.authToken) || account.data.authToken != request.authToken)
                throw new SpecialCaseException(new SpecialCaseResponse { invalidSession = true });
            if (options.bannedName != null && account.data.name == options.bannedName)
                throw new SpecialCaseException(new SpecialCaseResponse { banned = true, bannedPlayerId = (int)account.data.id });
            return account;
        }

        /// <summary>A name outside the definitions' length limits gives the client's error token; else null.</summary>
        public string NameError(string name)
        {
            var g = defs.GlobalGameDefs;
            int length = (name ?? string.Empty).Trim().Length;
            if (length < Defs.IntOf(g, "minNameLength", 1)) return "ui_name_too_short";
            if (length > Defs.IntOf(g, "maxNameLength", 64)) return "ui_name_too_long";
            return null;
        }

        public Account CreateAccount(string guid, string platformId, string name, Settings settings)
        {
            var now = Now;
            var data = new PlayerData
            {
                id = nextPlayerId++,
                authToken = NewToken(),
                name = name.Trim(),
                settings = settings ?? new Settings(),
                softCurrency = options.startingSoftCurrency,
                hardCurrency = options.startingHardCurrency,
                tier = options.startingTier,
                highestTier = options.startingTier,
                connectedWithPlatform = !string.IsNullOrEmpty(platformId),
            };
            data.playerCode = PlayerCode(data.id);
            var icons = defs.ProfileIconIds;
            data.profileIconId = icons.Length > 0 ? icons[0] : 0;
            data.ownedProfileIconIds = icons.Take(1).ToArray();

            // Starting cards: the first hero and engine of the first arena and the starting troops,
            // all at level 1, in each of the team presets (maxTeams), team 0 the current one.
            var hero = defs.Cards.FirstOrDefault(c => defs.CardType(c) == (int)eCardType.Hero && defs.ArenaTier(c) == 0);
            var engine = defs.Cards.FirstOrDefault(c => defs.CardType(c) == (int)eCardType.Engine && defs.ArenaTier(c) == 0);
            var cardIds = new List<int>();
            if (hero != null) cardIds.Add(Defs.IntOf(hero, "id"));
            if (engine != null) cardIds.Add(Defs.IntOf(engine, "id"));
            cardIds.AddRange(defs.StartingEquippedCards);
            data.cards = cardIds.Distinct().Select(id => new CardInst { cardDefId = id, level = 1, progress = 0 }).ToArray();
            data.teams = Enumerable.Range(0, Defs.IntOf(defs.GlobalGameDefs, "maxTeams", 3)).Select(i => new TeamInst { teamIndex = i, princessCardDefId = hero != null ? Defs.IntOf(hero, "id") : 0, engineCardDefId = engine != null ? Defs.IntOf(engine, "id") : 0, equippedCardsDefIds = defs.StartingEquippedCards }).ToArray();
            data.teamId = 0;

            var account = new Account { guid = string.IsNullOrEmpty(guid) ? Guid.NewGuid().ToString("N") : guid, platformId = platformId, data = data };

            var start = defs.StartingInventoryChest;
            if (start != null) AddChest(account, Defs.IntOf(start, "chestDefId"), Rewards(start["rewards"]));

            var crowns = defs.DailyCrowns;
            data.dailyCrownsData = new DailyCrownData { requiredCrowns = Defs.IntOf(crowns, "requiredCrowns", 10), endUnixTimestamp = now + Defs.IntOf(crowns, "refreshHours", 24) * 3600 };
            data.quests = new[] { NewQuest(now) };
            data.stats = new[] { new PlayerStat { stat = (int)ePlayerStatType.Xp, value = 0 } };

            byId[data.id] = account;
            byGuid[account.guid] = account;
            return account;
        }

        /// <summary>
        /// Each login draws the day's store items again once they have expired, replaces the quests
        /// that ran out without a reached tier, and hands out a fresh pair of match keys (32 bytes
        /// each, base64), which the match server later uses to seal and check this player's packets.
        /// </summary>
        public PlayerData Login(Account account)
        {
            int now = Now;
            if (now >= account.data.dailyStoreData.expiresAtUnixTimestamp) account.data.dailyStoreData = DrawDailyStore(account.data.tier, now);
            ReplaceExpiredQuests(account, now);
            account.data.clientWriteKeyEncoded = Convert.ToBase64String(RandomNumberGenerator.GetBytes(TTServerConnection.ENCRYPTION_KEY_SIZE));
            account.data.serverWriteKeyEncoded = Convert.ToBase64String(RandomNumberGenerator.GetBytes(TTServerConnection.ENCRYPTION_KEY_SIZE));
            return account.data;
        }

        static string NewToken() { return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(); }
        static string PlayerCode(uint id)
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var code = new char[6];
            uint v = id * 2654435761u;
            for (int i = 0; i < code.Length; i++) { code[i] = letters[(int)(v % (uint)letters.Length)]; v /= (uint)letters.Length; v += id; }
            return new string(code);
        }

        // ---------------------------------------------------------------- settings, team, profile
        public void SaveSettings(Account a, SaveSettingsRequest r)
        {
            var s = a.data.settings;
            s.musicEnabled = r.musicEnabled; s.soundEnabled = r.soundEnabled; s.preferLeftSide = r.preferLeftSide;
            s.enableTapFx = r.enableTapFx; s.notificationsDisabled = r.notificationsDisabled;
            s.initialLanguageSelected = r.initialLanguageSelected; s.language = r.language;
        }

        public bool SetCurrentTeam(Account a, int teamIndex)
        {
            if (!a.data.teams.Any(t => t.teamIndex == teamIndex)) return false;
            a.data.teamId = teamIndex;
            return true;
        }

        /// <summary>Every card in the team must be owned and the index within maxTeams; then the team is stored.</summary>
        public TeamInst SaveTeam(Account a, SaveTeamRequest r)
        {
            int maxTeams = Defs.IntOf(defs.GlobalGameDefs, "maxTeams", 3);
            var ids = (r.equippedCardsDefIds ?? new int[0]).Concat(new[] { r.princessCardDefId, r.engineCardDefId });
            if (r.teamIndex < 0 || r.teamIndex >= maxTeams || ids.Any(id => !a.data.cards.Any(c => c.cardDefId == id))) return null;
            var team = new TeamInst { teamIndex = r.teamIndex, princessCardDefId = r.princessCardDefId, engineCardDefId = r.engineCardDefId, equippedCardsDefIds = r.equippedCardsDefIds ?? new int[0] };
            a.data.teams = a.data.teams.Where(t => t.teamIndex != r.teamIndex).Append(team).OrderBy(t => t.teamIndex).ToArray();
            return team;
        }

        public int ChangeProfileIcon(Account a, int id)
        {
            if (a.data.ownedProfileIconIds.Contains(id) || defs.ProfileIconIds.Contains(id)) a.data.profileIconId = id;
            return a.data.profileIconId;
        }

        // ---------------------------------------------------------------- chests
        ChestInst AddChest(Account a, int chestDefId, RewardInst[] fixedContents = null)
        {
            var chest = new ChestInst { id = nextChestId++, chestDefId = chestDefId, tier = a.data.tier, createdAtUnixTime = Now, openedAfterUnixTime = -1 };
            a.data.chests = a.data.chests.Append(chest).ToArray();
            if (fixedContents != null) a.chestContents[chest.id] = fixedContents;
            return chest;
        }

        ChestInst GetChest(Account a, long id)
        {
            var chest = a.data.chests.FirstOrDefault(c => c.id == id);
            if (chest == null) throw new FailException();
            return chest;
        }

        static SpecialCaseException NotEnough(bool hard)
        {
            return new SpecialCaseException(new SpecialCaseResponse { error = true, localizedMessage = true, message = hard ? "ui_not_enough_hard_currency" : "ui_not_enough_soft_currency" });
        }

        void Spend(Account a, long soft, long hard)
        {
            if (a.data.softCurrency < soft) throw NotEnough(false);
            if (a.data.hardCurrency < hard) throw NotEnough(true);
            a.data.softCurrency -= soft;
            a.data.hardCurrency -= hard;
        }

        /// <summary>Starts the unlock timer of a locked chest; only one chest unlocks at a time.</summary>
        public void UnlockChest(Account a, long chestId)
        {
            var chest = GetChest(a, chestId);
            int now = Now;
            if (chest.openedAfterUnixTime != -1) throw new FailException();
            if (a.data.chests.Any(c => c.openedAfterUnixTime != -1 && c.openedAfterUnixTime > now)) throw new FailException();
            chest.openedAfterUnixTime = now + defs.ChestOpenTime(chest.chestDefId);
        }

        /// <summary>Gems to open a chest now: the time left while it unlocks, its whole open time while locked.</summary>
        public int RushCost(ChestInst chest)
        {
            int seconds = chest.openedAfterUnixTime == -1 ? defs.ChestOpenTime(chest.chestDefId) : Math.Max(0, chest.openedAfterUnixTime - Now);
            return defs.GemCost(seconds);
        }

        /// <summary>
        /// Opens a chest whose timer ran out, or, when bought (purchasedOpen, or a rush), for the gems
        /// RushCost asks. The chest goes and its rewards are applied.
        /// </summary>
        public RewardData OpenChest(Account a, long chestId, bool buy)
        {
            var chest = GetChest(a, chestId);
            bool ready = chest.openedAfterUnixTime != -1 && Now >= chest.openedAfterUnixTime;
            if (!ready)
            {
                if (!buy) throw new FailException();
                Spend(a, 0, RushCost(chest));
            }
            a.data.chests = a.data.chests.Where(c => c.id != chest.id).ToArray();
            RewardInst[] contents;
            if (!a.chestContents.TryGetValue(chest.id, out contents)) contents = RollChest(chest.chestDefId, chest.tier);
            a.chestContents.Remove(chest.id);
            return Grant(a, contents);
        }

        /// <summary>Drops the chests past the slots (the ones PlayerManager.TooManyChests reports).</summary>
        public void AbandonExtraChests(Account a)
        {
            foreach (var extra in a.data.chests.Skip(MAX_CHEST_SLOTS)) a.chestContents.Remove(extra.id);
            a.data.chests = a.data.chests.Take(MAX_CHEST_SLOTS).ToArray();
        }

        /// <summary>
        /// A chest's contents from its definition and the arena tier: gold grows by growthAmount a
        /// tier up to maxAmount, within ±variance; each card entry (one a rarity) that passes its
        /// chance gives its count spread over uniqueMin..uniqueMax cards of that rarity open at the tier.
        /// </summary>
        public RewardInst[] RollChest(int chestDefId, int tier)
        {
            var def = defs.Chest(chestDefId);
            var rewards = new List<RewardInst>();
            if (def == null) return rewards.ToArray();
            int gold = Amount(def["goldRewards"], tier);
            if (gold > 0) rewards.Add(new RewardInst { rewardType = (int)eRewardType.SoftCurrency, defId = 0, amount = gold });
            int gems = Amount(def["starShardRewards"], tier);
            if (gems > 0) rewards.Add(new RewardInst { rewardType = (int)eRewardType.HardCurrency, defId = 0, amount = gems });
            var cardRewards = def["cardRewards"]?.AsArray();
            for (int rarity = 0; cardRewards != null && rarity < cardRewards.Count; rarity++)
            {
                var entry = cardRewards[rarity];
                int count = Amount(entry, tier);
                if (count <= 0) continue;
                float heroChance = Defs.FloatOf(entry, "heroChance");
                var pool = defs.Cards.Where(c => defs.Rarity(c) == rarity && defs.ArenaTier(c) <= tier && defs.CardType(c) != (int)eCardType.Engine)
                                     .Where(c => defs.CardType(c) != (int)eCardType.Hero || random.NextDouble() < heroChance).ToList();
                if (pool.Count == 0) continue;
                int unique = Math.Min(pool.Count, random.Next(Defs.IntOf(entry, "uniqueMin", 1), Defs.IntOf(entry, "uniqueMax", 1) + 1));
                unique = Math.Max(1, Math.Min(unique, count));
                var picks = pool.OrderBy(_ => random.Next()).Take(unique).ToList();
                for (int i = 0; i < picks.Count; i++)
                {
                    int share = count / unique + (i < count % unique ? 1 : 0);
                    rewards.Add(new RewardInst { rewardType = (int)eRewardType.Card, defId = Defs.IntOf(picks[i], "id"), amount = share });
                }
            }
            return rewards.ToArray();
        }

        int Amount(JsonNode entry, int tier)
        {
            if (entry == null || random.NextDouble() >= Defs.FloatOf(entry, "chance")) return 0;
            float amount = Math.Min(Defs.FloatOf(entry, "maxAmount"), Defs.FloatOf(entry, "baseAmount") + Defs.FloatOf(entry, "growthAmount") * tier);
            float variance = Defs.FloatOf(entry, "variance");
            amount *= 1f + variance * (float)(random.NextDouble() * 2 - 1);
            return Math.Max(0, (int)Math.Round(amount));
        }

        static RewardInst[] Rewards(JsonNode array)
        {
            if (array == null) return new RewardInst[0];
            return array.AsArray().Select(r => new RewardInst { rewardType = Defs.IntOf(r, "rewardType"), defId = Defs.IntOf(r, "defId", -1), amount = Defs.IntOf(r, "amount", -1), tier = Defs.IntOf(r, "tier", -1) }).ToArray();
        }

        /// <summary>
        /// Applies rewards: currencies added, cards added to the collection's progress (new cards
        /// at level 1), chests opened at once into chestRewards. The balances come back as the
        /// server's (serverSoft/HardCurrencyBalance), which the client takes as they are.
        /// </summary>
        public RewardData Grant(Account a, IEnumerable<RewardInst> rewards)
        {
            var data = new RewardData { valid = true };
            var given = new List<RewardInst>();
            var updated = new Dictionary<int, CardInst>();
            var chestRewards = new List<ChestRewardData>();
            foreach (var r in rewards)
            {
                switch (r.rewardType)
                {
                    case (int)eRewardType.HardCurrency: a.data.hardCurrency += r.amount; break;
                    case (int)eRewardType.SoftCurrency: a.data.softCurrency += r.amount; break;
                    case (int)eRewardType.Card:
                        var card = a.data.cards.FirstOrDefault(c => c.cardDefId == r.defId);
                        if (card == null)
                        {
                            card = new CardInst { cardDefId = r.defId, level = 1, progress = 0 };
                            a.data.cards = a.data.cards.Append(card).ToArray();
                        }
                        card.progress += r.amount;
                        updated[card.cardDefId] = card;
                        break;
                    case (int)eRewardType.Chest:
                        chestRewards.Add(new ChestRewardData { defId = r.defId, rewardData = Grant(a, RollChest(r.defId, r.tier >= 0 ? r.tier : a.data.tier)) });
                        break;
                    default: continue;
                }
                given.Add(r);
            }
            data.rewards = given.ToArray();
            data.chestRewards = chestRewards.ToArray();
            data.updatedCards = updated.Values.ToArray();
            data.serverSoftCurrencyBalance = data.updatedSoftCurrencyBalance = a.data.softCurrency;
            data.serverHardCurrencyBalance = data.updatedHardCurrencyBalance = a.data.hardCurrency;
            return data;
        }

        // ---------------------------------------------------------------- cards
        /// <summary>
        /// Levels a card up: it needs the progression row's card count and gold; the extra cards carry
        /// over. The gold spent is added to the player's experience.
        /// </summary>
        public CardInst UpgradeCard(Account a, int cardDefId)
        {
            var card = a.data.cards.FirstOrDefault(c => c.cardDefId == cardDefId);
            var def = defs.Card(cardDefId);
            if (card == null || def == null) throw new FailException();
            int rarity = defs.Rarity(def);
            var row = defs.Progression(card.level, rarity);
            if (row == null || card.level >= defs.MaxLevel(rarity) || card.progress < Defs.IntOf(row, "amount")) throw new FailException();
            int cost = Defs.IntOf(row, "cost");
            Spend(a, cost, 0);
            card.progress -= Defs.IntOf(row, "amount");
            card.level++;
            a.data.xp += (ulong)Defs.IntOf(row, "xp", cost);
            a.data.level = defs.LevelForXp(a.data.xp);
            Stat(a, (int)ePlayerStatType.CardUpgrades).value++;
            Stat(a, (int)ePlayerStatType.Xp).value = (int)a.data.xp;
            return card;
        }

        PlayerStat Stat(Account a, int type)
        {
            var stat = a.data.stats.FirstOrDefault(s => s.stat == type);
            if (stat == null) { stat = new PlayerStat { stat = type }; a.data.stats = a.data.stats.Append(stat).ToArray(); }
            stat.changed = true;
            return stat;
        }

        // ---------------------------------------------------------------- quests and daily crowns
        QuestInst NewQuest(int now)
        {
            return new QuestInst
            {
                id = nextQuestId++, nameToken = "quest_win_battles", descToken = "quest_win_battles_desc", styleDefId = 1,
                endTime = now + QUEST_SECONDS, level = 0, progress = 0,
                rewards = new[]
                {
                    new QuestRewardDef { goal = 1, reward = new RewardInst { rewardType = (int)eRewardType.SoftCurrency, defId = 0, amount = 50 } },
                    new QuestRewardDef { goal = 3, reward = new RewardInst { rewardType = (int)eRewardType.Chest, defId = defs.ChestSequence.FirstOrDefault(), amount = 1 } },
                },
            };
        }

        /// <summary>Counts a win toward every open quest: a reached goal raises the level and the rest carries on.</summary>
        void AdvanceQuests(Account a, int now)
        {
            foreach (var q in a.data.quests.Where(q => !q.collected && q.endTime > now && q.level < q.rewards.Length))
            {
                q.progress++;
                if (q.progress >= q.rewards[q.level].goal) { q.progress -= q.rewards[q.level].goal; q.level++; }
            }
        }

        /// <summary>
        /// A quest whose time ran out before its first tier can never be collected (the client drops
        /// it): a new quest takes its place.
        /// </summary>
        void ReplaceExpiredQuests(Account a, int now)
        {
            a.data.quests = a.data.quests.Select(q => !q.collected && q.level == 0 && q.endTime < now ? NewQuest(now) : q).ToArray();
        }

        /// <summary>
        /// Once the daily crowns' window has ended the next one starts, as the client builds it: no
        /// crowns, not collected, ending refreshHours from now.
        /// </summary>
        void StartDailyCrownsWindow(Account a, int now)
        {
            var d = a.data.dailyCrownsData;
            if (now < d.endUnixTimestamp) return;
            var def = defs.DailyCrowns;
            a.data.dailyCrownsData = new DailyCrownData { requiredCrowns = Defs.IntOf(def, "requiredCrowns", 10), endUnixTimestamp = now + Defs.IntOf(def, "refreshHours", 24) * 3600 };
        }

        /// <summary>
        /// Collects a quest that has reached a tier and is over (every tier done, or its time up):
        /// the prize the client shows (the last tier reached); a new quest follows.
        /// </summary>
        public RewardData CollectQuest(Account a, long questId)
        {
            int now = Now;
            var q = a.data.quests.FirstOrDefault(x => x.id == questId);
            if (q == null || q.collected || q.level == 0 || (q.level < q.rewards.Length && q.endTime > now)) throw new FailException();
            q.collected = true;
            var prize = q.rewards[Math.Min(q.level, q.rewards.Length) - 1].reward;
            a.data.quests = a.data.quests.Where(x => !x.collected).Append(NewQuest(now)).ToArray();
            return Grant(a, new[] { prize });
        }

        public RewardData CollectDailyCrowns(Account a)
        {
            StartDailyCrownsWindow(a, Now);
            var d = a.data.dailyCrownsData;
            if (d.collected || d.currentCrowns < d.requiredCrowns) throw new FailException();
            d.collected = true;
            var rewards = RollChest(Defs.IntOf(defs.DailyCrowns, "chestDefId"), a.data.tier);
            return Grant(a, rewards);
        }

        // ---------------------------------------------------------------- matches
        /// <summary>Kept for the match server: a finished match's result for checkMatchResults to hand out.</summary>
        public void ReportMatchResult(uint playerId, MatchResult result)
        {
            lock (gate) { var a = FindById(playerId); if (a != null) a.pendingResults.Enqueue(result); }
        }

        /// <summary>Applies the oldest reported result: trophies, wins, a chest from the sequence while a slot is free, crowns and quest progress.</summary>
        public MatchResultsResponse CheckMatchResults(Account a)
        {
            if (a.pendingResults.Count == 0) return new MatchResultsResponse { success = true, notReady = true };
            var result = a.pendingResults.Dequeue();
            var d = a.data;
            int now = Now;
            var response = new MatchResultsResponse { success = true };
            ReplaceExpiredQuests(a, now);
            StartDailyCrownsWindow(a, now);
            if (result.draw) d.draws++;
            else if (result.won)
            {
                d.wins++;
                d.trophies += TROPHIES_PER_WIN;
                if (d.tier == 0) d.trainingBattlesWon++;
                AdvanceQuests(a, now);
                if (d.chests.Length < MAX_CHEST_SLOTS)
                {
                    // The first won training battle brings the tutorial chest with its fixed
                    // rewards; the others the next chest of the sequence.
                    var tutorial = defs.TutorialChest;
                    var seq = defs.ChestSequence;
                    if (d.tier == 0 && d.trainingBattlesWon == 1 && tutorial != null) response.newChestId = AddChest(a, Defs.IntOf(tutorial, "chestDefId"), Rewards(tutorial["rewards"])).id;
                    else if (seq.Length > 0) response.newChestId = AddChest(a, seq[a.chestSequenceIndex++ % seq.Length]).id;
                }
            }
            else { d.losses++; d.trophies = Math.Max(0, d.trophies - TROPHIES_PER_LOSS); }
            d.highestTrophies = Math.Max(d.highestTrophies, d.trophies);
            if (!d.dailyCrownsData.collected) d.dailyCrownsData.currentCrowns = Math.Min(d.dailyCrownsData.requiredCrowns, d.dailyCrownsData.currentCrowns + result.crowns);
            Stat(a, (int)ePlayerStatType.Wins).value = d.wins;
            Stat(a, (int)ePlayerStatType.Crowns).value += result.crowns;
            Stat(a, (int)ePlayerStatType.Trophies).value = (int)d.trophies;
            if (result.won && d.tier >= 1) Stat(a, (int)ePlayerStatType.Arena1PlusWins).value++;
            // Past its arena's trophy limit the player moves up to the next arena; an arena not
            // reached before brings the new-tier offer.
            var arena = defs.Arena(d.tier);
            OfferData newTierOffer = null;
            if (arena != null && defs.Arena(d.tier + 1) != null && d.trophies >= Defs.IntOf(arena, "trophyUpperLimit"))
            {
                if (++d.tier > d.highestTier) newTierOffer = GiveNewTierOffer(a, now);
                d.highestTier = Math.Max(d.highestTier, d.tier);
            }
            response.newSoftCurrencyBalance = d.softCurrency;
            response.newTier = d.tier;
            response.newTrophyAmount = d.trophies;
            response.newHighestTrophies = d.highestTrophies;
            response.newWins = d.wins; response.newLosses = d.losses; response.newDraws = d.draws;
            response.trainingBattlesWon = d.trainingBattlesWon;
            response.chests = d.chests;
            response.offerData = d.offerData.Select(o => newTierOffer != null && o.offerId == newTierOffer.offerId ? newTierOffer : o).ToArray();
            response.packageData = d.packageData;
            response.dailyCrownsData = d.dailyCrownsData;
            response.stats = d.stats;
            response.quests = d.quests;
            return response;
        }

        /// <summary>
        /// Gives the account the shop's new-tier offer afresh (package tier 0, its purchase limit,
        /// visible for availableForMinutes from now, shown again representHours after now for as long).
        /// The account keeps it with newTierBundle off; the copy returned has it on, for the answer
        /// of the move up only, so the client shows the popup once.
        /// </summary>
        OfferData GiveNewTierOffer(Account a, int now)
        {
            var def = defs.NewTierOffer;
            if (def == null) return null;
            int id = Defs.IntOf(def, "id"), available = Defs.IntOf(def, "availableForMinutes") * 60;
            int represent = now + Defs.IntOf(def, "representHours") * 3600;
            Func<bool, OfferData> offer = newTierBundle => new OfferData
            {
                offerId = id, packageTier = 0, purchasesLeft = Defs.IntOf(def, "purchaseLimit"),
                shownAtUnixTimestamp = now, visibleUntilUnixTimestamp = now + available,
                representUnixTimestamp = represent, representUntilUnixTimestamp = represent + available, newTierBundle = newTierBundle,
            };
            a.data.offerData = a.data.offerData.Where(o => o.offerId != id).Append(offer(false)).ToArray();
            return offer(true);
        }

        /// <summary>
        /// The day's store items, until the next midnight (UTC): gold for gems, gems for gold, a card
        /// of the player's arena and a chest of the sequence at its tier, each in a small stock.
        /// </summary>
        DailyStoreData DrawDailyStore(int tier, int now)
        {
            var items = new List<DailyStoreItem>
            {
                DailyItem(new RewardInst { rewardType = (int)eRewardType.SoftCurrency, defId = 0, amount = 500 * (tier + 1) }, (int)eCurrencyType.HardCurrency, 25 * (tier + 1), 1),
                DailyItem(new RewardInst { rewardType = (int)eRewardType.HardCurrency, defId = 0, amount = 20 }, (int)eCurrencyType.SoftCurrency, 1000, 1),
            };
            var cards = defs.Cards.Where(c => defs.ArenaTier(c) == tier && defs.CardType(c) != (int)eCardType.Engine).ToList();
            if (cards.Count > 0)
            {
                var card = cards[random.Next(cards.Count)];
                bool hero = defs.CardType(card) == (int)eCardType.Hero;
                items.Add(DailyItem(new RewardInst { rewardType = (int)eRewardType.Card, defId = Defs.IntOf(card, "id"), amount = hero ? 1 : 10 }, (int)eCurrencyType.SoftCurrency, hero ? 1000 : 200, 3));
            }
            var chests = defs.ChestSequence.Distinct().ToArray();
            if (chests.Length > 0)
                items.Add(DailyItem(new RewardInst { rewardType = (int)eRewardType.Chest, defId = chests[random.Next(chests.Length)], amount = 1, tier = tier }, (int)eCurrencyType.HardCurrency, 50, 1));
            return new DailyStoreData { expiresAtUnixTimestamp = (now / ArenaStars.SECONDS_IN_A_DAY + 1) * ArenaStars.SECONDS_IN_A_DAY, items = items.ToArray() };
        }

        static DailyStoreItem DailyItem(RewardInst reward, int currencyType, int cost, int stock)
        {
            return new DailyStoreItem { reward = reward, currencyType = currencyType, cost = cost, stockLimited = true, stockRemaining = stock };
        }

        // ---------------------------------------------------------------- store, ads, leaderboard
        public void PurchaseGoldItem(Account a, int id)
        {
            var item = defs.GoldItem(id);
            if (item == null) throw new FailException();
            Spend(a, 0, Defs.IntOf(item, "starShardCost"));
            a.data.softCurrency += Defs.IntOf(item, "amount");
        }

        public RewardData PurchaseStoreChest(Account a, int id)
        {
            var item = defs.StoreChest(id);
            var chest = item != null ? defs.Chest(Defs.IntOf(item, "chestDefId")) : null;
            if (chest == null) throw new FailException();
            int cost = Defs.IntOf(chest, "cost");
            int currency = Defs.IntOf(chest, "currencyType", -1);
            Spend(a, currency == (int)eCurrencyType.SoftCurrency ? cost : 0, currency == (int)eCurrencyType.HardCurrency ? cost : 0);
            return Grant(a, RollChest(Defs.IntOf(chest, "id"), a.data.tier));
        }

        public AdData AdData(Account a)
        {
            StartAdDay(a);
            return new AdData { rewardIndex = a.adRewardIndex, rewardsLeft = a.adRewardsLeft, nextDatetimeUNIX = a.nextAdUnixTime, nextDayDatetimeUNIX = a.adDayEndUnixTime };
        }

        /// <summary>At the next day (midnight, UTC) the ladder starts again from its first step, with the day's ads.</summary>
        void StartAdDay(Account a)
        {
            int now = Now;
            if (now < a.adDayEndUnixTime) return;
            a.adRewardIndex = 0;
            a.adRewardsLeft = ADS_A_DAY;
            a.adDayEndUnixTime = (now / ArenaStars.SECONDS_IN_A_DAY + 1) * ArenaStars.SECONDS_IN_A_DAY;
        }

        /// <summary>
        /// A watched ad pays the ladder's next step (the last one past its end) grown by growthPerStep
        /// a step, as the store shows it; a few a day, one every few minutes.
        /// </summary>
        public RewardData WatchedAd(Account a)
        {
            StartAdDay(a);
            var rewards = defs.AdRewards;
            if (a.adRewardsLeft <= 0 || rewards.Length == 0 || Now < a.nextAdUnixTime) throw new FailException();
            int step = Math.Min(a.adRewardIndex, rewards.Length - 1);
            var r = rewards[step];
            a.adRewardIndex++;
            a.adRewardsLeft--;
            a.nextAdUnixTime = Now + 300;
            int currency = Defs.IntOf(r, "currency");
            int amount = (int)Math.Round(Defs.IntOf(r, "amount") * (1f + defs.AdGrowthPerStep * step));
            return Grant(a, new[] { new RewardInst { rewardType = currency == (int)eCurrencyType.HardCurrency ? (int)eRewardType.HardCurrency : (int)eRewardType.SoftCurrency, defId = 0, amount = amount } });
        }

        /// <summary>All players by trophies, best first; ties by the earlier account.</summary>
        public LeaderboardResponse Leaderboard(Account a)
        {
            var ranked = byId.Values.OrderByDescending(x => x.data.trophies).ThenBy(x => x.data.id).ToList();
            var entries = ranked.Select((x, i) => new LBEntry { name = x.data.name, rank = i + 1, score = (int)x.data.trophies, profileId = x.data.profileIconId, rowId = (int)x.data.id }).ToArray();
            return new LeaderboardResponse { success = true, lbEntries = entries.Take(100).ToArray(), ourEntry = entries.First(e => e.rowId == (int)a.data.id) };
        }
    }

    /// <summary>The request can't be done: answered with success false.</summary>
    public class FailException : Exception { }
}
