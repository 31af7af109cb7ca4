/*
 * Holds one public Game reference as its only state.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class ScreenGameContent
	{
		public Game game;
	}
}
