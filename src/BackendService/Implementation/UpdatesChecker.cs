/*
 * Sends the client's version to the backend update check and reads the CurrentVersionStatus text
 * in the reply into a VersionStatus, which ReturnValue reports. A request error fails the
 * operation with the request's error text. A status that can't be mapped finalizes it as failed
 * with a fixed message.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace BackendService.Implementation
{
	/// <summary>
	/// Use this operation to check for any updates on the client - i.e. whether it needs to be updated or not.
	/// </summary>
	public class UpdatesChecker : Operation
	{
		#region Constructor
		private VersionStatus currentVersionStatus;
		#endregion

		/// <summary>
		/// Kept as a field so ParseCurrentVersionStatus can read the response that MainRoutine
		/// received.
		/// </summary>
		private Web.HttpRequestExecutor checkForUpdatesRequest;

		public UpdatesChecker()
		{
		}

		#region IOperation
		public override object ReturnValue { get { return currentVersionStatus; } }

		protected override IEnumerator MainRoutine()
		{
			checkForUpdatesRequest = new Web.HttpRequestExecutor("https://www.backend.example/CheckForUpdates.php", new Dictionary<string, string>
            {
                { "Version", ServerHelper.Version.ToString() },
            });

			yield return checkForUpdatesRequest.Execute();

			if (checkForUpdatesRequest.IsFailed)
			{
				FinalizeExecution(OperationState.Fail, new System.Exception(checkForUpdatesRequest.Error));
				yield break;
			}

			yield return ParseCurrentVersionStatus();

			FinalizeExecution(OperationState.Success);
		}
		#endregion

        private IEnumerator ParseCurrentVersionStatus()
        {
            try
            {
                // The as-cast turns a non-string value into null before GetValue. Any exception
                // from the lookup is caught and reported with a fixed message.
                currentVersionStatus = EnumDesc<VersionStatus>.GetValue(checkForUpdatesRequest.Response["CurrentVersionStatus"] as string);
            }
            catch (Exception)
            {
                FinalizeExecution(OperationState.Fail, new Exception("Couldn't parse current version status."));
            }
            yield break;
        }
	}
}
