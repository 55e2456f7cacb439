/*
 * Tracks a fighter's health on both clients. The client that registers a hit applies it with
 * GetShot, which also counts headshots and applies stuns, then sends the same values to the
 * opponent so that its copy takes identical damage; heals are mirrored the same way. When health
 * reaches zero the character is set to dying, and only the client owning that fighter ends the
 * battle as a loss.
 */
using UnityEngine;

public class HealthManager : Photon.MonoBehaviour
{
    /// <summary>
    /// The HP value present at Awake, used for health bar fractions and as the heal cap.
    /// </summary>
    protected float _maxHealth;

    private BattlePlayerController myController;

    public int Headshots { get; set; }

    public float HP = 100;

    public float HeadDamageMultiplier = 1f;
    public float BodyDamageMultiplier = 1f;

    private void Awake()
    {
        myController = transform.GetComponent<BattlePlayerController>();
        _maxHealth = HP;
    }

    public virtual void GetShot(BodyTriggers bodyPart, float weaponPower, float randomFactor, float stunTime = 0f)
    {
        if(bodyPart== BodyTriggers.Head)
        {
            // Headshots are counted only on the client calling GetShot; the receiving RPC does not
            // increment them.
            Headshots++;
        }

        GetShotBehaviour(bodyPart, weaponPower, randomFactor);

        if (stunTime > 0)
        {
            myController.Deactivate(stunTime, true);
        }

        // Offline there is no opponent to mirror the hit to.
        if (!PhotonNetwork.offlineMode)
        {
            photonView.RPC("OnRpcRecieveShot", PhotonSingleton<BattleManager>.Instance.EnemyPhotonPlayer,
                (byte)bodyPart, weaponPower, randomFactor, stunTime);
        }
    }

    [RPC]
    private void OnRpcRecieveShot(byte bodyPart, float weaponPower, float randomFactor, float stunTime)
    {
        GetShotBehaviour((BodyTriggers)bodyPart, weaponPower, randomFactor);

        if (stunTime > 0)
        {
            myController.Deactivate(stunTime, true);
        }
    }

    private void GetShotBehaviour(BodyTriggers bodyPart, float weaponPower, float randomFactor)
    {
        float damageMultiplier = BodyDamageMultiplier;

        switch (bodyPart)
        {
            case BodyTriggers.Head:
                damageMultiplier = HeadDamageMultiplier;
                myController.Animator.SetBool(AnimatorHashes.HeadShot, true);
                break;
            case BodyTriggers.LeftArm:
            case BodyTriggers.LeftForeArm:
            case BodyTriggers.RightArm:
            case BodyTriggers.RightForeArm:
                // Arms and legs take half damage regardless of both multipliers; unlisted parts
                // use BodyDamageMultiplier.
                damageMultiplier = 0.5f;
                myController.Animator.SetBool(AnimatorHashes.GetShot, true);
                break;
            case BodyTriggers.RightLeg:
            case BodyTriggers.RightUpLeg:
            case BodyTriggers.LeftLeg:
            case BodyTriggers.LeftUpLeg:
                damageMultiplier = 0.5f;
                myController.Animator.SetBool(AnimatorHashes.GetShot, true);
                break;
            default:
                myController.Animator.SetBool(AnimatorHashes.GetShot, true);
                break;
        }

        // E.g. power 40, factor 1.2 and an arm hit at 0.5 give floor(24) = 24, so HP 100 becomes
        // 76 and the bar shows 0.76.
        int damage = Mathf.FloorToInt(weaponPower * randomFactor * damageMultiplier);
        HP -= damage;

        // The first argument is true when this object is the enemy, selecting the enemy's bar.
        UnitySingleton<BattleGuiManager>.Instance.UpdateHealthBar(gameObject == PhotonSingleton<BattleManager>.Instance.Enemy, HP / _maxHealth);

        if (HP <= 0)
        {
            myController.Animator.SetBool(AnimatorHashes.IsDead, true);
            myController.IsActive = false;
            myController.characterState = CharacterState.Dying;

            // Only the owner's client reports its fighter's death, as a loss for itself; repeated
            // reports after the first are ignored by BattleManager's finished flag.
            if (photonView.isMine)
            {
                PhotonSingleton<BattleManager>.Instance.FinishBattle(true);
            }
        }
    }

    private void HealBehaviour(float amount)
    {
        // Clamped to between 0 and _maxHealth, so FullHealing, which heals by the full maximum,
        // reaches full health from any HP of 0 or more.
        HP = Mathf.Clamp(HP + amount, 0, _maxHealth);
        UnitySingleton<BattleGuiManager>.Instance.UpdateHealthBar(gameObject == PhotonSingleton<BattleManager>.Instance.Enemy, HP/_maxHealth);
    }

    public void Heal(float amount)
    { 
        HealBehaviour(amount);

        if (!PhotonNetwork.offlineMode)
        { 
            photonView.RPC("OnRpcHeal", PhotonSingleton<BattleManager>.Instance.EnemyPhotonPlayer, amount);
        }
    }

    public void FullHealing()
    {
        Heal(_maxHealth);
    }

    [RPC]
    private void OnRpcHeal(float amount)
    {
        HealBehaviour(amount);
    }
}
