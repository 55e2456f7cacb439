/// <summary>
/// Converts Gender to and from its description text, a numeric ID and the backend's gender enum.
/// The "this" argument is ignored by FromString and FromId.
/// </summary>
public static class GenderExtensions
{
    public static string TOString(this Gender gender)
    {
        return EnumDesc<Gender>.GetDescription(gender);
    }

    public static Gender FromString(this Gender gender, string stringValue)
    {
        return EnumDesc<Gender>.GetValue(stringValue);
    }

    public static int ToId(this Gender gender)
    {
        // Female maps to 0 and every other value maps to 1.
        if (gender == Gender.Female)
            return 0;
        return 1;
    }

    /// <summary>
    /// The backend's gender (UserInfo "sex"): Male and Female keep their meaning, any other value
    /// is Unknown.
    /// </summary>
    public static BackendService.Gender ToBackendGender(this Gender gender)
    {
        if (gender == Gender.Male)
            return BackendService.Gender.Male;
        if (gender == Gender.Female)
            return BackendService.Gender.Female;
        return BackendService.Gender.Unknown;
    }

    public static Gender FromId(this Gender gender, int genderId)
    {
        // Only 0 maps to Female; any other ID maps to Male, so a gender that is neither comes back
        // as Male after ToId and FromId.
        if (genderId == 0)
            return Gender.Female;
        return Gender.Male;
    }
}
