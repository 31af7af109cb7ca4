// Stand-in for the Android notification plugin (Assets.SimpleAndroidNotifications): what a notification carries.
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;
        public string SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
    }
}
