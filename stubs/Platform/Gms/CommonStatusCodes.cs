// Stand-in for Google Play services (Com.Google.Android.Gms.Common.Api): the common status code constants.
namespace Com.Google.Android.Gms.Common.Api
{
    public class CommonStatusCodes
    {
        public const int SUCCESS_CACHE = -1;
        public const int SUCCESS = 0;
        public const int SIGN_IN_REQUIRED = 4;
        public const int NETWORK_ERROR = 7;
        public const int INTERNAL_ERROR = 8;
        public const int ERROR = 13;
        public const int CANCELED = 16;
        public const int API_NOT_CONNECTED = 17;
    }
}
