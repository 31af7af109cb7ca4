/*
 * Defines local notification definitions (title and message tokens, priority, icon names and
 * Android flags) and the JSON data file that holds them together with the scheduling settings.
 * When the file is enabled, its definitions are indexed by id into a static dictionary, which
 * TinyLocalNotifManager reads through GetNotificationForType; Validate reports duplicate ids.
 */
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
    [Serializable]
    public class TinyLocalNotifDef : TinyDefinition
    {
        public string titleToken;
        public string messageToken;
        public int priority;
        public bool androidVibrate = true;
        public bool androidLightBlink = true;
        public bool androidPlaySound = true;
        public string androidIconLarge;
        public string androidIconSmall;
    }

    [Serializable]
    public class TinyLocalNotifDataFile : TinyJSONDefinitionFile<TinyLocalNotifDataFile>
    {
        [Filter]
        public TinyLocalNotifDef[] notificationDefs;

        private static Dictionary<int, TinyLocalNotifDef> _notificationsByType;
        
        //setting
        public int maxActiveNotifications = 5;
        public int firstMissYouDays = 1;
        public int secondMissYouDays = 3;
        public int noChestsSeconds = 5;
        public int forgotDailyCrownsSeconds = 5;

        public override void OnEnabled()
        {
            base.OnEnabled();
            // The index is rebuilt only when definitions exist. If an id repeats, the first
            // definition wins and later ones are skipped, which is the case Validate flags.
            if (notificationDefs != null && notificationDefs.Length > 0)
            {
                _notificationsByType = new Dictionary<int, TinyLocalNotifDef>();
                for (int i = 0; i < notificationDefs.Length; i++)
                {
                    TinyLocalNotifDef def = notificationDefs[i];
                    if (_notificationsByType.ContainsKey(def.id))
                        continue;
                    _notificationsByType.Add(def.id, def);
                }
            }
        }

        /// <summary>
        /// Returns null for an id that has no definition.
        /// </summary>
        public static TinyLocalNotifDef GetNotificationForType(int type)
        {
            TinyLocalNotifDef returnDef = null;
            _notificationsByType.TryGetValue(type, out returnDef);
            return returnDef;
        }

        public override TinyDataValidationResults Validate()
        {
            var messages = new List<TinyDataMessage>();
            CheckForDuplicateDefIds(notificationDefs, messages);
            return new TinyDataValidationResults(messages);
        }
    }
}
