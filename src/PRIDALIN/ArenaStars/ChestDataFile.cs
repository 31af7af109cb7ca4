/*
 * Holds the loaded chest configuration and checks it. Validate runs three passes, over the chest
 * definitions, the regular chest sequence and the special chests, and wraps all their error
 * messages in one result. The sequence passes resolve each chestDefId through
 * TinyDefinition.LookupDefinition, so they rely on the ChestDefs being registered for lookup. The
 * file also supplies the per-second gem rate for speeding up chests, and maps a chest state to one
 * of four background sprite names.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class ChestDataFile : TinyJSONDefinitionFile<ChestDataFile>
	{
		[FilterAttribute]
		public ChestDef[] chestDefs = new ChestDef[0];

		public TutorialChestRewards[] tutorialChestDefs = new TutorialChestRewards[0];

		public ChestSequenceDef[] chestSequence = new ChestSequenceDef[0];
		public SpecialChestSequenceDef[] specialChests = new SpecialChestSequenceDef[0];

		public float hardCurrencySpeedUpCost;

		public string lockedBackground;
		public string unlockingBackground;
		public string unlockedBackground;
		public string noneBackground;

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();

			// Each pass only appends to the shared list, so problems from all three sections are
			// reported together instead of stopping at the first.
			ValidateChestDefs(messages);
			ValidateChestSequenceDefs(messages);
			ValidateSpecialChests(messages);

			return new TinyDataValidationResults(messages);
		}

		void ValidateSpecialChests(List<TinyDataMessage> messages)
		{
			CheckForDuplicateDefIds(specialChests, messages);

			for (int i = 0; i < specialChests.Length; i++)
			{
				SpecialChestSequenceDef specialChest = specialChests[i];
				string prefix = "SpecialChestSequenceDef id " + specialChest.id + " at index " + i;
				// A missing or disabled chest is reported, but the condition check below still
				// runs for the same entry, so one entry can produce two errors.
				ChestDef chestDef = TinyDefinition.LookupDefinition<ChestDef>(specialChest.chestDefId);

				if (chestDef == null)
				{
					messages.Add(new TinyDataErrorMessage(prefix + " has an invalid chestDefId of " + specialChest.chestDefId + ", ChestDef doesnt exist"));
				}
				else if (!chestDef.enabled)
				{
					messages.Add(new TinyDataErrorMessage(prefix + " has an invalid chestDefId of " + specialChest.chestDefId + ", ChestDef is not enabled"));
				}

				// An entry passes only if at least one condition names a stat other than None. For
				// example, two conditions that are both None give an error, and so does an empty
				// conditions array.
				bool hasAStat = false;
				for (int j = 0; j < specialChest.conditions.Length; j++)
				{
					if (specialChest.conditions[j].stat != ePlayerStatType.None)
					{
						hasAStat = true;
						break;
					}
				}

				if (!hasAStat)
				{
					messages.Add(new TinyDataErrorMessage(prefix + " has an invalid condition list, at least one of the types needs to be set"));
				}
			}
		}

		void ValidateChestDefs(List<TinyDataMessage> messages)
		{
			CheckForDuplicateDefIds(chestDefs, messages);

			for (int i = 0; i < chestDefs.Length; i++)
			{
				ChestDef chestDef = chestDefs[i];

				// openTime is checked even for disabled chests, while the cost check below applies
				// only to enabled ones.
				if (chestDef.openTime < 0)
				{
					messages.Add(new TinyDataErrorMessage("ChestDef id " + chestDef.id + " at index " + i + " has an invalid openTime of " + chestDef.openTime + ", requires openTime >= 0"));
				}

				if (!chestDef.enabled)
				{
					continue;
				}

				// A chest whose currencyType is None may have any cost. A chest priced in any
				// other currency with a cost of 0 is flagged.
				if (chestDef.currencyType != eCurrencyType.None && chestDef.cost <= 0)
				{
					messages.Add(new TinyDataErrorMessage("ChestDef id " + chestDef.id + " at index " + i + " has an invalid cost of " + chestDef.cost + " for currencyType " + chestDef.currencyType + ", must be greater than 0"));
				}
			}
		}


		void ValidateChestSequenceDefs(List<TinyDataMessage> messages)
		{
			// Each sequence slot must point at an existing, enabled ChestDef. No duplicate-id
			// check runs here, because ChestSequenceDef is not a TinyDefinition.
			for (int i = 0; i < chestSequence.Length; i++)
			{
				ChestSequenceDef sequenceDef = chestSequence[i];

				ChestDef chestDef = TinyDefinition.LookupDefinition<ChestDef>(sequenceDef.chestDefId);

				if (chestDef == null)
				{
					messages.Add(new TinyDataErrorMessage("ChestSequenceDef id " + sequenceDef.id + " at index " + i + " has an invalid chestDefId value of " + sequenceDef.chestDefId + ", ChestDef not found!"));
				}
				else if (!chestDef.enabled)
				{
					messages.Add(new TinyDataErrorMessage("ChestSequenceDef id " + sequenceDef.id + " at index " + i + " has an invalid chestDefId value of " + sequenceDef.chestDefId + ", ChestDef is not enabled!"));
				}
			}
		}

		/// <summary>
		/// ChestInst multiplies this rate by a number of seconds to price speeding up or opening a
		/// chest.
		/// </summary>
		public float GetChestGemCostPerSecond()
		{
			return hardCurrencySpeedUpCost;
		}

		/// <summary>
		/// Any state other than the three named ones falls back to noneBackground.
		/// </summary>
		public string ChestBackgroundSprite(ChestState state)
		{
			switch (state)
			{
				case ChestState.Unlocked:
					return unlockedBackground;
				case ChestState.Unlocking:
					return unlockingBackground;
				case ChestState.Locked:
					return lockedBackground;
				default:
					return noneBackground;
			}
		}
	}
}
