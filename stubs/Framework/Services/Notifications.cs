// Stand-in for the framework's Core.Notifications: unread (id, type) pairs, saved, and widgets that show a badge while any of theirs is unread.
using System;
using Core.Utils;
using UnityEngine;

namespace Core.Notifications
{
    [Serializable]
    public class Notification
    {
        public string id;
        public string type;

        public Notification(string id, string type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class NotificationRefresher : MonoSingleton<NotificationRefresher>
    {
        private const string UNREAD_KEY = "notification_unread";

        public static event Action NotificationsChanged;

        public void SendLocalNotification(string id, string type)
        {
            if (SetUnread(new Notification(id, type), true) && NotificationsChanged != null) NotificationsChanged();
        }

        public void SetNotificationsRead(Notification[] notifications)
        {
            bool changed = false;
            foreach (Notification notification in notifications)
            {
                changed |= SetUnread(notification, false);
            }
            if (changed && NotificationsChanged != null) NotificationsChanged();
        }

        public bool IsAnyUnread(Notification[] notifications)
        {
            foreach (Notification notification in notifications)
            {
                if (IsUnread(notification)) return true;
            }
            return false;
        }

        private bool IsUnread(Notification notification)
        {
            return SaveDataManager.GetBool(UNREAD_KEY, notification.type + "/" + notification.id, false);
        }

        private bool SetUnread(Notification notification, bool unread)
        {
            if (IsUnread(notification) == unread) return false;
            SaveDataManager.SetBool(UNREAD_KEY, notification.type + "/" + notification.id, unread);
            return true;
        }
    }

    public class NotificationWidget : BaseBehaviour
    {
        [SerializeField]
        private GameObject m_badge;
        // Set by Configure, or by the scene for a fixed badge (e.g. type "map", id "").
        [SerializeField]
        private Notification[] m_notifications = new Notification[0];

        protected override void Awake()
        {
            base.Awake();
            NotificationRefresher.NotificationsChanged += Refresh;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            NotificationRefresher.NotificationsChanged -= Refresh;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Refresh();
        }

        public void Configure(Notification[] notifications, bool refresh)
        {
            m_notifications = notifications;
            if (refresh) Refresh();
        }

        // The badge may still be unset while the scene builds the widget.
        private void Refresh()
        {
            if (m_badge != null) m_badge.SetActive(NotificationRefresher.Instance.IsAnyUnread(m_notifications));
        }
    }

    public class NotificationHolder : BaseBehaviour
    {
    }
}
