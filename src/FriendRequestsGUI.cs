/*
 * Draws an immediate-mode panel, 400 pixels wide, along the right edge of the screen. It lists
 * every pending friend request from the friendship server with Accept and Reject buttons. Each
 * button click starts an asynchronous operation on that request, and request_OnDone logs only the
 * failures. An Expand/Collapse button below the list switches the scroll view's height between 400
 * and 1 pixel.
 */
using UnityEngine;
using BackendService;
using BackendService.Friendship;

public class FriendRequestsGUI : MonoBehaviour
{
    Vector2 scrollPosition;   
    bool expanded;

    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width - 400, 0, 400, Screen.height));
        // At a height of 1 pixel the collapsed view hides the rows, but they are still laid out on
        // every frame.
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUI.skin.box, GUILayout.Width(400), GUILayout.Height(expanded ? 400 : 1));
        foreach (BackendService.Friendship.Request request in ServerHelper.FriendshipServer.Requests)
        {
            GUILayout.BeginHorizontal(GUI.skin.box);
            GUI.enabled = true;

            GUILayout.Label(request.friendUserName);
            GUILayout.Label(request.message, GUILayout.ExpandWidth(true));
            // Each click starts a fresh operation, and the list is redrawn from the server's
            // Requests collection on every OnGUI pass.
            if (GUILayout.Button("Accept", GUILayout.Width(75)))
            {
                IAsyncOperation acceptOP = request.Accept();
                acceptOP.OnDone += request_OnDone;
                acceptOP.Start();
            }
            if (GUILayout.Button("Reject", GUILayout.Width(75)))
            {
                IAsyncOperation rejectOP = request.Reject();
                rejectOP.OnDone += request_OnDone;
                rejectOP.Start();
            }
            GUI.enabled = true;

            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        if (!expanded)
        {
            // Only one of the two buttons is drawn at a time, and clicking it flips expanded for
            // the next frame.
            if (GUILayout.Button("Expand"))
                expanded = true;
        }
        else
        {
            if (GUILayout.Button("Collapse"))
                expanded = false;
        }
        GUILayout.EndArea();
    }

    /// <summary>
    /// Shared completion handler for both accept and reject. A successful result does nothing here.
    /// </summary>
    void request_OnDone(IAsyncOperation obj)
    {
        if (obj.OperationState == OperationState.Fail)
        {
            Debug.LogError(obj.Exception.Message);
        }
    }
}
