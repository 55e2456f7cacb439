/*
 * Unity singleton behaviour that provides the rewards API once the user is logged in. DeleteReward
 * and GetRewards each return a new, independent operation object.
 */
using System;
using BackendService.Implementation;
using SimpleJsonLibrary;

namespace BackendService.Rewards.Implementation
{
    public class RewardServer : SingletonBehaviour<RewardServer, RewardServerAPI>, IService, RewardServerAPI
    {
        void Awake()
        {
            // Without a logged-in session, the component destroys its own GameObject at once and
            // the counters are never reset.
            if (ServerHelper.Server.SessionStatus != SessionStatus.LoggedIn)
            {
                UnityEngine.Debug.LogError("You must be logged in to access RewardServer!");
                UnityEngine.Object.DestroyImmediate(gameObject);
                return;
            }
            NotObservedRedCoins = 0;
            NotObservedYellowCoins = 0;
        }

        #region IService Members

        /// <summary>
        /// Takes incoming orders and ignores them all.
        /// </summary>
        public void ProcessOrder(Order order)
        {
        }

        #endregion

        #region RewardServerAPI Members

        /// <summary>
        /// Plain counters that start at zero in Awake and are changed only by callers.
        /// </summary>
        public int NotObservedRedCoins
        { get; set; }
        public int NotObservedYellowCoins
        { get; set; }

        /// <summary>
        /// Each call creates a new RewardDeleter, and nothing is cached.
        /// </summary>
        public IAsyncOperation DeleteReward(Reward reward)
        {
            return new RewardDeleter(reward);
        }

        public IAsyncOperation GetRewards()
        {
            return new RewardsFetcher();
        }

        #endregion
    }
}
