/*
 * Checks with the backend whether the linked Facebook account likes a page. If it does not, the
 * routine opens the page in the browser once, waits for the user to come back and checks again.
 * VerifyLike posts the account's FacebookID and sets Liked only when the response says so. Liked
 * starts false, and ReturnValue reports it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace BackendService.Implementation.Social.Facebook
{
    public class FacebookLikeVerifier : Operation
    {
        #region Constructor
        private readonly FacebookAccount facebookAccount;

        public FacebookLikeVerifier(FacebookAccount facebookAccount)
        {
            this.facebookAccount = facebookAccount;
            Liked = false;
        }
        #endregion

        #region IOperation
        public override object ReturnValue { get { return Liked; } }

        /// <summary>
        /// The second check runs after WaitForGettingBack, so it sees any like the user gave while
        /// away. The routine finalizes with Success whether or not Liked became true.
        /// </summary>
        protected override IEnumerator MainRoutine()
        {
            yield return VerifyLike();

            if (Liked)
            {
                FinalizeExecution(OperationState.Success);
                yield break;
            }

            Application.OpenURL("https://www.facebook.com/ExamplePage");
            yield return WaitForGettingBack();
            yield return VerifyLike();

            FinalizeExecution(OperationState.Success);
        }
        #endregion

        #region Data
        public bool Liked { get; private set; }
        #endregion

        // --------------------------------------------------------------- //

        #region Functionality

        private IEnumerator VerifyLike()
        {
            Web.HttpRequestExecutor verifyRequest = new Web.HttpRequestExecutor(SocialHelper.FacebookLikeVerifyUrl, new Dictionary<string, string>{{"FacebookID", facebookAccount.FacebookID.ToString()}});
            yield return verifyRequest.Execute();

            if (verifyRequest.IsFailed)
            {
                FinalizeExecution(OperationState.Fail, new Exception(verifyRequest.Error));
                yield break;
            }

            // Comparing from the true side matches only a boolean true. A null or non-boolean
            // value, such as the string "true", leaves Liked false.
            if (true.Equals(verifyRequest.Response["Liked"]))
            {
                Liked = true;
            }
        }

        #endregion
    }
}
