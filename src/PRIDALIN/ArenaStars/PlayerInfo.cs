/*
 * Holds one arena player's match state: team, princess and engine card ids, equipped card ids,
 * mana capped by a PlayerDefinition, experience, and a hand of three fighter ids drawn from a
 * shuffled pool. The team constructor builds that hand from a TeamInst. PUNSerialize and the byte
 * constructor carry the ids, the name and both fighter lists in a fixed field order. Mana,
 * experience and the definition are not carried. Mana changes raise onManaChange with the clamped
 * value, and LookupSubReference and StaticLookupSubReferenceType map a one-byte key to a value and
 * to its script variable type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class PlayerInfo
	{
		public int playerId;
		public string playerName;
		public int teamId;
		public int princessCardDefId;
		public int engineCardDefId;
		public int[] equippedCardsDefIds = new int[0];
		public int experience;
		public int level = 1;
		public int rage;
		public float princessRespawnTimer;
		public int aiID = -1;
		/// <summary>
		/// Raised with (current mana, max mana) after clamping, by SetMana, ModifyMana and
		/// SetManaRPC.
		/// </summary>
		public event Action<float, float> onManaChange;
		private float _mana;
		/// <summary>
		/// Set in SetPlayerDef or SetManaRPC; an instance built from bytes keeps 0 until then, so
		/// mana clamps to 0 meanwhile.
		/// </summary>
		private float _maxMana;
		private PlayerDefinition _playerDef;
		private bool _princessAlive = true;
		[NonSerialized]
		public bool isLocalPlayer;
		[NonSerialized]
		public readonly int bytes;
		[NonSerialized]
		private List<int> _currentTeamFighters;
		[NonSerialized]
		private List<int> _teamFightersPool;

		/// <summary>
		/// Use this for assembling team fighters; only the first three are taken.
		/// </summary>
		/// <param name="teamId"></param>
		/// <param name="playerDef"></param>
		/// <param name="team"></param>
		public PlayerInfo(int teamId, PlayerDefinition playerDef, TeamInst team)
		{
			this.teamId = teamId;
			princessCardDefId = team.princessCardDefId;
			engineCardDefId = team.engineCardDefId;
			equippedCardsDefIds = team.EquippedCardsDefIds().ToArray();

			// Copies the equipped ids into the pool, shuffles them, then moves the first three
			// into the hand; with fewer than three equipped ids, reading index 0 of the emptied
			// pool throws.
			_teamFightersPool = new List<int>(equippedCardsDefIds);
			_teamFightersPool.Shuffle();
			_currentTeamFighters = new List<int>();
			for (var i = 0; i < 3; i++)
			{
				_currentTeamFighters.Add(_teamFightersPool[0]);
				_teamFightersPool.RemoveAt(0);
			}
			// playerDef must be non-null; it sets the mana cap.
			SetPlayerDef(playerDef);
		}

		/// <summary>
		/// Builds the player from the bytes written by PUNSerialize.
		/// </summary>
		/// <param name="objectBytes"></param>
		public PlayerInfo(byte[] objectBytes)
		{
			// Reads fields in exactly the order PUNSerialize writes them; BitConverter uses the
			// machine's byte order on both ends.
			bytes = 0;
			teamId = BitConverter.ToInt32(objectBytes, bytes);
			bytes += 4;
			princessCardDefId = BitConverter.ToInt32(objectBytes, bytes);
			bytes += 4;
			engineCardDefId = BitConverter.ToInt32(objectBytes, bytes);
			bytes += 4;
			playerId = BitConverter.ToInt32(objectBytes, bytes);
			bytes += 4;
			// The name count is in chars, so it is checked against 2 bytes per char; the cursor
			// then skips the 4-byte count.
			var playerNameLength = ReadLength(objectBytes, bytes, 2);
			bytes += 4;
			if (playerNameLength > 0)
			{
				var nameBuilder = new StringBuilder(playerNameLength);
				for (var i = 0; i < playerNameLength; i++)
				{
					nameBuilder.Append(BitConverter.ToChar(objectBytes, bytes));
					bytes += 2;
				}
				// playerName is still null here, and concatenating onto null yields just the
				// decoded name; with a zero count the field stays null.
				playerName += nameBuilder.ToString();
			}
			var equippedCardsDefIdsLength = ReadLength(objectBytes, bytes, 4);
			bytes += 4;
			equippedCardsDefIds = new int[equippedCardsDefIdsLength];
			for (var i = 0; i < equippedCardsDefIdsLength; i++)
			{
				equippedCardsDefIds[i] = BitConverter.ToInt32(objectBytes, bytes);
				bytes += 4;
			}
			var currentTeamFightersLength = ReadLength(objectBytes, bytes, 4);
			bytes += 4;
			_currentTeamFighters = new List<int>();
			for (var i = 0; i < currentTeamFightersLength; i++)
			{
				_currentTeamFighters.Add(BitConverter.ToInt32(objectBytes, bytes));
				bytes += 4;
			}
			var teamFightersPoolLength = ReadLength(objectBytes, bytes, 4);
			bytes += 4;
			_teamFightersPool = new List<int>();
			for (var i = 0; i < teamFightersPoolLength; i++)
			{
				_teamFightersPool.Add(BitConverter.ToInt32(objectBytes, bytes));
				bytes += 4;
			}
		}

		/// <summary>
		/// Reads a 4-byte count at offset and rejects it if it is negative or if that many elements
		/// of elementSize bytes cannot fit after the count. Example: 30 bytes, offset 16, size 2
		/// gives (30-16-4)/2 = 5, so up to 5 chars pass.
		/// </summary>
		private static int ReadLength(byte[] objectBytes, int offset, int elementSize)
		{
			var length = BitConverter.ToInt32(objectBytes, offset);
			if (length < 0 || length > (objectBytes.Length - offset - 4) / elementSize)
			{
				throw new ArgumentException("Invalid element count in player data.", "objectBytes");
			}
			return length;
		}
		public void SetupMetric()
		{
			
		}
		public void SetAI(int aiID)
		{
			if (aiID >= 0)
			{
				
			}
		}
		public override string ToString()
		{
			return "TeamId: " + teamId + ", Name: " + playerName;
		}
		public void SetPlayerDef(PlayerDefinition playerDef)
		{
			_playerDef = playerDef;
			// Current mana is not clamped here; the next SetMana or ModifyMana clamps it to the
			// new cap.
			_maxMana = playerDef.maxMana;
		}

		#region Mana
		public float GetMaxMana()
		{
			return _maxMana;
		}
		public float GetMana()
		{
			return _mana;
		}
		/// <summary>
		/// Clamps only from above, so negative values pass through. The gross change is measured
		/// before clamping and the net change after it. Example: mana 8, cap 10, SetMana(12) gives
		/// gross 4 and net 2.
		/// </summary>
		public void SetMana(float val)
		{
			var cached = _mana;
			_mana = val;
			var diff = _mana - cached;
			
			if (_mana > _maxMana)
			{
				_mana = _maxMana;
			}
			var diff2 = _mana - cached;
			if (onManaChange != null)
			{
				onManaChange(_mana, _maxMana);
			}
			PunManaUpdated(diff, diff2);
		}
		public void SetManaRPC(float currentMana, float maxMana, float grossChange, float netChange)
		{
			// Both current and max are replaced, then current is clamped to the given max and
			// listeners are notified, without calling PunManaUpdated.
			_mana = currentMana;
			_maxMana = maxMana;
			if (_mana > maxMana)
			{
				_mana = maxMana;
			}
			if (onManaChange != null)
			{
				onManaChange(_mana, maxMana);
			}
		}
		/// <summary>
		/// Gross is the requested amount and net is what the cap allowed. Example: mana 9, cap 10,
		/// amount 3 leaves 10 with a net of 1. There is no lower bound, so spending more than is
		/// held goes negative.
		/// </summary>
		public void ModifyMana(float amount)
		{
			var cached = _mana;
			_mana += amount;
			
			if (_mana > _maxMana)
			{
				_mana = _maxMana;
			}
			
			var diff = _mana - cached;
			if (onManaChange != null)
			{
				onManaChange(_mana, _maxMana);
			}
			PunManaUpdated(amount, diff);
		}
		#endregion Mana

		#region Exp
		public float GetXP()
		{
			return experience;
		}
		public void SetXP(float val)
		{
		}
		/// <summary>
		/// Updates the experience of this player.
		/// </summary>
		/// <param name="currentXP"></param>
		/// <param name="change"></param>
		public void SetXPRPC(int currentXP, int change)
		{
			var cached = (float)experience;
			// Replaces experience with the total passed in instead of adding change.
			experience = currentXP;

			var levels = DefManager.battleDefsFile.ExperienceTiers();
			var currentLevel = level - 1;
		}
		#endregion Exp

		public void Tick(float dt)
		{
		}

		public void NewUnit(UnitBehavior unit)
		{
		}

		private void PunManaUpdated(float grossChange, float netChange)
		{
		}

		private void PunXPUpdated(int change)
		{
		}

		public bool PrincessIsAlive()
		{
			return _princessAlive;
		}

		/// <summary>
		/// Return a def id.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int GetTeamFighterAtIndex(int index)
		{
			// index must lie within the hand, which holds three ids when built from a team.
			return _currentTeamFighters[index];
		}

		/// <summary>
		/// Replace the team fighter at index with the next one from the pool.
		/// </summary>
		/// <param name="index"></param>
		public void UseTeamFighterAtIndex(int index)
		{
			// Put back into end of queue, then get out of queue at top
			var tapped = _currentTeamFighters[index];
			// Example: hand [A,B,C], pool [D,E], index 1 gives pool [E,B] and hand [A,D,C]. With
			// an empty pool, the same id goes straight back into its slot.
			_teamFightersPool.Add(tapped);
			var replacement = _teamFightersPool[0];
			_teamFightersPool.RemoveAt(0);
			// Replace tapped unit with new unit
			_currentTeamFighters[index] = replacement;
		}

		public void TrackTeamFighterSummon(int teamFighterDefId)
		{
		}

		/// <summary>
		/// Consumes only references[level] and ignores deeper bytes. With no byte left, or an
		/// unmatched key, found stays this instance. Team yields the boxed teamId.
		/// </summary>
		public void LookupSubReference(byte[] references, out object found, int level = 0)
		{
			found = this;
			if (level < references.Length)
			{
				ePlayerInfoVariableMap key = ( ePlayerInfoVariableMap)references[level++];
				switch (key)
				{
					case ePlayerInfoVariableMap.Mana:
						found = null;
						break;
					case ePlayerInfoVariableMap.Team:
						found = this.teamId;
						break;
					case ePlayerInfoVariableMap.Level:
						found = 0;
						break;
					case ePlayerInfoVariableMap.Experience:
						found = null;
						break;
					case ePlayerInfoVariableMap.LastPrincessPosition:
						found = null;
						break;
				}
			}
		}
		public void LookupSubReferenceType(byte[] references, out eBattleScriptVariableType type, int level = 0)
		{
			StaticLookupSubReferenceType(references, out type, level);
		}
		/// <summary>
		/// Mirrors the key switch in LookupSubReference, so keep both in step when keys change; it
		/// is static so a type can be resolved without an instance.
		/// </summary>
		public static void StaticLookupSubReferenceType(byte[] references, out eBattleScriptVariableType type, int level = 0)
		{
			type = eBattleScriptVariableType.PlayerInfo;
			if (level < references.Length)
			{
				ePlayerInfoVariableMap key = (ePlayerInfoVariableMap)references[level++];
				switch (key)
				{
					case ePlayerInfoVariableMap.Mana:
						type = eBattleScriptVariableType.Number;
						break;
					case ePlayerInfoVariableMap.Team:
						type = eBattleScriptVariableType.Id;
						break;
					case ePlayerInfoVariableMap.Level:
						type = eBattleScriptVariableType.Id;
						break;
					case ePlayerInfoVariableMap.Experience:
						type = eBattleScriptVariableType.Number;
						break;
					case ePlayerInfoVariableMap.LastPrincessPosition:
						type = eBattleScriptVariableType.Position;
						break;
				}
			}
		}

		#region PUN Serialization
		/// <summary>
		/// Writes teamId, princessCardDefId, engineCardDefId and playerId as 4-byte ints, then the
		/// name's char count and 2 bytes per char, then count-prefixed int lists for equipped ids,
		/// hand and pool. playerName and both lists must be non-null.
		/// </summary>
		public static byte[] PUNSerialize(object customObject)
		{
			var bytes = new List<byte>();
			var myself = (PlayerInfo)customObject;
			bytes.AddRange(BitConverter.GetBytes(myself.teamId));
			bytes.AddRange(BitConverter.GetBytes(myself.princessCardDefId));
			bytes.AddRange(BitConverter.GetBytes(myself.engineCardDefId));
			bytes.AddRange(BitConverter.GetBytes(myself.playerId));
			bytes.AddRange(BitConverter.GetBytes(myself.playerName.Length));
			for (var i = 0; i < myself.playerName.Length; i++)
			{
				bytes.AddRange(BitConverter.GetBytes(myself.playerName[i]));
			}
			bytes.AddRange(BitConverter.GetBytes(myself.equippedCardsDefIds.Length));
			for (var i = 0; i < myself.equippedCardsDefIds.Length; i++)
			{
				bytes.AddRange(BitConverter.GetBytes(myself.equippedCardsDefIds[i]));
			}
			bytes.AddRange(BitConverter.GetBytes(myself._currentTeamFighters.Count));
			for (var i = 0; i < myself._currentTeamFighters.Count; i++)
			{
				bytes.AddRange(BitConverter.GetBytes(myself._currentTeamFighters[i]));
			}
			bytes.AddRange(BitConverter.GetBytes(myself._teamFightersPool.Count));
			for (var i = 0; i < myself._teamFightersPool.Count; i++)
			{
				bytes.AddRange(BitConverter.GetBytes(myself._teamFightersPool[i]));
			}
			return bytes.ToArray();
		}
		/// <summary>
		/// Delegates to the byte constructor, which reads back the layout PUNSerialize writes.
		/// </summary>
		public static object PUNDeserialize(byte[] objectBytes)
		{
			return new PlayerInfo(objectBytes);
		}
		#endregion // End PUN Serialization
	}
}
