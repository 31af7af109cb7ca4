/*
 * Turns a selection type into localized text through a lowercase "ui_common_" key.
 */
using System;

namespace PRIDALIN.ArenaStars
{
    public static class eMainSelectionTypeExtensions
    {
        public static string Localized(this eMainSelectionType type)
        {
            return TinyLoc.GetText("ui_common_" + type.ToString().ToLower());
        }
    }
}
