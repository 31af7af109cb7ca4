// Stand-in for Google Play Games (GooglePlayGames.BasicApi): a player's stats; with no sign-in none are loaded.
namespace GooglePlayGames.BasicApi
{
    public class PlayerStats
    {
        public bool Valid { get; set; }
        public int NumberOfPurchases { get; set; }
        public float AvgSessonLength { get; set; }
        public int DaysSinceLastPlayed { get; set; }
        public int NumberOfSessions { get; set; }
    }
}
