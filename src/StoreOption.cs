/// <summary>
/// Store sections: CUSTOMIZATIONS is 0, WEAPONS 1 and POWERUPS 2.
/// </summary>
public enum StoreOption
{
	CUSTOMIZATIONS,
	WEAPONS,
	POWERUPS
}
