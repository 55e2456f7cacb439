/*
 * Links a signed-in social account to a backend user. The user is either a new one built from
 * SignUpInfo or the currently logged-in user, confirmed by password. The constructor validates the
 * arguments for the chosen mode before storing them, and MainRoutine sends them all in one
 * request. On success, the response is parsed into a new account of the same kind as
 * accountToLink, which becomes the return value.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace BackendService.Implementation.Social
{
    public class SocialAccountLinker : SocialOperation
    {
        #region Constructor
        private readonly SocialAccount accountToLink;
        private readonly bool createNewAccount;
        private readonly CaseInsensetiveString accountUsername;
        private readonly string existingAccountPassword;
        private readonly SignUpInfo newSignUpInfo;

        public SocialAccountLinker(SocialAccount accountToLink, bool createNewAccount, SignUpInfo newSignUpInfo = null, string existingAccountPassword = null)
        {
            // Validation runs before any field is set, so an invalid combination throws and no
            // operation is built.
            ValidateConstructorArguments(createNewAccount, newSignUpInfo, existingAccountPassword);
            
            this.accountToLink = accountToLink;
            this.createNewAccount = createNewAccount;

            // For an existing account, the username is read from the current user at construction
            // time. In new-account mode, accountUsername and existingAccountPassword stay null
            // even if a password was passed.
            if (!createNewAccount)
            {
                accountUsername = Server.ServerSingleton.CurrentUserInfo.Username;
                this.existingAccountPassword = existingAccountPassword;
            }
            this.newSignUpInfo = newSignUpInfo;
        }

        /// <summary>
        /// Throws InvalidOperationException in two cases. New-account mode needs a non-null
        /// newSignUpInfo, which is then checked with Validate(true). Existing-account mode needs a
        /// non-empty password.
        /// </summary>
        private static void ValidateConstructorArguments(bool createNewAccount, SignUpInfo newSignUpInfo, string existingAccountPassword)
        {
            if (createNewAccount)
            {
                if (newSignUpInfo == null)
                {
                    throw new InvalidOperationException("if you're creating a new account, you must pass newSignUpInfo.");
                }
                newSignUpInfo.Validate(true);
            }
            if (!createNewAccount && string.IsNullOrEmpty(existingAccountPassword))
            {
                throw new InvalidOperationException("if you're linking to an existing account, you must pass existingAccountPassword.");
            }
        }
        #endregion

        #region InteractableOperation
        protected override IEnumerator MainRoutine()
        {
            // CreateNewUser is sent as "1" or "0". Fields not set for the current mode (Username,
            // Password or NewUserData) are sent as null values.
            Web.HttpRequestExecutor linkAccountsRequest = new Web.HttpRequestExecutor(SocialHelper.LinkToUserUrl, new Dictionary<string, string>
            {
                { "PID", accountToLink.PID },
                { "PIDSecret", accountToLink.PIDSecret },
                { "Username", (string)accountUsername },
                { "Password", existingAccountPassword },
                { "CreateNewUser", createNewAccount ? "1" : "0" },
                { "NewUserData", newSignUpInfo != null ? newSignUpInfo.ToJson() : null }
            });

            yield return linkAccountsRequest.Execute();
            if (linkAccountsRequest.IsFailed)
            {
                FinalizeExecution(OperationState.Fail, new Exception(linkAccountsRequest.Error));
                yield break;
            }

            ReturnValueAccount = accountToLink.NewFromJsonObject(linkAccountsRequest.Response);
            FinalizeExecution(OperationState.Success);        }
        #endregion
	}
}
