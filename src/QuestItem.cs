/*
 * Declares item display modes, each with a Description string, and a one-member BindType enum.
 */
using System.ComponentModel;

public enum DisplayMode
{
    [Description("onCharacter")]
    OnCharacter,
    [Description("Sprite3D")]
    Single3D,
    [Description("Sprite2D")]
    Sprite2D
}

public enum BindType
{
    VISIBILITY
}
