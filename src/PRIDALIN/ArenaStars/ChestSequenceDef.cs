/*
 * Defines the order in which regular chests come and the special chests granted on player-stat
 * conditions. Both are imported from data grids and point at a ChestDef by chestDefId.
 * ChestDataFile checks that each referenced chest exists and is enabled.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
    [Serializable]
    [ImporterDataGrid("Chest Sequence", 4, "ID", "", "")]
    public class ChestSequenceDef
    {
        public int id;
        [ImporterDataGridColumn("Chest Def ID")]
        public int chestDefId;

        public override string ToString()
        {
            return "Id: {0} (ChestDef: {1})".Formatted(id, chestDefId);
        }
    }

    [Serializable]
    public class SpecialChestConditionDef
    {
        [ImporterDataGridColumn("Type")]
        public ePlayerStatType stat;
        [ImporterDataGridColumn("Value")]
        public int value;

        public override string ToString()
        {
            return string.Format("{0} - {1})", stat, value);
        }
    }

    [Serializable]
    [ImporterDataGrid("Chest Sequence Special", 4, "ID", "", "")]
    public class SpecialChestSequenceDef : TinyDefinition
    {
        [ImporterDataGridColumn("Chest Def ID")]
        public int chestDefId;

        /// <summary>
        /// The grid supplies up to two conditions per special chest. ChestDataFile requires at
        /// least one of them to use a stat other than None.
        /// </summary>
        [ImporterDataGridColumnArray("Condition", 2)]
        public SpecialChestConditionDef[] conditions;

        public override string ToString()
        {
            return "Id: {0} (ChestDef: {1})".Formatted(id, chestDefId);
        }
    }
}
