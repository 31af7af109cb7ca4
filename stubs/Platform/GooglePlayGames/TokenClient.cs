// Stand-in for Google Play Games (GooglePlayGames): the token client interface the game's IClientImpl names.
namespace GooglePlayGames
{
    public interface TokenClient
    {
        string GetEmail();
        string GetIdToken();
    }
}
