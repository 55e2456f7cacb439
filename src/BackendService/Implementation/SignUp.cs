/*
 * Account-write operations. SignUp posts the user's JSON over HTTP. The other two send Users
 * orders over the socket and succeed only when the reply's Data is "OK".
 */
using System.Collections;
using System.Collections.Generic;
using BackendService.Web;
using UnityEngine;

namespace BackendService.Implementation {

	public class SignUp : Operation {
		private SignUpInfo signUpInfo;

		public SignUp(SignUpInfo signUpInfo) {
			this.signUpInfo = signUpInfo;
		}

		protected override IEnumerator MainRoutine() {
			// Validation runs before the request is built.
			signUpInfo.Validate(false);

			var exec = new HttpRequestExecutor("https://backend.example/Users/CreateNewUser.php", new Dictionary<string, string> {
				{ "data", signUpInfo.ToJson() }
			});
			yield return exec.Execute();
			if (exec.IsFailed) {
				FinalizeExecution(OperationState.Fail, new System.Exception(exec.Error));
				yield break;
			}
			FinalizeExecution(OperationState.Success, null);
		}
	}

	public class SetFirstLogInOperation : Operation {
		private bool isFirstLogIn;

		public SetFirstLogInOperation(bool isFirstLogIn) {
			this.isFirstLogIn = isFirstLogIn;
		}

		protected override IEnumerator MainRoutine() {
			var orderSender = new OrderSender(Service.Users, Command.UsersSetFirstLogIn, isFirstLogIn);
			yield return orderSender;
			if (orderSender.OperationState != OperationState.Success || !"OK".Equals(orderSender.ResponseOrder.Data)) {
				FinalizeExecution(OperationState.Fail, new System.Exception("Couldn't save new data"));
				yield break;
			}
			
			FinalizeExecution(OperationState.Success, null);
		}
	}

	public class SetPlayerInfoOperation : Operation {
		private string newPlayerInfo;

		public SetPlayerInfoOperation(string newPlayerInfo) {
			this.newPlayerInfo = newPlayerInfo;
		}
		
		/// <summary>
		/// Re-parses the JSON that was sent on every read, so the value is the requested info
		/// whether or not the server accepted it.
		/// </summary>
		public override object ReturnValue { get {
				var parsedData = new PlayerInfo();
				PlayerInfoStorage.LoadFromJsonString(parsedData, newPlayerInfo, null);
				return parsedData;
			}
		}

		protected override IEnumerator MainRoutine() {
			var orderSender = new OrderSender(Service.Users, Command.UsersSetPlayerInfo, newPlayerInfo);
			yield return orderSender;
			if (orderSender.OperationState != OperationState.Success || !"OK".Equals(orderSender.ResponseOrder.Data)) {
				// The failure message is the server's response data, or the send's own failure.
				FinalizeExecution(OperationState.Fail, orderSender.ResponseOrder == null ? orderSender.Exception : new System.Exception((orderSender.ResponseOrder.Data ?? "No Response Data") + ""));
				yield break;
			}
			
			FinalizeExecution(OperationState.Success, null);
		}
	}
}
