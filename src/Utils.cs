using System;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: scene look-ups, angles, colours and number formats.
/// </summary>
public static class Utils
{
	private const string RandomCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
	private static readonly System.Random random = new System.Random();

	/// <summary>The date formats the backend writes: a UTC time with milliseconds, or a date alone.</summary>
	public static readonly string[] ISO8601Formats = { "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", "yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd" };

	public static string RandomString(int length)
	{
		var chars = new char[length];
		lock (random) {
			for (int i = 0; i < length; i++)
				chars[i] = RandomCharacters[random.Next(RandomCharacters.Length)];
		}
		return new string(chars);
	}

	/// <summary>Finds a descendant at any depth by name, depth first, inactive ones included.</summary>
	public static Transform FindChild(Transform root, string name)
	{
		foreach (Transform child in root) {
			if (child.name == name)
				return child;
			var found = FindChild(child, name);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>The scene object with that name; a missing one is an error in the scene.</summary>
	public static GameObject Require(string name)
	{
		var found = GameObject.Find(name);
		if (found == null)
			throw new UnityException("Required object not found: " + name);
		return found;
	}

	public static void ResetTransform(Transform transform, bool local)
	{
		if (local) {
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		} else {
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
		}
		transform.localScale = Vector3.one;
	}

	public static float ClampAngle(float angle, float min, float max)
	{
		while (angle < -360)
			angle += 360;
		while (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}

	/// <summary>RRGGBB, as NGUI's [colour] markup expects.</summary>
	public static string ColorToHex(Color color)
	{
		return string.Format("{0:X2}{1:X2}{2:X2}", (int)Math.Round(color.r * 255), (int)Math.Round(color.g * 255), (int)Math.Round(color.b * 255));
	}

	/// <summary>12345 gives "12,345".</summary>
	public static string GetThousandString(int value)
	{
		return value.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Maps value from the range [from1, to1] onto [from2, to2].</summary>
	public static float Remap(float value, float from1, float to1, float from2, float to2)
	{
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}

	/// <summary>Where a body moving at velocity will be after time; each axis moves at most between min and max.</summary>
	public static Vector3 PredictPosition(Vector3 position, Vector3 velocity, float time, float max, float min)
	{
		var offset = velocity * time;
		return position + new Vector3(Mathf.Clamp(offset.x, min, max), Mathf.Clamp(offset.y, min, max), Mathf.Clamp(offset.z, min, max));
	}
}
