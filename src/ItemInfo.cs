/*
 * Wraps one StoreItem for a given player and adds the owned amount, the equipped and visible
 * flags, and the mesh chosen for display. When a body object is passed to SetEquipped or
 * SetVisible, RefreshInstanceOfActiveMesh rebuilds that mesh on the body. A mountable item's old
 * instance is always removed first, and a new one is mounted only while the item is both equipped
 * and visible. The static helpers accept null and return false for it.
 */
using UnityEngine;

[System.Serializable]
public class ItemInfo
{
    private bool equipped = false;
    public int amount = 1;

    private PlayerInfo playerInfo;
    private StoreItem storeItem;
    private int storeItemID = -1;

	private bool visible = false;
	private StoreItemMesh activeMesh = null;
	private GameObject instanceOfActiveMesh = null;

    public ItemInfo(PlayerInfo playerInfoArg, StoreItem storeItemArg)
    {
        this.playerInfo = playerInfoArg;
        this.storeItem = storeItemArg;
        storeItemID = storeItem.Id;
    }

    /// <summary>
    /// Leaves storeItem null, so Name, ToString and the mesh members cannot be used until a store
    /// item is assigned.
    /// </summary>
    public ItemInfo() { }

    public ItemInfo(PlayerInfo playerInfoArg, int storeItemIDArg)
    {
        this.playerInfo = playerInfoArg;
        // Goes through the property setter, so the StoreItem is looked up in the store from the
        // id.
        this.StoreItemID = storeItemIDArg;
    }

    /// <summary>
    /// Copies the flags, amount and store item. The active mesh and its mounted instance are not
    /// copied, so the clone owns no scene object.
    /// </summary>
    public ItemInfo(PlayerInfo newPlayerInfo, ItemInfo cloneBase)
    {
        this.amount = cloneBase.amount;
        this.equipped = cloneBase.equipped;
        this.visible = cloneBase.visible;
        this.storeItem = cloneBase.storeItem;
        this.playerInfo = newPlayerInfo;
        this.storeItemID = cloneBase.storeItemID;
    }

    public PlayerInfo PlayerInfo
    {
        get { return playerInfo; }
        set { playerInfo = value; }
    }

    public bool IsEquipped
    {
        get { return equipped; }
    }

	public void SetEquipped(bool state, GameObject instancedBody)
	{
        equipped = state;
		RefreshInstanceOfActiveMesh (instancedBody);
	}

	private void RemoveInstanceOfActiveMesh()
	{
		if (instanceOfActiveMesh == null)
			return;
		StoreItemMesh.Dismount (instanceOfActiveMesh);
		Object.Destroy (instanceOfActiveMesh);
		instanceOfActiveMesh = null;
	}

	/// <summary>
	/// A null body changes no scene object, and the flags alone keep the new state. Items that are
	/// not mountable are ignored.
	/// </summary>
	public void RefreshInstanceOfActiveMesh(GameObject instancedBody)
	{
		if (instancedBody == null)
			return;

		if (Store.IsMountableItem (storeItem)) {
			RemoveInstanceOfActiveMesh ();
			if (equipped && visible) {
				// The active mesh is resolved through the property, so an unset mesh falls back to
				// the item's first mesh.
				instanceOfActiveMesh = (ActiveMesh != null ? ActiveMesh.GetMountedElementInstance () : null);
				StoreItemMesh.Mount (instanceOfActiveMesh, instancedBody, true);
			}
		}
	}

    public StoreItem StoreItem
    {
        get { return storeItem; }
    }

    public int StoreItemID
    {
        get { return storeItemID; }
        set { storeItemID = value; storeItem = Store.GetInstance().FindSingleStoreItem(storeItemID); }
    }

    public string Name // assuming that Name + type allow us to uniqely identify the item in the store.
    {
        get { return storeItem.displayNameGUI; }
    }

    public bool Visible
    {
        get { return visible; }
    }

	public void SetVisible(bool state, GameObject instancedBody)
	{
		if (storeItem.storeItemType == StoreItemType.Weapon)
			state = false; // Weapons aren't customization items

		visible = state;
		RefreshInstanceOfActiveMesh (instancedBody);
	}

	public StoreItemMesh ActiveMesh
	{
		// Resolves lazily. An unset mesh becomes the first entry of storeItem.meshes, or stays
		// null when that list is empty.
		get { 
			if (activeMesh == null)
				ActiveMesh = null;
			return activeMesh;
		}
		//active should be one of the meshes in the item store meshes collection
		set { 
			if (value == null)
				activeMesh = (storeItem.meshes.Count > 0 ? storeItem.meshes[0] : null);
			else
				SetActiveMesh(value.prefab.name);
		}
	}
        
	public void SetActiveMesh(string meshName)
	{
		// The old instance is destroyed here, and the new mesh is mounted only on the next
		// refresh.
		RemoveInstanceOfActiveMesh ();
		this.activeMesh = storeItem.meshes.Find (mesh => mesh.prefab.name == meshName);
	}

	public void ToConfigOption(System.Text.StringBuilder stringBuilder)
	{
		stringBuilder.Append(EnumDesc<CustomizationStyle>.GetDescription(storeItem.customizationStyle)); // CS|HS|AS etc
		stringBuilder.Append("=");
		stringBuilder.Append(storeItem.PrefabName);
	}

	public void ToPhotonCloudIds(System.Text.StringBuilder stringBuilder)
	{
		stringBuilder.Append(EnumDesc<CustomizationStyle>.GetDescription(storeItem.customizationStyle)); // CS|HS|AS etc
		stringBuilder.Append("=");
		stringBuilder.Append(storeItem.Id);
	}

	public GameObject InstanceOfActiveMesh
	{
		get { return instanceOfActiveMesh; }
	}

    public virtual ItemInfo Clone(PlayerInfo newPlayerInfo)
    {
        return new ItemInfo(newPlayerInfo, this);
    }

    /// <summary>
    /// Hashes by display name, which requires storeItem to be set.
    /// </summary>
    public override int GetHashCode()
    {
        return Name.GetHashCode();
    }

    ~ItemInfo()
    {
        storeItem = null;
    }

    /// <summary>
    /// True only for a power-up that is currently equipped.
    /// </summary>
    public static bool IsUnEquippable(ItemInfo item)
    {
        return (item != null && 
			item.StoreItem.storeItemType == StoreItemType.PowerUp &&
            item.IsEquipped
        );
    }

    public static bool IsDefinedCustomizationStyle(ItemInfo item)
    {
        return (item != null && StoreItem.IsDefinedCustomizationStyle(item.StoreItem));
    }

    public static bool IsPowerUpItem(ItemInfo item)
    {
        return (item != null && StoreItem.IsPowerUpItem(item.StoreItem));
    }

    public override string ToString()
    {
        return storeItem.ToString();
    }
}
