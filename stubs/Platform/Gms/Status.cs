// Stand-in for Google Play services (Com.Google.Android.Gms.Common.Api): a call's status.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
        public Status(int statusCode) { this.statusCode = statusCode; }
        readonly int statusCode;
        public int getStatusCode() { return statusCode; }
        public bool isSuccess() { return statusCode <= CommonStatusCodes.SUCCESS; }
    }
}
