// Stand-in for the Photon PUN client's wire format (Photon PUN and its binary protocol are not available
// here): values the game sends through Photon (RPC arguments, serialize streams, custom properties) as
// JSON that keeps their exact type, so a receiver unboxes an int as (int), a byte as (byte) and so on.
// null, bool and string are plain JSON; any other value is [code, value]: "y" byte, "s" short, "i" int,
// "l" long, "f" float, "d" double, "v2"/"v3" [x,y(,z)], "q" [x,y,z,w], "p" actor number (a PhotonPlayer),
// "h" [[key, value]...] (a Hashtable), "a" [element code, [items]] (an array). An enum travels as its number.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal static class PhotonWire
{
	static readonly Dictionary<string, Type> elementTypes = new Dictionary<string, Type>
	{
		{ "y", typeof(byte) }, { "s", typeof(short) }, { "i", typeof(int) }, { "l", typeof(long) },
		{ "f", typeof(float) }, { "d", typeof(double) }, { "b", typeof(bool) }, { "t", typeof(string) },
		{ "v2", typeof(Vector2) }, { "v3", typeof(Vector3) }, { "q", typeof(Quaternion) },
		{ "p", typeof(PhotonPlayer) }, { "h", typeof(Hashtable) }, { "o", typeof(object) },
	};

	public static JToken Encode(object value)
	{
		if (value == null)
			return JValue.CreateNull();
		if (value is string || value is bool)
			return new JValue(value);
		if (value is Enum)
			return Encode(Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())));
		if (value is byte)
			return Tagged("y", (int)(byte)value);
		if (value is short)
			return Tagged("s", (int)(short)value);
		if (value is int)
			return Tagged("i", (int)value);
		if (value is long)
			return Tagged("l", (long)value);
		if (value is float)
			return Tagged("f", (double)(float)value);
		if (value is double)
			return Tagged("d", (double)value);
		if (value is Vector2)
		{
			var v = (Vector2)value;
			return Tagged("v2", new JArray((double)v.x, (double)v.y));
		}
		if (value is Vector3)
		{
			var v = (Vector3)value;
			return Tagged("v3", new JArray((double)v.x, (double)v.y, (double)v.z));
		}
		if (value is Quaternion)
		{
			var q = (Quaternion)value;
			return Tagged("q", new JArray((double)q.x, (double)q.y, (double)q.z, (double)q.w));
		}
		if (value is PhotonPlayer)
			return Tagged("p", ((PhotonPlayer)value).ID);
		if (value is IDictionary)
			return Tagged("h", new JArray(((IDictionary)value).Cast<DictionaryEntry>().Select(e => new JArray(Encode(e.Key), Encode(e.Value)))));
		var array = value as Array;
		if (array != null)
		{
			var code = elementTypes.FirstOrDefault(p => p.Value == array.GetType().GetElementType()).Key;
			if (code == null)
				throw new ArgumentException("Photon cannot send arrays of " + array.GetType().GetElementType());
			return Tagged("a", new JArray(code, new JArray(array.Cast<object>().Select(Encode))));
		}
		throw new ArgumentException("Photon cannot send a value of type " + value.GetType());
	}

	static JArray Tagged(string code, object value) { return new JArray(code, value); }

	/// <summary>The value back with its type; a PhotonPlayer is the one of that actor in the room (null if unknown).</summary>
	public static object Decode(JToken token)
	{
		if (token == null || token.Type == JTokenType.Null)
			return null;
		if (token.Type == JTokenType.String || token.Type == JTokenType.Boolean)
			return ((JValue)token).Value;
		var tagged = (JArray)token;
		var value = tagged[1];
		switch ((string)tagged[0])
		{
			case "y": return (byte)value;
			case "s": return (short)value;
			case "i": return (int)value;
			case "l": return (long)value;
			case "f": return (float)(double)value;
			case "d": return (double)value;
			case "v2": return new Vector2((float)value[0], (float)value[1]);
			case "v3": return new Vector3((float)value[0], (float)value[1], (float)value[2]);
			case "q": return new Quaternion((float)value[0], (float)value[1], (float)value[2], (float)value[3]);
			case "p": return PhotonNetwork.Actor((int)value);
			case "h":
				var table = new Hashtable();
				foreach (JArray entry in value)
					table[Decode(entry[0])] = Decode(entry[1]);
				return table;
			case "a":
				var items = (JArray)value[1];
				var result = Array.CreateInstance(elementTypes[(string)value[0]], items.Count);
				for (int i = 0; i < items.Count; i++)
					result.SetValue(Decode(items[i]), i);
				return result;
		}
		throw new ArgumentException("Unknown Photon value " + token);
	}

	public static JArray EncodeAll(IEnumerable<object> values) { return new JArray(values.Select(Encode)); }

	public static object[] DecodeAll(JToken values) { return values == null ? new object[0] : values.Select(Decode).ToArray(); }

	/// <summary>Custom properties: only string keys are kept, as PUN does for player and room properties.</summary>
	public static JObject EncodeProperties(IDictionary properties)
	{
		var result = new JObject();
		if (properties != null)
			foreach (DictionaryEntry entry in properties)
				if (entry.Key is string)
					result[(string)entry.Key] = Encode(entry.Value);
		return result;
	}

	public static void MergeProperties(Hashtable target, JObject properties)
	{
		if (properties != null)
			foreach (var property in properties.Properties())
				target[property.Name] = Decode(property.Value);
	}
}
