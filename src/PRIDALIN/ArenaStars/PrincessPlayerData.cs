using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One player of a match as the battle screen shows them: who they are, their cards and
	/// abilities, and their mana, level and lives as the match updates report them. Mana is eased
	/// from one update's value to the next one's, so the bar fills smoothly between packets.
	/// </summary>
	public class PrincessPlayerData
	{
		public uint playerId;
		public int team;
		public string name;
		public ulong trophies;
		public uint playerLevel;
		public int profileIconId;
		public CardInst heroCard;
		public CardInst engineCard;
		public List<CardInst> equippedCards = new List<CardInst>();
		public List<ArenaStarCardButtonData> cardButtons = new List<ArenaStarCardButtonData>();
		public List<PrincessAbilityButtonData> abilityButtons = new List<PrincessAbilityButtonData>();

		public float maxMana;
		/// <summary>
		/// Mana in the newer of the two frames being eased between.
		/// </summary>
		public float mana;
		/// <summary>
		/// Mana in the older frame; equal to mana when nothing is being eased.
		/// </summary>
		public float oldMana;
		public int level;
		public int xp;
		public int heroLives;
		public int nextCardDefId;
		/// <summary>
		/// True only after the update in which the next card changed.
		/// </summary>
		public bool nextCardChanged;
		/// <summary>
		/// True only after the update in which the player's battle level went up.
		/// </summary>
		public bool playLevelUp;

		private float _manaLerpTime;
		private float _manaLerpElapsed;

		public PrincessPlayerData(PlayerDefinition def)
		{
			maxMana = def.maxMana;
			heroLives = DefManager.battleDefsFile != null ? DefManager.battleDefsFile.heroLives : 0;
		}

		/// <summary>
		/// Mana as shown now: eased from oldMana to mana over the time between the two frames.
		/// </summary>
		public float Mana
		{
			get
			{
				if (_manaLerpTime <= 0f)
				{
					return mana;
				}
				return Mathf.Lerp(oldMana, mana, Mathf.Clamp01(_manaLerpElapsed / _manaLerpTime));
			}
		}

		public void Tick(float dt)
		{
			_manaLerpElapsed += dt;
		}

		/// <summary>
		/// Takes a frame's player state as it is: level, xp, lives, next card, the card slots and
		/// the ability slots. Mana is left to the caller (set directly or eased).
		/// </summary>
		public void Update(MatchUpdate.PlayerInfo info)
		{
			playLevelUp = info.level > level && level > 0;
			level = info.level;
			xp = info.xp;
			heroLives = info.heroLivesLeft;
			nextCardChanged = info.nextCardDefId != nextCardDefId;
			nextCardDefId = info.nextCardDefId;
			for (int i = 0; i < info.tfSpawnData.Length; i++)
			{
				MatchUpdate.PlayerInfo.CardSpawnData spawn = info.tfSpawnData[i];
				ArenaStarCardButtonData button = CardButton((int)spawn.slotIndex);
				if (button != null)
				{
					button.cardDefId = spawn.defId;
					button.cooldown = spawn.cooldown;
					button.canUse = spawn.canUse;
				}
			}
			for (int i = 0; i < info.abilityData.Length; i++)
			{
				MatchUpdate.PlayerInfo.PrincessAbilityData ability = info.abilityData[i];
				PrincessAbilityButtonData button = AbilityButton((int)ability.slotIndex);
				if (button != null)
				{
					button.abilityDefId = (int)ability.defId;
					button.cooldown = ability.cooldown;
					button.nextCooldown = ability.cooldown;
					button.lerping = false;
					button.canUse = ability.canUse;
				}
			}
			_manaLerpTime = 0f;
		}

		/// <summary>
		/// Starts easing between two frames timeDiff seconds apart: the older frame's state
		/// applies now, and mana and ability cooldowns move towards the newer frame's.
		/// </summary>
		public void BeginNextLerp(float timeDiff, MatchUpdate.PlayerInfo oldInfo, MatchUpdate.PlayerInfo newInfo)
		{
			Update(oldInfo);
			oldMana = oldInfo.mana;
			mana = newInfo.mana;
			_manaLerpTime = timeDiff;
			_manaLerpElapsed = 0f;
			for (int i = 0; i < oldInfo.abilityData.Length; i++)
			{
				PrincessAbilityButtonData button = AbilityButton((int)oldInfo.abilityData[i].slotIndex);
				if (button != null)
				{
					button.BeginLerp(oldInfo.abilityData[i].cooldown, newInfo.abilityData[i].cooldown, timeDiff);
				}
			}
		}

		ArenaStarCardButtonData CardButton(int slotIndex)
		{
			for (int i = 0; i < cardButtons.Count; i++)
			{
				if (cardButtons[i].slotIndex == slotIndex)
				{
					return cardButtons[i];
				}
			}
			return null;
		}

		PrincessAbilityButtonData AbilityButton(int slotIndex)
		{
			for (int i = 0; i < abilityButtons.Count; i++)
			{
				if (abilityButtons[i].slotIndex == slotIndex)
				{
					return abilityButtons[i];
				}
			}
			return null;
		}
	}
}
