/*
 * Defense powerup that stores head and body damage multipliers for its wearer.
 */
using UnityEngine;

public class DefensePowerup : Powerup
{
    public float HeadDamageMultiplier = 1.5f;
    public float BodyDamageMultiplier = 1f;

    public DefensePowerup()
        : base()
    {
        
    }

    /// <summary>
    /// A negative argument keeps the current value, so -1 leaves the head at 1.5 or the body at 1.
    /// PowerupFactor is always reset to 1.
    /// </summary>
    public void SetPowerupAttributes(float headMultiplier, float bodyMultiplier, PowerupTypes powerupType)
    {
        if (headMultiplier >= 0)
            HeadDamageMultiplier = headMultiplier;
        if (bodyMultiplier >= 0)
            BodyDamageMultiplier = bodyMultiplier;

        PowerupFactor = 1f;
        type = powerupType;
    }
}
