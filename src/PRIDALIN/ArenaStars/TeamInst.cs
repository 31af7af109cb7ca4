/*
 * Holds one team's card choices in two forms: the serialized equippedCardsDefIds array and a
 * non-serialized working list. The read and edit methods first resync the list from the array when
 * their lengths differ, then change the list and copy it back to the array, keeping both in step.
 * SetSerializedData prepares the array before saving, and OverwriteInst refreshes an existing team
 * from a new one.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Team defs are combinations of cards. They can be set as favorite teams, or can be constructed into
	/// the General Squad instance.
	/// </summary>
	[Serializable]
	public class TeamInst 
	{
		public int teamIndex;
		public int princessCardDefId;
		public int engineCardDefId;
		public int[] equippedCardsDefIds = new int[0];

		[NonSerialized]
		private List<int> _equippedCardsDefIds = new List<int>();

		public TeamInst()
		{
			_equippedCardsDefIds = new List<int>(equippedCardsDefIds);
		}

		/// <summary>
		/// The sync compares counts only. An array with the same length but different ids leaves
		/// the list unchanged.
		/// </summary>
		void LazyInstantiateSerializedCardDefIds()
		{
			if (equippedCardsDefIds != null && equippedCardsDefIds.Length != _equippedCardsDefIds.Count)
			{
				_equippedCardsDefIds = new List<int>(equippedCardsDefIds);
			}
		}

		public List<int> EquippedCardsDefIds()
		{
			LazyInstantiateSerializedCardDefIds();
			return _equippedCardsDefIds;
		}

		/// <summary>
		/// The caller's list is kept by reference, so any later change the caller makes to it also
		/// changes this team's working list until the next resync.
		/// </summary>
		public void UpdateTeams(List<int> teamDefs)
		{
			equippedCardsDefIds = teamDefs.ToArray();
			_equippedCardsDefIds = teamDefs;
		}

		public bool HasTeamFighterSelected(int teamFighterDefId)
		{
			LazyInstantiateSerializedCardDefIds();
			return _equippedCardsDefIds.Contains(teamFighterDefId);
		}

		/// <summary>
		/// Select the Team Fighter with the passed def Id
		/// </summary>
		public void SelectTeamFighter(int teamFighterDefId)
		{
			LazyInstantiateSerializedCardDefIds();
			// Adding an id that is already present does nothing, so the ids stay unique.
			if (!HasTeamFighterSelected(teamFighterDefId))
			{
				_equippedCardsDefIds.Add(teamFighterDefId);
				equippedCardsDefIds = _equippedCardsDefIds.ToArray();
			}
		}

		/// <summary>
		/// Deselect the Team Fighter with the passed def Id
		/// </summary>
		public void DeselectTeamFighter(int teamFighterDefId)
		{
			LazyInstantiateSerializedCardDefIds();
			_equippedCardsDefIds.Remove(teamFighterDefId);
			equippedCardsDefIds = _equippedCardsDefIds.ToArray();
		}

		/// <summary>
		/// A null or empty working list falls back to the global starting cards, and the array then
		/// refers to that same global array.
		/// </summary>
		public void SetSerializedData()
		{
			if (_equippedCardsDefIds != null && _equippedCardsDefIds.Count > 0)
			{
				equippedCardsDefIds = _equippedCardsDefIds.ToArray();
			}
			else
			{
				equippedCardsDefIds = DefManager.globalGameDefs.startingEquippedCardDefIds;
			}
		}

        public static void OverwriteInst(TeamInst oldInst, TeamInst newInst)
        {
            oldInst.teamIndex = newInst.teamIndex;
            oldInst.princessCardDefId = newInst.princessCardDefId;
            oldInst.engineCardDefId = newInst.engineCardDefId;
            oldInst.equippedCardsDefIds = newInst.equippedCardsDefIds;
            // Clearing the list makes the length check rebuild it from the new array. An empty new
            // array leaves the list empty, which already matches.
            oldInst._equippedCardsDefIds = new List<int>();
            oldInst.LazyInstantiateSerializedCardDefIds();
        }
	}
}
