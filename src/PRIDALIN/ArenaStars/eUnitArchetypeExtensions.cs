using System;

namespace PRIDALIN.ArenaStars
{
    public static class eUnitArchetypeExtensions
    {
        /// <summary>
        /// The key is the enum name lower-cased after "ui_archetype_", for example TankAreaDamage
        /// looks up "ui_archetype_tankareadamage".
        /// </summary>
        public static string LocalizedName(this eUnitArchetype type)
        {
            return TinyLoc.GetText("ui_archetype_" + type.ToString().ToLower());
        }
    }
}
