/*
 * Deletes one reward as an asynchronous operation by sending a RewardsDelete order that carries
 * the reward's ID. The operation ends in Success only when the send succeeds and the response data
 * equals ServerHelper.ResultOK.
 */
using System;
using System.Collections.Generic;
using BackendService.Implementation;
using SimpleJsonLibrary;
using System.Collections;

namespace BackendService.Rewards.Implementation
{
    public class RewardDeleter : Operation
    {
        private Reward rewardToDelete;

        public RewardDeleter(Reward rewardToDelete)
        {
            this.rewardToDelete = rewardToDelete;
        }

        protected override System.Collections.IEnumerator MainRoutine()
        {
            OrderSender orderSender = new OrderSender(
                    Service.Rewards,
                    Command.RewardsDelete,
                    rewardToDelete.ID
                );
            yield return orderSender;

            // Calling Equals on ResultOK keeps a null Data from throwing, and any reply other than
            // "OK" counts as a failure.
            if (orderSender.OperationState == OperationState.Fail || 
                !ServerHelper.ResultOK.Equals(orderSender.ResponseOrder.Data))
            {
                FinalizeExecution(OperationState.Fail, new Exception("Error Deleting Reward!"));
                yield break;
            }

            FinalizeExecution(OperationState.Success);
        }
    }
}
