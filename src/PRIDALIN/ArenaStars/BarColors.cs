using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The colours of one health or mana bar: its backing, its fill, the fill that trails behind
	/// on damage, the outline of its label, and the backing when the bar is out of use.
	/// </summary>
	[Serializable]
	public class BarColors
	{
		public Color bg = Color.black;
		public Color fill = Color.green;
		public Color behindFill = Color.white;
		public Color fontStrokeColor = Color.black;
		public Color disabledColor = Color.gray;
	}
}
