using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Tests.Support
{
	/// <summary>
	/// A player: the host program in its own process, joined to the given servers, with its own
	/// PlayerPrefs file. Run types a command and returns what the host printed for it.
	/// </summary>
	public sealed class HostProcess : IDisposable
	{
		readonly Process process;
		readonly BlockingCollection<string> lines = new BlockingCollection<string>();
		readonly System.Collections.Generic.Queue<string> log = new System.Collections.Generic.Queue<string>();

		/// <summary>The tail of what the game logged (its standard error).</summary>
		public string Log { get { lock (log) return string.Join("\n", log); } }

		public HostProcess(string backendAddress, string prefsFile = null)
		{
			var info = new ProcessStartInfo("mono", Path.Combine(Root, "host", "bin", "Host.exe")) {
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = Path.GetTempPath(),
			};
			info.EnvironmentVariables["BACKEND_ADDRESS"] = backendAddress;
			info.EnvironmentVariables["PLAYERPREFS_FILE"] = prefsFile ?? Path.GetTempFileName() + ".json";
			process = Process.Start(info);
			// The host's output is read on threads of its own: blocking reads on pool threads starve
			// the in-process servers, whose socket callbacks run on the pool.
			Read(process.StandardOutput, line => lines.Add(line));
			Read(process.StandardError, line => { lock (log) { log.Enqueue(line); if (log.Count > 40) log.Dequeue(); } });
			Run("frames 1");
		}

		static void Read(StreamReader reader, Action<string> take)
		{
			new System.Threading.Thread(() => { for (string line; (line = reader.ReadLine()) != null; ) take(line); }) { IsBackground = true }.Start();
		}

		public static string Root
		{
			get
			{
				var dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!File.Exists(Path.Combine(dir, "Game.sln")))
					dir = Path.GetDirectoryName(dir.TrimEnd('/'));
				return dir;
			}
		}

		public string Run(string command, int timeoutSeconds = 60)
		{
			process.StandardInput.WriteLine(command);
			var output = new StringBuilder();
			string line;
			while (lines.TryTake(out line, TimeSpan.FromSeconds(timeoutSeconds)))
			{
				if (line == "ok")
					return output.ToString();
				if (line.StartsWith("error: "))
					throw new InvalidOperationException(command + ": " + line);
				output.AppendLine(line);
			}
			throw new TimeoutException(command + " gave no answer; so far:\n" + output);
		}

		/// <summary>Logs in through the LogIn form as an account made by Accounts.Add; waits for the Saloon.</summary>
		public void LogIn(string name)
		{
			Run("type EmailInput " + name + "@example.com");
			Run("type PasswordInput secret" + name);
			Run("click LogInButton");
			Until("NameLabel: " + name + "\\nLvl.");
		}

		/// <summary>Lets the game run until `show` prints the text; returns that output.</summary>
		public string Until(string text, int seconds = 20)
		{
			string shown = "";
			for (var start = DateTime.Now; DateTime.Now - start < TimeSpan.FromSeconds(seconds); Run("wait 0.25"))
				if ((shown = Run("show")).Contains(text))
					return shown;
			throw new Xunit.Sdk.XunitException("\"" + text + "\" never showed; last:\n" + shown + "\nlog:\n" + Log);
		}

		public void Dispose()
		{
			try
			{
				process.StandardInput.WriteLine("quit");
				if (!process.WaitForExit(5000))
					process.Kill();
			}
			catch (InvalidOperationException)
			{
			}
			catch (IOException) // it quit already
			{
			}
		}
	}
}
