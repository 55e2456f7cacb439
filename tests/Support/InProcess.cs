using System;
using System.IO;
using System.Threading;
using BackendService;
using UnityEngine;

namespace Tests.Support
{
	/// <summary>The game in the test's own process: frames run here, against servers started here.</summary>
	public static class InProcess
	{
		public static void PointAt(string backendAddress)
		{
			Environment.SetEnvironmentVariable("BACKEND_ADDRESS", backendAddress);
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
		}

		/// <summary>Runs frames at the game's pace until the condition holds.</summary>
		public static void Until(Func<bool> condition, int seconds = 20)
		{
			for (var start = DateTime.Now; !condition(); Thread.Sleep(20))
			{
				if (DateTime.Now - start > TimeSpan.FromSeconds(seconds))
					throw new TimeoutException("the game never got there; log:\n" + string.Join("\n", UnityEngine.Debug.Tail(15)));
				EnginePlayer.RunFrame();
			}
		}

		/// <summary>Logs in through the game's Server and runs frames until the log-in ends either way.</summary>
		public static void LogIn(Credentials credentials)
		{
			ServerHelper.Server.LogIn(credentials);
			Until(() => ServerHelper.Server.SessionStatus != SessionStatus.LoggingIn);
		}

		/// <summary>What the LogIn scene does once logged in, here: the player's info to InfoHolder, Photon
		/// connected when online; then the scene loads from the host's layouts.</summary>
		public static void LoadScene(string name, bool online = false)
		{
			InfoHolder.ClearPlayerInfo();
			InfoHolder.SetInitialPlayerInfo(ServerHelper.Server.CurrentUserInfo.PlayerInfo);
			Host.Scenes.Install();
			if (online)
				PhotonSingleton<CloudConnect>.Instance.Connect();
			EnginePlayer.LoadScene(name);
		}

		/// <summary>Starts the operation as its callers do and runs frames until it ends.</summary>
		public static IAsyncOperation Run(IAsyncOperation operation)
		{
			operation.Start();
			Until(() => operation.OperationState == OperationState.Success || operation.OperationState == OperationState.Fail);
			return operation;
		}
	}
}
