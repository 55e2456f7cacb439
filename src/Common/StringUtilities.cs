namespace Common
{
    public static class StringUtilities
    {
        /// <summary>"BlackBelt" gives "blackBelt"; null and "" are returned as they are.</summary>
        public static string FirstCharacterToLower(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToLowerInvariant(text[0]) + text.Substring(1);
        }
    }
}
