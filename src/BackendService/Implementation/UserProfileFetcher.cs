/*
 * Looks up a user's info through the Users service over the web socket. If the socket isn't
 * already open, it is opened for the request and closed afterwards. The constructor sets one
 * search key. MainRoutine connects, sends the order, disconnects, and then parses the reply,
 * treating "NF" as no such user. StartConnectedSection records in manuallyConnected whether it
 * opened the socket, and EndConnectedSection closes the socket only in that case.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJsonLibrary;
using System;
using SystematicDiligence;


namespace BackendService.Implementation
{
	public class UserProfileFetcher : Operation
	{
		public UserProfileFetcher(string username = null, string email = null, bool searchByEmail = false, bool getSelf = false)
		{
		    parameters = new GetUserInfoParams();
            // One field is set, checked in the order getSelf, then username, then email. The
            // others stay null, so passing getSelf as true ignores both username and email.
            if (getSelf)
            {
                parameters.GetSelf = getSelf;
            }
            else if (!searchByEmail)
            {
                parameters.Username = username;
            }
            else
            {
                parameters.EMail = email;
            }
		}

		public UserInfo UserInfo { get; private set; }

        #region IOperation
        public override object ReturnValue { get { return UserInfo; } }
        #endregion

        /// <summary>
        /// Fields are serialized under the short keys un, mail and me. GetSelf is nullable, so it
        /// stays null unless getSelf was true.
        /// </summary>
        [DataContract]
	    private class GetUserInfoParams
	    {
	        [DataMember("un")]
            public string Username;
            [DataMember("mail")]
            public string EMail;
            [DataMember("me")]
            public bool? GetSelf;
	    }

	    private readonly GetUserInfoParams parameters;
        
        #region MainRoutine
        private bool manuallyConnected;

		protected override IEnumerator MainRoutine ()
		{
		    yield return StartConnectedSection();

		    OrderSender sendOrderOp = new OrderSender(Service.Users, Command.UsersGetUserInfo, parameters);
            yield return sendOrderOp;

		    // The socket is closed before the result is checked, so a failed order still closes a
		    // connection that this operation opened.
		    yield return EndConnectedSection();

            if (sendOrderOp.OperationState == OperationState.Fail)
            {
                FinalizeExecution(OperationState.Fail, sendOrderOp.Exception);
                yield break;
            }

			// A reply of "NF" still counts as success, with UserInfo left null.
			if ("NF".Equals(sendOrderOp.ResponseOrder.Data))
			{
				UserInfo = null;
			}
			else
			{
			    UserInfo = UserInfo.FromJsonObject(sendOrderOp.ResponseOrder.Data);
			}

            FinalizeExecution(OperationState.Success);
		}

        private IEnumerator StartConnectedSection()
        {
            if (Server.ServerSingleton.IsConnected)
            {
                yield break;
            }

            Server.ServerSingleton.ConnectWebSocket();
            // Yields null on each pass until the connection attempt settles, then fails if the
            // socket did not connect.
            while (Server.ServerSingleton.IsConnecting)
            {
                yield return null;
            }

            if (!Server.ServerSingleton.IsConnected)
            {
                FinalizeExecution(OperationState.Fail, new Exception("Couldn't Connect"));
                yield return new ExtendedCoroutine.Stopper();
            }

            manuallyConnected = true;
        }

	    private IEnumerator EndConnectedSection()
	    {
	        if (!manuallyConnected)
	        {
	            yield break;
	        }

	        // CloseAsync is skipped when the socket is already closing or closed. In either case
	        // the loop waits until IsConnected turns false.
	        if (Server.ServerSingleton.WebSocket.ReadyState != WebSocketState.Closing && Server.ServerSingleton.WebSocket.ReadyState != WebSocketState.Closed)
	        {
                Server.ServerSingleton.WebSocket.CloseAsync();
	        }

	        while (Server.ServerSingleton.IsConnected)
	        {
	            yield return null;
	        }
	    }
        #endregion
	}
}
