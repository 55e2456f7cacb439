/*
 * Declares enums for gender, customization slot, animation state, body hit zone and battle result;
 * the first two tag each member with a Description string, the rest use implicit values from zero.
 */
using System.ComponentModel;
 
public enum Gender
{
    [Description("male")]
    Male,
    [Description("female")]
    Female,
    [Description("unisex")]
    UniSex,
    [Description("undefined")]
    UnDefined
}

public enum CustomizationStyle
{
    [Description("none")]
    NoneStyle,
    [Description("hairStyle")]
    HairStyle,
    [Description("legsStyle")]
    LegsStyle,
    [Description("shoesStyle")]
    ShoesStyle,
    [Description("armsStyle")]
    ArmsStyle,
    [Description("handsStyle")]
    HandsStyle,
    [Description("torsoStyle")]
    BodyStyle,
    [Description("headStyle")]
    FaceStyle,
    [Description("hatStyle")]
    HatStyle,
    [Description("glassesStyle")]
    GlassesStyle,
    [Description("helmetStyle")]
    HelmetStyle,
    [Description("vestStyle")]
    VestStyle,
    [Description("torsobeltStyle")]
    BodyBeltStyle,
    [Description("mustacheStyle")]
    MustacheStyle,
    [Description("invalidStyle")]
    InvalidStyle,
    [Description("anyStyle")]
    AnyStyle
}

/// <summary>
/// Byte-backed, so states run from 0 for Idle to 12 for ReloadingEnd.
/// </summary>
public enum CharacterState : byte
{
    Idle,
    Shooting,
    StrafeLeft,
    StrafeRight,
    StarfeLeftShooting,
    StarfeRightShooting,
    GetShot,
    GetHeadShot,
    Dying,
    Reloading,
    ReloadingStart,
    ReloadingPause,
    ReloadingEnd
}

public enum BodyTriggers : byte
{
    /// <summary>
    /// None is 0, the value an unassigned BodyTriggers field holds.
    /// </summary>
    None,
    Head,
    Chest,
    LeftArm,
    LeftForeArm,
    RightArm,
    RightForeArm,
    RightLeg,
    RightUpLeg,
    LeftLeg,
    LeftUpLeg
}

public enum AfterBattleStatus
{
    Win,
    Lose
}
