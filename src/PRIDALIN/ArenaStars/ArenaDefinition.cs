using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One arena of the ladder: its tier, the trophies that lead into and out of it, the gold a
	/// win pays, and the battle stage settings. Tier 0 is the training arena.
	/// </summary>
	[Serializable]
	public class ArenaDefinition : TinyDefinition
	{
		public int tierNumber;
		public string nameToken;
		public int trophyLowerLimit;
		public int trophyUpperLimit;
		public int goldWinMin;
		public int goldWinMax;
		public string largeImage;
		public eMusicType musicTrack;
		public Vector3 cameraBounds;
		public ArenaSpawnInfo[] spawnInfo = new ArenaSpawnInfo[0];
		public Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public bool fog;
		public Color fogColor = Color.gray;

		public string Name
		{
			get { return TinyLoc.GetText(nameToken); }
		}

		public string TierName
		{
			get { return TinyLoc.GetText("ui_arena_tier").Replace("{TIER}", tierNumber.ToString()); }
		}

		public string LargeImage
		{
			get { return largeImage; }
		}

		/// <summary>
		/// Lights the scene for this arena: its ambient light and fog.
		/// </summary>
		public void ApplyRenderSettings(Arena arena)
		{
			RenderSettings.ambientLight = ambientLight;
			RenderSettings.fog = fog;
			RenderSettings.fogColor = fogColor;
		}

		public override List<string> ErrorCheck()
		{
			var errors = base.ErrorCheck();
			if (trophyUpperLimit < trophyLowerLimit)
			{
				errors.Add("ArenaDefinition id " + id + " has trophyUpperLimit " + trophyUpperLimit + " below trophyLowerLimit " + trophyLowerLimit);
			}
			if (spawnInfo == null || spawnInfo.Length < 2)
			{
				errors.Add("ArenaDefinition id " + id + " needs a spawnInfo entry for each of the two teams");
			}
			return errors;
		}
	}
}
