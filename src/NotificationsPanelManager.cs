/*
 * Keeps a local copy of the notification server's list and shows the unseen entries as clickable
 * rows in an NGUI grid inside a sliding panel. OnConstruct caches sibling components and child
 * widgets, and Start subscribes to the server's change event and runs one sync. Each sync first
 * compares the incoming list with the cached one to decide whether to start the blinker, then
 * replaces the cache and rebuilds the grid through a coroutine. Every row's GameObject is named
 * after its index in Notifications, and click handlers parse UIButton.current.name back into that
 * index, so the list must keep its order between a rebuild and a click. Open, Close and Update
 * keep SaloonManager.IsGUIOn in step with the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BackendService;
using BackendService.Notification;
using BackendService.Notification.Implementation;
using UnityEngine;

public class NotificationsPanelManager : UnitySingleton<NotificationsPanelManager>
{
    /// <summary>
    /// While true, ClearNotifications leaves the grid child named "zMore" in place instead of
    /// destroying it.
    /// </summary>
    private bool isThereMore = true;

    public GameObject notOnDragger;
    public GameObject notOffDragger;
    public GameObject notPanel;
    public GameObject wait;
    public GameObject textTypeNotification;
    public GameObject requestTypeNotification;
    /// <summary>
    /// Static, so it outlives this object across the move to the store scene; ShowStoreItem sets it
    /// from a notification's StoreItemName.
    /// </summary>
    public static StoreItem SelectedStoreItem = null;

    /// <summary>
    /// True from SeeMoreClicked until its operation completes; Update shows the wait object while
    /// it is set, and repeat clicks are ignored.
    /// </summary>
    private bool isFetching;


    private enum FacebookAction
    {
        Like,
        Invite
    }

    /// <summary>
    /// Open/closed state used by Toggle and Update; Open and Close each flip it rather than set a
    /// fixed value, and Open leaves it untouched when it returns early.
    /// </summary>
    private bool toggle = false;
    TweenColor notBlinker = null;
    private SaloonManager saloonManager;
    private PlayerProfileUI playerStatsGUI;
    private FriendsListGUIManager friendsManager;
    private UIGrid grid;


    /// <summary>
    /// Treats two notifications as equal when their IDs match.
    /// </summary>
    private static ValueComparer<BackendService.Notification.Notification> NotificationIDComparer =
    new ValueComparer<BackendService.Notification.Notification>(n => n.ID);

    /// <summary>
    /// Treats two notifications as equal when timestamp (to the millisecond), type, other username,
    /// reward text and store item name all match; At must hold a value, since .Value is read.
    /// </summary>
    private static ValueComparer<BackendService.Notification.Notification> NotificationContentComparer = new ValueComparer
        <BackendService.Notification.Notification>(
            n => n.At.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
            n => n.Type,
            n => n.OtherUsername,
            n => n.RewardNotificationText,
            n => n.StoreItemName);


    /// <summary>
    /// Follows notOnDragger, which Open activates and Close deactivates.
    /// </summary>
    public bool IsOpen
    {
        get
        {
            return notOnDragger.activeSelf;
        }
    }
    /// <summary>
    /// Positions in this list are the names given to grid rows, so click handlers index it with a
    /// parsed row name.
    /// </summary>
    public List<BackendService.Notification.Notification> Notifications
    {
        get;
        private set;
    }

    /// <summary>
    /// Expects SaloonManager, FriendsListGUIManager and PlayerProfileUI on the same GameObject, and
    /// children named "Notifications" (with TweenColor) and "Grid" (with UIGrid) under notPanel.
    /// </summary>
    protected override void OnConstruct()
    {
        saloonManager = transform.GetComponent<SaloonManager>();
        friendsManager = transform.GetComponent<FriendsListGUIManager>();
        playerStatsGUI = transform.GetComponent<PlayerProfileUI>();
        notBlinker = Utils.FindChild(notPanel.transform,"Notifications").GetComponent<TweenColor>();
        grid = Utils.FindChild(notPanel.transform, "Grid").GetComponent<UIGrid>();
        Notifications = new List<BackendService.Notification.Notification>();
    }

    // Use this for initialization
    void Start()
    {
        Prepare();
    }

    /// <summary>
    /// Calls the handler once straight after subscribing, so the grid shows whatever the server
    /// already holds before any change event fires.
    /// </summary>
    void Prepare()
    {

        ServerHelper.NotificationServer.OnNotificationsChanged += OnNotificationsChanged;
        OnNotificationsChanged();
    }

    /// <summary>
    /// Adds locally without contacting the server and blinks whatever the entry's Seen flag; the
    /// next OnNotificationsChanged replaces the list with the server's, so the entry stays only if
    /// the server has it too.
    /// </summary>
    public void PushNotification(BackendService.Notification.Notification newNotification)
    {
        Notifications.Add(newNotification);
        UpdateGrid();
        NotifyBlinker();
    }

    void OnNotificationsChanged()
    {
        // Must run before Clear, because it compares the server list against the old cache.
        if (FindRealNotificationChange())
        {
            NotifyBlinker();
        }
        Notifications.Clear();
        Notifications.AddRange(ServerHelper.NotificationServer.Notifications);
        UpdateGrid();
    }

    /// <summary>
    /// Finds server entries that are neither cached by ID nor content-matches of cached ID-0
    /// entries, and reports whether any of them is unseen. Example: cache {5, A with ID 0}, server
    /// {5, 7 with A's content, 8}; the ID pass leaves {7, 8}, the content pass drops 7, so the
    /// result is true only if 8 is unseen. The newIDs query is lazy, but it is evaluated inside
    /// Any, before the caller clears the cache.
    /// </summary>
    private bool FindRealNotificationChange()
    {
        var newIDs = Notifications.Where(n => n.ID == 0);
        return ServerHelper.NotificationServer.Notifications.Except(Notifications,NotificationIDComparer).Except(newIDs,NotificationContentComparer).Any(n => !n.Seen);

    }

    void ClearNotifications()
    {

        // Destroy defers removal until after the current frame's update, so childCount and
        // GetChild indices stay stable through this loop.
        for (int i = 0; i < grid.transform.childCount; ++i)
        {
            GameObject child = grid.transform.GetChild(i).gameObject;
            if (child.name.CompareTo("zMore") == 0 && isThereMore)
            {
                continue;
            }
            Destroy(child);

        }
    }

    void OnProfileLoadingDone(IAsyncOperation obj)
    {
        if (obj.OperationState == OperationState.Success)
        {
            friendsManager.CreateFriendProfile((PlayerInfo)obj.ReturnValue, true);
        }
    }

    /// <summary>
    /// Walks Notifications from last to first and creates a row only for unseen entries, each named
    /// after its list index rather than its grid position.
    /// </summary>
    IEnumerator UpdateNotificationsGrid()
    {
        ClearNotifications();
        for (int i = Notifications.Count - 1; i >= 0; i--)
        {
            BackendService.Notification.Notification notification = Notifications[i];
            if (!notification.Seen)
            {
                InstantiateNotification(i, notification);
            }
        }
        // Waits for end of frame so the rows destroyed above are gone before the grid repositions
        // its children.
        yield return new WaitForEndOfFrame();
        grid.repositionNow = true;
    }

    /// <summary>
    /// Maps a notification type to row colour, text and the name of the handler method on this
    /// component; an unknown type logs an error and leaves the defaults (yellow, empty text, empty
    /// method name).
    /// </summary>
    private void CategorizeNotification(BackendService.Notification.Notification notification, out Color color, out string msg, out string methodName, out bool isFriendRequest)
    {
        color = Color.yellow;
        msg = string.Empty;
        methodName = string.Empty;
        isFriendRequest = false;
        switch (notification.Type)
        {
            case NotificationType.WeaponHighlight:
                color = Color.yellow;
                msg = string.Format("{0} is now available at the store", notification.StoreItemName);
                methodName = "ShowStoreItem";
                break;
            case NotificationType.PowerUpHighlight:
                color = Color.yellow;
                msg = string.Format("{0} is now available at the store", notification.StoreItemName);
                methodName = "ShowStoreItem";
                break;
            case NotificationType.CustomizationHighlight:
                color = Color.yellow;
                msg = string.Format("{0} is now available at the store", notification.StoreItemName);
                methodName = "ShowStoreItem";
                break;
            case NotificationType.FriendAccepted:
                color = Color.green;
                msg = string.Format("{0} accepted your friendship request", notification.OtherUsername);
                methodName = "ShowPlayerProfile";
                break;
            case NotificationType.FriendRequest:
                color = Color.green;
                msg = string.Format("{0} sent you a friendship request", notification.OtherUsername);
                methodName = "ShowPlayerProfileAsNotSeen";
                isFriendRequest = true;
                break;
            case NotificationType.ChatMessage:
                color = Color.green;
                msg = string.Format("{0} sent you a chat message", notification.OtherUsername);
                methodName = "StartPrivateChat";
                break;
            case NotificationType.Reward:
                color = Color.yellow;
                msg = notification.RewardNotificationText;
                methodName = "OnRewardClicked";
                break;
            case NotificationType.HotItemReward:
                color = Color.yellow;
                msg = notification.RewardNotificationText;
                methodName = "OnHotItemRewardClicked";
                break;
            case NotificationType.FacebookLikeRequest:
                color = Color.green;
                msg = "Like our facebook page to get 100 yellow coins for free";
                methodName = "OnFacebookLikeClicked";
                break;
            case NotificationType.FacebookInviteRequest:
                color = Color.green;
                msg = "Invite your friends to get 50 yellow coins for each friend you invite";
                methodName = "OnFacebookInviteClicked";
                break;
            default:
                Debug.LogError("Unknown NotificationType");
                return;
        }
    }

    void InstantiateNotification(int index, BackendService.Notification.Notification notification)
    {
        Color color;
        string msg, methodName;
        bool isFriendRequest;

        CategorizeNotification(notification, out color, out msg, out methodName, out isFriendRequest);

        GameObject n;

        // Friend requests use the request prefab, whose Accept and Reject buttons are renamed to
        // the other username.
        if (isFriendRequest)
        {
            n = Instantiate(requestTypeNotification) as GameObject;

            Transform accept = Utils.FindChild(n.transform, "Accept");
            Transform reject = Utils.FindChild(n.transform, "Reject");

            accept.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "AcceptFriendRequest"));
            reject.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "RejectFriendRequest"));

            var username = notification.OtherUsername;

            accept.name = username;
            reject.name = username;
        }
        else
        {
            n = Instantiate(textTypeNotification) as GameObject;
        }

        n.name = index.ToString();
        n.transform.parent = grid.transform;
        n.transform.localPosition = Vector3.zero;
        // Both prefabs take the request prefab's scale.
        n.transform.localScale = requestTypeNotification.transform.localScale;
        // Links the row to the draggable panel that parents the grid, so dragging a row scrolls
        // the list.
        n.GetComponent<UIDragPanelContents>().draggablePanel = grid.transform.parent.GetComponent<UIDraggablePanel>();

        UILabel text = n.GetComponent<UILabel>();

        text.text = msg;
        text.color = color;

        // The click delegate is bound by method name to this component, so each name returned by
        // CategorizeNotification has to match a method here.
        n.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, methodName));
    }

    [Obsolete("Friendship system dropped.")]
    void AcceptFriendRequest() { }

    [Obsolete("Friendship system dropped.")]
    void RejectFriendRequest() { }

    [Obsolete("Private chat dropped.")]
    public void StartPrivateChat() { }

    [Obsolete("Friendship system dropped.")]
    public void ShowPlayerProfileAsNotSeen() { }

    [Obsolete("Friendship system dropped.")]
    public void ShowPlayerProfile() { }

    /// <summary>
    /// Closes this panel before opening the profile dialog; OpenDialog itself also marks every
    /// Reward notification as seen.
    /// </summary>
    public void OnRewardClicked()
    {
        Close();
        playerStatsGUI.OpenDialog();
        MarkNotificationAsSeen(UIButton.current.name);
    }
    public void OnHotItemRewardClicked()
    {
        saloonManager.ShowHotItemDialog();
        MarkNotificationAsSeen(UIButton.current.name);
    }

    public void OnFacebookLikeClicked()
    {
        OnFacebookAction(FacebookAction.Like);
    }

    public void OnFacebookInviteClicked()
    {
        OnFacebookAction(FacebookAction.Invite);
    }

    private void OnFacebookAction(FacebookAction action)
    {
        // Read first, because UIButton.current refers to the clicked button only while the click
        // is being handled; the name is the row's list index.
        string notName = UIButton.current.name;

        IFacebookAccount facebookAccount = ServerHelper.Server.GetMySocialAccount(SocialService.Facebook) as IFacebookAccount;

        if (facebookAccount == null)
        {
            return;
        }

        int notIndex = int.Parse(notName);

        // The notification object is captured now, so the completion callback marks the right
        // entry even if the list is rebuilt in the meantime.
        BackendService.Notification.Notification notification = Notifications[notIndex];

        saloonManager.SetMyPlayerBusy(true);

        IAsyncOperation op = action == FacebookAction.Like ? facebookAccount.LikeFacebookPage() : facebookAccount.InviteFriends();

        // Runs through OutOfAppOperation, which switches scenes while the Facebook request is in
        // progress; rewards are checked and the entry marked seen only when the request succeeds
        // and returns true.
        OutOfAppOperation.Execute(op,
            (IAsyncOperation o) =>
            {
                if (op.OperationState == OperationState.Success && (bool)op.ReturnValue == true)
                {
                    new RewardsGiver().CheckForRewards();
                    ServerHelper.NotificationServer.MarkAsSeen(notification).Start();
                }
            });
    }

    public void ShowStoreItem()
    {
        UIButton button = UIButton.current;

        // Looks up the store item by the notification's item name and marks the entry seen before
        // leaving for the store scene.
        SelectedStoreItem = Store.GetInstance().FindSingleStoreItemByGuiName(Notifications[int.Parse(button.name)].StoreItemName);

        MarkNotificationAsSeen(button.name);

        UnitySingleton<SceneTraversal>.Instance.MoveToStoreScene();
    }

    public void UpdateGrid()
    {
        // Stopping by string only affects coroutines started by string, which is why both calls
        // use the name; a rebuild still waiting for end of frame is cancelled and replaced.
        StopCoroutine("UpdateNotificationsGrid");
        StartCoroutine("UpdateNotificationsGrid");
    }

    /// <summary>
    /// Parses a row name back to a list index; the grid rebuild runs straight after the request
    /// starts, not when it completes.
    /// </summary>
    void MarkNotificationAsSeen(string notName)
    {
        int notIndex = int.Parse(notName);
        IAsyncOperation markAsSeenOp = ServerHelper.NotificationServer.MarkAsSeen(Notifications[notIndex]);
        markAsSeenOp.Start();
        UpdateGrid();
    }


    public void Toggle()
    {
        if (!toggle)
        {
            Open();
        }
        else
        {
            Close();
        }
    }


    public void Open(string withUsername=null)
    {
        // Refuses to open while another GUI holds IsGUIOn.
        if (saloonManager.IsGUIOn) { return; }
        notOnDragger.SetActive(true);
        notOffDragger.SetActive(false);
        notPanel.GetComponent<TweenPosition>().Toggle();
        // Opening stops the blinker and resets its label to white.
        notBlinker.enabled = false;
        notBlinker.GetComponent<UILabel>().color = Color.white;
        UICamera.selectedObject = null;
        toggle = !toggle;

    }


    public void Close()
    {
        notOnDragger.SetActive(false);
        notOffDragger.SetActive(true);
        notPanel.GetComponent<TweenPosition>().Toggle();
        notBlinker.enabled = false;
        // Clearing IsGUIOn only lasts because toggle flips to false below; otherwise Update would
        // set it again next frame.
        saloonManager.IsGUIOn = false;

        toggle = !toggle;
    }



    public void NotifyBlinker()
    {
        // Blinking starts only while the blinker sits above its parent's origin.
        if (notBlinker.transform.localPosition.y > 0)
        {
            notBlinker.enabled = true;
        }
    }


    void Update()
    {
        if (isFetching)
        {
            wait.SetActive(true);
        }
        else
        {
            wait.SetActive(false);
        }

        // While the panel is open, IsGUIOn is forced on every frame.
        if (!toggle)
        {
            return;
        }
        saloonManager.IsGUIOn = true;

    }


    public void SeeMoreClicked()
    {
        if (isFetching) { return; }
        // Asks for three older notifications; OnDone is attached before Start so an immediate
        // completion still clears isFetching.
        IAsyncOperation fetchingOp = ServerHelper.NotificationServer.GetOlderNotifications(3);
        fetchingOp.OnDone += operation_OnDone;
        isFetching = true;
        fetchingOp.Start();
    }
    void requestOperation_OnDone(IAsyncOperation obj)
    {
        if (obj.OperationState == OperationState.Success)
        {

        }
        if (obj.OperationState == OperationState.Fail)
        {
            Debug.LogError(obj.Exception.Message);
        }
    }

    void operation_OnDone(IAsyncOperation op)
    {
        // Clears the flag whether the fetch succeeded or failed.
        isFetching = false;
    }

    protected override void OnDestruct()
    {
        // Unsubscribes only while the notification server singleton still exists.
        if (NotificationServer.NotificationServerSingleton != null)
        {
            ServerHelper.NotificationServer.OnNotificationsChanged -= OnNotificationsChanged;
        }
    }
}
