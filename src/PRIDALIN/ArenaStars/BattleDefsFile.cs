using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The battle's rules, loaded from BattleDefsFile.json: match and overtime length in seconds,
	/// the two timer warnings (seconds left), hero lives, the player's starting settings, the rounds
	/// by start time, and the experience each battle level needs.
	/// </summary>
	[Serializable]
	public class BattleDefsFile : TinyJSONDefinitionFile<BattleDefsFile>
	{
		public float matchLength = 180f;
		public float overtimeLength = 60f;
		public float firstWarning = 30f;
		public float finalWarning = 10f;
		public int heroLives = 3;
		public PlayerDefinition playerDef = new PlayerDefinition();
		public List<MatchRoundData> roundData = new List<MatchRoundData>();
		public int[] experienceTiers = new int[0];

		public int[] ExperienceTiers()
		{
			return experienceTiers;
		}

		public override TinyDataValidationResults Validate()
		{
			List<TinyDataMessage> messages = new List<TinyDataMessage>();
			if (matchLength <= 0)
			{
				messages.Add(new TinyDataErrorMessage("BattleDefsFile has an invalid matchLength of " + matchLength + ", requires > 0"));
			}
			if (finalWarning > firstWarning)
			{
				messages.Add(new TinyDataErrorMessage("BattleDefsFile finalWarning " + finalWarning + " comes before firstWarning " + firstWarning));
			}
			for (int i = 1; i < roundData.Count; i++)
			{
				if (roundData[i].roundTime <= roundData[i - 1].roundTime)
				{
					messages.Add(new TinyDataErrorMessage("BattleDefsFile roundData[" + i + "] starts at " + roundData[i].roundTime + ", not after the round before it"));
				}
			}
			return new TinyDataValidationResults(messages);
		}
	}
}
