// Stand-in for Unity's immediate-mode GUI (Unity is not available here): nothing is drawn; each
// frame's controls are recorded for the host's `show`, a button the host pressed (`gui CAPTION`)
// returns true once in the next OnGUI, and a text field the host typed into (`guitype N TEXT`)
// returns the typed text once.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle { }

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		static List<string> drawing = new List<string>();
		static string pressed;
		static int typedField, fieldCount;
		static string typed;

		public static bool enabled = true;
		public static GUISkin skin = new GUISkin();

		/// <summary>What the last frame's OnGUI drew, one control a line.</summary>
		public static string[] Drawn { get; private set; }

		static GUI()
		{
			Drawn = new string[0];
		}

		internal static void BeginFrame()
		{
			drawing = new List<string>();
			enabled = true;
			fieldCount = 0;
		}

		internal static void EndFrame() { Drawn = drawing.ToArray(); }

		/// <summary>The host calls this: the button with this caption is pressed in the next OnGUI.</summary>
		public static void Press(string caption)
		{
			if (!Drawn.Contains("button: " + caption))
				throw new System.ArgumentException("no button " + caption);
			pressed = caption;
		}

		/// <summary>The host calls this: the Nth text field (from 1) of the last frame gets the text.</summary>
		public static void Type(int field, string text)
		{
			if (field < 1 || field > Drawn.Count(d => d.StartsWith("text: ")))
				throw new System.ArgumentException("no text field " + field);
			typedField = field;
			typed = text;
		}

		internal static string TextField(string text)
		{
			Draw("text", text);
			if (++fieldCount != typedField)
				return text;
			typedField = 0;
			return typed;
		}

		internal static void Draw(string kind, string text) { drawing.Add(kind + ": " + text); }

		internal static bool Button(string text)
		{
			Draw("button", text);
			if (pressed != text || !enabled)
				return false;
			pressed = null;
			return true;
		}

		public static bool Button(Rect position, string text) { return Button(text); }
		public static void Label(Rect position, string text) { Draw("label", text); }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Draw("slider", value.ToString());
			return value;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(text); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw("label", text); }

		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.TextField(text); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			GUI.Draw("toggle", (value ? "[x] " : "[ ] ") + text);
			return value;
		}

		public static void Space(float pixels) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
