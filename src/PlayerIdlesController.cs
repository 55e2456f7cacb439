/*
 * Drives a character's idle and weapon-holding animations. `Awake` picks female or male animator
 * state hashes by comparing the object's name with the female gender description, then assigns the
 * matching runtime controller. `SetWeaponInhand` jumps straight to a holding state. `EquipWeapon`
 * sets an animator bool and clears it again after one second.
 */
using UnityEngine;
using System.Collections;

public class PlayerIdlesController : MonoBehaviour
{
    public static string FemaleRuntimeAnimatorControllerIdle = "Animators/female_IdleAnimator";
    public static string MaleRuntimeAnimatorControllerIdle = "Animators/male_IdleAnimator";
    Animator animator;

    int ChangedDressParameter;

    int WeaponEquippedParameter;

    int idleAnimationID;
    int g222lockAnimationID;
    int ak47AnimationID;
    int ftAnimationID;
    int rlAnimationID;

    void Awake()
    {
        animator = GetComponent<Animator>();
        if (animator == null)
        {
            Debug.LogError("Unable to get an animator component. PlayerIdles Controller would not work properly.");
        }

        ChangedDressParameter = Animator.StringToHash("ChangedDress");
        WeaponEquippedParameter = Animator.StringToHash("WeaponEquipped");
        
        // Any name other than the female description gets the male state hashes.
        if (gameObject.name == EnumDesc<Gender>.GetDescription(Gender.Female))
        {
            // These hashes are of full "Base Layer.State" paths, which `animator.Play` accepts as
            // state identifiers. They must match the state names in the controllers loaded below.
            idleAnimationID = Animator.StringToHash("Base Layer.Female_Idle_Main_scale_to_0_25 0");
            g222lockAnimationID = Animator.StringToHash("Base Layer.Female_Idle_G22Lock_Holding_0_25");
            ak47AnimationID = Animator.StringToHash("Base Layer.Female_Idle_Ak47_Holding_0_25");
            ftAnimationID = Animator.StringToHash("Base Layer.Female_Idle_Ak47_Holding_0_25");
            rlAnimationID = Animator.StringToHash("Base Layer.Female_Idle_RocetLauncer_Holding_0_25");
        }
        else
        {
            idleAnimationID = Animator.StringToHash("Base Layer.Male_Idle_Main_scale_Factor_to_0_25");
            g222lockAnimationID = Animator.StringToHash("Base Layer.Male_Idle_G22Lock_Holding_0_25");
            ak47AnimationID = Animator.StringToHash("Base Layer.Male_Idle_Ak47_Holding_0_25");
            ftAnimationID = Animator.StringToHash("Base Layer.Male_Idle_FlamesThrower_Holding_0_25");
            rlAnimationID = Animator.StringToHash("Base Layer.Male_Idle_RocketLauncer_Holding_0_25");
        }

        // `AssignRuntimeAnimator` finds this component through `GetComponent`, so it relies on
        // `animator` having been set above.
        AssignRuntimeAnimator(gameObject);
    }

    /// <summary>
    /// Tell animator dresschanged
    /// </summary>
    public void SetDressChanged()
    {
        // The flag is only set to true here and is never cleared in this class.
        animator.SetBool(ChangedDressParameter, true);
    }

    /// <summary>
    /// Set the weapon in hand
    /// </summary>
    public void SetWeaponInhand(WeaponInHand weaponInHand)
    {
        // Enum values without a case leave the current animation unchanged.
        switch (weaponInHand)
        {
            case WeaponInHand.G22Lock:
                animator.Play(g222lockAnimationID);
                break;

            // Magnum reuses the G22Lock holding state.
            case WeaponInHand.Magnum:
                animator.Play(g222lockAnimationID);
                break;

            case WeaponInHand.Ak47:

                animator.Play(ak47AnimationID);
                break;

            case WeaponInHand.FlamesThrower:
                animator.Play(ftAnimationID);
                break;

            case WeaponInHand.RocketLauncher:
                animator.Play(rlAnimationID);
                break;

            case WeaponInHand.NONE:
                animator.Play(idleAnimationID);
                break;
        }
    }

    /// <summary>
    /// Trigger the equip weapon animation
    /// </summary>
    public void EquipWeapon()
    {
        animator.SetBool(WeaponEquippedParameter, true);
        // Each call starts its own timer. A second call within a second is therefore cleared by
        // the first call's timer.
        StartCoroutine( CancelWeaponEquipment(1.0f));
    }

    IEnumerator CancelWeaponEquipment(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        animator.SetBool(WeaponEquippedParameter, false);
    }

    /// <summary>
    /// Get Animatior controller
    /// </summary>
    public static PlayerIdlesController GetController(GameObject character)
    {
        if (character == null)
        {
            // The method also returns null when the object has no `PlayerIdlesController`.
            return null;
        }
        return character.GetComponent<PlayerIdlesController>();
    }

    public static void AssignRuntimeAnimator(GameObject character)
    {
        Gender gender = EnumDesc<Gender>.GetValue(character.name);

        if (gender == Gender.Female)
        {
            // Both branches need a `PlayerIdlesController` on `character` whose `animator` is
            // already set. `Resources.Load` returns null if the path is missing.
            character.GetComponent<PlayerIdlesController>().animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(FemaleRuntimeAnimatorControllerIdle);
        }
        else if (gender == Gender.Male)
        {
            character.GetComponent<PlayerIdlesController>().animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(MaleRuntimeAnimatorControllerIdle);
        }
        else
        {
            Debug.LogError("Character name should be either male, or female, or u want to support more character types.");
        }
    }
}
