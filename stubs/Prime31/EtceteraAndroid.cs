// Stand-in for the Prime31 Etcetera plugin (native alerts and local notifications): nothing is shown on a device;
// each alert and notification is logged, and the notifications are kept in a public list.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public string extraData;
        public int requestCode;
        public string smallIcon;
        public string groupKey;
        public int color;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        // The notifications scheduled and not cancelled.
        public static readonly List<AndroidNotificationConfiguration> Notifications = new List<AndroidNotificationConfiguration>();

        public static void showAlert(string title, string message, string positiveButton)
        {
            Debug.Log("[Alert] " + title + ": " + message);
        }

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            Notifications.Add(config);
            Debug.Log("[Notification] scheduled in " + config.secondsFromNow + "s: " + config.title + " - " + config.subtitle);
            return config.requestCode;
        }

        public static void cancelAllNotifications()
        {
            Notifications.Clear();
            Debug.Log("[Notification] cancelled all");
        }
    }
}
