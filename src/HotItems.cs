using UnityEngine;
using System.ComponentModel;
 

internal enum HotItems {
    [Description("Rag Boots male")]RagBoots_male,
    [Description("Iron Boots male")]IronBoots_male,
    [Description("Iron Boots female")]IronBoots_female,
    [Description("Rag Boots female")]RagBoots_female,
    /// <summary>
    /// Members without a gender suffix show "unisex" only in their Description text.
    /// </summary>
    [Description("Leather Slipper unisex")]LeatherSlipper,
    [Description("Smelly Slipper unisex")]SmellySlipper,
    [Description("Steel Pot unisex")]SteelPot,
    [Description("Water Bottle unisex")]WaterBottle
}
