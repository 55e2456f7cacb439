/// <summary>
/// Power-up categories: weapon, throwable, defense and speed, numbered 0 to 3.
/// </summary>
public enum PowerupTypes
{
	WeaponPowerup,
	ThrowablePowerup,
	DefensePowerup,
	SpeedPowerup,
}
