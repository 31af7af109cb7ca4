using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A princess (hero): her abilities, roster order and icon, and her attributes up to the top
	/// level of her rarity.
	/// </summary>
	[Serializable]
	public class PrincessDef : UnitDef
	{
		public int[] abilityDefIds = new int[0];
		public int sortOrder;
		public string uiIconSpriteName;
		public UnitMaterialSwap[] materialSwaps = new UnitMaterialSwap[0];

		/// <summary>
		/// Plays one of the five lines of the voice type's bank, picked at random: the banks follow
		/// the voice types in order from OnKO_0, 100 apart. Gives the line's length in seconds.
		/// </summary>
		public float PlayVoice(PrincessVoiceType voiceType)
		{
			int variant = UnityEngine.Random.Range(0, 5);
			return TinyAudio.PlaySound(TinyAudio.LookupVoice, (int)eSoundFXType.OnKO_0 + (int)voiceType * 100 + variant);
		}

		public override UnitType UnitType
		{
			get { return UnitType.Princess; }
		}

		public override List<string> ErrorCheck()
		{
			var errors = base.ErrorCheck();
			for (int i = 0; i < abilityDefIds.Length; ++i)
			{
				if (LookupDefinition<AbilityDef>(abilityDefIds[i]) == null)
				{
					errors.Add("PrincessDef id " + id + " names AbilityDef " + abilityDefIds[i] + ", which doesnt exist");
				}
			}
			return errors;
		}
	}
}
