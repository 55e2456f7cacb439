/*
 * Loads the equipped weapon for a battle player and wires it into the player's controller. Init
 * takes the prefab name from the player's or the enemy's inventory, chosen by photon ownership,
 * and assigns it to Weapon. The Weapon setter instantiates the prefab, applies any power-up, loads
 * the matching animator and hands both to BattlePlayerController. It then calls the weapon's Init
 * and, on success, fires onNewWeaponSelected.
 */
using UnityEngine;

public class WeaponSelectorManager : MonoBehaviour
{
    public delegate void onNewWeaponSelectedDelegate();
    public onNewWeaponSelectedDelegate onNewWeaponSelected;
    public Gender gender;
    public Weapon UsedWeapon { get; set; }

    public ItemInfo WeaponPowerup { get; set; }

    string weaponName;

    private bool AssignWeaponToPlayer()
    {
        Weapon weapon = Resources.Load("Prefabs/Weapons/" + weaponName, typeof(Weapon)) as Weapon;
        if (weapon == null) {
            return false;
        }
        weapon = Instantiate(weapon) as Weapon;
        // The power-up is applied before Weapon.Init, which then refills the clip to the enlarged
        // capacity.
        if (WeaponPowerup != null)
        {
            weapon.UsePowerupItem(WeaponPowerup.StoreItem);
        }
        // For category Magnum the path is Animators/Battle/Magnum/<gender>/MagnumAnimator. If that
        // animator is missing, the new instance is destroyed and the call fails.
        RuntimeAnimatorController ctrlr = Resources.Load(string.Format("Animators/Battle/{0}/{1}/{0}Animator",weapon.WeaponCategory, gender.ToString())) as RuntimeAnimatorController;
        if (ctrlr == null) {
            Destroy(weapon.gameObject);
            return false;
        }
        BattlePlayerController plrCtrlr = GetComponent<BattlePlayerController>();
        plrCtrlr.AssignWeaponController(weapon);
        plrCtrlr.AssignAnimatorController(ctrlr);
        UsedWeapon = weapon;
        weapon.Init(weapon.WeaponCategory);

        // IsLocal reads the weapon's player, which must be set by this point.
        if (weapon.IsLocal)
            BattleGuiManager.Instance.UpdateAmmosNumber(weapon.CurrentBulletCount);

        return true;
    }

    public string Weapon
    {
        get
        {
            return weaponName;
        }
        set
        {
            // The name is stored even when loading fails, and in that case no event fires.
            weaponName = value;
            if (!AssignWeaponToPlayer())
            {
                Debug.LogError(weaponName.ToString() + "'s Model or Animator Was Not Found");
                return;
            }
            if (onNewWeaponSelected != null)
            {
                onNewWeaponSelected();
            }
        }
    }

    public void Init()
    {
        if (this.gameObject.GetPhotonView().isMine)
        {
            this.Weapon=InfoHolder.GetPlayerInfo().inventory.GetEquippedItem(StoreItemType.Weapon).StoreItem.PrefabName;
        }
        else
        {
            this.Weapon =InfoHolder.GetEnemyInfo().inventory.GetEquippedItem(StoreItemType.Weapon).StoreItem.PrefabName;
 
        }
    }

}
