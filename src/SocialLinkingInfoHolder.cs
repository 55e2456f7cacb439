using BackendService;

/// <summary>
/// Carries a social account that is not yet linked to a user from the LogIn scene to the SignUp
/// scene, which then signs up a new user for it with only a gender and a nickname.
/// </summary>
public static class SocialLinkingInfoHolder
{
	public static bool IsLinkingSocial { get; set; }

	public static ISocialAccount SocialAccount { get; set; }
}
