// Stand-in for Google Play services (Com.Google.Android.Gms.Games.Stats): the wrapper of a loaded player stats result.
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
        public Stats_LoadPlayerStatsResultObject(Status status, PlayerStats stats)
        {
            this.status = status;
            this.stats = stats;
        }

        readonly Status status;
        readonly PlayerStats stats;
        public Status getStatus() { return status; }
        public PlayerStats getPlayerStats() { return stats; }
    }
}
