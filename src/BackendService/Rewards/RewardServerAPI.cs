/*
 * Reward backend contract: settable counters of unobserved red and yellow coins, plus async fetch
 * and delete of rewards.
 */
namespace BackendService.Rewards {
	public interface RewardServerAPI {
        int NotObservedRedCoins { get; set; }
        int NotObservedYellowCoins { get; set; }
        IAsyncOperation GetRewards();
        IAsyncOperation DeleteReward(Reward reward);
	}
}
