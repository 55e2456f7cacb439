using UnityEngine;

/// <summary>
/// Base class for all powerups. 
/// </summary>
public abstract class Powerup : MonoBehaviour
{
    /// <summary>
    /// Set by PowerupsPouch.Use before Use; offline throws aim along its forward.
    /// </summary>
    [HideInInspector]
    public Transform Executer = null;   // The caller.

    public PowerupTypes type;
    [HideInInspector]
    public bool AutoUse = false;        // True if the powerup is to be used automatically, not by pressing the button.

    public bool IsUsed { get; protected set; }

    public float PowerupFactor = 2f;    // The factor how much the powerup is doing its thing

    /// <summary>
    /// Describes whether the powerup is available for the opponent or the player.
    /// </summary>
    [HideInInspector]
    public bool IsLocal = true;

    protected bool hit;
    protected bool isActive;

    protected float activeTime;

    protected Transform enemy;           // A reference to the enemy's GameObject. Filled in the Use() method.
    protected Vector3 prediction;       // Stores the prediction of the opponent.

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
    public virtual void Use(float speed, float timeToThrow, bool leftHanded)
    {
        // A repeated call is ignored. IsUsed is set before mounting, so the subclass's delayed
        // launch is scheduled only once.
        if (IsUsed)
            return;

        // Subclasses read enemy after calling base.Use, e.g. Slipper finds the enemy's head under
        // it.
        var enemyGameObject = transform.root.GetComponent<BattlePlayerController>().EnemyController.gameObject;
        if (enemyGameObject != null)
            enemy = enemyGameObject.transform;
        
        IsUsed = true;

        // Node 2 is used for a left-handed throw and node 3 for a right-handed one.
        if (leftHanded)
            Mount(2);
        else
            Mount(3);
    }

    protected Vector3 GetThrowDirection()
    {
        Vector3 targetDirection;
        if (!PhotonNetwork.offlineMode)
        {
            // Aims from Player to Enemy as seen on this client. A remote copy (IsLocal false)
            // reverses it, because its thrower aims at the local player.
            targetDirection = BattleManager.Instance.Enemy.transform.position - BattleManager.Instance.Player.transform.position;
            if (!IsLocal)
                targetDirection = -targetDirection;
        }
        else
            // Should throw forward, in the opponent's direction.
            targetDirection = Executer.forward;

        // Lifts the throw so it rises as much as it travels along z, e.g. (0, 0, -4) becomes (0,
        // 4, -4), which normalizes to (0, 0.707, -0.707).
        targetDirection.y = Mathf.Abs(targetDirection.z);
        return targetDirection.normalized;
    }

    /// <summary>
    /// Mounts the current GameObject to the start player.
    /// </summary>
    public virtual void Mount()
    {
        StoreItemMesh.Mount(gameObject, transform.root.gameObject, false);
    }

    /// <summary>
    /// Mounts the current GameObject to a player - by the specified node number.
    /// </summary>
    public virtual void Mount(int nodeNumber)
    {
        StoreItemMesh.Mount(gameObject, transform.root.gameObject, nodeNumber);
    }

    /// <summary>
    /// Mounts the current GameObject to a player.
    /// </summary>
    public virtual void Mount(GameObject player)
    {
        StoreItemMesh.Mount(gameObject, player);
    }
}
