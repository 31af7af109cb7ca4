using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A collectable card. It stands for a unit definition of its type (typeDefId is a PrincessDef
	/// id for a hero, a TeamFighterDef id for a troop, an EngineDef id for an engine) and carries
	/// what the collection shows: rarity, mana cost, icon and where it is found.
	/// </summary>
	[Serializable]
	[ImporterDataGrid("Cards", 4, "ID", "Name", "Notes")]
	public class CardDef : TinyDefinition
	{
		[ImporterDataGridColumn("Card Type")]
		public eCardType cardType;
		[ImporterDataGridColumn("Type Def ID")]
		public int typeDefId;
		[ImporterDataGridColumn("Rarity")]
		public eRarityType rarity;
		[ImporterDataGridColumn("Mana Cost")]
		public int manaCost;
		[ImporterDataGridColumn("Arena Tier")]
		public int arenaTier;
		/// <summary>
		/// The id of the arena whose unlocking unlocks the card; 0 for a card owned from the start.
		/// </summary>
		[ImporterDataGridColumn("Arena Unlock Id")]
		public int arenaUnlockId;
		public string iconName;

		public string IconName
		{
			get { return iconName; }
		}

		/// <summary>
		/// The atlas the card's icon is in: the game's UI atlas.
		/// </summary>
		public UIAtlas Atlas
		{
			get { return ArenaStars.GameDefinition.uiAtlas; }
		}

		/// <summary>
		/// The definition the card stands for, by its type; null for a type without one.
		/// </summary>
		public UnitDef TypeDef
		{
			get
			{
				switch (cardType)
				{
					case eCardType.Hero:
						return LookupDefinition<PrincessDef>(typeDefId);
					case eCardType.Troop:
						return LookupDefinition<TeamFighterDef>(typeDefId);
					case eCardType.Engine:
						return LookupDefinition<EngineDef>(typeDefId);
				}
				return null;
			}
		}

		public string Name
		{
			get
			{
				UnitDef def = TypeDef;
				return def != null ? def.Name : "UNKNOWN_CARD_" + id;
			}
		}

		/// <summary>
		/// Where a card the player lacks can be found: the arena of its tier.
		/// </summary>
		public string GetFoundInString()
		{
			bool clamped;
			ArenaDefinition arena = DefManager.arenaDefs.GetArenaForTierNumber(arenaTier, out clamped);
			string arenaName = arena != null ? arena.Name : arenaTier.ToString();
			return TinyLoc.GetText("ui_card_found_in").Replace("{ARENA}", arenaName);
		}

		public override List<string> ErrorCheck()
		{
			var errors = base.ErrorCheck();
			if (TypeDef == null)
			{
				errors.Add("CardDef id " + id + " of type " + cardType + " has an invalid typeDefId of " + typeDefId);
			}
			return errors;
		}
	}
}
