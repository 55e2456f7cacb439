/*
 * Requests notifications from the Notifications service. The request is either a page given by
 * offset and count, or the notifications newer than a given notification's ID. Both constructors
 * only build the options object sent with the same command, and by default they ask for unseen
 * notifications only. A reply that isn't a JSON array fails with its data as the message. An array
 * reply is deserialized into Notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BackendService.Implementation;
using SimpleJsonLibrary;
using UnityEngine;


namespace BackendService.Notification.Implementation
{
    public class NotificationsFetcher : Operation
    {
        object options;

        internal NotificationsFetcher(int offset, int count, bool onlyUnseen = true)
        {
            options = new NotificationsPageData<int, int, bool>(offset, count, onlyUnseen);
        }

        internal NotificationsFetcher(Notification newerThan, bool onlyUnseen = true)
        {
            options = new NewerNotificationsData<int, bool>(newerThan.ID, onlyUnseen);
        }

        public List<Notification> Notifications { get; private set; }

        protected override IEnumerator MainRoutine()
        {
            OrderSender orderSender = new OrderSender(Service.Notifications, Command.NotificationsGetNotifications, options);

            yield return orderSender;

            if (orderSender.OperationState == OperationState.Fail)
            {
                FinalizeExecution(OperationState.Fail, orderSender.Exception);
                yield break;
            }

            // The type check runs before deserializing, so a non-array reply such as an error
            // string becomes the failure message. Null data gives the message "No Response Data".
            if (!(orderSender.ResponseOrder.Data is JsonArray))
            {
                FinalizeExecution(OperationState.Fail, new Exception((orderSender.ResponseOrder.Data ?? "No Response Data") + ""));
            }
            else
            {
                try
                {
                    Notifications = Server.ServerSingleton.DeserializeJsonObject<List<Notification>>(orderSender.ResponseOrder.Data);
                }
                catch (Exception e)
                {
                    // The original exception is logged separately, and the operation's error
                    // carries a fixed message.
                    FinalizeExecution(OperationState.Fail, new Exception("Error Deserializing Notifications!"));
                    Debug.LogException(e);
                    yield break;
                }
                FinalizeExecution(OperationState.Success);
            }
        }
    }
}
