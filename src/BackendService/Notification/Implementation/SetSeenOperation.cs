/*
 * Asks the Notifications service to mark a notification seen. Success needs reply data equal to
 * "OK". Any other data becomes the failure message, null data gives "No Response Data", and a
 * failed order passes on its own exception.
 */
using System.Collections;
using BackendService.Implementation;


namespace BackendService.Notification.Implementation
{
    public class SetSeenOperation : Operation
    {
		public SetSeenOperation(Notification notification)
        {
			this.notification = notification;
        }

        private readonly Notification notification;

		#region IOperation
        protected override IEnumerator MainRoutine()
        {
            // Only the notification's ID is sent; the rest of the object does not reach the
            // service.
            OrderSender orderSender = new OrderSender(Service.Notifications, Command.NotificationsSetSeen, notification.ID);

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
