using UnityEngine;

/// <summary>
/// One tile of the store grid: the item's name, its prices while it is for sale, or the level it
/// unlocks at while the player is below it. Its UIButtonMessage sends OnItemPressed to the store.
/// </summary>
public class VisualStoreItem : MonoBehaviour
{
    public UILabel NameLabel;
    public UILabel YellowPriceLabel;
    public UILabel RedPriceLabel;
    public UILabel LockLabel;
    public GameObject Highlight;

    private PlayerInfo _playerInfo;

    public StoreItem StoreItem { get; private set; }

    public void Init(PlayerInfo playerInfo, StoreItem storeItem)
    {
        _playerInfo = playerInfo;
        StoreItem = storeItem;
        NameLabel.text = storeItem.displayNameGUI;
        LockLabel.text = "Level " + storeItem.targetLevel;
        YellowPriceLabel.text = storeItem.yellowGoldPrice.ToString();
        RedPriceLabel.text = storeItem.redGoldPrice.ToString();
        Selected = false;
        UpdateVisuals();
    }

    /// <summary>
    /// Locked until the player reaches the item's level.
    /// </summary>
    public bool IsLocked
    {
        get { return _playerInfo.level < StoreItem.targetLevel; }
    }

    public bool Selected
    {
        set { Highlight.SetActive(value); }
    }

    /// <summary>
    /// Prices show for an unlocked item that costs something and is not owned (power-ups stay for
    /// sale); the lock shows while locked.
    /// </summary>
    public void UpdateVisuals()
    {
        bool forSale = !IsLocked && (StoreItem.storeItemType == StoreItemType.PowerUp || !_playerInfo.inventory.HasItem(StoreItem));
        YellowPriceLabel.enabled = forSale && StoreItem.yellowGoldPrice > 0;
        RedPriceLabel.enabled = forSale && StoreItem.redGoldPrice > 0;
        LockLabel.enabled = IsLocked;
    }
}
