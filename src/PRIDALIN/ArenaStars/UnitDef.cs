using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// What every kind of unit shares: its kind, rarity, attributes by level, and the battle
	/// drawing settings. The kinds (princess, team fighter, engine, minion, manakin) derive from it.
	/// </summary>
	[Serializable]
	public abstract class UnitDef : TinyDefinition
	{
		[PRIDALIN.ArenaStars.ImporterDataGridColumn("Rarity")]
		public eRarityType rarity;
		public string nameToken;
		public string descriptionToken;
		public AttribLevelValue[] attributes = new AttribLevelValue[0];

		public bool randomizeIdle;
		public float hpBarPerspectiveRatio = 1f;
		public Vector3 tracerOffset;
		public eSpineBoneType tracerBone;
		public Vector2 hpBarOffset;
		public TinySpineAnimationDef animationDef;
		public LoopSoundAnimPair[] loopingSounds = new LoopSoundAnimPair[0];

		/// <summary>
		/// The kind of unit this definition describes.
		/// </summary>
		public abstract UnitType UnitType { get; }

		public string Name
		{
			get { return TinyLoc.GetText(nameToken); }
		}

		public string Description
		{
			get { return TinyLoc.GetText(descriptionToken); }
		}

		/// <summary>
		/// The attribute's value at a level; 0 when the unit does not have it.
		/// </summary>
		public float GetAttribVal(Attrib attrib, int level)
		{
			AttribLevelValue value = FindAttrib(attrib);
			return value == null ? 0f : value.ValueAtLevel(level);
		}

		/// <summary>
		/// The attribute's value at the top level the unit's rarity reaches in the progression table.
		/// </summary>
		public float GetMaxAttribVal(Attrib attrib)
		{
			return GetAttribVal(attrib, DefManager.unitProgressionFile.GetMaxLevel(rarity));
		}

		AttribLevelValue FindAttrib(Attrib attrib)
		{
			if (attributes == null)
			{
				return null;
			}
			for (int i = 0; i < attributes.Length; ++i)
			{
				if (attributes[i].attrib == attrib)
				{
					return attributes[i];
				}
			}
			return null;
		}

		public override string ToString()
		{
			return TinyUtils.ToStringIdName(id, nameToken);
		}

		public override System.Collections.Generic.List<string> ErrorCheck()
		{
			var errors = base.ErrorCheck();
			if (string.IsNullOrEmpty(nameToken))
			{
				errors.Add(GetType().Name + " id " + id + " has no nameToken");
			}
			return errors;
		}
	}
}
