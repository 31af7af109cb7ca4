using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// What the level-up screen shows for an upgraded card: the levels from and to, the card count
	/// before and after, the attributes that grew, the unit in the diorama to cheer and the bounds
	/// the camera frames it with. onClose runs once the screen has closed.
	/// </summary>
	public class LevelUpContent
	{
		public CardInst cardInst;
		public eSpineAnimationType[] cheerAnimSequence;
		public int currentLevel;
		public int finalLevel;
		public int xpAmountToSpawn;
		/// <summary>When true the camera is left where it is.</summary>
		public bool autoShowDontFocus;
		public Bounds boundsToFocusOn;
		public int currentCardCount;
		public int finalCardCount;
		public int maxCardCount;
		public int nextCardCount;
		public bool maxed;
		public SceneProp propToFocusOn;
		public StatIncreaseContent[] statsIncreased;
		public Action onClose;
	}
}
