using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The backing colours of a store tile: a top-to-bottom gradient, the radial glow behind the
	/// icon, and the inner panel.
	/// </summary>
	[Serializable]
	public class StoreItemColorLookupEntry
	{
		public Color gradientTop = Color.white;
		public Color gradientBottom = Color.gray;
		public Color radialColor = Color.white;
		public Color innerColor = Color.white;
	}
}
