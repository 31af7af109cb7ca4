/*
 * Lists platforms as Editor (0), Android (1), IOS (2) and Unknown (3).
 */
namespace PRIDALIN.ArenaStars
{
  public enum eTinyPlatformType
  {
    Editor,
    Android,
    IOS,
    Unknown,
  }
}
