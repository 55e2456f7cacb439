/*
 * Sends a notification to the Notifications service to be created. Only reply data equal to "OK"
 * counts as success. Any other data fails the operation with that data as the message, or "No
 * Response Data" when it is null. A failed order passes on its own exception.
 */
using System.Collections;
using BackendService.Implementation;


namespace BackendService.Notification.Implementation
{
    public class NotificationSaver : Operation
    {
        #region Constructor
        private readonly Notification notification;

        public NotificationSaver(Notification notification)
        {
            this.notification = notification;
        }

        protected override IEnumerator MainRoutine()
        {
            OrderSender orderSender = new OrderSender(Service.Notifications, Command.NotificationsCreateNotification, notification);

            yield return orderSender;

            if (orderSender.OperationState == OperationState.Fail)
            {
                FinalizeExecution(OperationState.Fail, orderSender.Exception);
            }
            else if ("OK".Equals(orderSender.ResponseOrder.Data))
            {
                FinalizeExecution(OperationState.Success);
            }
            else
            {
                FinalizeExecution(OperationState.Fail, new System.Exception((orderSender.ResponseOrder.Data ?? "No Response Data") + ""));
            }
        }
        #endregion
	}
}
