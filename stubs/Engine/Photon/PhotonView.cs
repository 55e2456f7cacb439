// Stand-in for Photon PUN's PhotonView, Photon.MonoBehaviour, PhotonTargets, PhotonMessageInfo, PhotonStream
// and the GetPhotonView extension (Photon PUN is not available here), with the members the game calls.
// A view is known on every client by its viewID: scene views get a fixed one from the scene layout
// ("PhotonView": { "viewID": N }, N from 1 to 999, one per scene view), and instantiated ones the value of
// PhotonNetwork.AllocateViewID() (owner's actor number * 1000 + n), which the game passes on by RPC.
// RPCs call the [RPC] methods of that name (private ones too, with an optional trailing PhotonMessageInfo)
// on every MonoBehaviour of the view's GameObject. A view whose owner is local sends, ten times a second,
// what the OnPhotonSerializeView methods of its GameObject's behaviours write; the same view on the other
// clients reads it (the game never sets "observed": the fighter's NetworkCharacter is found this way).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets
{
	All, Others
}

public class PhotonMessageInfo
{
	internal PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }

	public readonly PhotonPlayer sender;
}

public class PhotonStream
{
	readonly List<object> values;
	int read;

	internal PhotonStream(bool write, object[] values)
	{
		isWriting = write;
		this.values = new List<object>(values ?? new object[0]);
	}

	public bool isWriting { get; private set; }

	public void SendNext(object value)
	{
		if (isWriting)
			values.Add(value);
	}

	public object ReceiveNext()
	{
		if (isWriting || read >= values.Count)
		{
			UnityEngine.Debug.LogError("PhotonStream: nothing left to read");
			return null;
		}
		return values[read++];
	}

	internal object[] ToArray() { return values.ToArray(); }
}

public static class PhotonGameObjectExtensions
{
	public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	const float SerializeInterval = 0.1f;
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	int id;
	double nextSerialize;

	/// <summary>Interest group of what this view sends (0: everybody).</summary>
	public int group;

	public int viewID
	{
		get { return id; }
		set
		{
			if (id == value)
				return;
			PhotonView registered;
			if (id != 0 && views.TryGetValue(id, out registered) && registered == this)
				views.Remove(id);
			id = value;
			if (id == 0 || gameObject.isAsset)
				return;
			if (views.TryGetValue(id, out registered) && registered != null && registered != this)
				UnityEngine.Debug.LogWarning("PhotonView ID duplicate found: " + id + " (" + registered.name + " and " + name + ")");
			views[id] = this;
			PhotonNetwork.ViewRegistered(id);
		}
	}

	/// <summary>True when the view's owner is this client: the actor of viewID / 1000, or, for a scene view
	/// (viewID below 1000), the master client. Offline, every view is mine.</summary>
	public bool isMine
	{
		get
		{
			if (PhotonNetwork.offlineMode)
				return true;
			int owner = id / 1000;
			return owner == 0 ? PhotonNetwork.isMasterClient : owner == PhotonNetwork.player.ID;
		}
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, target, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, null, targetPlayer, parameters);
	}

	internal static PhotonView Find(int viewID)
	{
		PhotonView view;
		return views.TryGetValue(viewID, out view) && view != null ? view : null;
	}

	void OnDestroy()
	{
		PhotonView registered;
		if (id != 0 && views.TryGetValue(id, out registered) && ReferenceEquals(registered, this))
			views.Remove(id);
	}

	/// <summary>Calls the [RPC] methods of this name whose parameters fit the arguments.</summary>
	internal void ExecuteRpc(string methodName, object[] args, PhotonPlayer sender)
	{
		bool found = false;
		foreach (var behaviour in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
			foreach (var method in RpcMethods(behaviour.GetType(), methodName))
			{
				var call = Arguments(method.GetParameters(), args, sender);
				if (call == null)
					continue;
				found = true;
				try
				{
					var result = method.Invoke(behaviour, call);
					if (result is System.Collections.IEnumerator)
						behaviour.StartCoroutine((System.Collections.IEnumerator)result);
				}
				catch (TargetInvocationException e)
				{
					UnityEngine.Debug.LogException(e.InnerException);
				}
				break;
			}
		if (!found)
			UnityEngine.Debug.LogError("PhotonView with ID " + id + " has no method \"" + methodName + "\" marked with [RPC] that takes "
				+ args.Length + " argument(s): " + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name).ToArray()));
	}

	static IEnumerable<MethodInfo> RpcMethods(Type type, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (var method in t.GetMethods(flags))
				if (method.Name == name && method.IsDefined(typeof(UnityEngine.RPC), true))
					yield return method;
	}

	static object[] Arguments(ParameterInfo[] parameters, object[] args, PhotonPlayer sender)
	{
		bool withInfo = parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo);
		if (parameters.Length != args.Length && !withInfo)
			return null;
		for (int i = 0; i < args.Length; i++)
		{
			var type = parameters[i].ParameterType;
			if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
				return null;
		}
		return withInfo ? args.Concat(new object[] { new PhotonMessageInfo(sender) }).ToArray() : args;
	}

	#region Serialize streams
	IEnumerable<UnityEngine.MonoBehaviour> Observers()
	{
		return gameObject.GetComponents<UnityEngine.MonoBehaviour>().Where(b => SerializeMethod(b.GetType()) != null);
	}

	static MethodInfo SerializeMethod(Type type)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
		{
			var method = t.GetMethod("OnPhotonSerializeView", flags);
			if (method != null)
				return method;
		}
		return null;
	}

	void Serialize(UnityEngine.MonoBehaviour observer, PhotonStream stream, PhotonPlayer sender)
	{
		try
		{
			SerializeMethod(observer.GetType()).Invoke(observer, new object[] { stream, new PhotonMessageInfo(sender) });
		}
		catch (TargetInvocationException e)
		{
			UnityEngine.Debug.LogException(e.InnerException);
		}
	}

	/// <summary>Ten times a second, a view of mine with observers sends what they write.</summary>
	void Update()
	{
		if (id == 0 || PhotonNetwork.Now < nextSerialize || !PhotonNetwork.CanSerialize || !isMine)
			return;
		nextSerialize = PhotonNetwork.Now + SerializeInterval;
		var observers = Observers().ToArray();
		if (observers.Length == 0)
			return;
		var stream = new PhotonStream(true, null);
		foreach (var observer in observers)
			Serialize(observer, stream, PhotonNetwork.player);
		var values = stream.ToArray();
		if (values.Length > 0)
			PhotonNetwork.SendSerialize(this, values);
	}

	internal void ReadStream(object[] values, PhotonPlayer sender)
	{
		if (isMine)
			return;
		var stream = new PhotonStream(false, values);
		foreach (var observer in Observers().ToArray())
			Serialize(observer, stream, sender);
	}
	#endregion
}
