/*
 * A card the player owns, with its definition id, level and progress. Its definition is looked up
 * once and cached. The level-and-rarity progression table answers whether the card is at its top
 * level. Its display name comes from the definition of whichever hero, troop or engine the card
 * stands for.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
    /////////////////////////////////////////////////////////////
    [System.Serializable]
    public class CardInst
    {
        /// <summary>
        /// Id used to look up the CardDef; the cached def is not refreshed if this changes after
        /// the first CardDef read.
        /// </summary>
        public int cardDefId;
        public int level;
        /// <summary>
        /// Compared against the progression entry's amount in MaxLevel.
        /// </summary>
        public int progress;

        /// <summary>
        /// Filled on the first read of CardDef; private, so it is not serialized with the public
        /// fields.
        /// </summary>
        private CardDef _cardDef;

        public CardInst()
        {
        }

        public CardInst(int defId)
        {
            cardDefId = defId;
            level = 1;
            progress = 0;
        }

        public CardDef CardDef
        {
            get
            {
                if (_cardDef == null)
                {
                    _cardDef = TinyDefinition.LookupDefinition<CardDef>(cardDefId);
                }
                return _cardDef;
            }
        }

        /// <summary>
        /// Returns the top-level flag from the progression lookup for the current level and rarity.
        /// When not at the top, the out value is progress minus that entry's amount, e.g. progress
        /// 12 and amount 10 give 2. At the top it is 0.
        /// </summary>
        public bool MaxLevel(out int finalCountIfUpgraded)
        {
            bool foundTopLevel = false;
            var curLevelUnitCollectionDef = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(level, CardDef.rarity, out foundTopLevel);
            finalCountIfUpgraded = foundTopLevel ? 0 : this.progress - curLevelUnitCollectionDef.amount;

            return foundTopLevel;
        }

        /// <summary>
        /// Same lookup as MaxLevel but for level + 1, so it reports whether one more upgrade would
        /// reach the top entry.
        /// </summary>
        public bool NextLevelIsMax()
        {
            bool foundTopLevel = false;
            DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(this.level + 1, CardDef.rarity, out foundTopLevel);

            return foundTopLevel;
        }

        /// <summary>
        /// Copies only level and progress into the existing instance; its cardDefId and cached def
        /// stay as they are.
        /// </summary>
        public static void OverwriteInst(CardInst oldInst, CardInst newInst)
        {
            oldInst.level = newInst.level;
            oldInst.progress = newInst.progress;
        }

        /// <summary>
        /// Each card type resolves its name from a different def table, keyed by CardDef.typeDefId.
        /// </summary>
        public string Name
        {
            get
            {
                switch (CardDef.cardType)
                {
                    case eCardType.Hero:
                        {
                            PrincessDef def = TinyDefinition.LookupDefinition<PrincessDef>(CardDef.typeDefId);
                            return def.Name;
                        }
                    case eCardType.Troop:
                        {
                            TeamFighterDef def = TinyDefinition.LookupDefinition<TeamFighterDef>(CardDef.typeDefId);
                            return def.Name;
                        }
                    case eCardType.Engine:
                        {
                            EngineDef def = TinyDefinition.LookupDefinition<EngineDef>(CardDef.typeDefId);
                            return def.Name;
                        }
                }
                // Reached for any card type not handled above, e.g. id 42 yields
                // "UNKNOWN_CARD_42".
                return "UNKNOWN_CARD_" + cardDefId;
            }
        }
    }
}
