using System;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Names and icons of the two currencies: gold (soft) with the coin icon, gems (hard) with the
    /// star icon. None has neither.
    /// </summary>
    public static class eCurrencyExtensions
    {
        public static string IconName(this eCurrencyType type)
        {
            switch (type)
            {
                case eCurrencyType.SoftCurrency: return "Currency_Coin_Icon";
                case eCurrencyType.HardCurrency: return "Currency_Star_Icon";
            }
            return string.Empty;
        }

        /// <summary>The big version of the icon, as a reward shows it.</summary>
        public static string LargeIconName(this eCurrencyType type)
        {
            string icon = IconName(type);
            return string.IsNullOrEmpty(icon) ? icon : icon + "_Large";
        }

        public static string LocalizedName(this eCurrencyType type)
        {
            switch (type)
            {
                case eCurrencyType.SoftCurrency: return TinyLoc.GetText("ui_soft_currency_name");
                case eCurrencyType.HardCurrency: return TinyLoc.GetText("ui_hard_currency_name");
            }
            return string.Empty;
        }
    }
}
