// Stands in for the UTNotifications asset's Manager: plain stand-in. Scheduled notifications are kept in a list that
// CancelNotification really empties; nothing is ever delivered and no push registration id ever comes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public int id;
        public string title;
        public string text;
        public IDictionary<string, string> userData;
    }

    public class Manager
    {
        static Manager instance;
        readonly List<ReceivedNotification> scheduled = new List<ReceivedNotification>();

        public Action<string, string> OnSendRegistrationId;
        public Action<ReceivedNotification> OnNotificationClicked;

        public static Manager Instance
        {
            get { return instance ?? (instance = new Manager()); }
        }

        public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            return true;
        }

        // A new notification with the id of a scheduled one replaces it.
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
        {
            scheduled.RemoveAll(n => n.id == id);
            scheduled.Add(new ReceivedNotification { id = id, title = title, text = text, userData = userData });
            Debug.Log("UTNotifications: scheduled " + id + " in " + triggerInSeconds + "s: " + title + " / " + text + " (" + scheduled.Count + " pending)");
        }

        public void CancelNotification(int id)
        {
            scheduled.RemoveAll(n => n.id == id);
            Debug.Log("UTNotifications: cancelled " + id + " (" + scheduled.Count + " pending)");
        }
    }
}
