// Stand-in for Unity's physics and cameras (Unity is not available here): box, sphere and capsule
// colliders, Physics.Raycast with layer masks, CharacterController.Move, Rigidbody motion with
// gravity and OnCollisionEnter, and Camera.ScreenPointToRay, as far as the game calls them.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.GetComponent<Rigidbody>(); } }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 relativeVelocity { get; internal set; }
	}

	/// <summary>Colliders are tested as spheres around a centre (a box as its bounding sphere,
	/// a capsule as the segment between its end spheres).</summary>
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;

		internal abstract float Radius { get; }
		internal virtual float HalfSegment { get { return 0; } }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		/// <summary>The two ends of the segment whose sweep by Radius is the shape, in world space.</summary>
		internal void Segment(out Vector3 a, out Vector3 b)
		{
			var axis = transform.rotation * Vector3.up * (HalfSegment * transform.lossyScale.y);
			a = WorldCenter - axis;
			b = WorldCenter + axis;
		}

		internal float WorldRadius
		{
			get { var s = transform.lossyScale; return Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z)); }
		}

		internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 a, b;
			Segment(out a, out b);
			float best = float.MaxValue;
			// Sample the segment: the shape's surface is hit where the ray enters a sphere on it.
			for (int i = 0; i <= 8; i++)
			{
				var c = Vector3.Lerp(a, b, i / 8f);
				var oc = ray.origin - c;
				float along = -Dot(oc, ray.direction);
				float d2 = Dot(oc, oc) - along * along;
				float r = WorldRadius;
				if (d2 > r * r)
					continue;
				float t = along - (float)Math.Sqrt(r * r - d2);
				// A ray that starts inside a sphere whose centre lies ahead hits at distance 0,
				// whereas Unity's raycasts skip colliders that contain their origin.
				if (t < 0)
					t = along >= 0 ? 0 : -1;
				if (t >= 0 && t < best)
				{
					best = t;
					hit.point = ray.origin + ray.direction * t;
					hit.normal = (hit.point - c).normalized;
				}
			}
			hit.distance = best;
			hit.collider = this;
			return best <= maxDistance;
		}

		internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		internal bool Overlaps(Collider other)
		{
			Vector3 a1, b1, a2, b2;
			Segment(out a1, out b1);
			other.Segment(out a2, out b2);
			float reach = WorldRadius + other.WorldRadius;
			for (int i = 0; i <= 4; i++)
				for (int j = 0; j <= 4; j++)
				{
					var d = Vector3.Lerp(a1, b1, i / 4f) - Vector3.Lerp(a2, b2, j / 4f);
					if (Dot(d, d) <= reach * reach)
						return true;
				}
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override float Radius { get { return size.magnitude / 2; } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override float Radius { get { return radius; } }
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2;
		internal override float Radius { get { return radius; } }
		internal override float HalfSegment { get { return Math.Max(0, height / 2 - radius); } }
	}

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2;
		internal override float Radius { get { return radius; } }
		internal override float HalfSegment { get { return Math.Max(0, height / 2 - radius); } }

		/// <summary>
		/// Only moves the transform: unlike Unity's Move, it ignores colliders and returns no
		/// collision flags.
		/// </summary>
		public void Move(Vector3 motion) { transform.position += motion; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool isKinematic;
		public bool useGravity = true;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// The velocity changes at once, even on kinematic bodies, which Unity's AddForce
			// leaves alone.
			switch (mode)
			{
			case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
			case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
			case ForceMode.Impulse: velocity += force / mass; break;
			default: velocity += force; break;
			}
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

		/// <summary>Bodies do not turn here: torque and freezeRotation are kept only.</summary>
		public bool freezeRotation;
		public Vector3 angularVelocity;
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }

		/// <summary>
		/// Moves at once; Unity's MovePosition takes effect in the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);

		static Collider[] Colliders()
		{
			return Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			bool found = false;
			foreach (var collider in Colliders())
			{
				RaycastHit hit;
				// Triggers are always skipped, whereas Unity's Raycast hits them by default.
				if (!collider.isTrigger && (layerMask & (1 << collider.gameObject.layer)) != 0
					&& collider.Raycast(ray, distance, out hit) && hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		/// <summary>One fixed step: free bodies fall and move; the first contact sends OnCollisionEnter.</summary>
		internal static void Step()
		{
			var colliders = Colliders();
			foreach (var body in Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().Where(b => !b.isKinematic))
			{
				if (body.useGravity)
					body.velocity += gravity * Time.fixedDeltaTime;
				body.transform.position += body.velocity * Time.fixedDeltaTime;
				var own = body.GetComponent<Collider>();
				if (own == null || !own.enabled)
					continue;
				var other = colliders.FirstOrDefault(c => !c.transform.IsChildOf(body.transform) && !body.transform.IsChildOf(c.transform) && own.Overlaps(c));
				if (other == null)
					continue;
				// Overlap is checked afresh each step, so the Enter messages repeat while contact
				// lasts; Unity sends them once per new contact, and it sends OnTriggerEnter to
				// both objects.
				if (own.isTrigger || other.isTrigger)
				{
					body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
					continue;
				}
				var velocity = body.velocity;
				body.velocity = Vector3.zero;
				body.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = other, relativeVelocity = velocity }, SendMessageOptions.DontRequireReceiver);
				other.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = own, relativeVelocity = velocity }, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		/// <summary>A perspective ray through the screen point (pixels from the bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
			float aspect = (float)Screen.width / Screen.height;
			float x = (position.x / Screen.width * 2 - 1) * tan * aspect;
			float y = (position.y / Screen.height * 2 - 1) * tan;
			// The ray starts at the camera's position, whereas Unity's starts on the near clip
			// plane.
			return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, 1)));
		}
	}
}
