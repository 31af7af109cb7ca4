/*
 * One row of a leaderboard showing rank, player name, score formatted by ToCommaString and profile
 * picture, with colours chosen by rank. Spawn takes a pooled row. Only on first use does it cache
 * child components, record widget depths and store the game definition. SetContent then fills the
 * row from an LBEntry and passes the colours through Mult when the row is the viewer's own.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars {
	public class CmpLeaderEntry : TinyCmp {

		#region Class Data
		
		private const string CMP_NAME = "CmpLeaderEntry"; 
		private static GameObject prefab = null;
		
		#endregion Class Data
		
		#region Public Data
		
		/// <summary>
		/// Set by Instafind; guards the one-time lookup and the gameDef capture in Spawn.
		/// </summary>
		[NonSerialized] public bool instafound = false;
		
		[NonSerialized] public TinyLabel TrophyLabel_TinyLabel = null;
		[NonSerialized] public TinyLabel ClanLabel_TinyLabel = null;
		[NonSerialized] public TinyLabel NameLabel_TinyLabel = null;
		[NonSerialized] public TinyLabel RankLabel_TinyLabel = null;

		[NonSerialized] public Transform CmpLeaderEntry_Transform = null;
		[NonSerialized] public Transform EntryBacking_Transform = null;
		[NonSerialized] public Transform pictureBorder_Transform = null;
		[NonSerialized] public Transform pictureSprite_Transform = null;
		[NonSerialized] public Transform TopLine_Transform = null;
		[NonSerialized] public Transform TrophyIcon_Transform = null;
		[NonSerialized] public Transform TrophyLabel_Transform = null;
		[NonSerialized] public Transform ClanLabel_Transform = null;
		[NonSerialized] public Transform NameLabel_Transform = null;
		[NonSerialized] public Transform RankLabel_Transform = null;
		
		[NonSerialized] public UILabel TrophyLabel_UILabel = null;
		[NonSerialized] public UILabel ClanLabel_UILabel = null;
		[NonSerialized] public UILabel NameLabel_UILabel = null;
		[NonSerialized] public UILabel RankLabel_UILabel = null;

		[NonSerialized] public UISprite EntryBacking_UISprite = null;
		[NonSerialized] public UISprite pictureBorder_UISprite = null;
		[NonSerialized] public UISprite pictureSprite_UISprite = null;
		[NonSerialized] public UISprite TopLine_UISprite = null;
		[NonSerialized] public UISprite TrophyIcon_UISprite = null;
		
		[NonSerialized] public UIWidget CmpLeaderEntry_UIWidget = null;

		// public members
		public GameDef gameDef;

		#endregion Public Data
		
		#region Private Functions
		
		void Instafind() {
			Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);
			instafound = true;
			InstaFinderUtils.Set(ref TrophyLabel_TinyLabel, "TrophyLabel_TinyLabel", d);
			InstaFinderUtils.Set(ref ClanLabel_TinyLabel, "ClanLabel_TinyLabel", d);
			InstaFinderUtils.Set(ref NameLabel_TinyLabel, "NameLabel_TinyLabel", d);
			InstaFinderUtils.Set(ref RankLabel_TinyLabel, "RankLabel_TinyLabel", d);
			InstaFinderUtils.Set(ref CmpLeaderEntry_Transform, "CmpLeaderEntry_Transform", d);
			InstaFinderUtils.Set(ref EntryBacking_Transform, "EntryBacking_Transform", d);
			InstaFinderUtils.Set(ref pictureBorder_Transform, "pictureBorder_Transform", d);
			InstaFinderUtils.Set(ref pictureSprite_Transform, "pictureSprite_Transform", d);
			InstaFinderUtils.Set(ref TopLine_Transform, "TopLine_Transform", d);
			InstaFinderUtils.Set(ref TrophyIcon_Transform, "TrophyIcon_Transform", d);
			InstaFinderUtils.Set(ref TrophyLabel_Transform, "TrophyLabel_Transform", d);
			InstaFinderUtils.Set(ref ClanLabel_Transform, "ClanLabel_Transform", d);
			InstaFinderUtils.Set(ref NameLabel_Transform, "NameLabel_Transform", d);
			InstaFinderUtils.Set(ref RankLabel_Transform, "RankLabel_Transform", d);
			InstaFinderUtils.Set(ref TrophyLabel_UILabel, "TrophyLabel_UILabel", d);
			InstaFinderUtils.Set(ref ClanLabel_UILabel, "ClanLabel_UILabel", d);
			InstaFinderUtils.Set(ref NameLabel_UILabel, "NameLabel_UILabel", d);
			InstaFinderUtils.Set(ref RankLabel_UILabel, "RankLabel_UILabel", d);
			InstaFinderUtils.Set(ref EntryBacking_UISprite, "EntryBacking_UISprite", d);
			InstaFinderUtils.Set(ref pictureBorder_UISprite, "pictureBorder_UISprite", d);
			InstaFinderUtils.Set(ref pictureSprite_UISprite, "pictureSprite_UISprite", d);
			InstaFinderUtils.Set(ref TopLine_UISprite, "TopLine_UISprite", d);
			InstaFinderUtils.Set(ref TrophyIcon_UISprite, "TrophyIcon_UISprite", d);
			InstaFinderUtils.Set(ref CmpLeaderEntry_UIWidget, "CmpLeaderEntry_UIWidget", d);

			// Baseline depths of all child widgets, recorded once per instance into the base
			// class's _initialDepths.
			var widgets = CmpLeaderEntry_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => _initialDepths.Add(w, w.depth));
		}

		#endregion Private Functions
		
		#region Public Static
		
		public static CmpLeaderEntry Spawn (Transform parent) {
			var cmp = ObjFromPrefab<CmpLeaderEntry>(ref prefab, CMP_NAME, parent);

			if (!cmp.instafound) {
				cmp.Instafind();
				// gameDef is captured only on first use, so a reused row keeps the definition it
				// had at its first spawn.
				cmp.gameDef = ArenaStars.GameDefinition;
			}
			return cmp;
		}

		#endregion Public Static
		
		#region Public Functions
		
		/// <summary>
		/// Rank is 1-based, but GetLBColors gets rank-1, so rank 1 asks for colour index 0.
		/// ourEntry marks the row to highlight.
		/// </summary>
		public void SetContent (LBEntry entry, bool ourEntry) {
			var colors = gameDef.GetLBColors(entry.rank-1);
			// The own row's background and outline colours go through Mult with factor 1.7; other
			// rows use the rank colours unchanged.
			var mult = 1.7f;
			var bgColor = ourEntry ?  TinyColorExtensions.Mult(colors.bgColor,mult) :  colors.bgColor;
			var outlineColor = ourEntry ?  TinyColorExtensions.Mult(colors.outlineColor,mult) :  colors.outlineColor;
			EntryBacking_UISprite.color = bgColor;
			NameLabel_UILabel.text = entry.name;
			TrophyLabel_UILabel.text = entry.score.ToCommaString();
			// The clan label is cleared on every fill, so a pooled row never keeps text from an
			// earlier use.
			ClanLabel_UILabel.text = String.Empty;
			pictureSprite_UISprite.spriteName = entry.ProfileIcon;
			RankLabel_UILabel.text = entry.rank.ToString();
			// Text colour is always white; only the effect colour changes with rank and ownership.
			TrophyLabel_UILabel.color = Color.white;
			TrophyLabel_UILabel.effectColor = outlineColor;
			NameLabel_UILabel.color = Color.white;
			NameLabel_UILabel.effectColor = outlineColor;
			RankLabel_UILabel.color = Color.white;
			RankLabel_UILabel.effectColor = outlineColor;
		}

		override public void Destroy() {
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
		#endregion Public Functions
		
		#region Event Handlers
		#endregion Event Handlers
	}
}
