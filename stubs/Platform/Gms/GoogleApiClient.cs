// Stand-in for Google Play services (Com.Google.Android.Gms.Common.Api): the API client; it never connects here.
namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient
    {
        public bool isConnected() { return false; }
        public void connect() { }
        public void disconnect() { }
    }
}
