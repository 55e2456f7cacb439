using UnityEngine;

/// <summary>
/// Class implementing the grenades.
/// </summary>
public class Grenade : Powerup
{
    /// <summary>
    /// Collisions within 0.01 s of Awake are ignored and do not set hit, so a later collision can
    /// still explode.
    /// </summary>
    private const float ProtectTime = 0.01f;

    /// <summary>
    /// A negative radius damages the enemy regardless of distance; zero or more limits the hit to
    /// enemies within that many units.
    /// </summary>
    public float ExplosionRadius = -1f;
    public float ThrowDistance;
    public float StunTime;

    private float _spawnTime;

    private void Awake()
    {
        _spawnTime = Time.time;
    }

    /// <summary>
    /// Use the specified speed, timeToThrow and leftHanded.
    /// </summary>
    /// <param name='speed'>
    /// Speed of the timer.
    /// </param>
    /// <param name='timeToThrow'>
    /// After how much time is the grenade thrown after the "Throw" animation are mounted to the player.
    /// </param>
    /// <param name='leftHanded'>
    /// See if the player is to throw a grenade with his left or right hand.
    /// </param>
    public override void Use(float speed, float timeToThrow, bool leftHanded)
    {
        if (IsUsed)
            return;

        base.Use(speed, timeToThrow, leftHanded);
        // Launch delay is timeToThrow / speed, e.g. 0.6 / 1.5 = 0.4 s, so speed must be non-zero.
        Invoke("SetActive", timeToThrow / speed);
    }

    private void SetActive()
    {
        isActive = true;
        activeTime = Time.time;

        // Will be called right after a throw animation was started.
        // The grenade needs to be temporarily unparented so it can keep its position
        // from the hand, but to be affected by physics.
        transform.parent = null;
        transform.rigidbody.isKinematic = false;
        transform.rigidbody.AddForce(GetThrowDirection() * ThrowDistance, ForceMode.Impulse);
        transform.collider.enabled = true;
    }

    public void Explode()
    {
        // Reuses the collision path with a null Collision, which OnCollisionEnter never reads.
        OnCollisionEnter(null);
    }

    void OnCollisionEnter(Collision col)
    {
        if (hit)
            return;

        // Make sure the enemy and the player can see the explosion and recieve the damage.
        if (Time.time <= _spawnTime + ProtectTime)
            return;

        hit = true;
        // Only the thrower's own client applies damage, so each hit is applied once; offline no
        // damage is applied here.
        if (IsLocal && !PhotonNetwork.offlineMode)
        {
            var enemyObject = BattleManager.Instance.Enemy;
            var enemyController = enemyObject.GetComponent<BattlePlayerController>();

            if (ExplosionRadius < 0 || Vector3.Distance(transform.position, enemyController.transform.position) <= ExplosionRadius)
                enemyController.RecieveShot("Chest", PowerupFactor, StunTime);
        }

        // Destroyed on every client, whether or not damage was applied.
        Destroy(gameObject);
    }
}
