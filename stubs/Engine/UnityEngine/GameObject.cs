// Stand-in for UnityEngine.GameObject (Unity is not available here): components, activation,
// messages, Find, tags and layers, and the legacy component shortcuts the game calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		/// <summary>A prefab loaded from Resources: not in the scene, gets no messages.</summary>
		internal bool isAsset;
		bool activeSelfValue = true;

		/// <summary>
		/// Any layer number is kept here; Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			isAsset = EnginePlayer.BuildingAsset;
			transform = (Transform)Component.Create(typeof(Transform), this);
			EnginePlayer.Register(this);
		}

		/// <summary>Adds the components at once; their Awake runs before the constructor returns.</summary>
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var type in components)
				AddComponent(type);
		}

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
				return;
			var before = EnginePlayer.ActiveComponents(this);
			activeSelfValue = value;
			EnginePlayer.ActivationChanged(this, before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
					if (needed != null && GetComponent(needed) == null)
						AddComponent(needed);
			var component = Component.Create(type, this);
			EnginePlayer.ComponentAdded(component);
			return component;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		}

		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			return (Component)Descendants(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		/// <summary>This object and every object below it, depth first; inactive ones only on request.</summary>
		internal IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				yield break;
			yield return this;
			foreach (var child in transform.children.ToArray())
				foreach (var g in child.gameObject.Descendants(includeInactive))
					yield return g;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!EnginePlayer.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (var g in Descendants(false).ToArray())
				received |= EnginePlayer.SendMessage(g, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		/// <summary>Finds an active object by name, or by a path "Root/Child" from a root object.</summary>
		public static GameObject Find(string name)
		{
			var parts = name.TrimStart('/').Split('/');
			foreach (var root in EnginePlayer.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
			{
				if (parts.Length > 1)
				{
					var found = root.name == parts[0] ? root.transform.Find(string.Join("/", parts.Skip(1))) : null;
					if (found != null && found.gameObject.activeInHierarchy)
						return found.gameObject;
					continue;
				}
				var match = root.Descendants(false).FirstOrDefault(g => g.name == name);
				if (match != null)
					return match;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		/// <summary>
		/// A tag that no object has gives an empty array here, and FindWithTag gives null; Unity
		/// throws for a tag that is not defined in the project.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EnginePlayer.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		internal override void DestroyNow()
		{
			foreach (var child in transform.children.ToArray())
				child.gameObject.DestroyNow();
			foreach (var component in components.ToArray())
				component.DestroyNow();
			if (transform.parent != null)
				transform.parent.children.Remove(transform);
			base.DestroyNow();
			EnginePlayer.Unregister(this);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}
}
