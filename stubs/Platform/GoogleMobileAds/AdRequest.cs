// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): an ad request.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        AdRequest(Builder builder) { TestDevices = new List<string>(builder.testDevices); }

        public List<string> TestDevices { get; private set; }

        /// <summary>
        /// Unlike the SDK's builder, which also takes keywords and extras, this keeps only test
        /// devices.
        /// </summary>
        public class Builder
        {
            internal readonly List<string> testDevices = new List<string>();
            public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }
            public AdRequest Build() { return new AdRequest(this); }
        }
    }
}
