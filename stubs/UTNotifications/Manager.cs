// Stand-in for the UTNotifications plugin's notification manager (stubs/UTNotifications): there is no
// device notification service here, so each request is recorded (Scheduled) and written to the log.
// A notification is never shown, so OnNotificationClicked never fires.
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class ReceivedNotification { }

    public static class TimeUtils
    {
        public static int DaysToSeconds(int days) { return days * 24 * 60 * 60; }
    }

    public class Manager
    {
        public delegate void OnNotificationClickedHandler(ReceivedNotification notification);

        /// <summary>A scheduled notification: first shown after TriggerInSeconds, then every
        /// IntervalSeconds when repeating (0: once).</summary>
        public class Scheduled
        {
            public int Id, TriggerInSeconds, IntervalSeconds;
            public string Title, Text;
        }

        static Manager sInstance;
        public static Manager Instance { get { return sInstance ?? (sInstance = new Manager()); } }

        public readonly List<Scheduled> ScheduledNotifications = new List<Scheduled>();
        public event OnNotificationClickedHandler OnNotificationClicked;

        public bool Initialize(bool willHandleReceivedNotifications)
        {
            Debug.Log("[UTNotifications] initialize");
            return true;
        }

        public void CancelAllNotifications()
        {
            ScheduledNotifications.Clear();
            Debug.Log("[UTNotifications] cancel all notifications");
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
        {
            Add(new Scheduled { Id = id, TriggerInSeconds = triggerInSeconds, Title = title, Text = text });
        }

        public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id)
        {
            Add(new Scheduled { Id = id, TriggerInSeconds = firstTriggerInSeconds, IntervalSeconds = intervalSeconds, Title = title, Text = text });
        }

        void Add(Scheduled n)
        {
            ScheduledNotifications.RemoveAll(x => x.Id == n.Id);
            ScheduledNotifications.Add(n);
            Debug.Log("[UTNotifications] schedule #" + n.Id + " in " + n.TriggerInSeconds + "s"
                + (n.IntervalSeconds > 0 ? " every " + n.IntervalSeconds + "s" : "") + ": " + n.Title + " - " + n.Text);
        }
    }
}
