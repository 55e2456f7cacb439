/*
 * Holds two separate manual tests. The first is a pair of bottom-right buttons that start two
 * ExtendedCoroutines, printing 1 and 2 once a second, each of which can be stopped on its own. The
 * second is an Instagram flow: fetch the social account (which can be cancelled while waiting),
 * then show the social username as an editable nickname. If the account is not yet ready to log
 * in, it signs up with that nickname. Once the account is ready, it logs in through it and shows
 * the logged-in username.
 */
using UnityEngine;
using System.Collections;
using BackendService;

public class InstagramTest : MonoBehaviour
{
    ICancelableAsyncOperation op;
    ExtendedCoroutine coroutine1, coroutine2;

    ISocialAccount instagramAccount;
    string userChosenName;

    IAsyncOperation signUpOperation;
    /// <summary>
    /// The loop never ends on its own; it prints once a second until the coroutine is stopped from
    /// outside.
    /// </summary>
    private IEnumerator PrintForever(int whatToPrint)
    {
        while (true)
        {
            Debug.Log(whatToPrint);
            yield return new WaitForSeconds(1);
        }

        
    }

    void OnGUI()
    {
        // The start button comes back only after both coroutines have been stopped. While either
        // one runs, the two stop buttons are shown instead.
        if (coroutine1 == null && coroutine2 == null)
        {
            if (GUI.Button(new Rect(Screen.width - 180, Screen.height - 40, 180, 40), "Test StoppableCoroutine"))
            {
                coroutine1 = new ExtendedCoroutine(PrintForever(1));
                coroutine2 = new ExtendedCoroutine(PrintForever(2));
                StartCoroutine(coroutine1);
                StartCoroutine(coroutine2);
            }
        }
        else
        {
            // The button of a coroutine that has already stopped is drawn disabled. GUI.enabled is
            // then set back to true so it does not grey out the controls after it.
            if (coroutine1 == null)
                GUI.enabled = false;
            if (GUI.Button(new Rect(Screen.width - 180, Screen.height - 40, 90, 40), "Stop 1"))
            {
                coroutine1.Stop();
                coroutine1 = null;
            }
            GUI.enabled = true;

            if (coroutine2 == null)
                GUI.enabled = false;
            if (GUI.Button(new Rect(Screen.width - 90, Screen.height - 40, 90, 40), "Stop 2"))
            {
                coroutine2.Stop();
                coroutine2 = null;
            }
            GUI.enabled = true;


        }
        
        // Cancel resets op to null, which brings back the sign-in button. A failure leaves op set,
        // so "Failed..." stays on screen.
        if (op == null)
        {
            if (GUILayout.Button("Sign In With Instagram"))
            {
                op = ServerHelper.Server.GetSocialAccount(SocialService.Instagram);
                op.Start();
            }
        }
        else
        {
            switch (op.OperationState)
            {
                case OperationState.Waiting:
                    GUILayout.Label("Please continue with your browser...");
                    if (GUILayout.Button("Cancel"))
                    {
                        op.Cancel();
                        op = null;
                    }
                    break;
                case OperationState.Success:
                    // The nickname is filled from the social username only once. Without the null
                    // check, the user's edits in the text field would be overwritten on every
                    // frame.
                    if (userChosenName == null)
                    {
                        instagramAccount = (ISocialAccount)op.ReturnValue;
                        userChosenName = instagramAccount.SocialUsername;
                    }
                    GUILayout.Label("Welcome " + userChosenName);
                    SignUpOrLogInGUI();
                    break;
                case OperationState.Fail:
                    GUILayout.Label("Failed...");
                    break;
            }
        }
    }
    void SignUpOrLogInGUI()
    {
        // An account that is not ready to log in has to be signed up first with a chosen username.
        if (!instagramAccount.IsReadyToLogIn)
        {
            if (signUpOperation == null)
            {
                GUILayout.Label("Enter Nickname:");
                userChosenName = GUILayout.TextField(userChosenName);
                if (GUILayout.Button("OK"))
                {
                    // Only the username is filled in on the SignUpInfo sent with the social
                    // sign-up.
                    signUpOperation = ServerHelper.Server.SignUpSocialAccount(instagramAccount, new SignUpInfo() { Username = userChosenName });
                    signUpOperation.Start();
                }
            }
            else
            {
                switch (signUpOperation.OperationState)
                {
                    case OperationState.Waiting:
                        GUILayout.Label("Please wait...");
                        break;
                    case OperationState.Success:
                        // The signed-up account replaces the stored one, and IsReadyToLogIn is
                        // checked again on the next frame to move on to the login view.
                        instagramAccount = (ISocialAccount)signUpOperation.ReturnValue;
                        break;
                    case OperationState.Fail:
                        GUILayout.Label("Failed");
                        break;
                }
            }
        }
        else
        {
            // While the session is LoggingIn, neither branch draws anything.
            if (ServerHelper.Server.SessionStatus == SessionStatus.NotLoggedIn)
            {
                if (GUILayout.Button("LogIn"))
                {
                    ServerHelper.Server.LogIn(new Credentials(instagramAccount), false);
                }
            }
            if (ServerHelper.Server.SessionStatus == SessionStatus.LoggedIn)
            {
                GUILayout.Label("Logged In: " + ServerHelper.Server.CurrentUserInfo.Username);
            }
        
        }
    }
}
