using UnityEngine;

namespace BackendService.Implementation {

	/// <summary>
	/// A Singleton GameObject. This object is Created by the first object that asks for it leaving it's Singleton Property.
	/// </summary>
	/// <typeparam name="Type">The type of Component for the GameObject to be Created.</typeparam>
	public class SingletonBehaviour<Type, ReturnType> : MonoBehaviour where Type : SingletonBehaviour<Type, ReturnType>, ReturnType where ReturnType : class {
		protected static Type SingletonInstance;

		/// <summary>
		/// Registers the instance; a second construction throws. DontDestroyOnLoad keeps it across
		/// scene loads.
		/// </summary>
		protected SingletonBehaviour() {
			if (SingletonInstance != null) {
				throw new System.InvalidOperationException("Can't instantiate a Singleton more than once");
			}
			SingletonInstance = (Type)this;
			DontDestroyOnLoad(this);
		}

		static bool singletonDestroyed = false;
		/// <summary>
		/// Lazily creates a GameObject named after the type, and the component's constructor fills
		/// SingletonInstance. After OnDestroy, it returns null with a warning instead of recreating
		/// the object.
		/// </summary>
		public static ReturnType Singleton { get {
				if (SingletonInstance == null) {
					if (singletonDestroyed) {
						UnityEngine.Debug.LogWarning("Accessing Singleton after it was Destroyed!");
						return null;
					}
					var type = typeof(Type);
					new GameObject(type.Name, type);
				}
				return SingletonInstance;
			}
		}

		protected virtual void OnDestroy() {
			singletonDestroyed = true;
		}

		/* Use this method in debug to ping the object, if the object doesn't exist it promptly creates it */
		public void Validate() {}
		public void RecreatableDestroy() {
			// DestroyImmediate runs OnDestroy, which sets singletonDestroyed. Resetting the flag
			// afterwards lets the next Singleton access build a fresh instance.
			DestroyImmediate(SingletonInstance.gameObject);
			SingletonInstance = null;
			singletonDestroyed = false;
		}
	}
}
