// Stand-in for Unity's player loop (Unity is not available here): the host runs frames through it.
// It sends the messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable,
// OnDestroy, OnLevelWasLoaded) by reflection, private ones included, runs coroutines and Invoke,
// destroys at the end of the frame and loads scenes through the host's builder.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waitFor;
		internal int steppedFrame;
		internal float resumeAt;
	}

	public static class EnginePlayer
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static List<Component> pendingAwake;
		static int loadDepth;
		static string pendingLevel;

		internal static bool BuildingAsset;

		/// <summary>The host builds the named scene's objects; false when it has no such scene.</summary>
		public static Func<string, bool> SceneBuilder;
		/// <summary>The scenes in build order, for level indices.</summary>
		public static string[] SceneNames = new string[0];
		/// <summary>Moves rigid bodies and reports contacts once a frame, after FixedUpdate.</summary>
		internal static Action PhysicsStep = Physics.Step;

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time, repeat;
		}

		internal static void Register(GameObject g) { objects.Add(g); }
		internal static void Unregister(GameObject g) { objects.Remove(g); }

		internal static GameObject[] SceneObjects()
		{
			return objects.Where(g => !g.isAsset && !g.destroyed).ToArray();
		}

		static MonoBehaviour[] Behaviours()
		{
			return SceneObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
		}

		static bool IsLive(Behaviour b)
		{
			return !b.destroyed && b.enabled && b.awoken && !b.gameObject.isAsset && b.gameObject.activeInHierarchy;
		}

		/// <summary>Runs an action on the main thread at the start of the next frame.</summary>
		public static void Post(Action action) { posted.Enqueue(action); }

		#region Messages
		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			lock (methods)
			{
				if (methods.TryGetValue(key, out found))
					return found;
			}
			for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			lock (methods)
				methods[key] = found;
			return found;
		}

		/// <summary>Calls the message on one component; an exception is logged, as Unity does.</summary>
		internal static bool Send(Component component, string message, object value)
		{
			var behaviour = component as MonoBehaviour;
			if (behaviour == null || behaviour.destroyed)
				return false;
			var method = FindMethod(behaviour.GetType(), message);
			if (method == null)
				return false;
			var parameters = method.GetParameters();
			object[] args = parameters.Length == 0 ? null : new[] { value ?? Default(parameters[0].ParameterType) };
			try
			{
				var result = method.Invoke(behaviour, args);
				if (result is IEnumerator)
					StartCoroutine(behaviour, (IEnumerator)result, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		static object Default(Type type) { return type.IsValueType ? Activator.CreateInstance(type) : null; }

		internal static bool SendMessage(GameObject g, string message, object value)
		{
			if (g.isAsset || !g.activeInHierarchy)
				return false;
			bool received = false;
			foreach (var component in g.components.ToArray())
				received |= Send(component, message, value);
			return received;
		}

		/// <summary>Sends a message to every live behaviour (OnApplicationPause, OnLevelWasLoaded...).</summary>
		public static void Broadcast(string message, object value)
		{
			foreach (var b in Behaviours())
				if (IsLive(b))
					Send(b, message, value);
		}
		#endregion

		#region Life cycle
		internal static void ComponentAdded(Component component)
		{
			if (component.gameObject.isAsset)
				return;
			if (pendingAwake != null)
				pendingAwake.Add(component);
			else if (component.gameObject.activeInHierarchy)
				Wake(component);
		}

		static void Wake(Component component)
		{
			if (!component.awoken)
			{
				component.awoken = true;
				Send(component, "Awake", null);
			}
			var behaviour = component as Behaviour;
			if (behaviour != null && behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
				Send(behaviour, "OnEnable", null);
		}

		/// <summary>Objects made between BeginLoad and EndLoad wake together, after their fields are set.</summary>
		public static void BeginLoad()
		{
			if (loadDepth++ == 0)
				pendingAwake = new List<Component>();
		}

		public static void EndLoad()
		{
			if (--loadDepth > 0)
				return;
			var woken = pendingAwake;
			pendingAwake = null;
			foreach (var component in woken)
				if (!component.destroyed && component.gameObject.activeInHierarchy)
					Wake(component);
		}

		internal static HashSet<Component> ActiveComponents(GameObject g)
		{
			return new HashSet<Component>(g.Descendants(false).SelectMany(d => d.components));
		}

		internal static void ActivationChanged(GameObject g, HashSet<Component> before)
		{
			if (g.isAsset)
				return;
			foreach (var component in g.Descendants(true).SelectMany(d => d.components).ToArray())
			{
				bool now = component.gameObject.activeInHierarchy;
				if (now && !before.Contains(component))
				{
					if (pendingAwake == null)
						Wake(component);
				}
				else if (!now && before.Contains(component) && component.awoken)
				{
					var behaviour = component as Behaviour;
					if (behaviour != null && behaviour.enabled)
						Send(behaviour, "OnDisable", null);
					StopCoroutines(component as MonoBehaviour, c => true);
				}
			}
		}

		internal static void ComponentDestroyed(Component component)
		{
			var behaviour = component as MonoBehaviour;
			if (behaviour == null || !behaviour.awoken)
				return;
			if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
				Send(behaviour, "OnDisable", null);
			Send(behaviour, "OnDestroy", null);
			StopCoroutines(behaviour, c => true);
			invocations.RemoveAll(i => i.owner == behaviour);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}
		#endregion

		#region Coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				coroutines.Remove(c);
				return;
			}
			c.waitFor = c.routine.Current;
			c.steppedFrame = Time.frameCount;
			var wait = c.waitFor as WaitForSeconds;
			if (wait != null)
				c.resumeAt = Time.time + wait.seconds;
		}

		static bool Ready(Coroutine c)
		{
			if (c.done || c.steppedFrame >= Time.frameCount || c.waitFor is WaitForEndOfFrame)
				return false;
			if (c.waitFor is WaitForSeconds)
				return Time.time >= c.resumeAt;
			if (c.waitFor is WWW)
				return ((WWW)c.waitFor).isDone;
			if (c.waitFor is Coroutine)
				return ((Coroutine)c.waitFor).done;
			return true;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(c => c.owner == owner && which(c)).ToArray())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invocations.Any(i => i.owner == owner && i.method == method);
		}

		static void RunInvocations()
		{
			foreach (var i in invocations.Where(i => Time.time >= i.time).ToArray())
			{
				if (i.repeat > 0)
					i.time += i.repeat;
				else
					invocations.Remove(i);
				if (i.owner.destroyed)
					continue;
				if (FindMethod(i.owner.GetType(), i.method) == null)
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else
					Send(i.owner, i.method, null);
			}
		}
		#endregion

		#region Frames and scenes
		/// <summary>One frame: fixed step and physics, Start, Update, coroutines, Invoke, LateUpdate,
		/// OnGUI, end-of-frame coroutines, destroys and a pending scene load.</summary>
		public static void RunFrame()
		{
			Time.Advance();
			Action action;
			while (posted.TryDequeue(out action))
				Run(action);
			foreach (var b in Behaviours())
				if (IsLive(b) && !b.started)
				{
					b.started = true;
					Send(b, "Start", null);
				}
			// FixedUpdate and the physics step run exactly once per frame here, whatever the frame
			// time; Unity runs them on a fixed timestep, so zero, one or several times in a frame.
			Each("FixedUpdate");
			if (PhysicsStep != null)
				PhysicsStep();
			Each("Update");
			foreach (var c in coroutines.ToArray())
				if (Ready(c))
					Step(c);
			RunInvocations();
			Each("LateUpdate");
			GUI.BeginFrame();
			// OnGUI is sent once per frame here, so a control is drawn and a host press is read in
			// the same call; Unity calls OnGUI at least twice a frame, for layout and repaint, and
			// again for each input event.
			Each("OnGUI");
			GUI.EndFrame();
			foreach (var c in coroutines.Where(c => c.waitFor is WaitForEndOfFrame && !c.done).ToArray())
				Step(c);
			// Due destroys happen here, after the end-of-frame coroutines have stepped; Unity
			// destroys after the Update loop and before rendering, so before WaitForEndOfFrame
			// coroutines resume.
			foreach (var entry in destroyQueue.Where(e => Time.time >= e.Value).ToArray())
			{
				destroyQueue.Remove(entry);
				if (entry.Key)
					entry.Key.DestroyNow();
			}
			Input.EndFrame();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		static void Each(string message)
		{
			foreach (var b in Behaviours())
				if (IsLive(b) && b.started)
					Send(b, message, null);
		}

		internal static void RequestLoad(string level) { pendingLevel = level; }

		public static string LoadedLevelName { get; private set; }

		/// <summary>Destroys what is not kept on load, builds the scene and sends OnLevelWasLoaded.</summary>
		public static void LoadScene(string level)
		{
			foreach (var g in SceneObjects().Where(g => g.transform.parent == null && !g.keepOnLoad))
				if (!g.destroyed)
					g.DestroyNow();
			LoadedLevelName = level;
			Time.LevelLoaded();
			BeginLoad();
			bool built;
			try
			{
				built = SceneBuilder != null && SceneBuilder(level);
			}
			finally
			{
				EndLoad();
			}
			// By this point the old scene is already destroyed, and OnLevelWasLoaded is still
			// broadcast even when nothing was built, with index -1 for a name not in SceneNames;
			// Unity only logs the error for a level missing from the build settings and keeps the
			// current scene.
			if (!built)
				Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
			Broadcast("OnLevelWasLoaded", Array.IndexOf(SceneNames, level));
		}

		/// <summary>Builds scene objects from layout JSON (an array of object trees, see Prefabs).</summary>
		public static GameObject[] BuildLayout(string json)
		{
			return Prefabs.Build(Newtonsoft.Json.Linq.JArray.Parse(json).Cast<Newtonsoft.Json.Linq.JObject>().ToArray(), false);
		}

		/// <summary>Destroys every object and forgets all scheduled work (a fresh start).</summary>
		public static void Reset()
		{
			foreach (var g in objects.Where(g => g.transform.parent == null).ToArray())
				g.DestroyNow();
			objects.Clear();
			coroutines.Clear();
			invocations.Clear();
			destroyQueue.Clear();
			pendingLevel = null;
		}
		#endregion
	}
}
