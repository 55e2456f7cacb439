/*
 * Derives a CustomizationStyle from an item name by lowercasing the first letter, cutting off
 * trailing digits, dashes and underscores from the base name, appending "Style" and looking the
 * result up.
 */
using System;
using System.Collections.Generic;

public static class CustomizationStyleExtensions
{
    public static CustomizationStyle Guess(string name)
    {
        int dash_index = name.Length - 1;
        string dname = Common.StringUtilities.FirstCharacterToLower(name);
        int underscore_index = dname.IndexOf("_");
        // An underscore at index 0 is ignored, so then the scan starts from the last character.
        if (underscore_index > 0)
            dash_index = underscore_index - 1;
        // For example, "Desert12" becomes "desert12"; the scan steps back over '2' and '1' and
        // stops at 't', giving "desertStyle".
        while (Char.IsDigit(dname[dash_index]) || dname[dash_index] == '-' || dname[dash_index] == '_')
            dash_index--;
        string style_name = dname.Substring(0, dash_index + 1) + "Style";

        return EnumDesc<CustomizationStyle>.GetValueOrDefault(style_name);
    }
}
