/*
 * Tracks one chest the player owns and derives its timing and gem prices from its ChestDef and the
 * server clock. openedAfterUnixTime drives the state: -1 means Locked, a time not yet passed means
 * Unlocking, and a passed time means Unlocked. Gem costs multiply ChestDataFile's per-second rate
 * by the remaining or the total open seconds. The countdown helpers give values only while the
 * chest is Unlocking.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class ChestInst
	{
		public long id; //a unique id for this instance of the chest
		public int chestDefId;
		public int tier;
		public int createdAtUnixTime;
		public int openedAfterUnixTime;
		[System.NonSerialized]
		public int slotIndex = -1; //Set by ChestInventory.AddChest

		public ChestInst() 
		{
			this.slotIndex = -1;
		}

		[NonSerialized]
		private ChestDef _def;

		public ChestDef Def
		{
			get
			{
				// The definition is looked up on first use and cached. Because _def is not
				// serialized, it is resolved again after loading.
				if (_def == null)
				{
					_def = TinyDefinition.LookupDefinition<ChestDef>(chestDefId);
				}

				return _def;
			}
		}

		public ChestState CurrentState
		{
			get
			{
				if (openedAfterUnixTime == -1) //no open time has been set yet -> Locked State
				{
					return ChestState.Locked;
				}

				// A current time exactly equal to openedAfterUnixTime still counts as Unlocking.
				return (TinyApiServer.CurrentUnixTime > openedAfterUnixTime) ? ChestState.Unlocked : ChestState.Unlocking;
			}
		}

		public bool IsLocked
		{
			get
			{
				return CurrentState == ChestState.Locked;
			}
		}

		public TimeSpan CurrentUnlockTimespan
		{
			get
			{
				TimeSpan remainingUnlockTime = TinyApiServer.GetTimeSpanUntil(openedAfterUnixTime);

				if (IsLocked)
				{
					//If we are in the locked state, just display the unlock time since unlocking time is controlled by special chest conditions
					remainingUnlockTime = TimeSpan.FromSeconds(Def.openTime);
				}

				return remainingUnlockTime;
			}
		}

		public int SpeedUpUnlockingGemCost
		{
			get
			{
				TimeSpan timeRemaining = CurrentUnlockTimespan;
				// The cost is rounded up and is at least 1. For example, a rate of 0.01 with 250
				// seconds left gives 2.5, which is charged as 3, and zero time left still costs 1.
				return Mathf.Max(1, Mathf.CeilToInt(DefManager.chestDataFile.GetChestGemCostPerSecond() * (float)timeRemaining.TotalSeconds));
			}
		}

		public int OpenImmediatelyGemCost
		{
			get
			{
				// This prices the chest's full openTime, whatever the current state. For example,
				// a rate of 0.01 with openTime 3600 costs 36.
				return Mathf.Max(1, Mathf.CeilToInt(DefManager.chestDataFile.GetChestGemCostPerSecond() * (float)UnlockTimeSeconds));
			}
		}

		public int UnlockTimeSeconds
		{
			get
			{
				return Def.openTime;
			}
		}

		public int GetCreationUnixTime()
		{
			return createdAtUnixTime;
		}

		public string GetCountdownTimeLeft()
		{
			return CurrentState == ChestState.Unlocking ? TinyApiServer.GetTimeSpanUntil(openedAfterUnixTime).ToHMSTimeLeftString() : string.Empty;
		}

		public float GetCountdownPercentLeft()
		{
			if (CurrentState == ChestState.Unlocking)
			{
				float secondsLeft = (float)TinyApiServer.GetTimeSpanUntil(openedAfterUnixTime).TotalSeconds;
				float totalSeconds = (float)UnlockTimeSeconds;

				// This is the fraction of the unlock still remaining; for example, 900 of 3600
				// seconds gives 0.25.
				return secondsLeft / totalSeconds;
			}

			return 0.0f;
		}
	}

	[Serializable]
	public class ChestRarityTimeDef
	{
		public eRarityType rarity;
		public int timeSeconds;
	}
}
