/*
 * Music tracks numbered 0 to 16 explicitly; Music_0 through Music_5 occupy 10 to 15, so Music_n
 * equals n plus 10.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eMusicType
	{
		None = 0,
		VictoryFanFare = 1,
		DefeatLoop = 2,
		battle_bgm = 3,
		LoadingScreen = 4,
		battle_start = 5,
		MusicMainMenu = 6,
		LevelupFanfare = 7,
		DrawLoop = 8,
		MusicOvertime = 9,
		Music_0 = 10,
		Music_1 = 11,
		Music_2 = 12,
		Music_3 = 13,
		Music_4 = 14,
		Music_5 = 15,
		MusicVictoryLoopActual = 16
	}
}
