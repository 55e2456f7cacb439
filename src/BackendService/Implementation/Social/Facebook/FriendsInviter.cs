/*
 * Opens the backend's app-invite page in the browser and waits for the user to return and for the
 * connection to come back. It then finalizes with Success, and its ReturnValue is the constant
 * true.
 */
using System.Collections;
using UnityEngine;


namespace BackendService.Implementation.Social.Facebook
{
    public class FriendsInviter : Operation
    {
        #region IOperation
        public override object ReturnValue { get { return true; } }

        protected override IEnumerator MainRoutine()
        {
            Application.OpenURL("https://www.backend.example/Facebook/Invite/InviteToApp.php");
            yield return WaitForGettingBack();
            yield return WaitForReconnection();
            FinalizeExecution(OperationState.Success);
        }
        #endregion
    }
}
