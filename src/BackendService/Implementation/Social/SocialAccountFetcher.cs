/*
 * Runs a browser sign-in for a social network in three steps that share the account field.
 * CreatePID asks the backend for a new account whose PID must be 32 hex digits. The browser is
 * then sent to the subclass's sign-in URL carrying that PID. RefreshAcoount then posts PID and
 * PIDSecret to fetch the account again. The operation succeeds, returning that account, only if
 * the refreshed account reports it is signed in to its network.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJsonLibrary;


namespace BackendService.Implementation.Social
{
	public abstract class SocialAccountFetcher : SocialOperation
	{
		private SocialAccount account;

		/// <summary>
		/// Its result replaces account, so whatever it returns supplies the PID and PIDSecret that
		/// the later steps send.
		/// </summary>
		protected abstract SocialAccount AccountFromJson(JsonObject json);

		protected abstract string GenerateSignInUrl(string pid);

		#region Step 1 - Creating PID
		private IEnumerator CreatePID()
		{
			Web.HttpRequestExecutor createPidRequest = new Web.HttpRequestExecutor(SocialHelper.CreatePidUrl);
			yield return createPidRequest.Execute();
			if (createPidRequest.IsFailed)
			{
				FinalizeExecution(OperationState.Fail, new System.Exception(createPidRequest.Error));
				yield break;
			}

            account = AccountFromJson(createPidRequest.Response);
			if (!SocialHelper.PidRegex.IsMatch(account.PID))
			{
				FinalizeExecution(OperationState.Fail, new System.Exception("The extracted data is not valid!"));
				yield break;
			}
		}
		#endregion

		#region Step 3 - Refreshing the PID Account
		private IEnumerator RefreshAcoount()
		{
			Web.HttpRequestExecutor getUserInfoReq = new Web.HttpRequestExecutor(SocialHelper.GetUserInfoUrl, new Dictionary<string, string>{{"PID", account.PID}, {"PIDSecret", account.PIDSecret}});
			yield return getUserInfoReq.Execute();
			if (getUserInfoReq.IsFailed)
			{
				FinalizeExecution(OperationState.Fail, new System.Exception(getUserInfoReq.Error));
				yield break;
			}

            account = AccountFromJson(getUserInfoReq.Response);
		}
		#endregion

		#region InteractableOperation
		protected override IEnumerator MainRoutine()
		{
			yield return CreatePID();

			// Step 2 - Sending the PID to the browser
			yield return SendToBrowserAndGetBack(GenerateSignInUrl(account.PID));
			// A browser return with host social-log-in and resource name fail carries the error
			// text in its error parameter. Any other return, or none, moves on to the refresh,
			// which decides the outcome.
			if (!string.IsNullOrEmpty(redirectedUrl))
			{
				Web.UrlParser urlParser = new Web.UrlParser(redirectedUrl);
				if (urlParser.Host.Equals("social-log-in") && urlParser.ResourceName.Equals("fail"))
				{
					FinalizeExecution(OperationState.Fail, new System.Exception("The following error was passed through the web browser: "+urlParser.GetParameter("error")));
					yield break;
				}
			}

		    yield return RefreshAcoount();

            if (account.IsSignedInToSocial)
			{
				ReturnValueAccount = account;
				FinalizeExecution(OperationState.Success);
				yield break;
			}
			
			FinalizeExecution(OperationState.Fail, new System.Exception("Couldn't receive social account info."));
		}
		#endregion
	}
}
