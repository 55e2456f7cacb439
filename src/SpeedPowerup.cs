/*
 * Powerup carrying speed and recoil ratios, which PowerupsPouch hands to the player controller and
 * camera.
 */
using UnityEngine;

public class SpeedPowerup : Powerup
{
    public float speedRatio;
    public float recoilRatio;

    public SpeedPowerup()
        : base()
    {
    }

    public void SetPowerupAttributes(float sRatio, float rRatio, float pFactor, PowerupTypes powerupType)
    {
        speedRatio = sRatio;
        recoilRatio = rRatio;
        PowerupFactor = pFactor;
        type = powerupType;
    }
}
