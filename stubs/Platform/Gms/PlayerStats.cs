// Stand-in for Google Play services (Com.Google.Android.Gms.Games.Stats): a player's stats.
namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
        int getNumberOfPurchases();
        int getNumberOfSessions();
        int getDaysSinceLastPlayed();
    }
}
