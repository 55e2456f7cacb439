/// <summary>
/// Weapon enums. WeaponInHand names what is held, with NONE first as 0 and the default. Weapons
/// lists five weapon lines in three tiers each, with Description texts such as "Spray 'n Prey 2"; a
/// member's value is its position, e.g. TheToaster2 is 4, so inserting members shifts later values.
/// </summary>
public enum WeaponInHand {
	NONE,
	G22Lock,
	Magnum,
	Ak47,
	FlamesThrower,
	RocketLauncher
}

enum Weapons
{
    [System.ComponentModel.Description("Spray 'n Prey")]
    SpraynPrey,
    [System.ComponentModel.Description("Spray 'n Prey 2")]
    SpraynPrey2,
    [System.ComponentModel.Description("Spray 'n Prey 3")]
    SpraynPrey3,
    [System.ComponentModel.Description("The Toaster")]
    TheToaster,
    [System.ComponentModel.Description("The Toaster 2")]
    TheToaster2,
    [System.ComponentModel.Description("The Toaster 3")]
    TheToaster3,
    [System.ComponentModel.Description("Aim 'n Fire")]
    AimnFire,
    [System.ComponentModel.Description("Aim 'n Fire 2")]
    AimnFire2,
    [System.ComponentModel.Description("Aim 'n Fire 3")]
    AimnFire3,
    [System.ComponentModel.Description("Big Muzzle")]
    BigMuzzle,
    [System.ComponentModel.Description("Big Muzzle 2")]
    BigMuzzle2,
    [System.ComponentModel.Description("Big Muzzle 3")]
    BigMuzzle3,
    [System.ComponentModel.Description("The Blaster")]
    TheBlaster,
    [System.ComponentModel.Description("The Blaster 2")]
    TheBlaster2,
    [System.ComponentModel.Description("The Blaster 3")]
    TheBlaster3,
}
