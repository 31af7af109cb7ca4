/*
 * Schedules and cancels device notifications by integer id through NotificationManager, and keeps
 * a map of ids queued this session so a type is not queued twice and the number of active
 * notifications stays capped. Init must run first: it stores the handler, which decides whether
 * notifications are allowed and what the cap is, and creates the map while cancelling ids 0 to
 * n-1. Titles and messages come from TinyLocalNotifDataFile definitions through TinyLoc, with any
 * tokens substituted in.
 */
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications;

namespace PRIDALIN.ArenaStars
{
    public static class TinyLocalNotifManager
    {
        /// <summary>
        /// Holds the ids queued by QueueLocalNotification since the last clear; only whether a key
        /// is present and the count are used, not the values.
        /// </summary>
        public static Dictionary<int, bool> _scheduledNotifications;
        private static ITinyLocalNotifHandler _handler;

        public static void Init(ITinyLocalNotifHandler handler, int numNotifications)
        {
            _handler = handler;
            ClearPendingNotifications(numNotifications);
        }

        public static void ClearNewsNotifications(List<PersistentNewsNotif> clearNewsNotifs)
        {
            for (int i = 0; i < clearNewsNotifs.Count; i++)
            {
                CancelLocalNotification(clearNewsNotifs[i].notifId);
            }
        }

        /// <summary>
        /// Replaces the map and cancels every id from 0 to idCount-1; for idCount 3 that is ids 0,
        /// 1 and 2. Ids at or above idCount stay scheduled on the device.
        /// </summary>
        public static void ClearPendingNotifications(int idCount)
        {
            _scheduledNotifications = new Dictionary<int, bool>();
            for (int i = 0; i < idCount; i++)
            {
                CancelLocalNotification(i);
            }
        }

        public static void SetClosingNotifications()
        {
            if (_handler != null) _handler.SetClosingNotifications();
        }

        /// <summary>
        /// Removing a key that is not present is harmless, so this can be called for ids that were
        /// never queued.
        /// </summary>
        public static void CancelLocalNotification(int type)
        {
            _scheduledNotifications.Remove(type);
            NotificationManager.Cancel(type);
        }

        /// <summary>
        /// Replaces any earlier notification with the same id and uses the news definition only for
        /// its icons. News notifications are not added to the map, so they do not count toward the
        /// cap.
        /// </summary>
        public static void QueueNewsNotification(PersistentNewsNotif persistentNotif)
        {
            CancelLocalNotification(persistentNotif.notifId);

            ScheduleDeviceNotification(persistentNotif.Title, persistentNotif.Body,
                persistentNotif.notifId, persistentNotif.SecondsRemaining(),
                TinyDefinition.LookupDefinition<TinyLocalNotifDef>((int)eTinyLocalNotifType.NewsNotif));
        }

        /// <summary>
        /// Does nothing when notifications are not allowed, when this type is already queued, or
        /// when the map already holds the handler's maximum; with a maximum of 5 and five types
        /// queued, a sixth is ignored until one is cancelled. Each token is applied in order to
        /// both the title and the message.
        /// </summary>
        public static void QueueLocalNotification(int type, int secondsDelay, params TinyLocSubStringToken[] tokens)
        {
            if (!_handler.AreNotificationsAllowed()) return;

            if (!_scheduledNotifications.ContainsKey(type) && _scheduledNotifications.Count < _handler.GetMaxActiveNotification())
            {
                _scheduledNotifications.Add(type, true);
                var def = TinyLocalNotifDataFile.GetNotificationForType(type);
                if (def == null) return;
                
                string title = TinyLoc.GetText(def.titleToken);
                string message = TinyLoc.GetText(def.messageToken);
                for (int i = 0; i < tokens.Length; i++)
                {
                    title = tokens[i].Replace(title);
                    message = tokens[i].Replace(message);
                }
                // Cancels any device notification with this id; the map entry just added stays,
                // so it counts toward the cap.
                NotificationManager.Cancel(type);
                ScheduleDeviceNotification(title, message, type, secondsDelay, def);
            }
        }

        private static void ScheduleDeviceNotification(string title, string body, int type, int secondsLeft, TinyLocalNotifDef notif)
        {
            // A delay of zero or less sends nothing, so a notification that is already due ends up
            // only cancelled.
            if (secondsLeft > 0)
                NotificationManager.SendCustom(new NotificationParams()
                {
                    Id = type,
                    Delay = TimeSpan.FromSeconds(secondsLeft),
                    Title = title,
                    Message = body,
                    Ticker = body,
                    Sound = true,
                    Vibrate = true,
                    Light = true,
                    SmallIcon = notif.androidIconSmall,
                    SmallIconColor = UnityEngine.Color.white,
                    LargeIcon = notif.androidIconLarge
                });
        }
    }
}
