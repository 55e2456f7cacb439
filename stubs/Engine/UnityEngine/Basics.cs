// Stand-in for UnityEngine's small services (Unity is not available here): Time (a fixed step per
// frame), Debug (kept for the host's `show`), PlayerPrefs (kept in a file), Application, Screen,
// yield instructions and attributes, with the members the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 0.02f;
		static float levelStart;

		/// <summary>
		/// A fixed 0.02 s step scaled by timeScale, unlike Unity, which measures the real time each
		/// frame took.
		/// </summary>
		public static float deltaTime { get { return Step * timeScale; } }
		public static float fixedDeltaTime { get { return Step; } }
		public static float timeScale = 1;
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }

		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
		}

		internal static void LevelLoaded() { levelStart = time; }
	}

	public static class Debug
	{
		static readonly List<string> lines = new List<string>();
		/// <summary>Where the log goes besides the tail kept for the host (the console by default).</summary>
		public static Action<string> Output = Console.Error.WriteLine;

		public static string[] Tail(int count)
		{
			lock (lines)
				return lines.Skip(Math.Max(0, lines.Count - count)).ToArray();
		}

		static void Write(string level, object message)
		{
			string line = level + (message == null ? "Null" : message.ToString());
			lock (lines)
			{
				lines.Add(line);
				if (lines.Count > 500)
					lines.RemoveAt(0);
			}
			if (Output != null)
				Output(line);
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		/// <summary>
		/// The context object is ignored in this stub, unlike Unity, which links the console entry
		/// to that object.
		/// </summary>
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which shows the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	/// <summary>Saved in the JSON file named by PLAYERPREFS_FILE (default PlayerPrefs.json here).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json"; }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
						: new Dictionary<string, object>();
				return values;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value != null ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Every set writes the whole file at once, unlike Unity, which writes to disk on Save
			// or on quitting.
			Save();
		}

		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}

	public static class Application
	{
		/// <summary>The browser that receives the URL the game opens (Application.OpenURL).</summary>
		public static Action<string> Browser = WebBrowser.Open;

		public static string loadedLevelName { get { return EnginePlayer.LoadedLevelName; } }
		public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'); } }

		public static void LoadLevel(string name) { EnginePlayer.RequestLoad(name); }
		public static void LoadLevel(int index) { EnginePlayer.RequestLoad(EnginePlayer.SceneNames[index]); }

		public static void OpenURL(string url)
		{
			if (Browser != null)
				Browser(url);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes here, unlike Unity, which reports the real screen or window size.
		/// </summary>
		public static int width = 960;
		public static int height = 640;
		public static bool showCursor = true;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	/// <summary>Marks a method that Photon may call remotely.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }
}
