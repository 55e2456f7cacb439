using UnityEngine;

/// <summary>
/// Helpers over NGUI hierarchies.
/// </summary>
public static class NGUtils
{
	/// <summary>
	/// Turns every widget's collider under root on or off, so the widgets stay in view but take no
	/// clicks or typing while a request is running.
	/// </summary>
	public static void SetEnabledForAllWidgets(Transform root, bool enabled)
	{
		foreach (var collider in root.GetComponentsInChildren<Collider>(true))
			collider.enabled = enabled;
	}

	public static void SetLayerRecursively(GameObject root, int layer)
	{
		root.layer = layer;
		foreach (Transform child in root.transform)
			SetLayerRecursively(child.gameObject, layer);
	}
}
