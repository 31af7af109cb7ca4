/*
 * Describes one kind of chest as imported from a data grid: its price and currency, rarity, open
 * time in seconds, and the gold, gem and card reward rules. The grid attributes map columns to
 * fields, with ChestCurrencyReward and ChestCardReward grouped as column classes and cardRewards
 * declared as a column array with a count of 5 under Rarity. ChestDataFile validates these
 * definitions, and ChestInst looks them up by id.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
    [Serializable]
    [ImporterDataGrid("Chests", 4, "ID", "Name", "Notes")]
    public class ChestDef : TinyDefinition
    {
	    public const int ID_MAGIC = 5;
	    public const int ID_HERO = 6;
	    public const int ID_GODDESS = 7;
	    public const int ID_TUTORIAL_CHEST = 8;

        public Color color = Color.white; //ui outline
        [ImporterDataGridColumn("Currency Type")]
        public eCurrencyType currencyType;
        [ImporterDataGridColumn("Buy Cost")]
        public int cost;

        public string icon;
        public string spineFile;

        [ImporterDataGridColumn("Rarity")]
        public eRarityType rarity;

        [ImporterDataGridColumn("Open Time")]
        public int openTime;

		[ImporterDataGridColumn("Arena Tiered")]
	    public bool arenaTiered;

        [ImporterDataGridColumnClass("Gold")]
        public ChestCurrencyReward goldRewards;
        [ImporterDataGridColumnClass("Gems")]
        public ChestCurrencyReward starShardRewards;
        [ImporterDataGridColumnArray("Rarity", 5)]
        public ChestCardReward[] cardRewards;
        public RewardInst[] overrideRewards = new RewardInst[0];

        /// <summary>
        /// The name comes from the localization key chest_name_ followed by the id; for example, id
        /// 6 reads chest_name_6.
        /// </summary>
        public string GetLocalizedName()
        {
            return TinyLoc.GetText("chest_name_" + id);
        }

        /// <summary>
        /// Each call overwrites niceName with the current localized name before formatting.
        /// </summary>
        public override string ToString()
        {
            niceName = GetLocalizedName();
            return TinyUtils.ToStringIdName(id, niceName);
        }
    }

    [Serializable]
    public class ChestCurrencyReward
    {
        [ImporterDataGridColumn("Chance")]
        public float chance;
        [ImporterDataGridColumn("Base")]
        public float baseAmount;
        [ImporterDataGridColumn("Grow")]
        public float growthAmount;
        [ImporterDataGridColumn("Variance")]
        public float variance;
        [ImporterDataGridColumn("Max")]
        public float maxAmount;
    }

    [Serializable]
    public class ChestCardReward
    {
        [ImporterDataGridColumn("Cards Chance")]
        public float chance;
        [ImporterDataGridColumn("Hero Chance")]
        public float heroChance;
        [ImporterDataGridColumn("Unique Min")]
        public int uniqueMin;
        [ImporterDataGridColumn("Unique Max")]
        public int uniqueMax;
        [ImporterDataGridColumn("Cards Base")]
        public int baseAmount;
        [ImporterDataGridColumn("Cards Grow")]
        public float growthAmount;
        [ImporterDataGridColumn("Cards Variance")]
        public float variance;
        [ImporterDataGridColumn("Cards Max")]
        public int maxAmount;
    }
}
