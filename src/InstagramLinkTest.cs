/*
 * Tests linking an Instagram account to a logged-in user, drawn in a 200-pixel column at the right
 * of the screen. OnGUI picks a view from the session status. When logged out, it shows credential
 * fields and a login button. When logged in, it first starts an operation that fetches the
 * Instagram account and polls its state. Once that succeeds, LinkGUI offers a second operation
 * that links the account to the current user. Neither operation field is ever reset to null, so
 * each step runs at most once during the component's lifetime.
 */
using UnityEngine;
using BackendService;

public class InstagramLinkTest : MonoBehaviour
{
    IAsyncOperation instagramSignInOperation;
    IAsyncOperation linkOperation; 
    
    /// <summary>
    /// These starting texts appear in the text areas and are sent as the credentials unless they
    /// are edited.
    /// </summary>
    string username = "name or email" , password = "password"; 
    
    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width - 200, 0, 200, 600));
        // Any session status other than these three draws nothing inside the area.
        switch (ServerHelper.Server.SessionStatus)
        {
            case SessionStatus.NotLoggedIn:
                NotLoggedInGUI();
                break;
            case SessionStatus.LoggedIn:
                LoggedInGUI();
                break;
            case SessionStatus.LoggingIn:
                GUILayout.Label("Please Wait...");
                break;
        }
        GUILayout.EndArea();
    }

    void NotLoggedInGUI()
    {
        username = GUILayout.TextArea(username);
        password = GUILayout.TextArea(password);
        if (GUILayout.Button("Sign In With Node"))
        {
            // No operation is kept here; the outcome shows up as a change in SessionStatus on a
            // later frame.
            ServerHelper.Server.LogIn(new Credentials(username, password), false);
        }
    }

    void LoggedInGUI()
    {
        GUILayout.Label("Welcome " + ServerHelper.Server.CurrentUserInfo.Username);
        
        // A null field means the fetch has not started. After that the field stays set, so a
        // failure message stays on screen.
        if (instagramSignInOperation == null)
        {
            if (GUILayout.Button("Sign In With Instagram"))
            {
                instagramSignInOperation = ServerHelper.Server.GetSocialAccount(SocialService.Instagram);
                instagramSignInOperation.Start();
            }
        }
        else
        {
            // The state is read again on every OnGUI call, so the view updates once the operation
            // finishes.
            switch (instagramSignInOperation.OperationState)
            {
                case OperationState.Waiting:
                    GUILayout.Label("Please Wait...");
                    break;
                case OperationState.Success:
                    // A successful fetch returns an ISocialAccount as its ReturnValue.
                    GUILayout.Label("Welcome " + ((ISocialAccount)instagramSignInOperation.ReturnValue).SocialUsername);
                    LinkGUI();
                    break;
                case OperationState.Fail:
                    GUILayout.Label("Failed...");
                    GUILayout.Label(instagramSignInOperation.Exception.Message);
                    break;
            }
        }
    }

    void LinkGUI()
    {
        if (linkOperation == null)
        {
            // Although the label matches the earlier sign-in button, this button starts the link
            // operation.
            if (GUILayout.Button("Sign In With Instagram"))
            {
                // The account fetched by the first operation is the one linked to the logged-in
                // user.
                linkOperation = ServerHelper.Server.LinkCurrentUserToSocialAccount((ISocialAccount)instagramSignInOperation.ReturnValue);
                linkOperation.Start();
            }
        }
        else
        {
            switch (linkOperation.OperationState)
            {
                case OperationState.Waiting:
                    GUILayout.Label("Please Wait...");
                    break;
                case OperationState.Success:
                    GUILayout.Label("Success...");
                    break;
                case OperationState.Fail:
                    GUILayout.Label("Failed...");
                    GUILayout.Label(linkOperation.Exception.Message);
                    break;
            }
        }
    }
}
