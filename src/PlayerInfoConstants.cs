/// <summary>
/// Short key strings for player info fields, one constant per field. Inventory and Items both equal
/// "I", so they name the same key and cannot be told apart by value. Changing a constant's text
/// changes every key built from it, so existing data written under the old text would no longer
/// match.
/// </summary>
public static class PlayerInfoConstants {
    public const string Username = "un";
    public const string CharacterConfig = "cc";
    public const string Level = "lv";
    public const string Experience = "xp";
    public const string MoveSpeed = "sp";
    public const string Inventory = "I";
    public const string Wins = "W";
    public const string Losses = "L";
    public const string WinningStreak = "WS";
    public const string LongestWinningStreak = "LWS";
    public const string Headshots = "hd";
    public const string TotalYellowCoins = "AY";
    public const string TotalRedCoins = "AR";
    public const string GenderKey = "sex";
    public const string YellowCoins = "Y";
    public const string RedCoins = "R";
    public const string Items = "I";
    public const string HotItem = "hI";
    public const string Amount = "n";
    public const string IsEquipped = "q";
    public const string Visible = "v";
    public const string StoreItemId = "id";
}
