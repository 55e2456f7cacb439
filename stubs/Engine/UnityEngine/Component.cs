// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity is not available here):
// the owner object, enabling, coroutines and Invoke, as the game calls them.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] static GameObject constructing;
		readonly GameObject owner;
		internal bool awoken, started;

		/// <summary>Components are made by AddComponent; the owner is known while the constructor runs.</summary>
		public Component() { owner = constructing; }

		internal static Component Create(Type type, GameObject gameObject)
		{
			var previous = constructing;
			constructing = gameObject;
			try
			{
				var component = (Component)Activator.CreateInstance(type, true);
				gameObject.components.Add(component);
				return component;
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
			finally
			{
				constructing = previous;
			}
		}

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		/// <summary>
		/// Any string is stored as the tag here, and CompareTag only compares strings; Unity throws
		/// when a tag that is not defined in the project is set, and CompareTag logs an error for
		/// one.
		/// </summary>
		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string tag) { return owner.tag == tag; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.BroadcastMessage(methodName, value, options);
		}

		internal override void DestroyNow()
		{
			EnginePlayer.ComponentDestroyed(this);
			owner.components.Remove(this);
			base.DestroyNow();
		}

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public AudioSource audio { get { return owner.audio; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Animation animation { get { return owner.animation; } }
		public Camera camera { get { return owner.camera; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;

		internal void SetEnabledSilently(bool value) { enabledValue = value; }

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value)
					return;
				enabledValue = value;
				if (awoken && gameObject.activeInHierarchy)
					EnginePlayer.Send(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EnginePlayer.StartCoroutine(this, routine, null);
		}

		/// <summary>Starts the named method (private ones too) as a coroutine; StopCoroutine(name) stops it.</summary>
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var method = EnginePlayer.FindMethod(GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
			return EnginePlayer.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { EnginePlayer.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { EnginePlayer.StopCoroutines(this, c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { EnginePlayer.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { EnginePlayer.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EnginePlayer.Invoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EnginePlayer.Invoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EnginePlayer.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EnginePlayer.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return EnginePlayer.IsInvoking(this, methodName); }
	}
}
