// Stand-in for the game's servers (not the real ones): the definitions the server's rules read, from the same JSON files the client loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>The definition files of a folder (server/defs), by file name without ".json".</summary>
    public class Defs
    {
        public readonly string folder;
        readonly Dictionary<string, JsonNode> files = new Dictionary<string, JsonNode>();

        public Defs(string folder)
        {
            this.folder = folder;
            foreach (var path in Directory.GetFiles(folder, "*.json"))
                files[Path.GetFileNameWithoutExtension(path)] = JsonNode.Parse(System.IO.File.ReadAllText(path));
        }

        JsonNode File(string name) { return files.TryGetValue(name, out var n) ? n : new JsonObject(); }
        static IEnumerable<JsonNode> Enabled(JsonNode array)
        {
            if (array == null) return Enumerable.Empty<JsonNode>();
            return array.AsArray().Where(d => d != null && (d["enabled"] == null || (bool)d["enabled"]));
        }
        static int Int(JsonNode n, string key, int fallback = 0) { return n?[key] != null ? (int)n[key].GetValue<double>() : fallback; }
        static float Float(JsonNode n, string key) { return n?[key] != null ? (float)n[key].GetValue<double>() : 0f; }

        public JsonNode Chest(int id) { return Enabled(File("ChestDataFile")["chestDefs"]).FirstOrDefault(c => Int(c, "id") == id); }
        public int ChestOpenTime(int chestDefId) { return Int(Chest(chestDefId), "openTime"); }
        /// <summary>ChestDataFile.hardCurrencySpeedUpCost: gems a second of unlock time costs.</summary>
        public float GemCostPerSecond { get { return Float(File("ChestDataFile"), "hardCurrencySpeedUpCost"); } }
        /// <summary>Gems to skip the given seconds: at least 1, rounded up (ChestInst's own rule).</summary>
        public int GemCost(int seconds) { return Math.Max(1, (int)Math.Ceiling(GemCostPerSecond * seconds)); }
        public int[] ChestSequence { get { return File("ChestDataFile")["chestSequence"]?.AsArray().Select(s => Int(s, "chestDefId")).ToArray() ?? new int[0]; } }
        public JsonNode GlobalGameDefs { get { return File("GlobalGameDefs"); } }
        public JsonNode StartingInventoryChest { get { return File("GlobalGameDefs")["startingInventoryChest"]; } }
        public JsonNode TutorialChest { get { return File("ChestDataFile")["tutorialChestDefs"]?.AsArray().FirstOrDefault(); } }
        public int[] StartingEquippedCards { get { return File("GlobalGameDefs")["startingEquippedCardDefIds"]?.AsArray().Select(n => (int)n).ToArray() ?? new int[0]; } }
        public JsonNode DailyCrowns { get { return File("GlobalGameDefs")["dailyCrownsDef"]; } }

        public IEnumerable<JsonNode> Cards { get { return Enabled(File("CardDataFile")["cardDefs"]); } }
        public JsonNode Card(int id) { return Cards.FirstOrDefault(c => Int(c, "id") == id); }
        public int CardType(JsonNode card) { return Int(card, "cardType"); }
        public int Rarity(JsonNode def) { return Int(def, "rarity"); }
        public int ArenaTier(JsonNode card) { return Int(card, "arenaTier"); }

        /// <summary>The progression row for a card level of a rarity: cards needed and gold cost to go up; null past the top.</summary>
        public JsonNode Progression(int level, int rarity)
        {
            return File("UnitProgressionsFile")["progressions"]?.AsArray().FirstOrDefault(p => Int(p, "rarity") == rarity && Int(p, "level") == level);
        }
        public int MaxLevel(int rarity)
        {
            var rows = File("UnitProgressionsFile")["progressions"]?.AsArray().Where(p => Int(p, "rarity") == rarity).ToList();
            return rows == null || rows.Count == 0 ? 1 : rows.Max(p => Int(p, "level"));
        }

        /// <summary>The player level reached with the given experience (GlobalGameDefs.playerLevelDefs).</summary>
        public uint LevelForXp(ulong xp)
        {
            uint level = 1;
            foreach (var d in Enabled(File("GlobalGameDefs")["playerLevelDefs"]))
                if ((ulong)Int(d, "experienceRequired") <= xp && Int(d, "level") > level) level = (uint)Int(d, "level");
            return level;
        }
        public int[] ProfileIconIds { get { return Enabled(File("GlobalGameDefs")["profileIconDefs"]).Select(d => Int(d, "id")).ToArray(); } }

        public JsonNode Arena(int tier) { return Enabled(File("ArenaDataFile")["arenas"]).FirstOrDefault(a => Int(a, "tierNumber") == tier); }

        public JsonNode GoldItem(int id) { return Enabled(File("ShopDefsFile")["goldItems"]).FirstOrDefault(d => Int(d, "id") == id); }
        public JsonNode StoreChest(int id) { return Enabled(File("ShopDefsFile")["chests"]).FirstOrDefault(d => Int(d, "id") == id); }
        /// <summary>The shop's offer given on a move up to a new arena (niceName "new_tier").</summary>
        public JsonNode NewTierOffer { get { return Enabled(File("ShopDefsFile")["offers"]).FirstOrDefault(o => (string)o["niceName"] == "new_tier"); } }
        public JsonNode[] AdRewards { get { return File("ShopDefsFile")["rewardedAdsConfig"]?["adRewards"]?.AsArray().ToArray() ?? new JsonNode[0]; } }
        public float AdGrowthPerStep { get { return Float(File("ShopDefsFile")["rewardedAdsConfig"], "growthPerStep"); } }

        public static int IntOf(JsonNode n, string key, int fallback = 0) { return Int(n, key, fallback); }
        public static float FloatOf(JsonNode n, string key) { return Float(n, key); }
    }
}
