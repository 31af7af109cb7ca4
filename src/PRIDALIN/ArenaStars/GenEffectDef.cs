using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A general battle effect (splats, markers, muzzle flashes, ability visuals), kept as an
	/// asset under GenEffectDefs/ named after its type. Loaded once per type and cached until
	/// Cleanup at the end of a battle.
	/// </summary>
	public class GenEffectDef : ScriptableObject
	{
		public const string RESOURCE_FOLDER = "GenEffectDefs/";

		public eGenEffectType effectType;
		public eGenEffectVisualType visualType;

		static readonly Dictionary<eGenEffectType, GenEffectDef> _cache = new Dictionary<eGenEffectType, GenEffectDef>();

		/// <summary>
		/// Fills def with the effect of the type, loading it the first time; a def already set is
		/// left as it is.
		/// </summary>
		public static void LoadAndCacheGenEffectDef(eGenEffectType type, ref GenEffectDef def)
		{
			if (def != null)
			{
				return;
			}
			if (!_cache.TryGetValue(type, out def) || def == null)
			{
				def = TinyRes.LoadRes<GenEffectDef>(RESOURCE_FOLDER + type);
				if (def != null)
				{
					def.effectType = type;
				}
				_cache[type] = def;
			}
		}

		public static void Cleanup()
		{
			_cache.Clear();
		}
	}
}
