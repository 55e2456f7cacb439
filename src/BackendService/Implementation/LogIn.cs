/*
 * Logs a user in over the server's WebSocket in coroutine steps: reconnect with retries, send the
 * credentials as a SocketsAuthenticate order, fetch the caller's own profile, then read the server
 * time. A failing step calls FinalizeExecution with Fail, which stops the operation's coroutine,
 * and then yields an ExtendedCoroutine.Stopper or breaks. ResendAuthOperation repeats only the
 * reconnect and credential steps, using ServerHelper's reconnect limits.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BackendService.Implementation
{
    public class LogIn : Operation
    {
        private string email;
        private string password;
        /// <summary>
        /// Nullable, so it stays null rather than false unless kickOthers was requested; it goes
        /// out as the ko field of the authentication data.
        /// </summary>
        private bool? kickOthers;

        /// <summary>
        /// Captured at the start of MainRoutine; the connect and close helpers read its ReadyState,
        /// so it must be set before they run.
        /// </summary>
        protected SystematicDiligence.WebSocket ws;

        public LogIn(string email, string password, bool kickOthers = false)
        {
            this.email = email;
            this.password = password;
            if (kickOthers)
                this.kickOthers = kickOthers;
        }

        public UserInfo UserInfo { get; private set; }
        public string ServerTimeText { get; private set; }

        /// <summary>
        /// Requests an asynchronous close and polls once per frame until the socket reports Closed,
        /// so a new attempt does not start while the old socket is still closing.
        /// </summary>
        protected IEnumerator ForceCloseSocket()
        {
            ws.CloseAsync();
            while (ws.ReadyState != SystematicDiligence.WebSocketState.Closed)
                yield return null;
        }
        /// <summary>
        /// Makes at most maxTries attempts, each after closing the socket and pausing 0.1 s;
        /// delayTimePerTry(i) is the wait after failed attempt i, and no wait follows the last one.
        /// With maxTries 3 and delays of i+1 seconds, failures wait 1 s and then 2 s before the
        /// third attempt.
        /// </summary>
        protected IEnumerator ConnectWebSocket(int maxTries, Func<int, float> delayTimePerTry)
        {
            for (int i = 0; i < maxTries; i++)
            {
                yield return ForceCloseSocket();

                yield return new WaitForSeconds(0.1f);

                Server.ServerSingleton.ConnectWebSocket();

                while (Server.ServerSingleton.IsConnecting)
                    yield return null;

                if (ws.ReadyState == SystematicDiligence.WebSocketState.Open)
                    break;

                if (i + 1 == maxTries)
                    break;

                yield return new WaitForSeconds(delayTimePerTry(i));
            }

            if (ws.ReadyState != SystematicDiligence.WebSocketState.Open)
            {
                FinalizeExecution(OperationState.Fail, new Exception("Error Connecting to Server"));
                yield return new ExtendedCoroutine.Stopper();
            }
        }
        protected IEnumerator SendAuthVars()
        {
            var sendOrderOp = new OrderSender(
                Service.Sockets,
                Command.SocketsAuthenticate,
                new
                {
                    email = email,
                    pass = password,
                    ko = kickOthers
                });
            yield return sendOrderOp;

            // Set on every failure path so the socket is closed after the failure is recorded.
            bool forceClose = false;
            if (sendOrderOp.OperationState == OperationState.Fail)
            {
                FinalizeExecution(OperationState.Fail, sendOrderOp.Exception);
                forceClose = true;
            }
            else
            {
                var responseData = sendOrderOp.ResponseOrder.Data as string;
                // Only the exact reply OK counts as success; Con! maps to
                // AlreadyLoggedInException, Lk! to AccountLockedException, and anything else
                // becomes a plain exception carrying the reply, or No Response Data when it is
                // null.
                if (!"OK".Equals(responseData))
                {
                    if ("Con!".Equals(responseData))
                    {
                        FinalizeExecution(OperationState.Fail, new AlreadyLoggedInException());
                        forceClose = true;
                    }
                    else if("Lk!".Equals(responseData))
                    {
                        FinalizeExecution(OperationState.Fail, new AccountLockedException());
                        forceClose = true;
                    }
                    else
                    {
                        FinalizeExecution(OperationState.Fail, new Exception((sendOrderOp.ResponseOrder.Data ?? "No Response Data") + ""));
                        forceClose = true;
                    }
                }
            }
            if (forceClose)
            {
                yield return ForceCloseSocket();
                yield return new ExtendedCoroutine.Stopper();
            }
        }

        /// <summary>
        /// The server time is optional: without a response ServerTimeText stays null and the login
        /// still succeeds.
        /// </summary>
        protected IEnumerator FetchServerTime()
        {
            var orderSender = new OrderSender(Service.Sockets, Command.SocketsGetServerTime);
            yield return orderSender;
            if(orderSender.ResponseOrder != null)
            {
                ServerTimeText = orderSender.ResponseOrder.Data as string;
            }
        }

        protected override IEnumerator MainRoutine()
        {
            ws = Server.ServerSingleton.WebSocket;
            yield return ConnectWebSocket(ServerHelper.LogInTries, ServerHelper.LogInTryWait);

            yield return SendAuthVars();

            var profileFetcher = new UserProfileFetcher(null, null, getSelf: true);
            yield return profileFetcher;
            if (profileFetcher.OperationState == OperationState.Fail)
            {
                FinalizeExecution(OperationState.Fail, profileFetcher.Exception);
                yield break;
            }
            UserInfo = profileFetcher.UserInfo;

            yield return FetchServerTime();

            FinalizeExecution(OperationState.Success);
        }
    }
    /// <summary>
    /// Re-authenticates over a fresh connection with kickOthers false; it does not refresh UserInfo
    /// or ServerTimeText.
    /// </summary>
    public class ResendAuthOperation : LogIn
    {
        public ResendAuthOperation(string email, string password)
            : base(email, password, kickOthers: false)
        {
            
        }
        protected override IEnumerator MainRoutine()
        {
            ws = Server.ServerSingleton.WebSocket;
            yield return ConnectWebSocket(ServerHelper.MaxReconnects, ServerHelper.ReconnectWait);

            yield return SendAuthVars();

            FinalizeExecution(OperationState.Success);
        }
    }
}
