using UnityEngine;

/// <summary>
/// One instance of T, for behaviours that use Photon (photonView, [RPC] methods): the one placed in
/// the scene, or, when there is none, one made on first use on a new GameObject named after T.
/// OnConstruct runs when the instance wakes, OnDestruct when it is destroyed. Same as UnitySingleton,
/// on Photon.MonoBehaviour.
/// </summary>
public class PhotonSingleton<T> : Photon.MonoBehaviour where T : PhotonSingleton<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null) {
				instance = FindObjectOfType<T>();
				if (instance == null)
					new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return instance;
		}
	}

	public static bool IsInstanceCreated()
	{
		return instance != null;
	}

	protected virtual void Awake()
	{
		if (instance != null && instance != this)
			return;
		instance = (T)this;
		OnConstruct();
	}

	protected virtual void OnDestroy()
	{
		if (instance != this)
			return;
		instance = null;
		OnDestruct();
	}

	protected virtual void OnConstruct()
	{
	}

	protected virtual void OnDestruct()
	{
	}
}
