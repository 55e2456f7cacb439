/*
 * Equips inventory items on an instantiated body while keeping slots exclusive: before equipping,
 * it unequips whatever occupies the same slot. Weapons replace the equipped weapons, and
 * customizations replace the equipped item of the same style. Power-ups and hot items share one
 * slot, and the hot item is discarded when it is replaced. A power-up or hot item that defines a
 * customization style hides the equipped customization of that style, which is shown again when
 * the power-up or hot item is unequipped.
 */
using UnityEngine;

public class EquipHelper
{
    private Inventory inventory;


    public EquipHelper(Inventory inventoryArg)
    {
        inventory = inventoryArg;
    }

    public void Equip(ItemInfo item, GameObject instancedBody)
    {
        // Without an inventory nothing is equipped, not even the item itself.
        if (inventory == null)
        {
            Debug.LogError("trying to equip for non inventory member");
            return;
        }

	    switch (item.StoreItem.storeItemType)
        {   
            // Unknown and Extension items are only marked equipped, with nothing removed first.
            case StoreItemType.Unknown:
                break;
	        case StoreItemType.Weapon:
                UnEquip(item.StoreItem.storeItemType, instancedBody);
                break;
	        case StoreItemType.PowerUp:
                UnEquip(StoreItemType.PowerUp, instancedBody);
                OnHotItemDiscarded(inventory.hotItem, instancedBody);
                OnPowerUpItemEquipped(item, instancedBody);
                break;
	        case StoreItemType.Extension:
		        break;
	        case StoreItemType.Customization:
                UnEquip(item.StoreItem.customizationStyle, instancedBody);
		        break;
	        case StoreItemType.HotItem:
                // A hot item takes the power-up slot: equipped power-ups are removed, and the
                // previous hot item is discarded unless it is this same item.
                UnEquip(StoreItemType.PowerUp, instancedBody);
                if (item != inventory.hotItem)
                {
                    OnHotItemDiscarded(inventory.hotItem, instancedBody);
                }
                OnHotItemEquipped(item, instancedBody);
                break;
            default:
                break;
        }

       // The item is marked last, so an earlier UnEquip of its own slot can't leave it unequipped.
       item.SetEquipped(true, instancedBody);
    }

    private void OnHotItemEquipped(ItemInfo item, GameObject instancedBody)
    {
        OnPowerUpItemEquipped(item, instancedBody);
    }

    private void OnPowerUpItemEquipped(ItemInfo item, GameObject instancedBody)
    {
        if(ItemInfo.IsDefinedCustomizationStyle(item))
        {
            Hide(item.StoreItem.customizationStyle, instancedBody);
        }
    }

    /// <summary>
    /// The item argument is not used: every equipped power-up is unequipped and its hidden
    /// customization is shown again.
    /// </summary>
    public void UnEquipPowerUp(ItemInfo item, GameObject instancedBody)
    {
        UnEquip(StoreItemType.PowerUp, instancedBody);
    }
    
    private void OnPowerUpItemUnEquipped(ItemInfo item, GameObject instanceBody)
    { 
        if(ItemInfo.IsDefinedCustomizationStyle(item))
        {
            UnHide(item.StoreItem.customizationStyle, instanceBody);
        }
    }
    
    private void OnHotItemDiscarded(ItemInfo item, GameObject instanceBody)
    {
        OnPowerUpItemUnEquipped(item, instanceBody);

        // The hot item slot is cleared only when the current hot item is still equipped.
        if (inventory.hotItem != null && inventory.hotItem.IsEquipped)
        {
            inventory.hotItem = null;
        }
    }

    private void UnEquip(StoreItemType type, GameObject instancedBody)
    {
        inventory.Items.ForEach(i =>
        {
            // Every equipped item of the type is unequipped, not just the first.
            if (i.StoreItem.storeItemType == type && i.IsEquipped)
            {
                i.SetEquipped(false, instancedBody);

                if(type == StoreItemType.PowerUp)
                {
                    OnPowerUpItemUnEquipped(i, instancedBody);
                }
            }
        });
    }

    /// <summary>
    /// Stops at the first match, so at most one item is unequipped per call.
    /// </summary>
    private void UnEquip(CustomizationStyle style, GameObject instancedBody)
    {
        foreach (var i in inventory.Items)
        {
            if (i.IsEquipped && i.StoreItem.customizationStyle == style)
            {
                i.SetEquipped(false, instancedBody);
                break;
            }
        }
    }
    
    private void Equip(CustomizationStyle style, GameObject instancedBody)
    {
        inventory.Items.ForEach(i =>
        {
            if (i.StoreItem.customizationStyle == style)
            {
                i.SetEquipped(true, instancedBody);
            }
        });
    }
    
    /// <summary>
    /// Hide and UnHide change only the visibility of the first equipped item of the style; its
    /// equipped state is kept.
    /// </summary>
    private void Hide(CustomizationStyle style, GameObject instancedBody)
    {
        foreach (var i in inventory.Items)
        {
            if (i.IsEquipped && i.StoreItem.customizationStyle == style)
            {
                i.SetVisible(false, instancedBody);
                break;
            }
        }
    }
    
    private void UnHide(CustomizationStyle style, GameObject instancedBody)
    {
        foreach (var i in inventory.Items)
        {
            if (i.IsEquipped && i.StoreItem.customizationStyle == style)
            {
                i.SetVisible(true, instancedBody);
                break;
            }
        }
    }
}
