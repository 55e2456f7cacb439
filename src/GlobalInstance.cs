using UnityEngine;

/// <summary>
/// Keeps an object alive across scene loads, so that it can act after the next load.
/// </summary>
public static class GlobalInstance
{
	public static void SetGlobal(GameObject instance)
	{
		Object.DontDestroyOnLoad(instance);
	}
}
