// The host: it plays Unity's part for the game's scripts. It starts the stand-in servers (unless
// BACKEND_ADDRESS already points at running ones), builds the scenes from the layouts in Scenes/,
// runs frames in real time and reads typed commands, one a line (see the README).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Sockets, requests and the servers all wait on pool threads; Mono adds them slowly.
			ThreadPool.SetMinThreads(32, 32);
			Servers.StandInServer servers = null;
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BACKEND_ADDRESS")))
			{
				servers = new Servers.StandInServer();
				Environment.SetEnvironmentVariable("BACKEND_ADDRESS", servers.Start());
			}
			Console.WriteLine("BACKEND_ADDRESS=" + Environment.GetEnvironmentVariable("BACKEND_ADDRESS"));
			Scenes.Install();
			EnginePlayer.LoadScene(args.Length > 0 ? args[0] : "LogIn");

			var lines = new BlockingCollection<string>();
			new Thread(() => {
				string line;
				while ((line = Console.ReadLine()) != null)
					lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			var commands = new Commands();
			while (!commands.Quit)
			{
				string line;
				if (lines.TryTake(out line, 0))
					commands.Run(line);
				else if (lines.IsCompleted)
					break;
				else
					commands.Frames(1);
			}
			if (servers != null)
				servers.Stop();
			// The game's socket threads (the backend pinger among them) would keep the process alive.
			Environment.Exit(0);
			return 0;
		}
	}
}
