// Stand-in for Unity's asset loading and Instantiate (Unity is not available here). Prefabs and
// scene layouts are plain JSON: an object tree of
//   { "name", "active", "layer", "tag", "position", "rotation" (Euler), "scale",
//     "components": { "TypeName": { "field": value, ... } }, "children": [ ... ] }
// where a value for an engine object is "#Root/Child" (an object of the same file; "#Root/Child:Type"
// for one of its components) or "@Path" (a resource). Resources.Load reads Resources/<path>.json
// beside the game; an asset file that is not an object tree is a blank placeholder (missing art)
// of the type it names ({"type": ...}) or, for {}, of the asked type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type) { return Prefabs.Load(path, type); }
	}

	internal static class Prefabs
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static string Root
		{
			// When set, the RESOURCES_DIR environment variable replaces the Resources folder
			// beside the game as the only place assets are read from; Unity searches every
			// Resources folder of the project.
			get { return Environment.GetEnvironmentVariable("RESOURCES_DIR") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); }
		}

		public static Object Load(string path, Type type)
		{
			Object asset;
			if (!loaded.TryGetValue(path + ":" + type.Name, out asset) && !loaded.TryGetValue(path, out asset))
			{
				string file = Path.Combine(Root, path + ".json");
				if (!File.Exists(file))
					return null;
				var json = JToken.Parse(File.ReadAllText(file));
				if (json is JObject && (json["components"] != null || json["children"] != null))
				{
					asset = Build(new[] { (JObject)json }, true)[0];
					loaded[path] = asset;
				}
				else
				{
					var named = json is JObject ? (string)json["type"] : null;
					asset = (Object)Activator.CreateInstance(named != null ? TypeNamed(named) : type == typeof(Object) ? typeof(Asset) : type, true);
					asset.name = Path.GetFileName(path);
					// Placeholders are cached per asked type, so loading one path as two types
					// gives two different objects, whereas Unity returns its single asset, or null
					// for a type that does not match.
					loaded[path + ":" + type.Name] = asset;
				}
			}
			return Cast(asset, type);
		}

		static Object Cast(Object found, Type type)
		{
			var go = found as GameObject;
			if (go == null || type.IsInstanceOfType(go))
				return type.IsInstanceOfType(found) ? found : null;
			return go.GetComponent(type);
		}

		#region Building from JSON
		/// <summary>Builds root objects (and their trees) from layout JSON; fields are set after all exist.</summary>
		public static GameObject[] Build(JObject[] roots, bool asset)
		{
			var made = new List<KeyValuePair<GameObject, JObject>>();
			bool wasBuildingAsset = EnginePlayer.BuildingAsset;
			EnginePlayer.BuildingAsset = asset;
			EnginePlayer.BeginLoad();
			try
			{
				var result = roots.Select(r => Create(r, null, made)).ToArray();
				foreach (var entry in made)
				{
					var components = entry.Value["components"] as JObject;
					if (components != null)
						foreach (var property in components.Properties())
							Apply(ComponentNamed(entry.Key, property.Name), (JObject)property.Value, result);
				}
				return result;
			}
			finally
			{
				EnginePlayer.BuildingAsset = wasBuildingAsset;
				EnginePlayer.EndLoad();
			}
		}

		static Component ComponentNamed(GameObject go, string typeName)
		{
			return go.components.First(c => c.GetType().Name == typeName || c.GetType().FullName == typeName);
		}

		static GameObject Create(JObject json, Transform parent, List<KeyValuePair<GameObject, JObject>> made)
		{
			var go = new GameObject((string)json["name"] ?? "GameObject");
			made.Add(new KeyValuePair<GameObject, JObject>(go, json));
			if (parent != null)
				go.transform.SetParent(parent, false);
			go.layer = json["layer"] == null ? 0 : json["layer"].Type == JTokenType.String ? LayerMask.NameToLayer((string)json["layer"]) : (int)json["layer"];
			go.tag = (string)json["tag"] ?? "Untagged";
			if (json["position"] != null)
				go.transform.localPosition = (Vector3)Convert(json["position"], typeof(Vector3), null);
			if (json["rotation"] != null)
				go.transform.localRotation = (Quaternion)Convert(json["rotation"], typeof(Quaternion), null);
			if (json["scale"] != null)
				go.transform.localScale = (Vector3)Convert(json["scale"], typeof(Vector3), null);
			var components = json["components"] as JObject;
			if (components != null)
				foreach (var property in components.Properties())
					if (go.components.All(c => c.GetType() != TypeNamed(property.Name)))
						go.AddComponent(TypeNamed(property.Name));
			if (json["children"] != null)
				foreach (JObject child in json["children"])
					Create(child, go.transform, made);
			if (json["active"] != null && !(bool)json["active"])
				go.SetActive(false);
			return go;
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static Type TypeNamed(string name)
		{
			Type type;
			if (!types.TryGetValue(name, out type))
			{
				type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => SafeTypes(a))
					.Where(t => t.FullName == name || t.Name == name).OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault();
				if (type == null)
					throw new ArgumentException("No type named " + name);
				types[name] = type;
			}
			return type;
		}

		static IEnumerable<Type> SafeTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		static void Apply(object target, JObject values, GameObject[] roots)
		{
			foreach (var property in values.Properties())
			{
				var member = Member(target.GetType(), property.Name);
				if (member == null)
					throw new ArgumentException(target.GetType().Name + " has no member " + property.Name);
				var field = member as FieldInfo;
				if (field != null)
					field.SetValue(target, Convert(property.Value, field.FieldType, roots));
				else
					((PropertyInfo)member).SetValue(target, Convert(property.Value, ((PropertyInfo)member).PropertyType, roots), null);
			}
		}

		static MemberInfo Member(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null; t = t.BaseType)
			{
				var member = (MemberInfo)t.GetField(name, flags) ?? t.GetProperties(flags).FirstOrDefault(p => p.Name == name && p.CanWrite);
				if (member != null)
					return member;
			}
			return null;
		}

		static object Convert(JToken token, Type type, GameObject[] roots)
		{
			if (token.Type == JTokenType.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type))
				return Reference((string)token, type, roots);
			if (type.IsEnum)
				return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (int)token);
			var array = token as JArray;
			if (array != null)
			{
				var f = array.Select(t => t.Type == JTokenType.Float || t.Type == JTokenType.Integer ? (float)t : 0).ToArray();
				if (type == typeof(Vector3))
					return new Vector3(f[0], f[1], f[2]);
				if (type == typeof(Vector2))
					return new Vector2(f[0], f[1]);
				if (type == typeof(Quaternion))
					return f.Length == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(f[0], f[1], f[2]);
				if (type == typeof(Color))
					return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
				if (type.IsArray)
				{
					var result = Array.CreateInstance(type.GetElementType(), array.Count);
					for (int i = 0; i < array.Count; i++)
						result.SetValue(Convert(array[i], type.GetElementType(), roots), i);
					return result;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in array)
					list.Add(Convert(item, type.GetGenericArguments()[0], roots));
				return list;
			}
			var obj = token as JObject;
			if (obj != null && type != typeof(object))
			{
				var instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
				Apply(instance, obj, roots);
				return instance;
			}
			return token.ToObject(type);
		}

		static Object Reference(string reference, Type type, GameObject[] roots)
		{
			if (reference.StartsWith("@"))
				return Load(reference.Substring(1), type);
			// "#Root/Child:Type" names one component of the object.
			int colon = reference.LastIndexOf(':');
			if (colon > 0)
			{
				type = TypeNamed(reference.Substring(colon + 1));
				reference = reference.Substring(0, colon);
			}
			var parts = reference.TrimStart('#').Split(new[] { '/' }, 2);
			var root = roots.FirstOrDefault(r => r.name == parts[0]) ?? GameObject.Find(parts[0]);
			if (root == null)
				throw new ArgumentException("No object " + reference);
			var found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
			if (found == null)
				throw new ArgumentException("No object " + reference);
			return Cast(found.gameObject, type);
		}
		#endregion

		#region Instantiate
		public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			EnginePlayer.BeginLoad();
			try
			{
				var copy = CloneTree(source, null, map);
				copy.name = source.name + "(Clone)";
				if (position.HasValue)
				{
					copy.transform.position = position.Value;
					copy.transform.rotation = rotation.Value;
				}
				foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
					CopyFields(pair.Key, pair.Value, map);
				return map[original];
			}
			finally
			{
				EnginePlayer.EndLoad();
			}
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null)
				copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (var component in source.components.Where(c => !(c is Transform)))
			{
				var existing = copy.components.FirstOrDefault(c => c.GetType() == component.GetType() && !map.ContainsValue(c));
				map[component] = existing ?? copy.AddComponent(component.GetType());
				var behaviour = component as Behaviour;
				if (behaviour != null)
					((Behaviour)map[component]).SetEnabledSilently(behaviour.enabled);
			}
			foreach (var child in source.transform.children)
				CloneTree(child.gameObject, copy.transform, map);
			if (!source.activeSelf)
				copy.SetActive(false);
			return copy;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var field in t.GetFields(flags))
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly && !field.IsNotSerialized && Serializable(field.FieldType))
						yield return field;
		}

		static bool Serializable(Type type)
		{
			// Nested arrays and lists count as copyable here, unlike in Unity, which does not
			// serialize nested containers.
			if (type.IsArray)
				return Serializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(type.GetGenericArguments()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| type.Namespace == "UnityEngine" && type.IsValueType || type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && !type.IsGenericType;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (var field in SerializedFields(source.GetType()))
				field.SetValue(target, CloneValue(field.GetValue(source), map));
		}

		static object CloneValue(object value, Dictionary<Object, Object> map)
		{
			// A null field stays null in the copy, whereas Unity's serializer gives a field of a
			// serializable class a new instance rather than null.
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			var engineObject = value as Object;
			if (!ReferenceEquals(engineObject, null))
			{
				Object mapped;
				return map.TryGetValue(engineObject, out mapped) ? mapped : value;
			}
			var array = value as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(value.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CloneValue(array.GetValue(i), map), i);
				return copy;
			}
			var list = value as IList;
			if (list != null)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list)
					copy.Add(CloneValue(item, map));
				return copy;
			}
			if (value.GetType().Namespace == "UnityEngine" && value.GetType().IsValueType)
				return value;
			var instance = FormatterServices.GetUninitializedObject(value.GetType());
			CopyFields(value, instance, map);
			return instance;
		}
		#endregion
	}

	/// <summary>A blank asset (missing art) loaded without a more specific type.</summary>
	public class Asset : Object { }
}
