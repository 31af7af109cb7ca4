// Stand-in for the game's servers (not the real ones): the battle definitions the match server plays by, read into the game's own def classes.
using System.IO;
using System.Linq;
using PRIDALIN.ArenaStars;

namespace GameServer
{
    /// <summary>
    /// The definition files a match needs, read from the defs folder (server/defs) into the game's
    /// classes with the engine stand-in's JsonUtility. Kept here rather than in DefManager so the
    /// server registers nothing in the client's global definition tables.
    /// </summary>
    public class MatchDefs
    {
        public readonly BattleDefsFile battle;
        public readonly CardDataFile cards;
        public readonly TeamFighterDataFile fighters;
        public readonly PrincessDataFile princesses;
        public readonly EngineDataFile engines;
        public readonly AbilityDataFile abilities;
        public readonly ArenaDataFile arenas;
        public readonly ProjectileDataFile projectiles;

        public MatchDefs(string folder)
        {
            battle = Load<BattleDefsFile>(folder);
            cards = Load<CardDataFile>(folder);
            fighters = Load<TeamFighterDataFile>(folder);
            princesses = Load<PrincessDataFile>(folder);
            engines = Load<EngineDataFile>(folder);
            abilities = Load<AbilityDataFile>(folder);
            arenas = Load<ArenaDataFile>(folder);
            projectiles = Load<ProjectileDataFile>(folder);
        }

        static T Load<T>(string folder) where T : class, new()
        {
            string path = Path.Combine(folder, typeof(T).Name + ".json");
            return File.Exists(path) ? UnityEngine.JsonUtility.FromJson<T>(File.ReadAllText(path)) : new T();
        }

        public CardDef Card(int id) { return cards.cardDefs.FirstOrDefault(d => d.enabled && d.id == id); }
        public PrincessDef Princess(int id) { return princesses.princessDefs.FirstOrDefault(d => d.enabled && d.id == id); }
        public TeamFighterDef Fighter(int id) { return fighters.teamFighterDefs.FirstOrDefault(d => d.enabled && d.id == id); }
        public EngineDef Engine(int id) { return engines.engineDefs.FirstOrDefault(d => d.enabled && d.id == id); }
        public AbilityDef Ability(int id) { return abilities.abilityDefs.FirstOrDefault(d => d.enabled && d.id == id); }

        /// <summary>The unit a card stands for: a princess for a hero, a team fighter for a troop, an engine.</summary>
        public UnitDef UnitOf(CardDef card)
        {
            if (card == null) return null;
            switch (card.cardType)
            {
                case eCardType.Hero: return Princess(card.typeDefId);
                case eCardType.Troop: return Fighter(card.typeDefId);
                case eCardType.Engine: return Engine(card.typeDefId);
            }
            return null;
        }

        /// <summary>The arena of a tier: the enabled one with that tier number, else the highest below it, else the first.</summary>
        public ArenaDefinition ArenaForTier(int tier)
        {
            var enabled = arenas.arenas.Where(a => a.enabled).ToList();
            return enabled.Where(a => a.tierNumber <= tier).OrderByDescending(a => a.tierNumber).FirstOrDefault() ?? enabled.FirstOrDefault();
        }

        /// <summary>The first enabled projectile: what an engine fires.</summary>
        public int ProjectileDefId { get { var p = projectiles.projectileDefs.FirstOrDefault(d => d.enabled); return p != null ? p.id : 0; } }
    }
}
