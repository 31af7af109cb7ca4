using System;

namespace PRIDALIN.ArenaStars
{
    public static class eRarityTypeExtensions
    {
        /// <summary>
        /// The key is the enum name lower-cased after "ui_rarity_", for example Epic looks up
        /// "ui_rarity_epic".
        /// </summary>
        public static string LocalizedName(this eRarityType type)
        {
            return TinyLoc.GetText("ui_rarity_" + type.ToString().ToLower());
        }
    }
}
