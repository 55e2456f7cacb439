/*
 * Keeps the logged-in user's notifications in a list sorted by Notification.Comparer, and raises
 * OnNotificationsChanged when an item is added or removed. Start loads the first page.
 * GetOlderNotifications returns a fetcher for the next page. Pushed orders add created
 * notifications or remove ones marked seen. Every addition goes through AddNotification, which
 * skips duplicates. When an item lands last in the list, AddNotification starts a fetch for
 * notifications newer than it, and that fetch can chain further fetches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using UnityEngine;
using BackendService.Implementation;


namespace BackendService.Notification.Implementation
{
    public class NotificationServer : SingletonBehaviour<NotificationServer, NotificationServerAPI>, IService, NotificationServerAPI
    {
        #region Constructor
        private List<Notification> notifications;

        public NotificationServer()
        {
        }
        #endregion

        public event Action OnNotificationsChanged;

        public static NotificationServer NotificationServerSingleton { get { return SingletonInstance; } }

        #region Unity
        /// <summary>
        /// Without a logged-in session, the object destroys its game object before the list is
        /// created.
        /// </summary>
        private void Awake()
        {
            if (Server.Singleton.SessionStatus != SessionStatus.LoggedIn)
            {
                Debug.LogError("You must be logged in to access NotificationServer!");
                DestroyImmediate(gameObject);
                return;
            }
            notifications = new List<Notification>();
        }

        protected override void OnDestroy()
        {
            // Dropping all subscribers means none is called or held once this object is destroyed.
            OnNotificationsChanged = null;
            base.OnDestroy();
        }

        private void Start()
        {
            // The first page starts at offset 0 with ServerHelper.StartUpNotificationsCount items.
            // The fetcher's default asks for unseen notifications only.
            NotificationsFetcher fetcher = new NotificationsFetcher(0, ServerHelper.StartUpNotificationsCount);
            fetcher.OnDone += o =>
            {
                if (fetcher.Notifications != null)
                {
                    foreach (Notification notification in fetcher.Notifications)
                    {
                        AddNotification(notification);
                    }
                }
            };
            fetcher.Start();
        }
        #endregion

        public ReadOnlyCollection<Notification> Notifications
        {
            get
            {
                return notifications.AsReadOnly();
            }
        }

        public IAsyncOperation GetOlderNotifications(int count)
        {
            // The offset is the number already held, so the page starts after them. The fetcher is
            // returned unstarted.
            NotificationsFetcher fetcher = new NotificationsFetcher(notifications.Count, count);
            // Results go through AddNotification, so items already held are skipped. For example,
            // with 20 held and count 10, the request asks for offsets 20 to 29.
            fetcher.OnDone += o =>
            {
                if (fetcher.Notifications != null)
                {
                    foreach (Notification notification in fetcher.Notifications)
                    {
                        AddNotification(notification);
                    }
                }
            };
            return fetcher;
        }

        #region Implementation
        /// <summary>
        /// Keeps the list sorted and free of duplicates. BinarySearch returns a non-negative index
        /// for an item the comparer finds equal, which is skipped, and otherwise the complement of
        /// the insertion point. Example: with three items held and a new one ranking after all of
        /// them, BinarySearch returns -4 and ~(-4) gives 3. After the insert, 3 is the last index,
        /// so the newer-notifications fetch starts.
        /// </summary>
        private void AddNotification(Notification n)
        {
            if (n == null)
            {
                return;
            }

            int index = notifications.BinarySearch(n, Notification.Comparer);
            if (index >= 0)
            {
                return;
            }
            index = ~index;
            notifications.Insert(index, n);

            if (index == notifications.Count - 1)
            {
                FetchNewerNotifications(n);
            }

            // Raised once for each inserted item; any newer-notifications fetch has only been
            // started at this point, not finished.
            if (OnNotificationsChanged != null)
            {
                OnNotificationsChanged();
            }
        }

        private void FetchNewerNotifications(Notification newerThan)
        {
            NotificationsFetcher fetcher = new NotificationsFetcher(newerThan);
            fetcher.OnDone += o =>
            {
                if (fetcher.Notifications != null)
                {
                    foreach (Notification notification in fetcher.Notifications)
                    {
                        AddNotification(notification);
                    }
                }
            };
            fetcher.Start();
        }
        #endregion

        #region NotificationServerAPI
        /// <summary>
        /// Both API calls return the operation unstarted, and neither changes the local list
        /// itself.
        /// </summary>
        public IAsyncOperation AddNewNotification(Notification notification)
        {
            return new NotificationSaver(notification);
        }
        public IAsyncOperation MarkAsSeen(Notification notification)
        {
            return new SetSeenOperation(notification);
        }
        #endregion

        #region IService
        /// <summary>
        /// Handles pushed orders for this service. A created notification is added through
        /// AddNotification. A notification whose Seen is true is removed from the list by matching
        /// ID. Other commands are ignored.
        /// </summary>
        public void ProcessOrder(Order order)
        {
            switch (order.Command)
            {
                case Command.NotificationsNotificationBeenCreated:
                    AddNotification(Notification.FromJsonObject(order.Data));
                    break;
                case Command.NotificationsSeenBeenChanged:
                    Notification incomingNot = Notification.FromJsonObject(order.Data);
                    // A null notification, or one still unseen, leaves the list as it is. An ID
                    // not held changes nothing and raises no event.
                    if (incomingNot == null || incomingNot.Seen == false)
                    {
                        return;
                    }
                    var outgoingNot = notifications.FirstOrDefault(n => incomingNot.ID == n.ID);
                    if (outgoingNot != null)
                    {
                        notifications.Remove(outgoingNot);
                        if (OnNotificationsChanged != null)
                        {
                            OnNotificationsChanged();
                        }
                    }
                    break;
            }
        }
        #endregion
    }
}
