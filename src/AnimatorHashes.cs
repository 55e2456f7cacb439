/*
 * Each id is hashed once, when the class is first used, and then shared read-only by every caller.
 * A renamed parameter, layer or state in the animator hashes differently, so each string here must
 * match the controller's name exactly, spaces and case included.
 */
using UnityEngine;

/// <summary>
/// Ids of the battle animators' parameters, and of their states by full path ("Layer.State") and
/// transitions ("Layer.From -> Layer.To"), as Animator.StringToHash gives them. Layer 0 ("Base
/// Layer") moves, shoots, gets hit and reloads; layer 1 ("Throw") throws and drinks.
/// </summary>
public static class AnimatorHashes
{
    /// <summary>
    /// Parameter names are hashed bare, with no layer prefix, because parameters belong to the
    /// whole animator rather than to one layer.
    /// </summary>
    public static readonly int DirectionInput = Animator.StringToHash("DirectionInput");
    public static readonly int IsReloading = Animator.StringToHash("IsReloading");
    public static readonly int Shoot = Animator.StringToHash("Shoot");
    public static readonly int Direction = Animator.StringToHash("Direction");
    public static readonly int ShootFromStandPos = Animator.StringToHash("ShootFromStandPos");
    public static readonly int GetShot = Animator.StringToHash("GetShot");
    public static readonly int HeadShot = Animator.StringToHash("HeadShot");
    public static readonly int FinishAddingBullets = Animator.StringToHash("FinishAddingBullets");
    public static readonly int ClickToReload = Animator.StringToHash("ClickToReload");
    public static readonly int Speed = Animator.StringToHash("Speed");
    public static readonly int Drink = Animator.StringToHash("Drink");
    public static readonly int Throw = Animator.StringToHash("Throw");
    public static readonly int IsDead = Animator.StringToHash("IsDead");

    /// <summary>
    /// State ids carry the layer name and a dot before the state, so they compare against full-path
    /// state hashes; the short name alone would hash to a different id.
    /// </summary>
    public static readonly int BaseIdle = Animator.StringToHash("Base Layer.Idle");
    public static readonly int BaseShoot = Animator.StringToHash("Base Layer.Shoot");
    public static readonly int BaseGetShot = Animator.StringToHash("Base Layer.GetShot");
    public static readonly int BaseHeadShot = Animator.StringToHash("Base Layer.HeadShot");
    public static readonly int BaseG22LockDying = Animator.StringToHash("Base Layer.G22LockDying");
    public static readonly int BaseReloadStart = Animator.StringToHash("Base Layer.ReloadStart");
    public static readonly int BaseReloadEnd = Animator.StringToHash("Base Layer.ReloadEnd");
    public static readonly int BaseG22AddBullet = Animator.StringToHash("Base Layer.G22AddBullet");
    public static readonly int BaseG22AddBulletPause = Animator.StringToHash("Base Layer.G22AddBulletPause");
    public static readonly int BaseWalksAndRuns = Animator.StringToHash("Base Layer.WalksAndRuns");
    public static readonly int BaseWalksAndRunsShooting = Animator.StringToHash("Base Layer.WalksAndRunsShooting");

    /// <summary>
    /// These are states on the Throw layer, so their hashes differ from the Throw and Drink
    /// parameter hashes above even though the last word is the same.
    /// </summary>
    public static readonly int ThrowThrow = Animator.StringToHash("Throw.Throw");
    public static readonly int ThrowDrink = Animator.StringToHash("Throw.Drink");

    /// <summary>
    /// Transition ids join two full state paths with " -&gt; ". The spacing and the arrow must
    /// match exactly, or the hash matches no transition.
    /// </summary>
    public static readonly int RunShootingTransition = Animator.StringToHash("Base Layer.WalksAndRuns -> Base Layer.WalksAndRunsShooting");
    public static readonly int ShootingRunTransition = Animator.StringToHash("Base Layer.WalksAndRunsShooting -> Base Layer.WalksAndRuns");
}
