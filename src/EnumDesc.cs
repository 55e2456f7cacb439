using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

/// <summary>
/// Maps enum values to and from their [Description] text; a member without one is known by its
/// name. The wire codes of the backend orders are read this way, also on the socket thread, so
/// the tables are built under a lock.
/// </summary>
public static class EnumDesc
{
	private static readonly Dictionary<Type, KeyValuePair<object, string>[]> tables = new Dictionary<Type, KeyValuePair<object, string>[]>();

	private static KeyValuePair<object, string>[] Table(Type type)
	{
		lock (tables) {
			KeyValuePair<object, string>[] table;
			if (!tables.TryGetValue(type, out table)) {
				var fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);
				table = new KeyValuePair<object, string>[fields.Length];
				for (int i = 0; i < fields.Length; i++) {
					var description = (DescriptionAttribute)Attribute.GetCustomAttribute(fields[i], typeof(DescriptionAttribute));
					table[i] = new KeyValuePair<object, string>(fields[i].GetValue(null), description != null ? description.Description : fields[i].Name);
				}
				tables[type] = table;
			}
			return table;
		}
	}

	public static string GetDescription(Enum value)
	{
		foreach (var entry in Table(value.GetType()))
			if (entry.Key.Equals(value))
				return entry.Value;
		return value.ToString();
	}

	/// <summary>Throws ArgumentException when no member has that description.</summary>
	public static object GetValue(Type type, string description)
	{
		foreach (var entry in Table(type))
			if (entry.Value == description)
				return entry.Key;
		throw new ArgumentException(string.Format("No {0} is described as \"{1}\"", type.Name, description));
	}

	internal static bool TryGetValue(Type type, string description, out object value)
	{
		foreach (var entry in Table(type))
			if (entry.Value == description) {
				value = entry.Key;
				return true;
			}
		value = null;
		return false;
	}
}

public static class EnumDesc<T>
{
	public static string GetDescription(T value)
	{
		return EnumDesc.GetDescription((Enum)(object)value);
	}

	public static T GetValue(string description)
	{
		return (T)EnumDesc.GetValue(typeof(T), description);
	}

	/// <summary>The default value when the text is null or describes no member.</summary>
	public static T GetValueOrDefault(string description)
	{
		object value;
		return EnumDesc.TryGetValue(typeof(T), description, out value) ? (T)value : default(T);
	}
}
