/*
 * Sends a UsersSetStatus order carrying the status's EnumDesc text over the socket. It succeeds
 * only when the send succeeds and the reply's Data is exactly "OK".
 */
using System;
using System.Collections;
using UnityEngine;
using BackendService.Web;
using OperationState = BackendService.OperationState;

namespace BackendService.Implementation {

	public class SetStatusOperation : Operation {
		private PlayerStatus newStatus;

		public SetStatusOperation(PlayerStatus newStatus) {
			this.newStatus = newStatus;
		}

		protected override IEnumerator MainRoutine() {
			var sendOrderOp = new OrderSender(Service.Users, Command.UsersSetStatus, EnumDesc<PlayerStatus>.GetDescription(newStatus));
			yield return sendOrderOp;
			// A reply other than "OK" also fails, passing along whatever Exception the sender
			// holds.
			if (sendOrderOp.OperationState == OperationState.Fail || !"OK".Equals(sendOrderOp.ResponseOrder.Data)) {
				FinalizeExecution(OperationState.Fail, sendOrderOp.Exception);
				yield break;
			}
			FinalizeExecution(OperationState.Success, null);
		}
	}
}
