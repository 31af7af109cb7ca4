/*
 * Serializable request body that carries the player's audio, side preference, tap effect,
 * notification and language settings to the server.
 */
using System;

namespace PRIDALIN.ArenaStars
{
    [Serializable]
    public class SaveSettingsRequestData : AuthenticatedServerRequest
    {
        public bool musicEnabled;
        public bool soundEnabled;
        public bool preferLeftSide;

        public bool enableTapFx;

        public bool notificationsDisabled;

        public bool initialLanguageSelected;
        public int language;
    }
}
