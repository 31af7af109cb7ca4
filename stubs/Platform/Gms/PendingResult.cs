// Stand-in for Google Play services (Com.Google.Android.Gms.Common.Api): a result still to come; none comes without a connected client.
namespace Com.Google.Android.Gms.Common.Api
{
    public class PendingResult<R>
    {
        public bool isCanceled() { return false; }
    }
}
