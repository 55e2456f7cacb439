/*
 * Keeps one player's coin balances and owned items, and routes buying, equipping and serialising
 * through them. Purchases look up a StoreItem, check both balances, add the item through AddItem
 * and then deduct the price. The single hot item is held in its own field, and every other item is
 * held in the list, where duplicates raise an amount instead of adding a new entry. Equipping goes
 * through a lazily created EquipHelper. The last equipped item per customization style is recorded
 * so it can be restored later. The export methods write only equipped items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;


public class Inventory
{
    /// <summary>
    /// Both balances are plain public fields; a price equal to the balance still passes CheckPrice.
    /// </summary>
    public int redCoins = 2;
    public int yellowCoins = 500;

	// The list of all items that the user owns is saved in this collection
    private List<ItemInfo> items = new List<ItemInfo>();

	/// <summary>
	/// Keyed by customization style and holding entries of this inventory; power-ups and items
	/// without a defined style are never stored here.
	/// </summary>
	private Dictionary<CustomizationStyle, ItemInfo> lastEquippedItems = new Dictionary<CustomizationStyle, ItemInfo>();

	// The equip helper class is responsible for processing item usage on this collection. Consider it to be a "verb" on the noun substantive
	private EquipHelper equipHelper = null; 
	private PlayerInfo playerInfo; // Inventories should belong to players
	public ItemInfo hotItem; // a hotItem is kept apart from the regular item list

    public Inventory(PlayerInfo playerInfoArg)
    {
        playerInfo = playerInfoArg;
    }

    /// <summary>
    /// storeItemsIds[0] holds the gender id read by PlayerInfo, so items start at index 1.
    /// RememberCustomizationItems only records items that are already equipped; PlayerInfo(int[])
    /// calls SetAllItemsEquipped right after this, and that records them again.
    /// </summary>
    public Inventory(PlayerInfo playerInfo, int[] storeItemsIds)
    {
        this.playerInfo = playerInfo;
        Store storeInstance = Store.GetInstance();
        for (int i = 1/*skip gender*/; i < storeItemsIds.Length; ++i)
            AddItem(storeInstance.FindStoreItem(storeItemsIds[i]));
		RememberCustomizationItems ();
    }

    public Inventory(PlayerInfo newPlayerInfo, Inventory cloneBase)
    {
        playerInfo = newPlayerInfo;
        this.yellowCoins = cloneBase.yellowCoins;
        this.redCoins = cloneBase.redCoins;
        // The list capacity is copied from the source; the count comes from the loop below, which
        // skips null entries.
        this.items = new List<ItemInfo>(cloneBase.items.Capacity);
        foreach (var item in cloneBase.items)
        {
            if (item != null)
			{
                ItemInfo cloneItem = item.Clone(newPlayerInfo);
                this.items.Add(cloneItem);
				// ItemInfo does not override Equals, so ContainsValue matches the source instance.
				// Its clone is then recorded under the same style, which keeps the restore map
				// pointing into this inventory.
				if (cloneBase.lastEquippedItems.ContainsValue (item)) {
					lastEquippedItems.Add (cloneItem.StoreItem.customizationStyle, cloneItem);
				}
			}
        }
        if (cloneBase.hotItem != null)
            this.hotItem = cloneBase.hotItem.Clone(newPlayerInfo);
        else
            this.hotItem = null;
    }

    public PlayerInfo PlayerInfo
    {
        get { return playerInfo; }
    }

    public List<ItemInfo> Items
    {
        get { return items; }
    }

    /// <summary>
    /// Clears only the list; coins, hotItem and the remembered equipped items keep their values.
    /// </summary>
    public void Free()
    {
        items.Clear();
    }

	public void SetAllItemsVisible(bool visible, GameObject instanceBody)
	{
		items.ForEach ((item) => item.SetVisible (visible, instanceBody));
	}

    /// <summary>
    /// Every item gets the same state. When equipping, the items that qualify are then recorded as
    /// the last equipped item for their style.
    /// </summary>
    public void SetAllItemsEquipped(bool isEquipped, GameObject instancedBody)
    {
        items.ForEach((item) => item.SetEquipped(isEquipped, instancedBody));
		RememberCustomizationItems ();
	}

    /// <summary>
    /// Matches by display name, for both the hot item and the list.
    /// </summary>
    public bool HasItem(StoreItem item)
    {
        if (item == null)
            return false;
        // The hot item is matched before the list is searched.
        if (hotItem != null && item.displayNameGUI == hotItem.Name)
            return true;
        return GetItemIndex(item.displayNameGUI) >= 0;
    }

    /// <summary>
    /// Returns the first equipped match in list order, or null. The hot item is checked only when
    /// HotItem is the requested type.
    /// </summary>
    public ItemInfo GetEquippedItem(StoreItemType type)
    {
        if (type == StoreItemType.HotItem && hotItem != null && hotItem.IsEquipped)
            return hotItem;

        foreach (ItemInfo item in items)
        {
            if (item.StoreItem.storeItemType == type && item.IsEquipped)
                return item;
        }
        return null;
    }

    public ItemInfo GetItem(StoreItem item)
    {
        if (item == null)
            return null;
        if (hotItem != null && item.displayNameGUI == hotItem.Name)
            return hotItem;
        // Unlike HasItem, the list is searched by store id here; the hot item is still matched by
        // name.
        int index = GetItemIndex(item.Id);
        if (index == -1)
            return null;
        return items[index];
    }

    public List<ItemInfo> GetItemsOfType(StoreItemType type)
    {
        List<ItemInfo> result = new List<ItemInfo>();
        // The hot item never sits in the list, so this type is answered from the field alone, with
        // zero or one entry.
        if (type == StoreItemType.HotItem)
        {
            if (hotItem != null)
                result.Add(hotItem);
            return result;
        }
        int count = items.Count;
        for (int i = 0; i < count; ++i)
        {
            ItemInfo item = items[i];
            if (item.StoreItem.storeItemType == type)
                result.Add(item);
        }
        return result;
    }

    public ItemInfo BuyItemYellowCoins(StoreItem item)
    {
        return BuyItem(item, item.yellowGoldPrice, 0);
    }

    public ItemInfo BuyItemRedCoins(StoreItem item)
    {
        return BuyItem(item, 0, item.redGoldPrice);
    }

    /// <summary>
    /// Turns the enum value into its description, removes the gender part, and looks the item up
    /// for the player's gender and the given style. The purchase always costs yellow coins.
    /// </summary>
    public ItemInfo PurchaseCustomizationItem<T>(T itemEnum, CustomizationStyle customizationStyle) where T : struct, System.IConvertible
	{
		string itemName = EnumDesc<T>.GetDescription (itemEnum);
        itemName = Store.RemoveGenderFromDescription(itemName);
        var item = Store.GetInstance().FindCustomizationItem(itemName, PlayerInfo.Gender, customizationStyle);
        return BuyItemYellowCoins (item);
	}

    public ItemInfo PurchaseWeapon<T>(T itemEnum) where T : struct, System.IConvertible
	{
		string itemName = EnumDesc<T>.GetDescription (itemEnum);
		var item = Store.GetInstance().FindWeaponItem(itemName);
        return BuyItemYellowCoins(item);
	}

    public ItemInfo PurchasePowerUp<T>(T itemEnum) where T : struct, System.IConvertible
	{
		string itemName = EnumDesc<T>.GetDescription (itemEnum);
        itemName = Store.RemoveGenderFromDescription(itemName);
		var item = Store.GetInstance().FindPowerUpItem(itemName, PlayerInfo.Gender);
        return BuyItemYellowCoins(item);
	}

    public ItemInfo PurchaseHotItem<T>(T itemEnum) where T : struct, System.IConvertible
	{
		string itemName = EnumDesc<T>.GetDescription (itemEnum);
        itemName = Store.RemoveGenderFromDescription(itemName);
		var item = Store.GetInstance().FindHotItem(itemName, PlayerInfo.Gender);
        return BuyItemYellowCoins(item);
	}

    /// <summary>
    /// True only for an item that is not a power-up and has a defined customization style.
    /// </summary>
    private bool ShouldRemember(ItemInfo item)
    {
        return !ItemInfo.IsPowerUpItem(item)
            && ItemInfo.IsDefinedCustomizationStyle(item);
    }

    private void RememberCustomizationItems()
    {
		items.ForEach((item) =>
			{
                // An item qualifies only if it is also equipped. When two equipped items share a
                // style, the later one in list order wins.
                if (ShouldRemember(item) && item.IsEquipped)
                    lastEquippedItems[item.StoreItem.customizationStyle] = item;
			}
		);
	}
        
    /// <summary>
    /// Created on first use and reused afterwards; it is bound to this inventory.
    /// </summary>
    private EquipHelper GetEquipHelper()
    {
        if (equipHelper == null)
            equipHelper = new EquipHelper(this);
        return equipHelper;
    }

	public void Equip(ItemInfo item, GameObject instancedBody)
	{
		GetEquipHelper().Equip(item, instancedBody);

		// The record is kept after the helper has run, whatever the helper changed.
		if (ShouldRemember(item))
			lastEquippedItems [item.StoreItem.customizationStyle] = item; 
	}

    /// <summary>
    /// Sets only the remembered item back to equipped and visible, and does nothing if no item was
    /// recorded for the style.
    /// </summary>
    public void RevertToLastEquipped(
            CustomizationStyle customizationStyle,
            GameObject instancedBody
        )
	{
		if (lastEquippedItems.ContainsKey (customizationStyle))
		{
			lastEquippedItems [customizationStyle].SetEquipped (true, instancedBody);
			lastEquippedItems [customizationStyle].SetVisible (true, instancedBody);
		}
	}

    public ItemInfo GetLastEquippedItem(
            CustomizationStyle customizationStyle
        )
    {
        return lastEquippedItems.ContainsKey (customizationStyle)
            ? lastEquippedItems [customizationStyle]
            : null;
    }

	public void UnEquip(ItemInfo item, GameObject instancedBody)
	{
		GetEquipHelper().UnEquipPowerUp(item, instancedBody);
	}

	/// <summary>
	/// Looks up the power-up whose StoreItem the store treats as the none item, and equips it
	/// through the helper.
	/// </summary>
	public void DiscardHotItem(GameObject instancedBody)
	{
        GetEquipHelper().Equip(
            GetItemsOfType(StoreItemType.PowerUp).Find(
                (item) => Store.IsNoneItem(item.StoreItem)
            ),
            instancedBody
        );
	}

    private bool RemoveMoney(int yellowPrice, int redPrice)
    {
        if (!CheckPrice(yellowPrice, redPrice))
            return false;
        yellowCoins -= yellowPrice;
        redCoins -= redPrice;
        return true;
    }

    /// <summary>
    /// The price is checked before the item is added, so a shortfall returns null and neither the
    /// item list nor the coins change. RemoveMoney checks the price again before deducting.
    /// </summary>
    private ItemInfo BuyItem(StoreItem item, int yellowPrice, int redPrice)
    {
        if (!CheckPrice(yellowPrice, redPrice))
            return null;

        {
            // A duplicate purchase returns the existing entry with its amount raised by one, and
            // the price is still charged.
            ItemInfo newItem = AddItem(item);
            RemoveMoney(yellowPrice, redPrice);

            return newItem;
        }
    }

    /// <summary>
    /// Checks one currency only. A null item counts as unaffordable. For example, a yellow price of
    /// 500 against 500 yellow coins passes.
    /// </summary>
    public bool CheckPrice(StoreItem sItem, bool isYellow)
    {
        if (sItem == null)
            return false;

        if (isYellow)
        {
            if (sItem.yellowGoldPrice > yellowCoins)
                return false;
        }
        else
        {
            if (sItem.redGoldPrice > redCoins)
                return false;
        }

        return true;
    }

    private bool CheckPrice(int yellowPrice, int redPrice)
    {
        if (yellowPrice > yellowCoins || redPrice > redCoins)
            return false;
        return true;
    }

    /// <summary>
    /// The copy is created first, but it is used only for a new list entry or for the hot item.
    /// When a hot item is already held, DiscardHotItem runs with a null body, which changes state
    /// and creates no mesh.
    /// </summary>
    private ItemInfo AddItem(StoreItem item)
    {
        ItemInfo itemCopy = new ItemInfo(playerInfo, item);
        if (item.storeItemType == StoreItemType.HotItem)
        {
            if (hotItem != null)
                DiscardHotItem(null);
            hotItem = itemCopy;
            return hotItem;
        }

        // Duplicates are found by display name, so buying the same item twice gives one entry with
        // an amount of 2.
        int index = GetItemIndex(item.displayNameGUI);
        if (index >= 0)
        {
            items[index].amount++;
            return items[index];
        }

        items.Add(itemCopy);
        return itemCopy;
    }

    private int GetItemIndex(ItemInfo item)
    {
        int count = items.Count;
        for (int i = 0; i < count; ++i)
        {
            if (item.Equals(items[i]))
                return i;
        }
        return -1;
    }

    private int GetItemIndex(string name)
    {
        int count = items.Count;
        for (int i = 0; i < count; ++i)
        {
            if (items[i].Name == name)
                return i;
        }
        return -1;
    }

    private int GetItemIndex(int id)
    {
        int count = items.Count;
        for (int i = 0; i < count; ++i)
        {
            if (items[i].StoreItemID == id)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// A hot item is cleared only when its name matches the held one. For a list item the amount is
    /// lowered by one, and the entry is removed when it reaches 0; for example, an amount of 2
    /// becomes 1 and stays in the list.
    /// </summary>
    public void RemoveItem(ItemInfo item)
    {
        if (item.StoreItem.storeItemType == StoreItemType.HotItem)
        {
            if (item.Name == hotItem.Name)
                hotItem = null;
            return;
        }
        // This overload compares with Equals, which for ItemInfo means the same instance.
        int index = GetItemIndex(item);
        if (index >= 0)
        {
            ItemInfo curItem = items[index];
            curItem.amount--;
            if (curItem.amount <= 0)
                items.RemoveAt(index);
        }
    }        

	/// <summary>
	/// Appends the store id of each equipped list item once, whatever its amount; the hot item is
	/// not written.
	/// </summary>
	public void ToArrayOfStoreItemsIds(List<int> storeItemsIds)
	{
        items.ForEach(item => {
            if (item.IsEquipped)
                storeItemsIds.Add(item.StoreItem.Id);
        });
	}

    public Inventory Clone(PlayerInfo newPlayerInfo)
    {
        return new Inventory(newPlayerInfo, this);
    }

	/// <summary>
	/// Each equipped item with a style other than NoneStyle adds "|" and its own style=value
	/// option, appended after whatever the caller has already put in the builder.
	/// </summary>
	public void ToCharacterConfigString(System.Text.StringBuilder configStringBuilder)
	{
        items.ForEach(item =>
        {
            if (item.StoreItem.customizationStyle != CustomizationStyle.NoneStyle
                && item.IsEquipped)
            {
                configStringBuilder.Append("|");
                item.ToConfigOption(configStringBuilder);
            }
        });
	}

    public void ToPhotonCloudListOfIDS(System.Text.StringBuilder configStringBuilder)
    {
        items.ForEach(item =>
        {
            if (item.StoreItem.customizationStyle != CustomizationStyle.NoneStyle
                && item.IsEquipped)
            {
                configStringBuilder.Append("|");
                item.ToPhotonCloudIds(configStringBuilder);
            }
        });
    }
    
	public void DumpInventory()
	{
		items.ForEach ((item) => {
			Debug.Log(item.ToString() + " Visible: " + item.Visible + " Equipped : " + item.IsEquipped);
		});
	}
}
