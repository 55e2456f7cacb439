using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton class containing all the information of the powerups available to the player and the opponent.
/// </summary>
public class PowerupsPouch : MonoBehaviour
{
    private WeaponSelectorManager wsm;
    private BattleGuiManager bsm;
    private BattlePlayerController bpc;
    private HealthManager healthManager;
    private CameraControl cameraControl;
    private Powerup powerup;

    /// List of Throwable powerup IDs (for arrays).
    private List<int> throwablePowerups = new List<int>()
    {
        84, 90, 82, 83, 98, 99, 101
    };

    /// <summary>
    /// List of Weapon powerup IDs.
    /// </summary>
    private List<int> weaponPowerups = new List<int>()
    {
        87, 78,
        88, 91,
        79, 92,
        89, 80
    };

    /// List of Speed up powerup ids.
    private List<int> speedPowerups = new List<int>()
    {
        76, 73,
        75, 72,
        97, 94,
        96, 95
    };

    /// List of Defense up powerup ids.
    private List<int> defensePowerups = new List<int>()
    {
        77, 74,
        85, 86,
        100
    };

    /// <summary>
    /// Gets or sets the item.
    /// </summary>
    /// <value>
    /// The item.
    /// </value>
    public ItemInfo Item
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the powerup.
    /// </summary>
    /// <value>
    /// The powerup.
    /// </value>
    public Powerup Powerup
    {
        get { return powerup; }
    }

    private ItemInfo GetEquippedPowerUp(Inventory inventory)
    {
        // An equipped hot item takes precedence over an equipped power-up.
        var hotItem = inventory.GetEquippedItem(StoreItemType.HotItem);
        return hotItem ?? inventory.GetEquippedItem(StoreItemType.PowerUp);
    }

    private void Start()
    {
        wsm = transform.GetComponent<WeaponSelectorManager>();
        bsm = UnitySingleton<BattleGuiManager>.Instance;
        bpc = transform.GetComponent<BattlePlayerController>();
        healthManager = transform.GetComponent<HealthManager>();
        cameraControl = Camera.main.GetComponent<CameraControl>();

        // The local character reads the player's inventory; the opponent's copy reads EnemyInfo,
        // so both clients load the same powerup for each side.
        if(gameObject.GetPhotonView().isMine)
            Item = GetEquippedPowerUp(InfoHolder.GetPlayerInfo().inventory);
        else
            Item = GetEquippedPowerUp(InfoHolder.EnemyInfo.inventory);
        
        if (Item != null)
        {
            var item = Item.StoreItem;

            // Display the powerup icon on the local player.
            if (bpc.photonView.isMine)
                bsm.UpdatePowerupIcon(item);

            powerup = LoadItem(item);

            // Defense powerup?
            healthManager.HeadDamageMultiplier = 1.5f;
            // Whenever an item is equipped, both multipliers are set to the defaults (1.5 head, 1
            // body); only a defense powerup overrides them below.
            healthManager.BodyDamageMultiplier = 1f;

            if (powerup != null)
            {
                // Weapon powerups go to the weapon selector, while throwable powerups are remembered
                // by prefab name for the controller.
                if (powerup.type == PowerupTypes.WeaponPowerup)
                    wsm.WeaponPowerup = Item;
                else if (powerup.type == PowerupTypes.ThrowablePowerup)
                    bpc.PowerupName = item.PrefabName;
                else if (powerup.type == PowerupTypes.SpeedPowerup)
                {
                    bpc.SpeedBoostRatio = ((SpeedPowerup)powerup).speedRatio;
                    cameraControl.RecoilRatio = ((SpeedPowerup)powerup).recoilRatio;
                }
                else if (powerup.type == PowerupTypes.DefensePowerup)
                {
                    healthManager.HeadDamageMultiplier = ((DefensePowerup)powerup).HeadDamageMultiplier;
                    healthManager.BodyDamageMultiplier = ((DefensePowerup)powerup).BodyDamageMultiplier;
                }
            }
        }

        // Runs last, after WeaponPowerup may have been assigned, and also when nothing is
        // equipped.
        wsm.Init();
    }

    /// <summary>
    /// Loads an item from the Resources folder.
    /// </summary>
    /// <param name='storeItem'>
    /// The storeitem to load.
    /// </param>
    private Powerup LoadItem(StoreItem storeItem)
    {
        Debug.Log(">>> POWERUPSPOUCH.LOADITEM: " + storeItem.displayNameGUI);

        if (throwablePowerups.Contains(storeItem.Id))
        {
            // Loaded from "Prefabs/Powerups/<PrefabName>". A missing prefab yields null, so no
            // powerup effect is applied.
            var powerupPrefab = Resources.Load("Prefabs/Powerups/" + storeItem.PrefabName, typeof(Powerup)) as Powerup;
            if (powerupPrefab != null)
            {
                var powerupInstance = Instantiate(powerupPrefab) as Powerup;
                powerupInstance.name = storeItem.PrefabName;   // Has to be like this, so it shows up to the others in the network.

                // Mounted onto this character as soon as it is created.
                powerupInstance.Mount(gameObject);

                // Throwables wait for an explicit Use; every other kind below is AutoUse.
                powerupInstance.AutoUse = false;
                return powerupInstance;
            }
            else
            {
                Debug.LogWarning("The powerup [" + storeItem.PrefabName + "] could not be found, make sure of its directory and name.");
                return null;
            }
        }
        else if (weaponPowerups.Contains(storeItem.Id))
        {
            // Non-throwables are bare GameObjects named after the prefab with only the component
            // added; no prefab is loaded.
            var weaponPowerup = new GameObject(storeItem.PrefabName, typeof(WeaponPowerup)).GetComponent<WeaponPowerup>();
            weaponPowerup.SetPowerupAttributes(2f, PowerupTypes.WeaponPowerup);
            weaponPowerup.AutoUse = true;

            return weaponPowerup;
        }
        else if (speedPowerups.Contains(storeItem.Id))
        {
            var speedPowerup = new GameObject(storeItem.PrefabName, typeof(SpeedPowerup)).GetComponent<SpeedPowerup>();
            // Arguments are (speedRatio, recoilRatio, factor), e.g. 73 and 76 give speed 2 with
            // recoil 1, while 72 and 75 halve both.
            switch (storeItem.Id)
            {
                case 72: case 75:
                    speedPowerup.SetPowerupAttributes(0.5f, 0.5f, 1f, PowerupTypes.SpeedPowerup);
                    break;
                case 73: case 76:
                    speedPowerup.SetPowerupAttributes(2f, 1f, 1f, PowerupTypes.SpeedPowerup);
                    break;
                case 94: case 97:
                    speedPowerup.SetPowerupAttributes(2f, 2f, 1.7f, PowerupTypes.SpeedPowerup);
                    break;
                case 95: case 96:
                    speedPowerup.SetPowerupAttributes(0.5f, 0.5f, 1.75f, PowerupTypes.SpeedPowerup);
                    break;
            }

            speedPowerup.AutoUse = true;

            return speedPowerup;
        }
        else if (defensePowerups.Contains(storeItem.Id))
        {
            var defensePowerup = new GameObject(storeItem.PrefabName, typeof(DefensePowerup)).GetComponent<DefensePowerup>();
            switch (storeItem.Id)
            {
                case 74: case 77:
                    defensePowerup.SetPowerupAttributes(-1f, 0.6f, PowerupTypes.DefensePowerup);
                    break;
                case 85: case 86:
                    defensePowerup.SetPowerupAttributes(0.6f, -1f, PowerupTypes.DefensePowerup);
                    break;
                case 100:
                    defensePowerup.SetPowerupAttributes(0.8f, -1f, PowerupTypes.DefensePowerup);
                    break;
            }

            defensePowerup.AutoUse = true;

            return defensePowerup;
        }

        // Unlisted IDs yield no powerup; Start then applies only the damage defaults and the icon.
        return null;
    }

    /// <summary>
    /// Mounts the specified player to current powerup.
    /// </summary>
    /// <param name='player'>
    /// The player to be mounted to.
    /// </param>
    public void Mount(GameObject player)
    {
        powerup.Mount(player);
    }

    public void Mount(string itemName, GameObject player)
    {
        powerup.Mount(player);
    }

    /// <summary>
    /// Use this powerup.
    /// </summary>
    public virtual void Use(string itemName, float speed, float timeToThrow, bool leftHanded)
    {
        if (powerup != null)
        {
            // Ownership decides IsLocal, so the opponent's copy skips damage and reverses its
            // throw direction.
            var local = bpc.photonView.isMine;
            powerup.IsLocal = local;            // The powerup is used by the local player.
            powerup.Executer = transform;       // The caller is this character.
           
            powerup.Use(speed, timeToThrow, leftHanded);

            // Only the owner consumes the item and clears the icon; the opponent's copy leaves
            // inventories alone.
            if (local)
            {
                RemovePowerupFromInventory();
                bsm.UpdatePowerupIcon(null);
            }
        }
    }

    public void RemovePowerupFromInventory()
    {
        // Always reads the local player's inventory, whichever character this pouch belongs to.
        var inventory = BattleManager.Instance.PlayerPInfo.inventory;
        var item = GetEquippedPowerUp(inventory);

        if (item == null)
            return;

        Debug.Log(">>>>>>>>>>>> REMOVE_ITEM: " + item.StoreItem.displayNameGUI);

        switch (item.StoreItem.storeItemType)
        {
            case StoreItemType.PowerUp:
                inventory.UnEquip(item, gameObject);
                // Power-ups are stacked: one use costs one, and the item is removed at 0 or below.
                // A hot item is discarded whole.
                item.amount--;
                if(item.amount <= 0)
                    inventory.RemoveItem(item);
                break;
            case StoreItemType.HotItem:
                inventory.DiscardHotItem(gameObject);
                break;
        }
    }
}
