/*
 * Powerup whose only settings are its factor and type; PowerupsPouch sets the factor to 2.
 */
using UnityEngine;

public class WeaponPowerup : Powerup
{
    public WeaponPowerup()
        : base()
    {
    }

    public void SetPowerupAttributes(float pFactor, PowerupTypes powerupType)
    {
        PowerupFactor = pFactor;
        type = powerupType;
    }
}
