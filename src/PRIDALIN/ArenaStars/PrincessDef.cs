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

		public override UnitType UnitType
		{
			get { return UnitType.Princess; }
		}

		/// <summary>
		/// Plays one of the five voice lines of the trigger's bank, picked at random. The banks of
		/// eSoundFXType follow PrincessVoiceType's order from OnKO_0 (10000), a hundred apart.
		/// </summary>
		public float PlayVoice(PrincessVoiceType type)
		{
			int soundType = (int)eSoundFXType.OnKO_0 + 100 * (int)type + UnityEngine.Random.Range(0, 5);
			return TinyAudio.PlaySound(TinyAudio.LookupVoice, soundType);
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
