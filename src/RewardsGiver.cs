/*
 * Applies the player's pending server-side rewards. CheckForRewards starts a coroutine that
 * fetches the rewards, waits until no player-info upload is running or queued, and copies the
 * player info. It then applies each reward to that copy by reward type, collecting a notification
 * and marking the reward as processed. If anything changed, the copy is uploaded. After that, each
 * processed reward is deleted on the server and each notification is added one by one. The lists,
 * the copy and the save flag are reset at the start of every run, while the coroutine handle is
 * static, so only one run is alive at a time across all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BackendService;
using static BackendService.Implementation.Server;
using BackendService.Notification;
using BackendService.Rewards;
using UnityEngine;

public class RewardsGiver
{
    /// <summary>
    /// Notifications built by the reward handlers, sent only after the save step.
    /// </summary>
    private List<Notification> notifications = new List<Notification>();
    /// <summary>
    /// Rewards that were applied successfully; only these are deleted from the server.
    /// </summary>
    private List<Reward> processedRewards = new List<Reward>();
    /// <summary>
    /// The copy that the handlers edit; nothing changes server-side until SavePlayerInfo uploads
    /// it.
    /// </summary>
    private PlayerInfo playerInfo;
    /// <summary>
    /// Set by any handler that changed the copy, so an upload happens only when needed.
    /// </summary>
    private bool shouldSavePlayerInfo;
    private static ExtendedCoroutine coroutine;

    public void CheckForRewards()
    {
        // A call made while a run is alive returns without queueing a second check.
        if (coroutine != null && coroutine.IsAlive)
            return;
        coroutine = new ExtendedCoroutine(CheckingCoroutine());
        ServerSingleton.StartCoroutine(coroutine);
    }

    private IEnumerator CheckingCoroutine()
    {
        // The instance can be reused, so state from an earlier run is cleared first.
        shouldSavePlayerInfo = false;
        notifications.Clear();
        processedRewards.Clear();
        IAsyncOperation getRewardsOp = ServerHelper.RewardServer.GetRewards();
        yield return getRewardsOp;
        // The `as` cast gives null for a missing or wrongly typed result, and the run then ends
        // with nothing applied.
        var rewards = getRewardsOp.ReturnValue as IEnumerable<Reward>;
        if (rewards == null)
        {
            yield break;
        }
        // The copy is taken once no upload is in flight or waiting (such as the Store's deferred
        // one), so the rewards are added to the latest info.
        while (InfoHolder.IsAlreadyUploading() || InfoHolder.PlayerInfoForDeferredUploading != null)
            yield return null;
        playerInfo = InfoHolder.GetPlayerInfoAsCopy();
        foreach (Reward reward in rewards)
        {
            // Each reward is handled on its own; a failure in one is logged and does not stop the
            // others.
            ProcessReward(reward);
        }
        // If every reward failed or produced no item, the flag stays false and no upload is made.
        if (shouldSavePlayerInfo)
        {
            yield return SavePlayerInfo(playerInfo);
        }
        foreach (Reward processedReward in processedRewards)
        {
            // Deletions are started without being awaited. Rewards that threw or gave no item are
            // not in the list, so they remain on the server for the next check.
            DeleteReward(processedReward);
        }
        foreach (Notification notification in notifications)
        {
            // Each notification is awaited before the next one is sent.
            yield return ServerHelper.NotificationServer.AddNewNotification(notification);
        }
    }

    private IEnumerator SavePlayerInfo(PlayerInfo playerInfo)
    {
        IAsyncOperation saveOp = InfoHolder.UploadPlayerInfo(playerInfo, delegate { });
        yield return saveOp;
        // A failed upload yields an ExtendedCoroutine.Stopper instead of going straight on to
        // raise the deferred-upload event.
        if (saveOp.OperationState == OperationState.Fail)
        {
            yield return new ExtendedCoroutine.Stopper();
        }
        InfoHolder.RaiseOnDeferredUploadEvent(true);
    }

    private void ProcessReward(Reward reward)
    {
        // Null entries in the server list are skipped silently.
        if (reward == null)
            return;
        Debug.Log("Processing Reward of Type:" + reward.Event);
        // A wrong cast or an unknown Event type throws and is logged here with the reward ID. The
        // reward is then never added to processedRewards, so it is not deleted.
        try
        {
            switch (reward.Event)
            {
                case RewardEvent.ContinuousLogIn:
                    ContinuousReward((ContinuousLogInReward) reward);
                    break;
                case RewardEvent.NonContinuousLogIn:
                    ConsolationReward((NonContinuousLogInReward) reward);
                    break;
                case RewardEvent.FacebookLike:
                    FacebookLikeReward((FacebookLikeReward) reward);
                    break;
                case RewardEvent.FacebookInvite:
                    FacebookInviteReward((FacebookInviteReward) reward);
                    break;
                default:
                    throw new Exception("Invalid Reward Type!");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't Process Reward: " + reward.ID + " Ex:" + e);
        }
    }

    public void DeleteReward(Reward reward)
    {
        IAsyncOperation deleteRewardOp = ServerHelper.RewardServer.DeleteReward(reward);
        deleteRewardOp.OnDone += op =>
        {
            if (op.OperationState == OperationState.Fail)
                Debug.Log(op.Exception.Message);
        };
        deleteRewardOp.Start();
    }

    private void ContinuousReward(ContinuousLogInReward reward)
    {
        int yellowCoins = 0;
        int redCoins = 0;
        // Tiers by streak: above 30 gives 150 yellow and 1 red, 8 to 30 gives 100 yellow, and 7 or
        // less gives 50 yellow. For example, a streak of 31 gives 150 and 1, while a streak of 30
        // gives 100 and 0.
        if (reward.DaysStreak > 30)
        {
            yellowCoins = 150;
            redCoins = 1;
        }
        else if (reward.DaysStreak > 7)
        {
            yellowCoins = 100;
        }
        else
        {
            yellowCoins = 50;
        }
        // Both the current balance and the lifetime total rise by the same amount.
        playerInfo.inventory.redCoins += redCoins;
        playerInfo.totalRedCoins += redCoins;
        playerInfo.inventory.yellowCoins += yellowCoins;
        playerInfo.totalYellowCoins += yellowCoins;
        // These counters live on the reward server helper rather than on the copy, so they change
        // even if the upload later fails.
        ServerHelper.RewardServer.NotObservedRedCoins += redCoins;
        ServerHelper.RewardServer.NotObservedYellowCoins += yellowCoins;
        shouldSavePlayerInfo = true;
        string template = "Congrats! You got {0} Yellow Coins, playing daily would get you even more";
        // Both templates get the same two arguments; String.Format ignores {1} when the template
        // has only {0}.
        if (redCoins > 0)
            template = "Congrats! You got {0} Yellow Coins and {1} Red Coins, keep it up";
        notifications.Add(new Notification(
                              NotificationType.Reward,
                              rewardNotificationText: String.Format(template, yellowCoins, redCoins),
                              at: reward.At));
        processedRewards.Add(reward);
    }

    private void ConsolationReward(NonContinuousLogInReward reward)
    {
        ItemInfo itemInfo;
        // Tiers by days absent: above 10 gives a gender-specific item, 6 to 10 gives one of two
        // potions, and 5 or less gives one of two other items. Within a tier, Random.value > 0.5
        // picks between the two choices with roughly even odds.
        if (reward.DaysAbscent > 10)
        {
            if (playerInfo.Gender == Gender.Female)
            {
                itemInfo = playerInfo.inventory.PurchaseHotItem<HotItems>(UnityEngine.Random.value > 0.5f
                                                                              ? HotItems.FemaleGhostLockHotItem
                                                                              : HotItems.FemaleAddHorseSpeedItem);
            }
            else
            {
                itemInfo = playerInfo.inventory.PurchaseHotItem<HotItems>(UnityEngine.Random.value > 0.5f
                                                                              ? HotItems.GhostLockHotItem
                                                                              : HotItems.AddHorseSpeedHotItem);
            }
        }
        else if (reward.DaysAbscent > 5)
        {
            itemInfo = playerInfo.inventory.PurchaseHotItem<HotItems>(UnityEngine.Random.value > 0.5f
                                                                          ? HotItems.SonientPotionHotItem
                                                                          : HotItems.ChillPotionHotItem);
        }
        else
        {
            itemInfo = playerInfo.inventory.PurchaseHotItem<HotItems>(UnityEngine.Random.value > 0.5f
                                                                          ? HotItems.HealPotionVer2HotItem
                                                                          : HotItems.ControllerScramblerHotItem);
        }
        // With no item returned, the reward is neither saved nor marked as processed, so it stays
        // on the server.
        if (itemInfo == null)
            return;
        shouldSavePlayerInfo = true;
        notifications.Add(new Notification(
                              NotificationType.HotItemReward,
                              rewardNotificationText:
                                  String.Format(
                                      "We missed you the past few days! Here is a {0} to show how much we did",
                                      itemInfo.Name,
                                      reward.DaysAbscent),
                              at: reward.At));
        processedRewards.Add(reward);
    }

    private void FacebookLikeReward(FacebookLikeReward reward)
    {
        // Liking the page gives a flat 100 yellow coins, added to balance, total and the
        // not-observed counter.
        int yellowCoins = 100;
        playerInfo.inventory.yellowCoins += yellowCoins;
        playerInfo.totalYellowCoins += yellowCoins;
        ServerHelper.RewardServer.NotObservedYellowCoins += yellowCoins;
        shouldSavePlayerInfo = true;
        notifications.Add(new Notification(
                              NotificationType.Reward,
                              rewardNotificationText:
                                  String.Format(
                                      "Congrats! You got {0} Yellow Coins, because you liked our page on Facebook",
                                      yellowCoins),
                              at: reward.At));
        processedRewards.Add(reward);
    }

    private void FacebookInviteReward(FacebookInviteReward reward)
    {
        // Pays 50 per friend, so 3 friends give 150. A count of 0 gives 0 coins but still produces
        // a notification and a deletion.
        int yellowCoins = 50*reward.FriendsCount;
        playerInfo.inventory.yellowCoins += yellowCoins;
        playerInfo.totalYellowCoins += yellowCoins;
        ServerHelper.RewardServer.NotObservedYellowCoins += yellowCoins;
        shouldSavePlayerInfo = true;
        notifications.Add(new Notification(
                              NotificationType.Reward,
                              rewardNotificationText:
                              String.Format(
                                  "Congrats! You got {0} Yellow Coins, because you invited {1} of your Facebook friends",
                                  yellowCoins,
                                  reward.FriendsCount),
                              at: reward.At));
        processedRewards.Add(reward);
    }
}
