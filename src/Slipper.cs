using UnityEngine;

public class Slipper : Powerup
{
    Transform enemyHead;    // Stores a reference to the enemy's head, so it can be easier measured when to throw the grenade.

	public Slipper() 
		: base()
	{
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

        // Relies on enemy having been set by base.Use. Update steers toward this head every frame
        // while active.
        enemyHead = Utils.FindChild(enemy.transform, "Head");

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
        // A fixed impulse of 11 is used here, not a ThrowDistance.
        transform.rigidbody.AddForce(GetThrowDirection() * 11f, ForceMode.Impulse);

        // Enable trail after a short delay. If the trail is enabled, the slipper sometimes disappears.
        Invoke("EnableTrail", .1f);
    }

    private void EnableTrail()
    {
        // The collider is enabled only here, 0.1 s after launch, so the slipper cannot collide
        // before then.
        transform.GetComponent<TrailRenderer>().time = 1;
        transform.collider.enabled = true;
    }

    void OnCollisionEnter(Collision col)
    {
        if (hit)
            return;

        hit = true;
        // Clearing isActive stops the homing in Update.
        isActive = false;
        var enemyController = enemy.GetComponent<BattlePlayerController>();

        // On the thrower's client the remote enemy takes 7 on Head, stunned 1.5 s by
        // SmellySlippers. On the target's own client only the smelly slipper's Deactivate runs.
        if (!enemy.gameObject.GetPhotonView().isMine)
        {
            // smelly slipper prefab name is SmellySlippers
            if (transform.name == "SmellySlippers")
                enemyController.RecieveShot("Head", 7f, 1.5f);
            else
                enemyController.RecieveShot("Head", 7f, 0f);
        }
        else if (transform.name == "SmellySlippers")
        {
            enemyController.Deactivate(1.5f, true);
        }
    }

    void Update()
    {
        if (!isActive)
            return;

        var pos = transform.position;
        // The step grows with flight time, e.g. at 60 fps, 0.5 s after launch, 0.0167 * 0.5 * 5
        // moves about 4% of the x gap this frame.
        var lerpAmount = Time.deltaTime * (Time.time - activeTime);
        var toMove = Mathf.Lerp(0, enemyHead.position.x - pos.x, lerpAmount) * 5;

        // Only x is steered; y and z stay under physics.
        transform.rigidbody.MovePosition(new Vector3(pos.x + toMove, transform.position.y, transform.position.z));
    }
}
