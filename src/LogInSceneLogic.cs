using BackendService;
using UnityEngine;

/// <summary>
/// The LogIn scene. It logs in with what was typed or with a social account, or by itself with the
/// credentials sign-up left behind or those saved by the last log-in. A log-in saves the
/// credentials, hands the player's info to InfoHolder, goes online and loads the Saloon (which
/// sends a first log-in on to the Tutorial). A failure shows the server's reason and gives the form back.
/// </summary>
public class LogInSceneLogic : MonoBehaviour
{
	public UIInput EmailInput;
	public UIInput PasswordInput;
	public UILabel StatusLabel;
	public GameObject Form;

	Credentials credentials;

	void Start()
	{
		var remembered = AutoLoginWithCredentials.Take() ?? SignedUpSocialAccount() ?? Credentials.GetSaved();
		if (remembered != null)
			LogIn(remembered);
	}

	public void OnLogInPressed()
	{
		LogIn(new Credentials(EmailInput.value.Trim(), PasswordInput.value));
	}

	public void OnSignUpPressed()
	{
		UnitySingleton<SceneTraversal>.Instance.MoveToSignUpScene();
	}

	public void OnTwitterPressed() { LogInWithSocial(SocialService.Twitter); }
	public void OnInstagramPressed() { LogInWithSocial(SocialService.Instagram); }
	public void OnFacebookPressed() { LogInWithSocial(SocialService.Facebook); }

	/// <summary>A social account linked to a user logs in; a new one goes to sign-up to get a user.</summary>
	void LogInWithSocial(SocialService service)
	{
		NGUtils.SetEnabledForAllWidgets(Form.transform, false);
		var dialog = ((GameObject)Instantiate(Resources.Load("Prefabs/Dialogs/LogInWithSocial"))).GetComponent<LogInWithSocialDialog>();
		dialog.SocialService = service;
		dialog.OnDone += account => {
			Destroy(dialog.gameObject);
			NGUtils.SetEnabledForAllWidgets(Form.transform, true);
			if (account != null && account.IsReadyToLogIn)
				LogIn(new Credentials(account));
			else if (account != null) {
				SocialLinkingInfoHolder.IsLinkingSocial = true;
				SocialLinkingInfoHolder.SocialAccount = account;
				OnSignUpPressed();
			}
		};
	}

	/// <summary>The social account sign-up has just linked to a new user, taken once.</summary>
	static Credentials SignedUpSocialAccount()
	{
		var account = SocialLinkingInfoHolder.IsLinkingSocial ? SocialLinkingInfoHolder.SocialAccount : null;
		SocialLinkingInfoHolder.IsLinkingSocial = false;
		return account != null && account.IsReadyToLogIn ? new Credentials(account) : null;
	}

	void LogIn(Credentials credentials)
	{
		this.credentials = credentials;
		NGUtils.SetEnabledForAllWidgets(Form.transform, false);
		StatusLabel.text = "Logging In...";
		ServerHelper.Server.LogIn(credentials);
	}

	/// <summary>LogIn gives nothing to wait on, so the session status is followed each frame.</summary>
	void Update()
	{
		if (credentials == null)
			return;
		switch (ServerHelper.Server.SessionStatus) {
		case SessionStatus.NotLoggedIn:
			credentials = null;
			StatusLabel.text = ServerHelper.Server.LogInException.Message;
			NGUtils.SetEnabledForAllWidgets(Form.transform, true);
			break;
		case SessionStatus.LoggedIn:
			Credentials.Save(credentials);
			credentials = null;
			StatusLabel.text = "Logged In!";
			InfoHolder.SetInitialPlayerInfo(ServerHelper.Server.CurrentUserInfo.PlayerInfo);
			PhotonSingleton<CloudConnect>.Instance.Connect();
			UnitySingleton<SceneTraversal>.Instance.MoveToSaloonScene();
			break;
		}
	}
}
