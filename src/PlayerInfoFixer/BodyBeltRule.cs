/*
 * Rule that adds and equips a body belt in the style matching the player's gender when any
 * equipped, visible item, hot item included, has one of the belt-mounted names. Otherwise it
 * unequips the belt and removes it from the inventory. Run stores the player info and body in
 * fields that the helper methods read, so Run must happen first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PlayerInfoFixer
{
    public class BodyBeltRule : IRule
    {
        private PlayerInfo playerInfo;
        private GameObject instancedBody;

        private readonly string[] BeltMountedObjects = new string[]
        {
            "Energy Drink",
            "Grenade",
            "Stun Grenade",
            "Healing Bottle",
            "Smoke Grenade",
            "Leather Slipper",
            "Smelly Slipper",
        };

        public BodyBeltRule()
        {

        }

        public void Run(PlayerInfo playerInfo, GameObject instancedBody)
        {
            this.playerInfo = playerInfo;
            this.instancedBody = instancedBody;
            IEnumerable<ItemInfo> items = playerInfo.inventory.Items;
            if (playerInfo.inventory.hotItem != null)
                items = items.Concat(new[] { playerInfo.inventory.hotItem });
            // Names are matched against the list exactly and case-sensitively.
            if (items.Any(item => item.IsEquipped && item.Visible && BeltMountedObjects.Contains(item.Name)))
                ShowBodyBelt();
            else
                HideBodyBelt(playerInfo, instancedBody);
        }

        private ItemInfo GetBodyBelt()
        {
            // Looks only in Items, not the hot item slot, and finds the belt by its display name.
            return playerInfo.inventory.Items.FirstOrDefault(item => item.StoreItem.displayNameGUI == "Body Belt");
        }

        private ItemInfo AddBodyBelt()
        {
            // Returns whatever PurchaseCustomizationItem gives; ShowBodyBelt treats null as no
            // belt.
            return playerInfo.inventory.PurchaseCustomizationItem(playerInfo.Gender == Gender.Male ? torsobeltStyles.BodyBelt_male : torsobeltStyles.BodyBelt_female, CustomizationStyle.BodyBeltStyle);
        }

        private void ShowBodyBelt()
        {
            var itemInfo = GetBodyBelt();
            // Created on demand in the gender-matching style, so a belt exists again after
            // HideBodyBelt removed it. A belt the player cannot afford is left out.
            if (itemInfo == null)
                itemInfo = AddBodyBelt();
            if (itemInfo == null)
                return;
            itemInfo.SetVisible(true, instancedBody);
            playerInfo.inventory.Equip(itemInfo, instancedBody);
        }

        private void HideBodyBelt(PlayerInfo playerInfo, GameObject instancedBody)
        {
            var item = GetBodyBelt();
            if (item != null)
            {
                // The belt is unequipped on the instanced body before it is removed from the
                // inventory.
                item.SetEquipped(false, instancedBody);
                playerInfo.inventory.RemoveItem(item);
            }
        }
    }
}
