using System;
using BackendService;
using UnityEngine;

/// <summary>
/// The dialog (prefab "Prefabs/Dialogs/LogInWithSocial") that signs the player in to one social
/// service through the browser. OnDone gets the social account, or null when the player cancels; a
/// failed sign-in shows its reason and can be tried again.
/// </summary>
public class LogInWithSocialDialog : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel ErrorLabel;

	public event Action<ISocialAccount> OnDone;

	private ICancelableAsyncOperation signIn;

	public SocialService SocialService { get; set; }

	public string ErrorText
	{
		set { ErrorLabel.text = value; }
	}

	void Start()
	{
		TitleLabel.text = "Log in with " + SocialService;
	}

	public void OnLogInPressed()
	{
		ErrorText = "Please continue in your browser...";
		signIn = ServerHelper.Server.GetSocialAccount(SocialService);
		signIn.OnDone += op => {
			if (op.OperationState == OperationState.Success)
				OnDone((ISocialAccount)op.ReturnValue);
			else
				ErrorText = op.Exception.Message;
		};
		signIn.Start();
	}

	public void OnCancelPressed()
	{
		if (signIn != null && signIn.OperationState == OperationState.Waiting)
			signIn.Cancel();
		OnDone(null);
	}
}
