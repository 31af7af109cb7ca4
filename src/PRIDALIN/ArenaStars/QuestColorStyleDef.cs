using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The colours a quest entry is drawn with.
	/// </summary>
	[Serializable]
	public class QuestColorStyleDef : TinyDefinition
	{
		public Color backingLightColor = Color.white;
		public Color backingDarkColor = Color.white;
		public Color progressBarBg = Color.white;
		public Color progressBarFill = Color.white;
	}
}
