/*
 * Maps the Multi, Solo and AI opponent modes to their localization keys.
 */
namespace PRIDALIN.ArenaStars
{
	/// <summary>
	///  Extensions for <see cref="eOpponentModes"/>.
	/// </summary>
	public static class OpponentModesExtensions
	{
		public static string GetLocalizationToken(this eOpponentModes modes)
		{
			switch (modes)
			{
				case eOpponentModes.Multi:
					return "ui_setting_multi";
				case eOpponentModes.Solo:
					return "ui_setting_solo";
				case eOpponentModes.AI:
					return "ui_setting_ai";
				default:
					// Any other value returns a fixed fallback string instead of a ui_setting key.
					return "MODE UNDEFINED";
			}
		}
	}
}
