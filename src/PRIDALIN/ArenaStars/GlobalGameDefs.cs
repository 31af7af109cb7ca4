/*
 * Holds game-wide settings and checks them after loading. Validate collects messages in a single
 * list from duplicate-id checks on both def arrays, a name-length range check, a lookup of each
 * starting card id and of the daily crowns chest id, and the starting chest's reward check, then
 * wraps them in one result.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Game-wide settings and the small def lists that have no file of their own (player levels,
	/// profile icons), loaded from GlobalGameDefs.json.
	/// </summary>
	[Serializable]
	public class GlobalGameDefs : TinyJSONDefinitionFile<GlobalGameDefs>
	{
		public string supportEmail;
		public int minNameLength = 3;
		public int maxNameLength = 16;
		public int maxTeams = 3;
		public int[] startingEquippedCardDefIds = new int[0];
		public TutorialChestRewards startingInventoryChest = new TutorialChestRewards();
		public DailyCrownsDef dailyCrownsDef = new DailyCrownsDef();
		public DebugFlags debugFlags = new DebugFlags();

		[Filter]
		public PlayerLevelDef[] playerLevelDefs = new PlayerLevelDef[0];
		[Filter]
		public PlayerProfileIconDef[] profileIconDefs = new PlayerProfileIconDef[0];

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			CheckForDuplicateDefIds(playerLevelDefs, messages);
			CheckForDuplicateDefIds(profileIconDefs, messages);

			// Equal lengths pass; only a minimum above the maximum is an error, such as 17 against
			// 16.
			if (minNameLength > maxNameLength)
			{
				messages.Add(new TinyDataErrorMessage("GlobalGameDefs minNameLength " + minNameLength + " is above maxNameLength " + maxNameLength));
			}
			// An empty array adds nothing; each missing card id gets its own message naming its
			// index.
			for (int i = 0; i < startingEquippedCardDefIds.Length; i++)
			{
				if (TinyDefinition.LookupDefinition<CardDef>(startingEquippedCardDefIds[i]) == null)
				{
					messages.Add(new TinyDataErrorMessage("GlobalGameDefs startingEquippedCardDefIds[" + i + "] names CardDef " + startingEquippedCardDefIds[i] + ", which doesnt exist"));
				}
			}
			if (TinyDefinition.LookupDefinition<ChestDef>(dailyCrownsDef.chestDefId) == null)
			{
				messages.Add(new TinyDataErrorMessage("GlobalGameDefs dailyCrownsDef names ChestDef " + dailyCrownsDef.chestDefId + ", which doesnt exist"));
			}
			RewardInst.ValidateRewardInsts("GlobalGameDefs startingInventoryChest", startingInventoryChest.rewards, messages);

			// Problems are gathered rather than thrown, so one run reports all of them together.
			return new TinyDataValidationResults(messages);
		}
	}
}
