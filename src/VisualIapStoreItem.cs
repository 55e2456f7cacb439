/*
 * Fills an IAP store tile on Start. The caption is the IAP manager's item name in upper case, the
 * price label is the item's real-currency cost followed by a dollar sign, and the icon is a sprite
 * named from IconID.
 */
using System;
using UnityEngine;

public class VisualIapStoreItem : MonoBehaviour {
    public UILabel ItemCaptionLabel;
    public UILabel ItemCostLabel;
    public UISprite ItemIcon;
    public int IconID = 1;


    /// <summary>
    /// ItemID indexes both NameList and FullList, so both must hold an entry at that position.
    /// </summary>
    public int ItemID = 2; 



	// Use this for initialization
    void Start() {
        if (ItemCaptionLabel != null) {
            ItemCaptionLabel.text = UnitySingleton<IapManager>.Instance
                .GetItemName(IapManager.IapItems.NameList[ItemID]).ToUpperInvariant();
        }
        if (ItemCostLabel != null)
		{
			ItemCostLabel.text = string.Format(
				"{0}$", IapManager.IapItems.FullList[ItemID].CostInRealCurrency );
		}
        if (ItemIcon != null)
        {
            var prevScale = ItemIcon.cachedTransform.localScale;
            ItemIcon.spriteName = string.Format("redcoin_stash_{0}", IconID);
            ItemIcon.MakePixelPerfect();
            // Restores the scale saved before MakePixelPerfect, undoing any scale change it makes.
            ItemIcon.cachedTransform.localScale = prevScale;
        }
	}
	
}
