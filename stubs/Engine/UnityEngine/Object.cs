// Stand-in for UnityEngine.Object (Unity is not available here): names, Unity's "fake null" after
// Destroy, Destroy/DontDestroyOnLoad/Instantiate/FindObjectOfType, as the game calls them.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int instanceId = nextId++;
		internal bool destroyed;
		string objectName;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			var o = other as Object;
			return (ReferenceEquals(other, null) || !ReferenceEquals(o, null)) && this == o;
		}

		public override int GetHashCode() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys at the end of the frame (or after t seconds); the object stays usable until then.</summary>
		public static void Destroy(Object obj, float t = 0)
		{
			if (!IsNull(obj))
				EnginePlayer.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj, float t = 0) { Destroy(obj, t); }

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				obj.DestroyNow();
		}

		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of the whole hierarchy even when given a child or a child's
			// component, whereas Unity warns and does not keep a non-root object.
			if (go != null)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Prefabs.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Prefabs.Clone(original, position, rotation);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			if (typeof(Component).IsAssignableFrom(type))
				return EnginePlayer.SceneObjects().Where(g => g.activeInHierarchy)
					.SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).Cast<Object>().ToArray();
			return EnginePlayer.SceneObjects().Where(g => type.IsInstanceOfType(g)).Cast<Object>().ToArray();
		}
	}
}
