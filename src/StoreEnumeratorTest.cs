using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Enumerates the store for a player: one IMGUI line per item category (each customization style,
/// then weapons and power-ups) naming the items the player's gender may take; those the player
/// owns are starred. CCEUnitTest draws it from its OnGUI.
/// </summary>
public class StoreEnumeratorTest : MonoBehaviour
{
    public PlayerInfo PlayerInfo;

    public void TestDisplay()
    {
        var store = Store.GetInstance();
        foreach (CustomizationStyle style in Enum.GetValues(typeof(CustomizationStyle)))
            if (style != CustomizationStyle.AnyStyle)
                Line(EnumDesc<CustomizationStyle>.GetDescription(style), store.FindCustomizationStyleItems(PlayerInfo, style));
        Line("weapons", store.FindWeapons(PlayerInfo));
        Line("powerUps", store.FindPowerUps(PlayerInfo));
    }

    void Line(string category, System.Collections.Generic.List<StoreItem> items)
    {
        if (items.Count > 0)
            GUILayout.Label(category + ": " + string.Join(", ", items.Select(i => PlayerInfo.inventory.HasItem(i) ? i + "*" : i.ToString()).ToArray()));
    }
}
