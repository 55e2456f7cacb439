/*
 * Customization style choices, one enum per body slot: arms, glasses, hair, hands, hat, head,
 * legs, mustache, shoes, torso belt and torso. Each member's Description holds a display name
 * followed by male, female or unisex, and gendered members end in _male or _female. Values follow
 * declaration order from 0, so reordering or inserting members changes the numbers of those after
 * them.
 */
using System.ComponentModel;

enum armsStyles
{
    [Description("Bare Arms male")]
    BareArms_male,
    [Description("Bare Arms female")]
    BareArms_female
}

enum glassesStyles
{
	[Description("Sunglasses male")]
	Sunglasses_male,
	[Description("Silver Glasses female")]
	SilverGlasses_female,
	[Description("Sunglasses female")]
	Sunglasses_female,
	/// <summary>
	/// The unisex empty choice has no gender suffix and comes last, giving NoGlasses the value 3.
	/// </summary>
	[Description("No Glasses unisex")]
	NoGlasses,
}

enum hairStyles
{
	[Description("Short Hair male")]
	ShortHair_male,
	[Description("Long Hair male")]
	LongHair_male,
	[Description("Carre Hair female")]
	CarreHair_female,
	[Description("Long Hair female")]
	LongHair_female,
	[Description("Short Hair female")]
	ShortHair_female,
	[Description("Ponytail female")]
	Ponytail_female,
	/// <summary>
	/// Shaved_male is declared after the female styles, so values do not run male then female: it
	/// is 6.
	/// </summary>
	[Description("Shaved male")]
	Shaved_male
}

/// <summary>
/// RedGloves_female sits between the two bare-hand styles, giving values 0, 1 and 2 in that order.
/// </summary>
enum handsStyles
{
    [Description("Bare Hands male")]
	BareHands_male,
	[Description("Red Gloves female")]
    RedGloves_female,
	[Description("Bare Hands female")]
	BareHands_female
}

enum hatStyles
{
	[Description("Casual Cap male")]
	CasualCap_male,
	[Description("Casual Hat male")]
	CasualHat_male,
	[Description("Mexican Hat male")]
	MexicanHat_male,
	[Description("Casual Hat female")]
	CasualHat_female,
	[Description("Casual Cap female")]
	CasualCap_female,
	[Description("Mexican Cap female")]
	MexicanCap_female,
	/// <summary>
	/// NoHat is the unisex empty choice, value 6, after three male and three female hats.
	/// </summary>
	[Description("No Hat unisex")]
	NoHat,
}

enum headStyles
{
	[Description("Goatee male")]
	Goatee_male,
	[Description("Clean-Shaven male")]
	CleanShaven_male,
	[Description("Beard male")]
	Beard_male,
	/// <summary>
	/// The only female head comes after the three male styles, value 3.
	/// </summary>
	[Description("Normal Head female")]
	NormalHead_female
}

enum legsStyles
{
    [Description("Slim Jeans male")]
	SlimJeans_male,
    [Description("Gray Jeans male")]
    GrayJeans_male,
	[Description("Paige Jeans male")]
	PaigeJeans_male,
	[Description("Classic Jeans male")]
	ClassicJeans_male,
	[Description("Slim Jeans female")]
	SlimJeans_female,
	[Description("Black Skirt female")]
	BlackSkirt_female,
	[Description("Classic Jeans female")]
	ClassicJeans_female,
	[Description("Casual Jeans female")]
	CasualJeans_female,
	[Description("White Jeans female")]
	WhiteJeans_female
}

/// <summary>
/// Holds one member, so Moustachio_male is also the default value.
/// </summary>
enum mustacheStyles
{
	[Description("Moustachio male")]
	Moustachio_male
}

enum shoesStyles
{
    [Description("Casual Shoes male")]
	CasualShoes_male,
	[Description("Flip-flops male")]
	Flipflops_male,
	[Description("Sport Shoes male")]
	SportShoes_male,
	[Description("Red Shoes female")]
	RedShoes_female,
	[Description("Sport Shoes female")]
	SportShoes_female,
	[Description("Long-Neck Boots female")]
	LongNeckBoots_female
}

enum torsobeltStyles
{
	[Description("Body Belt male")]
	BodyBelt_male,
	[Description("Body Belt female")]
	BodyBelt_female,
}

enum torsoStyles
{
    [Description("Blue T-Shirt male")]
	BlueTShirt_male,
	[Description("White T-Shirt male")]
	WhiteTShirt_male,
	[Description("Black T-Shirt male")]
    BlackTShirt_male,
	[Description("Red T-Shirt male")]
	RedTShirt_male,
	[Description("Casual Jacket male")]
    CasualJacket_male,
	[Description("Yellow T-Shirt male")]
	YellowTShirt_male,
	/// <summary>
	/// This Description writes "T-shirt" while the male ones write "T-Shirt", so a text lookup must
	/// use each attribute's exact casing.
	/// </summary>
	[Description("White T-shirt female")]
    WhiteTshirt_female,
	[Description("White Shirt female")]
	WhiteShirt_female,
	[Description("Red Shirt female")]
	RedShirt_female,
	[Description("Black Shirt female")]
	BlackShirt_female
}
