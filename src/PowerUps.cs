/// <summary>
/// Power-up items, each tagged with a Description made of a display name followed by male, female
/// or unisex. Gendered members end in _male or _female, while unisex ones drop the suffix, so the
/// member name does not always match its Description. Values follow declaration order from 0: None
/// is last with value 20, and default(PowerUps) is SteadyBoots_male, not None. Adding members after
/// None keeps existing values, while inserting earlier shifts every later one.
/// </summary>
enum PowerUps
{
    [System.ComponentModel.Description("Steady Boots male")]
    SteadyBoots_male,
    [System.ComponentModel.Description("Speed Boots male")]
    SpeedBoots_male,
    [System.ComponentModel.Description("Protective Vest male")]
    ProtectiveVest_male,
    [System.ComponentModel.Description("Steady Boots female")]
    SteadyBoots_female,
    [System.ComponentModel.Description("Speed Boots female")]
    SpeedBoots_female,
    [System.ComponentModel.Description("Protective Vest female")]
    ProtectiveVest_female,
	[System.ComponentModel.Description("Big Clip unisex")]
	BigClip,
	[System.ComponentModel.Description("Black Net unisex")]
	BlackNet,
	[System.ComponentModel.Description("Black Duct Tape unisex")]
	BlackDuctTape,
	[System.ComponentModel.Description("Grenade unisex")]
	Grenade,
	[System.ComponentModel.Description("Stun Grenade unisex")]
	StunGrenade,
	[System.ComponentModel.Description("Healing Bottle unisex")]
	HealingBottle,
	[System.ComponentModel.Description("Helmet female")]
	Helmet_female,
	[System.ComponentModel.Description("Helmet male")]
	Helmet_male,
	[System.ComponentModel.Description("Long Clip unisex")]
	LongClip,
	[System.ComponentModel.Description("Long Magazine unisex")]
	LongMagazine,
	[System.ComponentModel.Description("Silver Duct Tape unisex")]
	SilverDuctTape,
	[System.ComponentModel.Description("Smoke Grenade unisex")]
	SmokeGrenade,
	[System.ComponentModel.Description("White Net unisex")]
	WhiteNet,
	[System.ComponentModel.Description("White Duct Tape unisex")]
	WhiteDuctTape,
	[System.ComponentModel.Description("None unisex")]
	None
}
