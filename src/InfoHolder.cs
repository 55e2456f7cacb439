/*
 * Holds session state as statics: the logged-in player's info, the current enemy and battle role,
 * battle records and a queue of social events. Player info is set once at login as a clone and
 * handed out either directly or as a copy. Changes are made on a copy and sent with
 * UploadPlayerInfo, which allows one upload at a time and, on success, swaps in the info the
 * server returns. Each swap compares the old and new info and queues social events, which
 * GetEvents drains.
 */
using System.Collections.Generic;
using System.Linq;

public class InfoHolder
{
    private const string UploadInfoErrorMsg = "Upload profile error,\ncheck connection";

    public static int NetworkGroup;
    public static bool IsCurrentPlayerChallenger;
    public static AfterBattleStatus afterBattleStatus;

    public static BattleRecordsManager battleRecordsManager;

    private static PlayerInfo _playerInfo;
    /// <summary>
    /// Non-null while an upload is in flight, so it doubles as the busy flag.
    /// </summary>
    private static System.Action<bool> _playerInfoUploadCallback;

    private static PlayerInfo _deferredPlayerInfo;

    public static PlayerInfo EnemyInfo;

    /// <summary>
    /// Filled by FindChanges and emptied by GetEvents or ClearEvents.
    /// </summary>
    private static List<SocialEvents.SocialEvent> events = new List<SocialEvents.SocialEvent>();

    public static event System.Action<bool> OnDeferredUpload;

    [System.Obsolete]
    public static bool NotifyOthers { get; set; }

    public static void RaiseOnDeferredUploadEvent(bool state)
    {
        if (OnDeferredUpload != null)
        {
            OnDeferredUpload(state);
        }
    }

    public static PlayerInfo PlayerInfoForDeferredUploading
    {
        get { return _deferredPlayerInfo; }
        // A non-null value makes sure a monitor object exists, creating one if none is found; null
        // only clears the stored value.
        set
        {
            if (value != null)
            {
                InfoHolderDeferredUploadingMonitor monitor = UnityEngine.Object.FindObjectOfType<InfoHolderDeferredUploadingMonitor>();
                if (monitor == null)
                {
                    UnityEngine.GameObject obj = new UnityEngine.GameObject("InfoHolderDeferredUploadingMonitor");
                    obj.AddComponent<InfoHolderDeferredUploadingMonitor>();
                    GlobalInstance.SetGlobal(obj);
                }
            }

            _deferredPlayerInfo = value;
        }
    }

    public static PlayerInfo GetPlayerInfo()
    {
        if (_playerInfo == null)
        {
            // Only logs; the null is still returned.
            UnityEngine.Debug.LogError("PlayerInfo on login not attach");
        }

        return _playerInfo;
    }

    public static PlayerInfo GetPlayerInfoAsCopy()
    {
        if(_playerInfo == null)
        {
            UnityEngine.Debug.LogError("PlayerInfo on login not attach");
            return null;
        }

        // A clone, so callers can change and upload it; UploadPlayerInfo refuses the cached
        // instance itself.
        return _playerInfo.Clone();
    }

    public static PlayerInfo GetEnemyInfo()
    {
        return EnemyInfo;
    }

    /// <summary>
    /// call on login success
    /// </summary>
    /// <param name="info"></param>
    public static void SetInitialPlayerInfo(PlayerInfo info)
    {
        if(info == null)
        {
            throw new UnityEngine.UnityException("info is null");
        }

        // A second call while info is held keeps the old info and battle records; ClearPlayerInfo
        // has to run first.
        if (_playerInfo == null)
        {
            _playerInfo = info.Clone();
            battleRecordsManager = new BattleRecordsManager();
        }
        else
        {
            UnityEngine.Debug.LogWarning("Player Is Already Assigned At Logging In");
        }
    }

    /// <summary>
    /// clear on logout success
    /// </summary>
    public static void ClearPlayerInfo()
    {
        // battleRecordsManager is left in place until the next SetInitialPlayerInfo replaces it.
        _playerInfo = null;
    }
    
    public static bool IsAlreadyUploading()
    {
        return _playerInfoUploadCallback != null;
    }
    
    public static BackendService.IAsyncOperation UploadPlayerInfo(PlayerInfo updatedInfo, System.Action<bool> callback)
    {
        // Throws instead of queuing while an upload is in flight; IsAlreadyUploading lets callers
        // check first.
        if (_playerInfoUploadCallback != null)
        {
            throw new UnityEngine.UnityException("Already in upload state");
        }

        if(updatedInfo == null)
        {
            throw new UnityEngine.UnityException("updatedInfo is null");
        }

        if(callback == null)
        {
            throw new UnityEngine.UnityException("callback is null");
        }

        PlayerInfo cachedInfo = GetPlayerInfo();
        
        // A reference check, so the caller must pass a copy such as one from GetPlayerInfoAsCopy.
        if(cachedInfo == updatedInfo)
        {
            throw new UnityEngine.UnityException("Try to upload same instance, need copy");
        }

        _playerInfoUploadCallback = callback;

        BackendService.IAsyncOperation complition = ServerHelper.Server.SetPlayerInfo(updatedInfo);
        complition.OnDone += (op) =>
        {
            bool success = op.OperationState == BackendService.OperationState.Success;
            
            // With no player info held (after logout, or before login) there is nothing to compare
            // with or to replace.
            if(success && op.ReturnValue != null && _playerInfo != null)
            {
                // Compared before the replacement, so the events reflect the change from the
                // previously cached info to the server's.
                FindChanges(_playerInfo, op.ReturnValue as PlayerInfo);
                _playerInfo = op.ReturnValue as PlayerInfo;
            }

            // The callback is cleared before it is called, so it can start a new upload.
            var action = _playerInfoUploadCallback;
            _playerInfoUploadCallback = null;
            action(success);

            if (!success)
            {
                UnitySingleton<ToastManager>.Instance.ShowToast(UploadInfoErrorMsg);
            }
        };

        complition.Start();

        return complition;
    }

    private static void FindChanges(PlayerInfo oldInfo, PlayerInfo newInfo)
    {
        if(oldInfo.level != newInfo.level)
        {
            events.Add(new SocialEvents.LevelUp());
        }

        // Items compare by store item Id only.
        var comparer = new ValueComparer<ItemInfo>(new System.Func<ItemInfo, object>[] {
            (item) => item.StoreItem.Id
        });

        // Only the first newly gained weapon yields an event, even if several arrived.
        ItemInfo newWeapon = newInfo.inventory.GetItemsOfType(StoreItemType.Weapon).Except(oldInfo.inventory.GetItemsOfType(StoreItemType.Weapon), comparer).FirstOrDefault<ItemInfo>();
        if(newWeapon != null)
        { 
            events.Add(new SocialEvents.BuyNewWeapon(newWeapon));
        }

        // Free customizations, with both prices zero, don't count.
        ItemInfo newVanity = newInfo.inventory.GetItemsOfType(StoreItemType.Customization).Except(oldInfo.inventory.GetItemsOfType(StoreItemType.Customization), comparer).Where(item=> { return (item.StoreItem.redGoldPrice + item.StoreItem.yellowGoldPrice) != 0; }).FirstOrDefault<ItemInfo>();
        if(newVanity != null)
        { 
            events.Add(new SocialEvents.BuyNewCustomization(newVanity));
        }

        if (newInfo.inventory.hotItem != null && !comparer.Equals(oldInfo.inventory.hotItem, newInfo.inventory.hotItem))
        {
            events.Add(new SocialEvents.RewardedHotItem());
        }

        // E.g. going from 19 to 20 wins fires the event, while 20 to 21 doesn't.
        if(newInfo.wins > oldInfo.wins && newInfo.wins % 10 == 0)
        {
            events.Add(new SocialEvents.TenWins());
        }

        // Fires on crossing a multiple of 5, e.g. 9 to 11 headshots is 1 to 2 in integer division.
        if(newInfo.headshots / 5 > oldInfo.headshots / 5)
        {
            events.Add(new SocialEvents.FiveHeadshots());
        }

        // Compares the new current streak with the old longest streak.
        if(newInfo.winningStreak > oldInfo.longestWinningStreak)
        {
            events.Add(new SocialEvents.WinStreak());
        }

        // E.g. 950 to 1020 total coins fires the event, while 1020 to 1500 doesn't.
        if(newInfo.totalYellowCoins / 1000 > oldInfo.totalYellowCoins / 1000)
        {
            events.Add(new SocialEvents.ThousandYellowCoins());
        }

        if (newInfo.totalRedCoins / 100 > oldInfo.totalRedCoins / 100)
        {
            events.Add(new SocialEvents.HundredRedCoins());
        }
    }

    public static SocialEvents.SocialEvent[] GetEvents()
    {
        // Keeps one event per Event value, the last one queued, then empties the queue.
        var eventsToSend = events.GroupBy(e => e.Event).Select(group => group.Last()).ToArray();
        events.Clear();
        
        return eventsToSend;
    }

    public static void ClearEvents()
    {
        events.Clear();
    }
}
