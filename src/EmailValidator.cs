using System.Text.RegularExpressions;

/// <summary>
/// E-mail format check for the sign-up form: one '@' with a name before it and a dotted domain
/// after it, no spaces.
/// </summary>
public static class EmailValidator
{
	private static readonly Regex format = new Regex(@"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$");

	public static bool IsValidEmail(string email)
	{
		return email != null && format.IsMatch(email);
	}
}
