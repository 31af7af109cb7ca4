// Stand-in for Google Play Games (GooglePlayGames.Native.PInvoke): the native platform configuration the game's IClientImpl names.
namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration { }
}
