/*
 * Lists hot item identifiers as an internal enum, each tagged with a Description holding a
 * readable name followed by male, female or unisex.
 */
using UnityEngine;
using System.ComponentModel;
 

internal enum HotItems {
    [Description("Rag Boots male")]RagBoots_male,
    [Description("Iron Boots male")]IronBoots_male,
    [Description("Iron Boots female")]IronBoots_female,
    [Description("Rag Boots female")]RagBoots_female,
    /// <summary>
    /// From here names stop ending in _male or _female, so the gender is read from the Description
    /// text.
    /// </summary>
    [Description("Leather Slipper unisex")]LeatherSlipper,
    [Description("Smelly Slipper unisex")]SmellySlipper,
    [Description("Steel Pot unisex")]SteelPot,
    [Description("Water Bottle unisex")]WaterBottle,
    [Description("Ghost Lock male")]GhostLockHotItem,
    [Description("Ghost Lock female")]FemaleGhostLockHotItem,
    [Description("Horse Speed male")]AddHorseSpeedHotItem,
    [Description("Horse Speed female")]FemaleAddHorseSpeedItem,
    [Description("Sonient Potion unisex")]SonientPotionHotItem,
    [Description("Chill Potion unisex")]ChillPotionHotItem,
    [Description("Heal Potion 2 unisex")]HealPotionVer2HotItem,
    [Description("Controller Scrambler unisex")]ControllerScramblerHotItem
}
