// Stand-in for Google Play Games (GooglePlayGames.BasicApi): the client configuration and its builder.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        PlayGamesClientConfiguration(Builder builder) { IsRequestingIdToken = builder.requestIdToken; }

        public bool IsRequestingIdToken { get; private set; }

        /// <summary>
        /// Unlike the SDK's builder, this has no saved-games, email or auth-code requests, only the
        /// id token flag.
        /// </summary>
        public class Builder
        {
            internal bool requestIdToken;
            public Builder RequestIdToken() { requestIdToken = true; return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(this); }
        }
    }
}
