/*
 * Holds a player's profile (gender, name, stats and counters) and owns the Inventory that is bound
 * back to it. Players are created empty, cloned with a deep copy of the inventory, or rebuilt from
 * an id array whose first element is the gender. SetToDefaultCharacter refills the inventory with
 * a starter outfit and weapon bought with the inventory's coins. The other methods export the
 * equipped items as a config string, a list of ids or an int array.
 */
using System.Text;
using UnityEngine;

public class PlayerInfo {
	private Gender gender;
	public  string userName         = string.Empty;
	public  int    level             = 1;
	public  int    experience        = 0;
	public  int    group             = 1;
	public  int    health            = 100;
	public  int    energy            = 10;
	public  float  moveSpeed         = 1f;
	public  int    steadiness        = 1;
	public  int    currentWeaponIndex= -1;

    public int wins = 0;
    public int losses = 0;

    public int winningStreak = 0;
    public int longestWinningStreak = 0;
    public int headshots = 0;

    public int totalYellowCoins = 0;
    public int totalRedCoins = 0;

    public Inventory inventory;

    /// <summary>
    /// Creates a male player with an empty inventory.
    /// </summary>
    public PlayerInfo()
        : this(Gender.Male)
    {
    }

    public PlayerInfo(Gender genderArg) {
        gender = genderArg;
        inventory = new Inventory(this);
    }

    public PlayerInfo(PlayerInfo cloneBase)
    {
        gender = cloneBase.gender;
        userName = cloneBase.userName;
        level = cloneBase.level;
        experience = cloneBase.experience;
        group = cloneBase.group;
        health = cloneBase.health;
        energy = cloneBase.energy;
        moveSpeed = cloneBase.moveSpeed;
        steadiness = cloneBase.steadiness;
        currentWeaponIndex = cloneBase.currentWeaponIndex;

        wins = cloneBase.wins;
        losses = cloneBase.losses;

        winningStreak = cloneBase.winningStreak;
        longestWinningStreak = cloneBase.longestWinningStreak;
        headshots = cloneBase.headshots;

        totalYellowCoins = cloneBase.totalYellowCoins;
        totalRedCoins = cloneBase.totalRedCoins;
        // The inventory is cloned against this new player, so the cloned items point to the clone
        // and not to the source.
        inventory = cloneBase.inventory.Clone(this);
    }

    /// <summary>
    /// Reads the format written by ToArrayOfStoreItemsIds: index 0 holds the gender id, and the
    /// rest are store ids. The items are then made visible and equipped with a null body, so their
    /// state is set and no mesh is built.
    /// </summary>
    public PlayerInfo(int[] storeItemsIds) {
        gender = GenderExtensions.FromId(Gender.Male, storeItemsIds[0]);
        inventory = new Inventory(this, storeItemsIds);
        inventory.SetAllItemsVisible (true, null);
        inventory.SetAllItemsEquipped (true, null);
    }

    public Gender Gender
    {
        get { return gender; }
        set { gender = value; }
    }

    public void SetToDefaultCharacter(GameObject instancedBody = null) {
		// Only the item list is cleared, so the coins stay. Each purchase below deducts its yellow
		// price and is skipped when the coins do not cover it.
		inventory.Free ();
		switch (gender) {
		case Gender.Male :
			inventory.PurchaseCustomizationItem(hairStyles.ShortHair_male, CustomizationStyle.HairStyle);
			inventory.PurchaseCustomizationItem(torsoStyles.BlueTShirt_male, CustomizationStyle.BodyStyle);
			inventory.PurchaseCustomizationItem(legsStyles.SlimJeans_male, CustomizationStyle.LegsStyle);
			inventory.PurchaseCustomizationItem(shoesStyles.CasualShoes_male, CustomizationStyle.ShoesStyle);
			inventory.PurchaseCustomizationItem(handsStyles.BareHands_male, CustomizationStyle.HandsStyle);
			inventory.PurchaseCustomizationItem(headStyles.CleanShaven_male, CustomizationStyle.FaceStyle);
			inventory.PurchaseCustomizationItem(armsStyles.BareArms_male, CustomizationStyle.ArmsStyle);
			break;
			
		case Gender.Female :
			inventory.PurchaseCustomizationItem(hairStyles.CarreHair_female, CustomizationStyle.HairStyle);
			inventory.PurchaseCustomizationItem(torsoStyles.WhiteTshirt_female, CustomizationStyle.BodyStyle);
			inventory.PurchaseCustomizationItem(legsStyles.SlimJeans_female, CustomizationStyle.LegsStyle);
			inventory.PurchaseCustomizationItem(shoesStyles.RedShoes_female, CustomizationStyle.ShoesStyle);
			inventory.PurchaseCustomizationItem(handsStyles.BareHands_female, CustomizationStyle.HandsStyle);
			inventory.PurchaseCustomizationItem(headStyles.NormalHead_female, CustomizationStyle.FaceStyle);
			inventory.PurchaseCustomizationItem(armsStyles.BareArms_female, CustomizationStyle.ArmsStyle);
			break;
		}
		// These four purchases apply to both genders and follow the gender-specific ones.
		inventory.PurchaseCustomizationItem(hatStyles.NoHat, CustomizationStyle.HatStyle);
		inventory.PurchaseCustomizationItem(glassesStyles.NoGlasses, CustomizationStyle.GlassesStyle);
        inventory.PurchasePowerUp(PowerUps.None);
		inventory.PurchaseWeapon(Weapons.AimnFire);
        // Visible is set before equipped, so the mesh is mounted when the second refresh finds
        // both flags true. The equip call also records each qualifying item as the last equipped
        // one for its style.
        inventory.SetAllItemsVisible(true, instancedBody);
        inventory.SetAllItemsEquipped(true, instancedBody);
	}

	public GameObject CreateVisualCharacter(CharacterGenerator.BodyType bodyType)
	{
		return CharacterInstantiator.InstantiateIdleCharacter (this, bodyType);
	}

	public string ToCharacterConfigString()
	{
		// Count*3 only sets the starting capacity, and the builder grows as needed. The gender
		// description is written first, and each item adds its "|" segment after it.
		var stringBuilder = new StringBuilder(inventory.Items.Count * 3);
		stringBuilder.Append(EnumDesc<Gender>.GetDescription(gender));
		inventory.ToCharacterConfigString(stringBuilder);
		return stringBuilder.ToString();
	}

    public string ToPhotonCloudListOfIDS()
    {
        var stringBuilder = new StringBuilder(inventory.Items.Count * 3);
        stringBuilder.Append(EnumDesc<Gender>.GetDescription(gender));
        inventory.ToPhotonCloudListOfIDS(stringBuilder);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// The gender id comes first so that PlayerInfo(int[]) can read it back. Only equipped list
    /// items are written, so an unequipped item or the hot item does not survive the round trip.
    /// </summary>
    public int[] ToArrayOfStoreItemsIds() {
		var storeItemsIds = new System.Collections.Generic.List<int> ();
        storeItemsIds.Add(GenderExtensions.ToId(gender));
		inventory.ToArrayOfStoreItemsIds (storeItemsIds);
		return storeItemsIds.ToArray ();
    }

    public PlayerInfo Clone() {
		return new PlayerInfo (this); 
    }
}
