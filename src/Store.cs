/*
 * Holds the item catalogue as four serialized lists (customizations, weapons, power-ups, hot
 * items). They live on a prefab loaded from Resources and instantiated once as a singleton.
 * AddStoreItem sorts items into those lists by type. The lookup methods pick a list through
 * GetSuitableStoreItems and filter it by ID, display name, prefab name, gender and customization
 * style, while an ID dictionary is built lazily on the first FindStoreItem call. StoreItem is the
 * serializable record for one item, with its meshes, prices and classification, plus static type
 * checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Store : MonoBehaviour {
    /// <summary>
    /// FindStoreItem fills this ID-to-item index on its first call; it is not rebuilt when items
    /// are added or cleared later.
    /// </summary>
    Dictionary<int, StoreItem> runtimHashTable;

    #region Singleton
    private const string StorePrefabName = "store";
    private const string StorePath = @"Prefabs/Store";

    private static Store instance = null;

    /// <summary>
    /// Lazily loads the prefab at Prefabs/Store/store, destroys any scene object already named
    /// store, and instantiates a fresh copy; if the prefab cannot be loaded it logs an error and
    /// returns null.
    /// </summary>
    public static Store GetInstance() {
        if (instance == null) {
            Store storePrefab = Resources.Load<Store>(CalculateStorePrefabNameRelativeToResources());
            if (storePrefab == null) {
                Debug.LogError("prefab should not be null at runtime");
                return null;
            }

            removeOldCopy();
            instance = Instantiate(storePrefab) as Store;
            // Gives the clone the prefab's name instead of Unity's name with a (Clone) suffix.
            instance.name = storePrefab.name;
        }
        return instance;
    }

    static void removeOldCopy() {
        // GameObject.Find looks up by the constant name and finds only active objects, so one
        // active object called store is removed at most.
        GameObject oldCopy = GameObject.Find(StorePrefabName);
        if (oldCopy != null) {
            DestroyImmediate(oldCopy);
        }
    }
    #endregion Singleton

    #region Data
    public List<StoreItem> customizations = new List<StoreItem>();
    public List<StoreItem> weapons = new List<StoreItem>();
    public List<StoreItem> powerUps = new List<StoreItem>();
    public List<StoreItem> hotItems = new List<StoreItem>();
    #endregion Data

    #region Persistent

    public void AddStoreItem(StoreItem storeItem) {
        // Unknown and Extension items are logged and dropped; any type not listed in the switch is
        // ignored silently.
        switch (storeItem.storeItemType) {
            case StoreItemType.Unknown:
                Debug.LogError("Trying to add a store item of unknown type");
                break;
            case StoreItemType.Weapon:
                this.weapons.Add(storeItem);
                break;
            case StoreItemType.PowerUp:
                this.powerUps.Add(storeItem);
                break;
            case StoreItemType.Extension:
                Debug.LogError("Extensions to the inventory would be added to next release.");
                break;
            case StoreItemType.Customization:
                this.customizations.Add(storeItem);
                break;
            case StoreItemType.HotItem:
                hotItems.Add(storeItem);
                break;
        }
    }

    /// <summary>
    /// Empties the lists only; runtimHashTable keeps any entries already indexed.
    /// </summary>
    public void Clear() {
        this.customizations.Clear();
        this.weapons.Clear();
        this.powerUps.Clear();
        this.hotItems.Clear();
    }

    public static string CalculateStorePrefabPathRelativeToResources() {
        return StorePath;
    }

    /// <summary>
    /// Gives Prefabs/Store/store, the path passed to Resources.Load without an extension.
    /// </summary>
    public static string CalculateStorePrefabNameRelativeToResources() {
        return CalculateStorePrefabPathRelativeToResources() + @"/" + StorePrefabName;
    }

    public static string CalculateStorePrefabFullNameRelativeToResources() {
        return CalculateStorePrefabNameRelativeToResources() + @".prefab";
    }

    public static string CalculateStorePrefabFullNameRelativeToProject() {
        // Yields Assets/Resources/Prefabs/Store/store.prefab.
        return @"Assets/Resources/" + CalculateStorePrefabNameRelativeToResources() + @".prefab";
    }

    public static string CalculateStoreXmlFilePathRelativeToHardDisk() {
        // Joins the data path with Prefabs/Store directly, with no Resources segment in between.
        return Application.dataPath + @"/" + StorePath;
    }

    public static string CalculateStoreXMLFullName() {
        // Gives the data path plus /Prefabs/Store/store.xml, again without a Resources segment.
        return Application.dataPath + @"/" + CalculateStorePrefabNameRelativeToResources() + @"." + @"xml";
    }

    public static string CalculateStorePrefabPathRelativeToHardDisk() {
        return Application.dataPath + @"/Resources/" + StorePath;
    }

    #endregion Persistent

    #region Data Searching functionality
    public StoreItem FindWeaponItem(string name) {
        // Weapons are matched as UniSex with NoneStyle; since NoneStyle is not AnyStyle, the style
        // must match exactly too.
        return FindSingleStoreItem(name, StoreItemType.Weapon, Gender.UniSex, CustomizationStyle.NoneStyle);
    }

    public StoreItem FindCustomizationItem(string name, Gender gender, CustomizationStyle customizationStyle) {
        return FindSingleStoreItem(name, StoreItemType.Customization, gender, customizationStyle);

    }

    public StoreItem FindPowerUpItem(string name, Gender gender) {
        return FindSingleStoreItem(name, StoreItemType.PowerUp, gender, CustomizationStyle.AnyStyle);
    }

    public StoreItem FindHotItem(string name, Gender gender) {
        return FindSingleStoreItem(name, StoreItemType.HotItem, gender, CustomizationStyle.AnyStyle);
    }

    /// <summary>
    /// use this in the case of no load from file store xml.
    /// </summary>
    private void HashStoreItems() {
        // Dictionary.Add throws on a repeated Id, so IDs must be unique across all four lists.
        this.runtimHashTable = new Dictionary<int, StoreItem>();
        foreach (StoreItem storeItem in this.customizations) {
            this.runtimHashTable.Add(storeItem.Id, storeItem);
        }
        foreach (StoreItem storeItem in this.weapons) {
            this.runtimHashTable.Add(storeItem.Id, storeItem);
        }
        foreach (StoreItem storeItem in this.powerUps) {
            this.runtimHashTable.Add(storeItem.Id, storeItem);
        }
        foreach (StoreItem storeItem in this.hotItems) {
            this.runtimHashTable.Add(storeItem.Id, storeItem);
        }
    }

    /// <summary>
    /// use this in the case of no load from file store xml.
    /// </summary>
    public StoreItem FindStoreItem(int storeItemId) {
        if (this.runtimHashTable == null) {
            HashStoreItems();
        }

        StoreItem item;
        // A missing ID leaves item null; the miss is logged and null is returned.
        this.runtimHashTable.TryGetValue(storeItemId, out item);
        if (item == null) {
            Debug.Log("Faild to find store item of Id " + storeItemId.ToString());
        }
        return item;
    }

    /// <summary>
    /// Ugly, but serializable
    /// </summary>
    public static bool IsNoneItem(StoreItem sItem) {
        // An item counts as none when PrefabName falls back to the string none, that is, with no
        // meshes or no prefab on the first mesh.
        return sItem.PrefabName == "none";
    }


    /// <summary>
    /// Ugly, but serializable
    /// </summary>
    public static bool IsMountableItem(StoreItem sItem) {
        // Mountable means either no meshes at all or a first mesh without bone names; only the
        // first mesh is checked.
        return sItem.meshes.Count == 0 || sItem.meshes[0].boneNames == null;
    }

    /// <summary>
    /// Ugly, but serializable
    /// </summary>
    public static bool IsSkinnableItem(StoreItem sItem) {
        // Skinnable is the inverse: there is a first mesh and it carries bone names.
        return !IsMountableItem(sItem);
    }

    /// <summary>
    /// Ugly, but serializable
    /// </summary>
    public static bool IsPowerUpItemAConfigItem(StoreItem powerUpItem) {
        // Power-ups count as config items exactly when they are skinnable.
        return IsSkinnableItem(powerUpItem);
    }

    public List<StoreItem> FindHotItems(PlayerInfo playerInfo) {
        return FindItems(playerInfo.Gender, StoreItemType.HotItem, CustomizationStyle.AnyStyle);
    }

    public List<StoreItem> FindPowerUps(PlayerInfo playerInfo) {
        return FindItems(playerInfo.Gender, StoreItemType.PowerUp, CustomizationStyle.AnyStyle);
    }

    public List<StoreItem> FindWeapons(PlayerInfo playerInfo) {
        return FindItems(playerInfo.Gender, StoreItemType.Weapon, CustomizationStyle.AnyStyle);
    }

    public List<StoreItem> FindCustomizationStyleItems(PlayerInfo playerInfo, CustomizationStyle customizationStyle) {
        return FindItems(playerInfo.Gender, StoreItemType.Customization, customizationStyle);
    }

    public StoreItem FindSingleStoreItem(string name, StoreItemType type, Gender gender, CustomizationStyle customizationStyle) {
        List<StoreItem> suitableItems = GetSuitableStoreItems(type);

        StoreItem item = null;
        if (customizationStyle == CustomizationStyle.AnyStyle) {
            // With AnyStyle the style is ignored: items of the requested gender or UniSex match,
            // and the first in list order wins.
            item = suitableItems.Find(storeItem => storeItem.displayNameGUI == name &&
                                            (storeItem.gender == gender ||
                                                storeItem.gender == Gender.UniSex));
        }
        else {
            // Otherwise the style must also match exactly, so a request for NoneStyle only finds
            // items stored with NoneStyle.
            item = suitableItems.Find(storeItem => storeItem.displayNameGUI == name &&
                                            (storeItem.gender == gender ||
                                                storeItem.gender == Gender.UniSex) &&
                                                storeItem.customizationStyle == customizationStyle);

        }

        if (item == null) {
            Debug.LogError("Failed to find store item :" + name);
        }

        return item;
    }

    public StoreItem FindSingleStoreItemFromPrefabName(string prefabName, StoreItemType type,
                                                        Gender gender, CustomizationStyle customizationStyle) {
        List<StoreItem> suitableItems = GetSuitableStoreItems(type);

        StoreItem item = null;
        if (customizationStyle == CustomizationStyle.AnyStyle) {
            // Unlike the name search, prefab-name matching needs the exact gender, so UniSex items
            // are found only when UniSex is requested.
            item = suitableItems.Find(storeItem => storeItem.PrefabName == prefabName &&
                                            storeItem.gender == gender);
        }
        else {
            item = suitableItems.Find(storeItem => storeItem.PrefabName == prefabName &&
                                            (storeItem.gender == gender) &&
                                                storeItem.customizationStyle == customizationStyle);

        }

        // The error names the prefab, type, style and gender, using their enum descriptions.
        if (item == null) {
            Debug.LogError("Failed to find store item prefabName :" + prefabName +
                            " of the storeType " + EnumDesc<StoreItemType>.GetDescription(type) +
                            "   of the customStyle = " + EnumDesc<CustomizationStyle>.GetDescription(customizationStyle)
                            + "  of the Gender = " + EnumDesc<Gender>.GetDescription(gender));
        }

        return item;
    }

    /// <summary>
    /// Description is something in the form of "displayName Male".
    /// This function is to remove the Male or Female expression,
    /// and leaving only the displayName
    /// </summary>
    public static string RemoveGenderFromDescription(string description) {
        // Cuts at the last space, so "Hat Male" becomes "Hat"; with no space, LastIndexOf returns
        // -1 and Remove throws ArgumentOutOfRangeException.
        return description.Remove(description.LastIndexOf(' '));
    }

    public StoreItem FindSingleStoreItem(int idArg) {
        // Scans customizations, weapons, power-ups and then hot items in turn, returning the first
        // ID match or null; unlike FindStoreItem it uses no index.
        StoreItem item = FindSingleStoreItem(idArg, StoreItemType.Customization);
        if (item != null) {
            return item;
        }

        item = FindSingleStoreItem(idArg, StoreItemType.Weapon);
        if (item != null) {
            return item;
        }

        item = FindSingleStoreItem(idArg, StoreItemType.PowerUp);
        if (item != null) {
            return item;
        }

        item = FindSingleStoreItem(idArg, StoreItemType.HotItem);
        if (item != null) {
            return item;
        }

        return item;
    }

    public StoreItem FindSingleStoreItemByGuiName(string itemGuiName) {
        // Uses the same list order as the ID search but matches displayNameGUI, ignoring gender
        // and style.
        StoreItem item = FindSingleStoreItemByGuiName(itemGuiName, StoreItemType.Customization);
        if (item != null) {
            return item;
        }

        item = FindSingleStoreItemByGuiName(itemGuiName, StoreItemType.Weapon);
        if (item != null) {
            return item;
        }

        item = FindSingleStoreItemByGuiName(itemGuiName, StoreItemType.PowerUp);
        if (item != null) {
            return item;
        }

        item = FindSingleStoreItemByGuiName(itemGuiName, StoreItemType.HotItem);
        if (item != null) {
            return item;
        }

        return item;
    }

    StoreItem FindSingleStoreItem(int idArg, StoreItemType type) {
        List<StoreItem> suitableItems = GetSuitableStoreItems(type);

        // The first item in list order with this Id wins.
        StoreItem item = suitableItems.Find(storeItem => storeItem.Id == idArg);

        return item;
    }

    StoreItem FindSingleStoreItemByGuiName(string itemGuiName, StoreItemType type) {
        List<StoreItem> suitableItems = GetSuitableStoreItems(type);

        StoreItem item = suitableItems.Find(storeItem => storeItem.displayNameGUI == itemGuiName);

        return item;
    }

    /// <summary>
    /// With AnyStyle every item of the gender or UniSex is returned; otherwise the style must
    /// match, and the default NoneStyle keeps only unstyled items.
    /// </summary>
    List<StoreItem> FindItems(Gender gender, StoreItemType type,
                                CustomizationStyle customizationStyle = CustomizationStyle.NoneStyle) {
        List<StoreItem> suitableItems = GetSuitableStoreItems(type);

        if (customizationStyle == CustomizationStyle.AnyStyle) {
            return suitableItems.FindAll(storeItem => storeItem.gender == gender ||
                                                    storeItem.gender == Gender.UniSex);
        }
        return suitableItems.FindAll(storeItem => (storeItem.gender == gender ||
                                                storeItem.gender == Gender.UniSex) &&
                                                storeItem.customizationStyle == customizationStyle);
    }

    /// <summary>
    /// Returns the live list, not a copy, for the four searchable types, and null for any other
    /// type.
    /// </summary>
    List<StoreItem> GetSuitableStoreItems(StoreItemType type) {
        List<StoreItem> suitableItems = null;
        switch (type) {
            case StoreItemType.Customization:
                suitableItems = customizations;
                break;
            case StoreItemType.Weapon:
                suitableItems = weapons;
                break;
            case StoreItemType.PowerUp:
                suitableItems = powerUps;
                break;
            case StoreItemType.HotItem:
                suitableItems = hotItems;
                break;
        }
        return suitableItems;
    }

    #endregion Data Searching functionality
}

/// <summary>
/// Serializable record for one item, whose public fields hold classification, prices, level and
/// meshes; neither constructor sets Order.
/// </summary>
[Serializable]
public class StoreItem {
    public string displayNameGUI;
    public int Id;
    /// <summary>
    /// Starts at 1, but both constructors overwrite it with their argument.
    /// </summary>
    public int targetLevel = 1;
    public string description = string.Empty;
    public int Order;
    public CustomizationStyle customizationStyle;
    public StoreItemType storeItemType;
    public Gender gender;
    public DisplayMode displayMode;
    public List<StoreItemMesh> meshes;
    public int yellowGoldPrice;
    public int redGoldPrice;

    public StoreItem(List<StoreItemMesh> meshesArg, StoreItemType storeItemTypeArg, CustomizationStyle custmizationStyleArg,
        DisplayMode displayModeArg, Gender genderArg, int yellowPriceArg, int redPriceArg, int targetLevelArg, string descriptionArg,
        string displayNameGUIArg, int idArg) {
        // This overload takes display mode before gender, unlike the single-mesh one; the call
        // puts them in Initialize's gender-first order.
        Initialize(meshesArg, storeItemTypeArg, custmizationStyleArg, genderArg, displayModeArg, yellowPriceArg, redPriceArg, targetLevelArg, descriptionArg, displayNameGUIArg, idArg);
    }

    public StoreItem(StoreItemMesh meshArg, StoreItemType storeItemTypeArg, CustomizationStyle custmizationStyleArg,
        Gender genderArg, DisplayMode displayModeArg, int yellowPriceArg, int redPriceArg, int targetLevelArg,
        string descriptionArg, string displayNameGUIArg, int idArg) {
        // Creating List of meshes
        var _meshes = new List<StoreItemMesh>();
        if (meshArg != null) {
            // The single mesh is renamed with suffix _1, matching the numbering TryAdd continues
            // with _2, _3 and so on.
            meshArg.name += "_1";
            _meshes.Add(meshArg);
        }
        Initialize(_meshes, storeItemTypeArg, custmizationStyleArg, genderArg, displayModeArg, yellowPriceArg, redPriceArg, targetLevelArg, descriptionArg, displayNameGUIArg, idArg);
    }

    public string PrefabName {
        get {
            // Returns none when there are no meshes or the first mesh has no prefab; IsNoneItem
            // tests for this string.
            if (this.meshes == null || this.meshes.Count == 0 || this.meshes[0].prefab == null) {
                return "none";
            }
            return (this.meshes[0].prefab).name;
        }
    }

    void Initialize(List<StoreItemMesh> meshArg, StoreItemType storeItemTypeArg, CustomizationStyle custmizationStyleArg, Gender genderArg,
        DisplayMode displayModeArg, int yellowPriceArg, int redPriceArg, int targetLevelArg, string descriptionArg, string displayNameGUIArg, int idArg) {
        this.meshes = meshArg;
        this.storeItemType = storeItemTypeArg;
        this.customizationStyle = custmizationStyleArg;
        this.gender = genderArg;
        this.displayMode = displayModeArg;
        this.description = descriptionArg;
        this.displayNameGUI = displayNameGUIArg;
        this.yellowGoldPrice = yellowPriceArg;
        this.redGoldPrice = redPriceArg;
        this.targetLevel = targetLevelArg;
        this.Id = idArg;
    }

    public bool TryAdd(StoreItemMesh meshArg) {
        // Only cut versions are added; the mesh is renamed to its original name plus its new
        // 1-based position, so a second mesh becomes name_2.
        if (StoreItemMesh.IsMeshCutVersion(meshArg)) {
            this.meshes.Add(meshArg);
            meshArg.name = StoreItemMesh.CalculateOriginalMeshName(meshArg.name) + "_" + this.meshes.Count;
            return true;
        }
        else {
            return false;
        }
    }

    public static bool IsCustomizationItem(StoreItem storeItem) {
        return storeItem != null && storeItem.storeItemType == StoreItemType.Customization;
    }

    public static bool IsDefinedCustomizationStyle(StoreItem storeItem) {
        // True only for a non-null item whose style is neither AnyStyle nor NoneStyle.
        return (storeItem != null &&
            storeItem.customizationStyle != CustomizationStyle.AnyStyle &&
            storeItem.customizationStyle != CustomizationStyle.NoneStyle);
    }

    public static bool IsPowerUpItem(StoreItem storeItem) {
        return storeItem != null && storeItem.storeItemType == StoreItemType.PowerUp;
    }

    public static bool IsHotItem(StoreItem storeItem) {
        return storeItem != null && storeItem.storeItemType == StoreItemType.HotItem;
    }

    public override string ToString() {
        // Returns the GUI display name, the same field the name searches compare against.
        return this.displayNameGUI;
    }
}
