/*
 * Subscribes to, or unsubscribes from, a player's status by sending an order to the Users service.
 * On success it stores the status carried in the reply in CurrentStatus.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace BackendService.Implementation
{
    public class SubscribeStatusOperation : Operation
    {
        private readonly CaseInsensetiveString username;
        private readonly bool isSubscribed;

        public SubscribeStatusOperation (CaseInsensetiveString username, bool isSubscribed)
        {
            this.username = username;
            this.isSubscribed = isSubscribed;
        }

        public PlayerStatus CurrentStatus { get; set; }

        protected override IEnumerator MainRoutine()
        {
            OrderSender sendOrderOp = new OrderSender(Service.Users, Command.UsersSubscribePlayerStatus, new StatusSubscriptionData<CaseInsensetiveString, bool>(username, isSubscribed));
            yield return sendOrderOp;
            if (sendOrderOp.OperationState == OperationState.Fail)
            {
                FinalizeExecution(OperationState.Fail, sendOrderOp.Exception);
                yield break;
            }

            // The reply data is read as a string and mapped to a PlayerStatus. A non-string reply
            // is passed to the lookup as null.
            CurrentStatus = EnumDesc<PlayerStatus>.GetValueOrDefault(sendOrderOp.ResponseOrder.Data as string);

            FinalizeExecution(OperationState.Success);
        }
    }
}
