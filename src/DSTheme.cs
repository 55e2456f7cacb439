/// <summary>
/// Texts the screens show for game values.
/// </summary>
public static class DSTheme
{
	/// <summary>The male choice's text: the gender's description, as the choices are filled.</summary>
	public static readonly string MaleName = EnumDesc<Gender>.GetDescription(Gender.Male);
}
