/*
 * Asks the backend over HTTP to resend the account verification, posting Username and Password
 * fields. The executor's failure state decides the outcome: a failure carries its Error text as
 * the exception, and otherwise the operation succeeds with no return value.
 */
using System;
using System.Collections.Generic;

namespace BackendService.Implementation
{
    public class ResendVerificationOperation : Operation
    {
        private string username;
        private string password;

        public ResendVerificationOperation(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        protected override System.Collections.IEnumerator MainRoutine()
        {
            var resendRequest = new Web.HttpRequestExecutor(
                "https://www.game-backend.example/Users/ResendVerification.php",
                new Dictionary<string, string>
                {
                    {"Username", username}, 
                    {"Password", password}
                });
            yield return resendRequest.Execute();
            if (resendRequest.IsFailed)
            {
                FinalizeExecution(OperationState.Fail, new Exception(resendRequest.Error));
                yield break;
            }
            FinalizeExecution(OperationState.Success);
        }
    }
}
