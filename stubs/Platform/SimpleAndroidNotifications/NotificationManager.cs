// Stand-in for the Android notification plugin (Assets.SimpleAndroidNotifications): nothing is shown; what is scheduled is kept.
using System;
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// No device shows anything. A notification sent is kept in <see cref="scheduled"/> by id with
    /// the time it would be shown (now plus its delay) until it is cancelled; sending an id again
    /// replaces it, as the device does.
    /// </summary>
    public static class NotificationManager
    {
        public class Scheduled
        {
            public NotificationParams notification;
            public DateTime fireTime;
        }

        /// <summary>The notifications waiting to be shown, by id.</summary>
        public static readonly Dictionary<int, Scheduled> scheduled = new Dictionary<int, Scheduled>();

        public static int SendCustom(NotificationParams notificationParams)
        {
            scheduled[notificationParams.Id] = new Scheduled { notification = notificationParams, fireTime = DateTime.Now + notificationParams.Delay };
            return notificationParams.Id;
        }

        public static void Cancel(int id) { scheduled.Remove(id); }

        public static void CancelAll() { scheduled.Clear(); }
    }
}
