/// <summary>
/// Store item categories; Unknown is 0 and the default, and each Description is a section label
/// that can differ from the name, e.g. Weapon is tagged "Weapons".
/// </summary>
public enum StoreItemType
{
    [System.ComponentModel.Description("unknown")]
    Unknown,
    [System.ComponentModel.Description("Weapons")]
    Weapon,
    [System.ComponentModel.Description("Power Ups")]
    PowerUp,
    [System.ComponentModel.Description("Extensions")]
    Extension,
    [System.ComponentModel.Description("Customization")]
    Customization,
    [System.ComponentModel.Description("Hot Items")]
    HotItem
}
