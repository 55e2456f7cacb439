/*
 * Fetches the user's rewards with a RewardsGet order that carries no data, then parses each
 * element of the JSON array response into a Reward. ReturnValue exposes the parsed list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using BackendService.Implementation;
using SimpleJsonLibrary;

namespace BackendService.Rewards.Implementation
{
    public class RewardsFetcher : Operation
    {
        public RewardsFetcher() { }

        public IEnumerable<Reward> Rewards { get; private set; }

        /// <summary>
        /// Null until a fetch succeeds.
        /// </summary>
        public override object ReturnValue
        {
            get { return Rewards; }
        }

        protected override IEnumerator MainRoutine()
        {
            OrderSender orderSender = new OrderSender(
                Service.Rewards,
                Command.RewardsGet,
                null
            );
            yield return orderSender;

            // A failed send, or a response whose data is not a JSON array, fails the whole
            // operation.
            if (orderSender.OperationState == OperationState.Fail ||
                !(orderSender.ResponseOrder.Data is JsonArray))
            {
                FinalizeExecution(OperationState.Fail, new System.Exception("Error Recriving Rewards!"));
                yield break;
            }

            // Entries that FromJsonObject cannot parse come back null and are dropped, so one bad
            // reward does not fail the fetch; ToList materializes the results once.
            Rewards = ((JsonArray)orderSender.ResponseOrder.Data).Select(o => Reward.FromJsonObject(o)).Where(o => o != null).ToList();

            FinalizeExecution(OperationState.Success);
        }
    }
}
