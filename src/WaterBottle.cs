using UnityEngine;

public class WaterBottle : Powerup
{
    public float healingRatio = .5f;

    bool throwToLeft;    // Checks, if the bottle should be thrown to up-left or to up-right.

	public WaterBottle() 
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

        // Stored before base.Use because SetActive reads it when the delayed launch fires.
        throwToLeft = leftHanded;
        base.Use(speed, timeToThrow, leftHanded);

        Invoke("SetActive", timeToThrow / speed);
    }

    private void SetActive()
    {
        // Will be called right after a throw animation was started.
        // The grenade needs to be temporarily unparented so it can keep its position
        // from the hand, but to be affected by physics.
        transform.parent = null;
        transform.rigidbody.isKinematic = false;
        // A fixed ForceMode.Force push of 100 sideways (negative for left) and 200 upward,
        // independent of where the enemy is.
        transform.rigidbody.AddForce(throwToLeft ? -100f : 100f, 200f, 0f);
    }

    public override void Mount(GameObject player)
    {
        base.Mount(player);
    }


}
