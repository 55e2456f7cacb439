/*
 * Runs the sign-up form. CreateAccount checks that the five text inputs are filled in and copies
 * them into a SignUpInfo. It maps the gender popup to the backend's gender value, parses the birth
 * date and attaches a starting PlayerInfo. It then starts an asynchronous sign-up and disables the
 * form's widgets. OnSignUpDone passes a success on to OnSavePlayerInfoDone, which asks the
 * controller to show the login screen three seconds later. On failure it shows an error and calls
 * Retry after three seconds, which re-enables the form.
 */
using UnityEngine;
using BackendService;

/// <summary>
/// Sign-up form handler. It validates the inputs and creates the account with a starting player
/// profile under the same username.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class CreateAccountController : MonoBehaviour
{
    public UIInput usernameInput, passwordInput, eMailInput , mobileNumberInput , birthDateInput;
    public UIPopupList genderPopup;
    public Controller controller;
    UILabel label;
    SignUpInfo userInfo;

    void Start()
    {
        label = GetComponentInChildren<UILabel>();
    }

    public void CreateAccount()
    {
        userInfo = new SignUpInfo();    
        // Gender is not checked here because the popup always has a value. The birth date is only
        // checked for emptiness here and is parsed further down. A failed check just logs: the
        // label and widgets stay as they are, so the user can edit the form and press again.
        if (string.IsNullOrEmpty(usernameInput.value) || string.IsNullOrEmpty(passwordInput.value) || string.IsNullOrEmpty(eMailInput.value) || string.IsNullOrEmpty(mobileNumberInput.value) || string.IsNullOrEmpty(birthDateInput.value))
        {
            Debug.LogError("All Info. Are Required!");
            return;
        }

        userInfo.Username = usernameInput.value;
        userInfo.Password = passwordInput.value;
        userInfo.EMail = eMailInput.value;
        userInfo.Mobile = mobileNumberInput.value;
        
        // The popup's selected text is turned into a Gender, and that is then converted to the
        // backend's own gender type.
        userInfo.Gender = EnumDesc<Gender>.GetValue(genderPopup.value).ToBackendGender();
        // TryParse writes straight into the SignUpInfo field and uses the current culture's date
        // formats. An unparsable date returns before any request is sent.
        if(!System.DateTime.TryParse(birthDateInput.value , out userInfo.BirthDate))
        {
            Debug.LogError("Birth Date is not valid!");
            return;
        }
        // NewPlayerInfo copies userInfo.Username, so this call must stay after the username has
        // been assigned.
        userInfo.PlayerInfo = NewPlayerInfo();
        IAsyncOperation signUpOp = ServerHelper.Server.SignUp(userInfo);
        // The handler is attached before Start, so the callback is in place however quickly the
        // operation completes.
        signUpOp.OnDone += OnSignUpDone;
        signUpOp.Start();
        // Every widget under the parent stays disabled while the request runs, which blocks a
        // second submission. Only Retry turns them back on.
        NGUtils.SetEnabledForAllWidgets(transform.parent, false);
        label.text = "Creating User\nPlease wait";
    }

    void OnSignUpDone(IAsyncOperation op)
    {
        if (op.OperationState == OperationState.Success)
        {
            Debug.Log("Success");
            // The profile went with the sign-up (no session is open to save it), so this is its save.
            OnSavePlayerInfoDone(op);
        }
        else
        {
            Debug.LogError(op.Exception.Message);
            this.label.text = "Creating User Failed!";
            // Three seconds after the failure message, Retry restores the button label and
            // re-enables the form.
            this.Invoke(Retry, 3);
        }
    }

    /// <summary>
    /// Builds the profile that is sent with the sign-up: the default character, the chosen username
    /// and fixed starting stats.
    /// </summary>
    PlayerInfo NewPlayerInfo()
    {
        PlayerInfo pInfo = new PlayerInfo();
        pInfo.SetToDefaultCharacter();
        pInfo.userName = userInfo.Username;
        pInfo.level = 12;
        pInfo.experience = 5;
        pInfo.moveSpeed = 1.30f;
        return pInfo;
    }

    /// <summary>
    /// On success it shows a confirmation and, three seconds later, has the controller display the
    /// login screen. On failure it shows the message and logs the exception.
    /// </summary>
    void OnSavePlayerInfoDone(IAsyncOperation op)
    {
        if (op.OperationState == OperationState.Success)
        {
            label.text = "Done Sucessfully!";
            controller.Invoke(controller.DisplayLogIn , 3);
        }
        else
        {
            label.text = "Saving PlayerInfo Failed!";
            Debug.LogError(op.Exception.Message);
        }
    }
    /// <summary>
    /// Public, so it can also be wired to UI events. It resets the label to "Create" and re-enables
    /// every widget under the parent.
    /// </summary>
    public void Retry()
    {
        label.text = "Create";
        NGUtils.SetEnabledForAllWidgets(transform.parent, true);
    }

}
