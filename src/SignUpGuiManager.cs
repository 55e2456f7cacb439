/*
 * Runs the sign-up flow across the email/password page, the gender chooser and the nickname page.
 * Submitting the first page checks the fields locally, then looks up the email on the server and
 * moves to the gender page only if no user has it. The nickname is checked the same way, and a
 * free nickname triggers DoSignUp. DoSignUp builds the sign-up info from the chosen gender and
 * signs up either with credentials or with the social account being linked. Success leads back to
 * the login scene. Errors show a caption for three seconds while the buttons are hidden.
 */
using System;
using System.Collections;
using BackendService;
using static BackendService.Implementation.Server;
using UnityEngine;

public class SignUpGuiManager : MonoBehaviour
{
	public UIInput Email;
	public UIInput Password;
	public GameObject errorMessage;
	/// <summary>
	/// This and the following page objects and controls are found by name in OnEnable through
	/// Utils.Require.
	/// </summary>
	private GenderChooserGUIHandler genderChooser;
	private GameObject signupPage;
	private GameObject genderChooserPage;
	private GameObject nicknamePage;
    private UIInput mNickName;
	private GameObject confirmSignUpInfoBtn;
	private GameObject submitBtn2;

    private IAsyncOperation uploadRequest;
    /// <summary>
    /// Holds whichever email or nickname lookup was started most recently.
    /// </summary>
    private IAsyncOperation searchOperation;

	private void OnEnable()
	{
		this.genderChooser = Utils.Require("genderChooser").GetComponentInChildren<GenderChooserGUIHandler>();
		this.signupPage = Utils.Require("signupPage");
		this.genderChooserPage = Utils.Require("genderChooserPage");
		this.nicknamePage = Utils.Require("nicknamePage");
		this.mNickName = Utils.Require("nicknameValue").GetComponent<UIInput>();
		this.confirmSignUpInfoBtn = Utils.Require("confirmBtn");
		this.submitBtn2 = Utils.Require("submitBtn2");
		this.signupPage.SetActive(true);
		this.genderChooserPage.SetActive(false);
		this.errorMessage.SetActive(false);
        // When a social account is being linked, the email page is skipped and the nickname is
        // prefilled with the social username.
        if (SocialLinkingInfoHolder.IsLinkingSocial)
        {
            GoToChooseGenderPage();
            mNickName.value = SocialLinkingInfoHolder.SocialAccount.SocialUsername;
        }
	}

	/// <summary>
	/// Checks run in order: empty or placeholder email, email format, empty or placeholder
	/// password, then length after trimming. For example, "12345 " trims to 5 characters and is too
	/// short. A null result only means the local checks passed; moving on waits for the email
	/// lookup.
	/// </summary>
	private string validateInput()
	{
		string email	= this.Email.value.Trim();
		string password	= this.Password.value.Trim();
		if (string.IsNullOrEmpty(email) || email.Contains("insert email here"))
		{
			return "MISSING EMAIL";
		}
		if (!EmailValidator.IsValidEmail(email))
		{
			return "INVALID EMAIL";
		}
		if (string.IsNullOrEmpty(password) || password.Contains("insert password"))
		{
			return "MISSING PASSWORD";
		}
		if (password.Length < 6)
		{
			return "PASSWORD TOO SHORT";
		}

        // The lookup runs on its own, and only searchEmailOperation_OnDone can move the page
        // forward.
        SearchForEmail(email);

		return null;
	}

	private IEnumerator deactivateErrorMsg()
	{
		// After three seconds the error hides, and the buttons and both first pages become usable
		// again.
		yield return new WaitForSeconds(3f);
		this.errorMessage.SetActive(false);
		this.confirmSignUpInfoBtn.SetActive(true);
		this.submitBtn2.SetActive(true);
		NGUtils.SetEnabledForAllWidgets(this.signupPage.transform, true);
		NGUtils.SetEnabledForAllWidgets(this.genderChooserPage.transform, true);
	}

    public void DoSignUp()
    {
        this.submitBtn2.GetComponentInChildren<UILabel>().text = "SIGNING UP...";
        // The nickname page stays locked until a failure restarts the retry caption.
        NGUtils.SetEnabledForAllWidgets(nicknamePage.transform, false);
        PlayerInfo playerInfo = genderChooser.GetCurrentGenderInfo();
        string nickName                  = mNickName.value.Trim();
        playerInfo.userName = nickName;
        var signUpInfo = new SignUpInfo
            {
                Username = nickName,
                CharacterName = EnumDesc<Gender>.GetDescription(playerInfo.Gender),
                PlayerInfo = playerInfo
            };
        if (SocialLinkingInfoHolder.IsLinkingSocial)
            SignUpSocial(signUpInfo);
        else SignUpUsernamePassword(signUpInfo);
    }

    private void SignUpUsernamePassword(SignUpInfo signUpInfo)
    {
        // These values are trimmed the same way validateInput trimmed them.
        signUpInfo.Password = Password.value.Trim();
        signUpInfo.EMail    = Email.value.Trim();

        var signUpRequest   = ServerHelper.Server.SignUp(signUpInfo);
        signUpRequest.OnDone += signUpOperation_OnDone;
        signUpRequest.Start();
    }

    private void SignUpSocial(SignUpInfo signUpInfo)
    {
        var signUpOp = ServerHelper.Server.SignUpSocialAccount(SocialLinkingInfoHolder.SocialAccount, signUpInfo);
        signUpOp.OnDone += op =>
            {
                if (op.OperationState == OperationState.Success)
                    SocialLinkingInfoHolder.SocialAccount = (ISocialAccount) op.ReturnValue;
            };
        signUpOp.OnDone += signUpOperation_OnDone;
        signUpOp.Start();
    }

	private void signUpOperation_OnDone(IAsyncOperation signUpRequest)
	{
		string signUpResult = string.Empty;
		bool failed = false;
		// States other than Success and Fail leave the caption empty.
		switch (signUpRequest.OperationState)
		{
            case OperationState.Success:
			signUpResult = "Sign Up Seccessful";
			this.op_OnDoneUploadPlayerInfo(signUpRequest);
			break;
            case OperationState.Fail:
			signUpResult = "Fail";
			failed = true;
			break;
		}
		// The coroutine is started by name so that this call can stop a retry caption still
		// pending from an earlier failure.
		base.StopCoroutine("OnRetryCaption");
		this.submitBtn2.GetComponentInChildren<UILabel>().text = signUpResult;
		if (failed)
		{
			// After 2 s the caption changes to "Retry" and the nickname page is unlocked.
			base.StartCoroutine("OnRetryCaption");
		}
	}


	private IEnumerator OnRetryCaption()
	{
        yield return new WaitForSeconds(2f);
        this.submitBtn2.GetComponentInChildren<UILabel>().text = "Retry";
		NGUtils.SetEnabledForAllWidgets(this.nicknamePage.transform, true);
	}

	private void op_OnDoneUploadPlayerInfo(IAsyncOperation obj)
	{
	    // Only credential sign-ups get an auto-login object, holding the trimmed nickname and
	    // password.
	    if (!SocialLinkingInfoHolder.IsLinkingSocial)
	    {
            AutoLoginWithCredentials autoLoginRoutine = new GameObject().AddComponent<AutoLoginWithCredentials>();
            autoLoginRoutine.UserName = mNickName.value.Trim();
            autoLoginRoutine.UserPass = Password.value.Trim();
        }
		OnBackPressed();
	}

	private void showErrorMesg(string caption)
	{
		this.confirmSignUpInfoBtn.SetActive(false);
		this.submitBtn2.SetActive(false);
		this.errorMessage.SetActive(true);
		UILabel label = this.errorMessage.GetComponentInChildren<UILabel>();
		// Width and height are restored after the text is set, so the new caption does not change
		// the label's size.
		int width = label.width;
		int height = label.height;
		label.text = caption;
		label.width = width;
		label.height = height;
		base.StartCoroutine(this.deactivateErrorMsg());
	}

	public void OnBackPressed()
	{
        UnitySingleton<SceneTraversal>.Instance.MoveToLoginScene();
	}

	public void OnSubmitSignUpInfo()
	{
		// The page is locked while checking. On a local error it is unlocked at once; otherwise it
		// stays locked until the email lookup returns.
		NGUtils.SetEnabledForAllWidgets(this.signupPage.transform, false);
		string error = this.validateInput();
		this.confirmSignUpInfoBtn.SetActive(false);
		if (!string.IsNullOrEmpty(error))
		{
		    this.showErrorMesg(error);
            NGUtils.SetEnabledForAllWidgets(this.signupPage.transform, true);
		}
	}

    public void SearchForEmail(string email)
    {
        searchOperation = ServerHelper.Server.FindUserByEmail(email);
        searchOperation.OnDone += searchEmailOperation_OnDone;
		searchOperation.Start();
    }
    private void searchEmailOperation_OnDone(IAsyncOperation obj)
    {
        if (obj == null)
        {
            Debug.Log("search operation is null ");
            return;
        }
        // A null ReturnValue from a lookup that did not fail means no user has this email.
        var userInfo = (UserInfo)obj.ReturnValue;
        // A found user is checked first; then a failure shows its exception message, and only a
        // clean miss moves to the gender page.
        if (userInfo != null)
            showErrorMesg("Email already found.");
        else if (obj.OperationState == OperationState.Fail)
            showErrorMesg(obj.Exception.Message);
        else
            this.GoToChooseGenderPage();
        // The page is unlocked in every case except a null operation.
        NGUtils.SetEnabledForAllWidgets(this.signupPage.transform, true);
    }

	private bool ValidateNickName()
	{
        string nickname = mNickName.value.Trim();

        // Everything from the first '/' onwards is cut off and written back to the field, with no
        // lookup, so "abc/def" becomes "abc" and must be submitted again.
        int indexBackSlash = nickname.IndexOf('/');
        if (indexBackSlash != -1)
        {
            Debug.Log("Back slash detected.");
            nickname = nickname.Substring(0, indexBackSlash);
            mNickName.value = nickname;
            NGUtils.SetEnabledForAllWidgets(nicknamePage.transform, true);
            return false;
        }

		if (string.IsNullOrEmpty(nickname) || nickname.Contains("insert nickname here"))
		{
			this.showErrorMesg("NickName is empty");
			return false;
		}
        // The result arrives later in searchOperation_OnDone; a true return only means the lookup
        // was started.
        searchOperation = ServerHelper.Server.FindUserByUsername(nickname);
		searchOperation.OnDone += searchOperation_OnDone;
		searchOperation.Start();
        return true;
	}

    private void searchOperation_OnDone(IAsyncOperation obj)
    {
	    // A null user from a lookup that did not fail means the nickname is free, and sign-up starts
	    // straight away.
	    var userInfo = (UserInfo) obj.ReturnValue;
        if (userInfo == null && obj.OperationState != OperationState.Fail)
        {
            NGUtils.SetEnabledForAllWidgets(nicknamePage.transform, false);
            this.DoSignUp();
        }
        else
        {
            // When a user was found, that message takes precedence over any failure message.
            this.showErrorMesg(userInfo != null ? "NickName already used." : obj.Exception.Message);
            NGUtils.SetEnabledForAllWidgets(nicknamePage.transform, true);
        }
    }
    public void SearchForNickName()
    {
        // The nickname page stays locked while the nickname is being validated and looked up.
        NGUtils.SetEnabledForAllWidgets(nicknamePage.transform, false);
    	this.ValidateNickName();
    }

    private void GoToChooseGenderPage()
    {
        signupPage.SetActive(false);
        genderChooserPage.SetActive(true);
        // The chooser is reinitialised every time this page is shown.
        genderChooser.Initialize();
    }
}
