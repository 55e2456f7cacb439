/*
 * Posts the current username and stored login password over HTTP, then turns every entry of the
 * response's "data" array into a FacebookFriend. Friends, and so ReturnValue, stays null until a
 * successful run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BackendService.Web;
using SimpleJsonLibrary;
using UnityEngine;

namespace BackendService.Implementation.Social.Facebook {
	public class FriendsFetcher : Operation {
		private List<ISocialFriend> friends;

		public IEnumerable<ISocialFriend> Friends {
			get {
				return friends;
			}
		}

		public override object ReturnValue {
			get {
				return Friends;
			}
		}

		protected override IEnumerator MainRoutine() {
			var server = Server.ServerSingleton;
			var exec = new HttpRequestExecutor("https://backend.example/Facebook/GetFriends.php", new Dictionary<string, string> {
				{ "Username", (string)Server.Singleton.CurrentUserInfo.Username },
				{ "Password", server.logInPassword },
			});
			yield return exec.Execute();
			if (exec.IsFailed) {
				FinalizeExecution(OperationState.Fail, new Exception(exec.Error));
				yield break;
			}
			friends = new List<ISocialFriend>();
			// An entry that is not a JSON object reaches FacebookFriend as null.
			foreach (var entry in (JsonArray)exec.Response["data"]) {
				var jObj = entry as JsonObject;
				var friend = new FacebookFriend(jObj);
				friends.Add(friend);
			}
			FinalizeExecution(OperationState.Success, null);
		}
	}
}
