/*
 * Plugs Instagram into the SocialAccountFetcher flow. It builds InstagramAccount objects from JSON
 * and a sign-in address made from the SignInUrl template filled with "Instagram", with the PID as
 * a query parameter.
 */
using SimpleJsonLibrary;


namespace BackendService.Implementation.Social.Instagram
{
	public class InstagramAccountFetcher : SocialAccountFetcher
	{
		#region InteractableOperation
		protected override SocialAccount AccountFromJson(JsonObject json)
		{
			return InstagramAccount.FromJsonObject(json);
		}

		protected override string GenerateSignInUrl(string pid)
		{
			string signInUrl = string.Format(SocialHelper.SignInUrl, "Instagram");
			return string.Format("{0}?PID={1}", signInUrl, pid);
		}
		#endregion
	}
}
