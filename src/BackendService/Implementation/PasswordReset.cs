/*
 * Asks the backend's password-reset endpoint over HTTP to start a reset for the given email
 * address; an HTTP failure fails the operation with the executor's error text, and success returns
 * nothing.
 */
using System.Collections.Generic;

namespace BackendService.Implementation
{
    public class PasswordReset : Operation
    {
        private string email;

        public PasswordReset(string email)
        {
            this.email = email;
        }

        protected override System.Collections.IEnumerator MainRoutine()
        {
            var exec = new Web.HttpRequestExecutor(
                 "https://www.game-backend.example/Users/RequestPasswordReset.php",
                 new Dictionary<string, string>
                {
                    {"email", email}
                });
            yield return exec.Execute();
            if (exec.IsFailed)
            {
                FinalizeExecution(OperationState.Fail, new System.Exception(exec.Error));
                yield break;
            }
            FinalizeExecution(OperationState.Success);
        }
    }
}
