// The host's typed commands (the README lists them). Each prints what it shows, then "ok", or
// "error: ..." when it cannot be done.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public class Commands
	{
		public bool Quit { get; private set; }

		public void Run(string line)
		{
			var parts = line.Trim().Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1] : "";
			try
			{
				switch (parts[0])
				{
				case "": return;
				case "frames": Frames(int.Parse(arg)); break;
				case "wait": Frames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / Time.Step)); break;
				case "scene": UnityEngine.Application.LoadLevel(arg); Frames(2); break;
				case "click": Press(arg); break;
				case "type": Type(arg); break;
				case "drag": Drag(arg); break;
				case "gui": GUI.Press(arg); Frames(1); break;
				case "guitype": GUI.Type(int.Parse(arg.Split(' ')[0]), arg.Substring(arg.IndexOf(' ') + 1)); Frames(1); break;
				case "key": Key(arg); break;
				case "mouse": Mouse(arg); break;
				case "tilt": Input.acceleration.y = Number(arg); Frames(1); break;
				case "show": Show(); break;
				case "quit": Quit = true; break;
				default: throw new ArgumentException("unknown command " + parts[0]);
				}
				Console.WriteLine("ok");
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}

		/// <summary>Runs frames at the game's pace: a frame takes at least its time step.</summary>
		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				var watch = Stopwatch.StartNew();
				EnginePlayer.RunFrame();
				int left = (int)(Time.Step * 1000 - watch.ElapsedMilliseconds);
				if (left > 0)
					System.Threading.Thread.Sleep(left);
			}
		}

		/// <summary>An active object by name or path: "Name", or "Parent/Child" for one of the same name.</summary>
		static GameObject Named(string name)
		{
			var found = UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>()
				.FirstOrDefault(t => t.gameObject.activeInHierarchy && (t.name == name || Path(t).EndsWith("/" + name)));
			if (found == null)
				throw new ArgumentException("no active object " + name);
			return found.gameObject;
		}

		/// <summary>A tap on the object through NGUI's camera, then a frame for it to act.</summary>
		void Press(string name)
		{
			if (!UICamera.Click(Named(name)))
				throw new ArgumentException(name + " takes no clicks now");
			Frames(1);
		}

		/// <summary>type NAME TEXT: replaces an input's text; a trailing "\n" submits it as Enter does.</summary>
		void Type(string arg)
		{
			var parts = arg.Split(new[] { ' ' }, 2);
			string text = parts.Length > 1 ? parts[1] : "";
			bool submit = text.EndsWith("\\n");
			if (!UICamera.Type(Named(parts[0]), submit ? text.Substring(0, text.Length - 2) : text, submit))
				throw new ArgumentException(parts[0] + " takes no typing now");
			Frames(1);
		}

		static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

		/// <summary>drag DX [NAME]: a horizontal drag by DX pixels on NAME (the Saloon's background by default).</summary>
		void Drag(string arg)
		{
			var parts = arg.Split(' ');
			var target = Named(parts.Length > 1 ? parts[1] : "SaloonManager");
			if (!UICamera.Drag(target, new Vector2(Number(parts[0]), 0)))
				throw new ArgumentException("nothing takes the drag");
			Frames(1);
		}

		/// <summary>key NAME down|up (NAME as in KeyCode).</summary>
		void Key(string arg)
		{
			var parts = arg.Split(' ');
			Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[0], true), parts[1] == "down");
			Frames(1);
		}

		/// <summary>mouse X Y down|up: the pointer moves there and the left button goes down or up.</summary>
		void Mouse(string arg)
		{
			var parts = arg.Split(' ');
			Input.mousePosition = new Vector3(Number(parts[0]), Number(parts[1]), 0);
			Input.SetKey(KeyCode.Mouse0, parts[2] == "down");
			Frames(1);
		}

		/// <summary>The scene, every visible text (labels, inputs, text meshes), slider and toggle values, the IMGUI controls drawn last frame and the log's tail.</summary>
		void Show()
		{
			Console.WriteLine("scene: " + UnityEngine.Application.loadedLevelName);
			foreach (var component in UnityEngine.Object.FindObjectsOfType(typeof(Component)).Cast<Component>())
			{
				var text = component.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
				var field = component.GetType().GetField("text", BindingFlags.Public | BindingFlags.Instance);
				object value = text != null && text.PropertyType == typeof(string) ? text.GetValue(component, null)
					: field != null && field.FieldType == typeof(string) ? field.GetValue(component) : null;
				if (component is UISlider) value = ((UISlider)component).value.ToString(CultureInfo.InvariantCulture);
				if (component is UIToggle) value = ((UIToggle)component).value ? "on" : "off";
				var behaviour = component as Behaviour;
				if (value != null && (behaviour == null || behaviour.enabled))
					Console.WriteLine(component.GetType().Name + " " + Path(component.transform) + ": " + value.ToString().Replace("\n", "\\n"));
			}
			foreach (var line in GUI.Drawn)
				Console.WriteLine("gui " + line.Replace("\n", "\\n"));
			foreach (var line in UnityEngine.Debug.Tail(8))
				Console.WriteLine("log: " + line.Split('\n')[0]);
		}

		static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
	}
}
