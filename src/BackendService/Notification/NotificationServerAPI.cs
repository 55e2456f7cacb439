/*
 * Notification backend contract: a read-only notification list, async calls to page in older
 * entries, add one or mark one seen, and an event when the list changes.
 */
using System;
using System.Collections.ObjectModel;

namespace BackendService.Notification {
    public interface NotificationServerAPI {
        event Action OnNotificationsChanged;
        IAsyncOperation GetOlderNotifications(int count);
        IAsyncOperation AddNewNotification(Notification notification);
        ReadOnlyCollection<Notification> Notifications { get; }
        IAsyncOperation MarkAsSeen(Notification notification);
    };
}
