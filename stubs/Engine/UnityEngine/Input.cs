// Stand-in for UnityEngine.Input (Unity is not available here): the host feeds keys, mouse and
// tilt between frames; a key or button pressed or released counts as "Down"/"Up" for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		A = 97, D = 100, S = 115, W = 119,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, Mouse0 = 323, Mouse1 = 324,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static Vector3 mousePosition;
		/// <summary>A phone held up in landscape; the host tilts it.</summary>
		public static Vector3 acceleration = new Vector3(0, -0.5f, -0.8f);

		/// <summary>The host calls this: a key (or Mouse0/Mouse1) goes down or up before the next frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key))
				down.Add(key);
			else if (!pressed && held.Remove(key))
				up.Add(key);
		}

		/// <summary>Called at the end of each frame: presses and releases count for one frame.</summary>
		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		public static bool anyKey { get { return held.Count > 0; } }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }

		/// <summary>The keyboard axes, unsmoothed: "Horizontal" is right/D less left/A, "Vertical" up/W less down/S.</summary>
		public static float GetAxis(string axisName)
		{
			if (axisName == "Horizontal")
				return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical")
				return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
			return 0;
		}

		static float Pair(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1 : 0; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}
}
