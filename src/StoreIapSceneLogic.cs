/*
 * Builds the in-app purchase list and reacts to purchase results from the shared IapManager. Start
 * refreshes a cached copy of the player info, then fills the grid with unowned non-consumables
 * followed by every consumable, each wired to send its press back here. A press raises the loading
 * indicator and asks IapManager to buy. The manager's OnPurchased or OnNoPurchases event,
 * subscribed while the component is enabled, lowers it again. A purchase adds the manager's
 * pending red-coin count to the copy and uploads it.
 */
using UnityEngine;

public class StoreIapSceneLogic : MonoBehaviour
{
    #region Editor variables

    public VisualIapStoreItem StoreItemPrefab;
    public UIGrid ItemsRoot;

    #endregion

    #region Scene logic

    // cache
    private PlayerInfo _playerInfo;

    #endregion

    #region Mono

    // Use this for initialization
    void Start()
    {
        GetCachedPlayerInfo();
        GenerateItems();
    }

    void GetCachedPlayerInfo()
    {
        // A null copy is replaced by an empty PlayerInfo, so later coin additions always have an
        // object to work on.
        _playerInfo = InfoHolder.GetPlayerInfoAsCopy();
        if (_playerInfo == null) _playerInfo = new PlayerInfo();
    }

    void OnEnable()
    {
        UnitySingleton<IapManager>.Instance.OnPurchased += OnPurchased;
        UnitySingleton<IapManager>.Instance.OnNoPurchases += OnNoPurchases;
    }

    void OnDisable()
    {
        // Returns early when no IapManager instance exists, so unsubscribing only touches a
        // manager that is already there.
        if (!UnitySingleton<IapManager>.IsInstanceCreated()) return;

        UnitySingleton<IapManager>.Instance.OnPurchased -= OnPurchased;
        UnitySingleton<IapManager>.Instance.OnNoPurchases -= OnNoPurchases;
    }

    #endregion

    #region Scene visuals

    void GenerateItems()
    {
        foreach (Transform currTr in ItemsRoot.transform)
            Destroy(currTr.gameObject);

        Transform gridTr = ItemsRoot.transform;
        int iconOffset;

        iconOffset = 2;
        // Non-consumables all share icon 2 and are listed only while their token count is zero, so
        // owned ones drop out of the list.
        foreach (int itemID in IapManager.IapItems.NonConsumables)
        {
            // check bought items
            int itemCount = UnitySingleton<IapManager>.Instance.GetItemCount(IapManager.IapItems.FullList[itemID].TokenName);

            if (itemCount == 0)
            {
                VisualIapStoreItem visItem = Instantiate(StoreItemPrefab) as VisualIapStoreItem;
                // Setting transform.parent keeps the world scale, so the prefab's local scale is
                // saved here and restored after parenting.
                Vector3 scale = visItem.transform.localScale;
                visItem.ItemID = itemID;
                visItem.IconID = iconOffset;
                // The child count before parenting is this entry's index, padded to three digits;
                // with two children present the name is "002".
                visItem.gameObject.name = gridTr.childCount.ToString("D3");
                visItem.transform.parent = gridTr;
                visItem.transform.localScale = scale;
                visItem.GetComponent<UIButtonMessage>().target = gameObject;
            }
        }

        iconOffset = 1;

        foreach(int itemCategory in IapManager.IapItems.Consumables)
        {
            VisualIapStoreItem visItem = Instantiate(StoreItemPrefab) as VisualIapStoreItem;
            Vector3 scale = visItem.transform.localScale;
            visItem.ItemID = itemCategory;
            // Consumables get icons counting up from 1: the first gets 1, the second 2, and so on.
            visItem.IconID = iconOffset++;

            visItem.gameObject.name = gridTr.childCount.ToString("D3");
            visItem.transform.parent = gridTr;
            visItem.transform.localScale = scale;
            visItem.GetComponent<UIButtonMessage>().target = gameObject;
        }

        ItemsRoot.Reposition();

        ItemsRoot.GetComponent<UIDraggablePanel>().Invoke("ResetPosition", 0.01f);
    }

    void OnPurchased(PurchasableItem item)
    {
        UnitySingleton<ToastManager>.Instance.ShowToast(string.Format("New purchase\n\"{0}\"", item.name));

        _playerInfo.inventory.redCoins += UnitySingleton<IapManager>.Instance.RedCoinCount;
        _playerInfo.totalRedCoins += UnitySingleton<IapManager>.Instance.RedCoinCount;

        InfoHolder.UploadPlayerInfo(_playerInfo, (s) =>
        {
            // The callback replaces the cache with the holder's copy, whether or not the upload
            // succeeded.
            GetCachedPlayerInfo(); // sync cached data

            if(s)
            {
                // Zeroing only on success means a failed upload leaves the count pending, so the
                // next purchase event adds it again.
                UnitySingleton<IapManager>.Instance.RedCoinCount = 0;
            }

            OnNoPurchases();
        });
    }

    void OnNoPurchases()
    {
        UnitySingleton<LoadingIndicatorManager>.Instance.IsActive = false;
    }

    #endregion

    #region UI events

    public void OnIapItemPressed(GameObject sender)
    {
        // busy
        if (UnitySingleton<LoadingIndicatorManager>.Instance.IsActive)
            return;

        if (!UnitySingleton<IapManager>.Instance.IsAllowed)
        {
            UnitySingleton<IapManager>.Instance.ShowErrorInBilling();
            return;
        }

        // Lowered by OnNoPurchases, which also runs at the end of a purchase upload; while it is
        // raised, both press handlers return at once.
        UnitySingleton<LoadingIndicatorManager>.Instance.IsActive = true;

        int itemId = sender.GetComponent<VisualIapStoreItem>().ItemID;
        UnitySingleton<IapManager>.Instance.PurchaseItem(IapManager.IapItems.NameList[itemId]);
    }

    public void OnBackPressed()
    {
        if (UnitySingleton<LoadingIndicatorManager>.Instance.IsActive)
            return;

        UnitySingleton<SceneTraversal>.Instance.MoveToStoreScene();
    }

    #endregion
}
