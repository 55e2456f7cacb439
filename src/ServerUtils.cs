using System;
using BackendService;

/// <summary>
/// Backend look-ups for the screens that show other players.
/// </summary>
public static class ServerUtils
{
	/// <summary>
	/// Fetches another user's player info by user name (the user look-up) and hands it to onDone
	/// on the main thread: null when the look-up fails or finds no such user.
	/// </summary>
	public static void FetchPlayerInfoFromServer(string username, Action<PlayerInfo> onDone)
	{
		IAsyncOperation operation = ServerHelper.Server.FindUserByUsername(username);
		operation.OnDone += op =>
		{
			UserInfo user = op.OperationState == OperationState.Success ? op.ReturnValue as UserInfo : null;
			onDone(user == null ? null : user.PlayerInfo);
		};
		operation.Start();
	}
}
