/*
 * Drives the login button. LogIn sends email and password credentials to the server, disables the
 * form's widgets and sets loggingIn. While the flag is set, Update polls the server's
 * SessionStatus. NotLoggedIn counts as a failure: it shows a message and calls Retry three seconds
 * later to re-enable the form. LoggedIn asks the controller to display the chat. Any other status
 * keeps it waiting.
 */
using UnityEngine;
using BackendService;

[RequireComponent(typeof(UIButton))]
public class LogInController : MonoBehaviour
{
    public Controller controller;
    public UIInput emailInput , passwordInput;
    UILabel label;
    /// <summary>
    /// True from the LogIn call until Update first sees a settled session status.
    /// </summary>
    bool loggingIn;
    // Use this for initialization
    void Start()
    {
        label = GetComponentInChildren<UILabel>();
    }

    public void LogIn()
    {
        // Server.LogIn returns no operation here, so the result is found by polling SessionStatus
        // in Update.
        ServerHelper.Server.LogIn(new Credentials(emailInput.value, passwordInput.value), false);
        loggingIn = true;
        NGUtils.SetEnabledForAllWidgets(transform.parent, false);
        label.text = "Logging In...";
    }

    void Update()
    {
        if(loggingIn)
        {
            switch(ServerHelper.Server.SessionStatus)
            {
                case SessionStatus.NotLoggedIn:
                    {
                        Debug.Log("Failed to Log In!");
                        label.text = "Failed!";
                        this.Invoke(Retry, 3);
                        // Clearing the flag makes the message and the delayed Retry happen only
                        // once for each attempt.
                        loggingIn = false;
                    }
                    break;
                case SessionStatus.LoggedIn:
                    {
                        Debug.Log("Logged In!");
                        label.text = "Logged In!";
                        controller.DisplayChat();
                        // The flag is cleared so DisplayChat is called only once.
                        loggingIn = false;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Re-enables the form and restores the button's "Login" text.
    /// </summary>
    void Retry()
    {
        NGUtils.SetEnabledForAllWidgets(transform.parent, true);
        label.text = "Login";
    }
}
