// Stand-in for the Unity engine's physics, 2D and 3D, kept plain: bodies integrate gravity, velocity,
// forces and drag; colliders overlap by their axis-aligned bounds (boxes and circles), 2D polygons and
// edges by their convex outlines, so that hexagons stack and slide on one another; a contact stops motion
// along its normal and raises OnCollision*/OnTrigger*, except between sleeping bodies; queries answer
// from the bounds. OnMouse* messages go to the collider under the mouse.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		Vector3 dir;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
		public Vector3 GetPoint(float distance) { return origin + dir * distance; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	/// <summary>
	/// Only Force exists here; Unity's ForceMode also has Acceleration, Impulse and VelocityChange.
	/// </summary>
	public enum ForceMode { Force = 0 }
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

	/// <summary>The overlap of two boxes: the push that separates the first from the second, along the axis of least depth.</summary>
	static class Overlap
	{
		internal static bool Push(Bounds a, Bounds b, bool flat, out Vector3 push)
		{
			push = Vector3.zero;
			if (!a.Intersects(b)) return false;
			Vector3 d = a.center - b.center, e = a.extents + b.extents;
			float px = e.x - Mathf.Abs(d.x), py = e.y - Mathf.Abs(d.y), pz = flat ? float.MaxValue : e.z - Mathf.Abs(d.z);
			if (px <= py && px <= pz) push = new Vector3(px * Mathf.Sign(d.x), 0, 0);
			else if (py <= pz) push = new Vector3(0, py * Mathf.Sign(d.y), 0);
			else push = new Vector3(0, 0, pz * Mathf.Sign(d.z));
			return true;
		}

		/// <summary>Where a ray enters a box, as a distance along it; false when it misses within maxDistance.</summary>
		internal static bool RayBox(Vector3 o, Vector3 dir, Bounds b, float maxDistance, bool flat, out float t, out Vector3 normal)
		{
			float tmin = 0, tmax = maxDistance;
			normal = Vector3.zero;
			t = 0;
			for (int i = 0; i < (flat ? 2 : 3); i++)
			{
				float min = b.min[i], max = b.max[i];
				if (Mathf.Abs(dir[i]) < 1e-8f)
				{
					if (o[i] < min || o[i] > max) return false;
					continue;
				}
				float t1 = (min - o[i]) / dir[i], t2 = (max - o[i]) / dir[i];
				float sign = -1;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; sign = 1; }
				if (t1 > tmin) { tmin = t1; normal = Vector3.zero; normal[i] = sign; }
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			t = tmin;
			return true;
		}
	}

	// ---------------------------------------------------------------- 3D

	public class Collider : Component
	{
		internal bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal virtual Bounds Local { get { return new Bounds(Vector3.zero, Vector3.one); } }
		public Bounds bounds { get { Bounds l = Local; return Physics.WorldBounds(transform, l.center, l.size); } }
		/// <summary>
		/// The ray is tested against the collider's world axis-aligned bounds, so a sphere or a
		/// rotated box answers as the box that encloses it, unlike Unity, which tests the
		/// collider's actual shape.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			float t; Vector3 n;
			hit = new RaycastHit();
			if (!Overlap.RayBox(ray.origin, ray.direction, bounds, maxDistance, false, out t, out n)) return false;
			hit = new RaycastHit { collider = this, distance = t, point = ray.GetPoint(t), normal = n };
			return true;
		}
		internal bool Live { get { return isEnabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds Local { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Bounds Local { get { return new Bounds(center, Vector3.one * radius * 2); } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		internal override Bounds Local
		{
			get
			{
				if (sharedMesh != null) return sharedMesh.bounds;
				var f = GetComponent<MeshFilter>();
				return f != null ? f.mesh.bounds : new Bounds(Vector3.zero, new Vector3(1, 1, 0));
			}
		}
	}

	public class Rigidbody : Component
	{
		internal Vector3 force;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		/// <summary>
		/// Torque is divided by mass with no inertia tensor, unlike Unity, which scales it by the
		/// body's rotational inertia.
		/// </summary>
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { angularVelocity += t / mass * (mode == ForceMode.Force ? Time.fixedDeltaTime : 1); }
		public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(t), mode); }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		static readonly HashSet<long> ignored = new HashSet<long>();
		static HashSet<Pair> contacts = new HashSet<Pair>();

		struct Pair
		{
			public Collider a, b;
			public bool trigger;
			public override int GetHashCode() { return a.GetInstanceID() * 7919 ^ b.GetInstanceID(); }
			public override bool Equals(object o) { return o is Pair && ReferenceEquals(((Pair)o).a, a) && ReferenceEquals(((Pair)o).b, b); }
		}

		internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
		{
			var b = new Bounds(t.TransformPoint(center), Vector3.zero);
			Vector3 e = size * 0.5f;
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return b;
		}

		internal static Collider[] Colliders() { return UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToArray(); }

		static long Key(Object a, Object b) { long x = a.GetInstanceID(), y = b.GetInstanceID(); return x < y ? x << 32 | (uint)y : y << 32 | (uint)x; }

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = -5)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
			hit = all.FirstOrDefault();
			return all.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders())
			{
				RaycastHit h;
				if (((1 << c.gameObject.layer) & layerMask) != 0 && c.Raycast(ray, out h, maxDistance)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		internal static void Reset() { contacts.Clear(); ignored.Clear(); }

		internal static void Step(float dt)
		{
			foreach (Rigidbody rb in UnityEngine.Object.FindObjectsOfType<Rigidbody>())
			{
				if (rb.isKinematic) continue;
				Vector3 v = rb.velocity + (rb.useGravity ? gravity : Vector3.zero) * dt + rb.force / rb.mass * dt;
				v *= 1 / (1 + rb.drag * dt);
				RigidbodyConstraints k = rb.constraints;
				if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
				if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
				if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
				rb.velocity = v;
				rb.force = Vector3.zero;
				rb.transform.position += v * dt;
				// Any rotation bit of the constraints, or freezeRotation, stops all turning here,
				// unlike Unity, which freezes each axis by itself; no angular drag is applied
				// either, so a spin keeps its speed.
				if (!rb.freezeRotation && (k & RigidbodyConstraints.FreezeRotation) == 0 && rb.angularVelocity != Vector3.zero)
					rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * Mathf.Rad2Deg * dt) * rb.transform.rotation;
			}

			Collider[] all = Colliders();
			var now = new HashSet<Pair>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null || ra == rb || ignored.Contains(Key(a, b))) continue;
					Vector3 push;
					if (!Overlap.Push(a.bounds, b.bounds, false, out push)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger)
					{
						bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
						if (!da && !db) continue;
						Vector3 n = push.normalized;
						if (da) Resolve(ra, db ? push * 0.5f : push, n);
						if (db) Resolve(rb, da ? -push * 0.5f : -push, -n);
					}
					now.Add(new Pair { a = a, b = b, trigger = trigger });
				}
			HashSet<Pair> before = contacts;
			contacts = now;
			foreach (Pair p in now) Raise(p, before.Contains(p) ? "Stay" : "Enter");
			foreach (Pair p in before) if (!now.Contains(p) && p.a != null && p.b != null) Raise(p, "Exit");
		}

		static void Resolve(Rigidbody rb, Vector3 push, Vector3 n)
		{
			rb.transform.position += push;
			float into = Vector3.Dot(rb.velocity, n);
			if (into < 0) rb.velocity -= n * into;
		}

		static void Raise(Pair p, string phase)
		{
			if (p.trigger)
			{
				Send(p.a, "OnTrigger" + phase, p.b);
				Send(p.b, "OnTrigger" + phase, p.a);
				return;
			}
			// The contact point is the spot on the first collider's bounds nearest the second's
			// centre, and Make takes the normal between bounds centres, not the contact points
			// Unity computes from the shapes.
			Vector3 point = p.a.bounds.ClosestPoint(p.b.bounds.center);
			Send(p.a, "OnCollision" + phase, Make(p.a, p.b, point));
			Send(p.b, "OnCollision" + phase, Make(p.b, p.a, point));
		}

		static Collision Make(Collider self, Collider other, Vector3 point)
		{
			Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			Vector3 v = (rs != null ? rs.velocity : Vector3.zero) - (ro != null ? ro.velocity : Vector3.zero);
			return new Collision { collider = other, relativeVelocity = v, contacts = new[] { new ContactPoint { point = point, normal = (self.bounds.center - other.bounds.center).normalized, thisCollider = self, otherCollider = other } } };
		}

		internal static void Send(Component target, string message, object arg)
		{
			if (target == null) return;
			var seen = new HashSet<GameObject>();
			GameObject go = target.gameObject;
			var body = target.GetComponentInParent<Rigidbody>() as Component ?? target.GetComponentInParent<Rigidbody2D>();
			foreach (GameObject g in new[] { go, body != null ? body.gameObject : null })
				if (g != null && seen.Add(g))
					foreach (Component c in g.GetComponents<MonoBehaviour>()) Messages.Send(c, message, arg);
		}
	}

	// ---------------------------------------------------------------- 2D

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal virtual Bounds Local { get { return new Bounds(offset, Vector3.one); } }
		public Bounds bounds
		{
			get
			{
				Bounds l = Local;
				Bounds w = Physics.WorldBounds(transform, l.center, new Vector3(l.size.x, l.size.y, 0));
				return new Bounds(new Vector3(w.center.x, w.center.y, transform.position.z), new Vector3(w.size.x, w.size.y, 0));
			}
		}
		/// <summary>
		/// The point is tested against the axis-aligned bounds, so a circle or a rotated shape
		/// answers as its enclosing box, unlike Unity, which tests the collider's shape.
		/// </summary>
		public bool OverlapPoint(Vector2 point) { Bounds b = bounds; return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y; }
		public bool IsTouching(Collider2D other) { return Physics2D.Touching(this, other); }
		internal bool Live { get { return isEnabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public float edgeRadius { get; set; }
		internal override Bounds Local { get { return new Bounds(offset, (Vector3)size + Vector3.one * edgeRadius * 2); } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override Bounds Local { get { return new Bounds(offset, Vector3.one * radius * 2); } }
	}

	public class PolygonCollider2D : Collider2D
	{
		List<Vector2[]> paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
		public Vector2[] points { get { return paths[0]; } set { paths[0] = value; } }
		internal override Bounds Local { get { return PointBounds(paths.SelectMany(p => p), offset); } }
		internal static Bounds PointBounds(IEnumerable<Vector2> pts, Vector2 offset)
		{
			Vector2[] a = pts.ToArray();
			if (a.Length == 0) return new Bounds(offset, Vector3.zero);
			var b = new Bounds(a[0] + offset, Vector3.zero);
			foreach (Vector2 p in a) b.Encapsulate(p + offset);
			return b;
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
		internal override Bounds Local { get { return PolygonCollider2D.PointBounds(points, offset); } }
	}

	public class Rigidbody2D : Component
	{
		internal Vector2 force;
		internal float torque;
		/// <summary>
		/// A body sleeps here only when Sleep is called and wakes only through WakeUp, AddForce or
		/// AddTorque; setting velocity or a contact in Step leaves it asleep, unlike Unity, which
		/// also sleeps and wakes bodies by itself.
		/// </summary>
		bool sleeping;
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1;
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public bool simulated { get; set; } = true;
		public bool useFullKinematicContacts { get; set; }
		public RigidbodyConstraints2D constraints { get; set; }
		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
			set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
		}
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public void AddForce(Vector2 f, ForceMode2D mode) { sleeping = false; if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f; }
		/// <summary>
		/// Torque is divided by mass, here in impulse mode and in Step for added torque, unlike
		/// Unity, which divides by the body's rotational inertia.
		/// </summary>
		public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force) { sleeping = false; if (mode == ForceMode2D.Impulse) angularVelocity += t / mass * Mathf.Rad2Deg; else torque += t; }
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }
		public bool IsAwake() { return !sleeping; }
		public bool IsTouching(Collider2D other) { return GetComponentsInChildren<Collider2D>().Any(c => Physics2D.Touching(c, other)); }
		/// <summary>Leaving the simulation with its object, the body comes back at rest.</summary>
		internal override void OnEngineDisable() { velocity = Vector2.zero; angularVelocity = 0; force = Vector2.zero; torque = 0; }
		internal bool Moving { get { return simulated && !sleeping && bodyType != RigidbodyType2D.Static && gameObject.activeInHierarchy; } }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector2 relativeVelocity { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public Vector2 centroid { get; internal set; }
		public float distance { get; internal set; }
		public float fraction { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public struct LayerMask
	{
		public int value;
	}

	public struct ContactFilter2D
	{
		public bool useTriggers, useLayerMask;
		public LayerMask layerMask;
	}

	public static class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
		/// <summary>
		/// This stub's Step does not read velocityIterations or baumgarteScale, which tune the
		/// solver in Unity.
		/// </summary>
		public static int velocityIterations { get; set; } = 8;
		public static int positionIterations { get; set; } = 3;
		public static float baumgarteScale { get; set; } = 0.2f;
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesStartInColliders { get; set; } = true;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		static readonly HashSet<long> ignored = new HashSet<long>();
		static readonly HashSet<long> ignoredLayers = new HashSet<long>();
		static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

		class Contact
		{
			public Collider2D a, b;
			public bool trigger, resting;
			public Vector2 normal;
		}

		static long Key(Object a, Object b) { long x = a.GetInstanceID(), y = b.GetInstanceID(); return x < y ? x << 32 | (uint)y : y << 32 | (uint)x; }

		internal static Collider2D[] Colliders() { return UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(c => c.Live).ToArray(); }

		internal static bool Touching(Collider2D a, Collider2D b)
		{
			return contacts.Values.Any(c => (c.a == a || c.b == a) && (b == null || c.a == b || c.b == b));
		}

		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
		{
			if (a == null || b == null) return;
			long k = Key(a, b);
			if (ignore) ignored.Add(k); else ignored.Remove(k);
		}

		static bool Queryable(Collider2D c, int layerMask) { return ((1 << c.gameObject.layer) & layerMask) != 0 && (queriesHitTriggers || !c.isTrigger); }

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers) { return Cast(origin, Vector2.zero, direction, distance, layerMask).FirstOrDefault(); }
		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return Cast(origin, Rotated(size, angle), direction, distance, layerMask).FirstOrDefault(); }
		public static int BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, ContactFilter2D filter, RaycastHit2D[] results, float distance = float.PositiveInfinity)
		{
			RaycastHit2D[] hits = Cast(origin, Rotated(size, angle), direction, distance, filter.useLayerMask ? filter.layerMask.value : AllLayers)
				.Where(h => filter.useTriggers || !h.collider.isTrigger).ToArray();
			int n = Math.Min(hits.Length, results.Length);
			Array.Copy(hits, results, n);
			return n;
		}
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return GetRayIntersectionAll(ray, distance, layerMask).FirstOrDefault(); }
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Colliders())
			{
				if (!Queryable(c, layerMask)) continue;
				Bounds b = c.bounds;
				float t; Vector3 n;
				if (Mathf.Abs(ray.direction.z) > 1e-6f)
				{
					t = (b.center.z - ray.origin.z) / ray.direction.z;
					if (t < 0 || t > distance || !c.OverlapPoint(ray.GetPoint(t))) continue;
				}
				else if (!Overlap.RayBox(ray.origin, ray.direction, b, distance, true, out t, out n)) continue;
				hits.Add(new RaycastHit2D { collider = c, point = ray.GetPoint(t), distance = t });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		/// <summary>
		/// An angled box is swept as the axis-aligned box that encloses it: a 2 by 1 box at 90
		/// degrees sweeps as 1 by 2, and at 45 degrees as about 2.12 by 2.12, since cos and sin are
		/// both about 0.707; Unity sweeps the rotated box itself.
		/// </summary>
		static Vector2 Rotated(Vector2 size, float angle)
		{
			float r = angle * Mathf.Deg2Rad, c = Mathf.Abs(Mathf.Cos(r)), s = Mathf.Abs(Mathf.Sin(r));
			return new Vector2(size.x * c + size.y * s, size.x * s + size.y * c);
		}

		/// <summary>Sweeps a box of the given size (a point when zero) from origin along direction and
		/// returns the colliders it meets, nearest first.</summary>
		static RaycastHit2D[] Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance, int layerMask)
		{
			Vector2 dir = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Colliders())
			{
				if (!Queryable(c, layerMask)) continue;
				Bounds b = c.bounds;
				b.extents += new Vector3(size.x / 2, size.y / 2, 0);
				float t; Vector3 n;
				// Only a plain ray meets a circle as a circle; other shapes, and a circle under a
				// box cast, are met by their axis-aligned bounds grown by half the swept box, with
				// the normal taken from those bounds, unlike Unity's casts against true shapes.
				if (size == Vector2.zero && c is CircleCollider2D ? !RayCircle(origin, dir, (CircleCollider2D)c, distance, out t, out n) : !Overlap.RayBox(origin, dir, b, distance, true, out t, out n)) continue;
				if (!queriesStartInColliders && t == 0) continue;
				hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, normal = n, distance = t, centroid = origin + dir * t, fraction = float.IsInfinity(distance) ? 0 : t / distance });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		/// <summary>Where a ray enters a circle collider, as a distance along it (0 from inside).</summary>
		static bool RayCircle(Vector2 origin, Vector2 dir, CircleCollider2D c, float distance, out float t, out Vector3 normal)
		{
			Vector2 centre = c.transform.TransformPoint(c.offset), m = origin - centre;
			float r = c.radius * Mathf.Max(Mathf.Abs(c.transform.lossyScale.x), Mathf.Abs(c.transform.lossyScale.y));
			float b = Vector2.Dot(m, dir), d = b * b - (m.sqrMagnitude - r * r);
			t = m.sqrMagnitude <= r * r ? 0 : -b - Mathf.Sqrt(Mathf.Max(d, 0));
			normal = (origin + dir * t - centre).normalized;
			return m.sqrMagnitude <= r * r || d >= 0 && b < 0 && t <= distance;
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) { return OverlapPointAll(point, layerMask).FirstOrDefault(); }
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) { return Colliders().Where(c => Queryable(c, layerMask) && c.OverlapPoint(point)).ToArray(); }
		static Bounds Flat(Bounds b) { return new Bounds(new Vector3(b.center.x, b.center.y, 0), new Vector3(b.size.x, b.size.y, 0)); }

		internal static void Step(float dt)
		{
			// How far each body moves by its velocity in this step.
			var travel = new Dictionary<Rigidbody2D, Vector2>();
			foreach (Rigidbody2D rb in UnityEngine.Object.FindObjectsOfType<Rigidbody2D>())
			{
				if (!rb.Moving) continue;
				Vector2 v = rb.velocity;
				float w = rb.angularVelocity;
				if (rb.bodyType == RigidbodyType2D.Dynamic)
				{
					v += (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
					v *= 1 / (1 + rb.drag * dt);
					w += rb.torque / rb.mass * Mathf.Rad2Deg * dt;
					w *= 1 / (1 + rb.angularDrag * dt);
				}
				RigidbodyConstraints2D k = rb.constraints;
				if ((k & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
				if ((k & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
				if ((k & RigidbodyConstraints2D.FreezeRotation) != 0) w = 0;
				rb.velocity = v;
				rb.angularVelocity = w;
				rb.force = Vector2.zero;
				rb.torque = 0;
				rb.transform.position += (Vector3)(v * dt);
				travel[rb] = v * dt;
				if (w != 0) rb.transform.rotation = Quaternion.Euler(0, 0, w * dt) * rb.transform.rotation;
			}

			Collider2D[] all = Colliders();
			// Each collider's body, padded bounds and outline, moved along as contacts push its body.
			Rigidbody2D[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
			Bounds[] boxes = all.Select(Padded).ToArray();
			Vector2[][] outlines = all.Select(Outline).ToArray();
			Vector2[] moves = bodies.Select(b => b != null && travel.ContainsKey(b) ? travel[b] : Vector2.zero).ToArray();
			// Polygons and edges are looked for a little further, so that a contact holds while the bodies
			// part by a hair: a twentieth of the smaller side of their bounds.
			float[] reach = all.Select((c, k) => c is PolygonCollider2D || c is EdgeCollider2D ? 0.05f * Mathf.Min(boxes[k].size.x, boxes[k].size.y) : 0).ToArray();
			var parts = new Dictionary<Rigidbody2D, List<int>>();
			for (int k = 0; k < all.Length; k++)
				if (bodies[k] != null)
				{
					if (!parts.ContainsKey(bodies[k])) parts[bodies[k]] = new List<int>();
					parts[bodies[k]].Add(k);
				}
			Action<Rigidbody2D, Vector3> moved = (body, by) =>
			{
				if (body == null || by == Vector3.zero) return;
				foreach (int k in parts[body])
				{
					boxes[k].center += by;
					if (outlines[k] != null) for (int v = 0; v < outlines[k].Length; v++) outlines[k][v] += (Vector2)by;
				}
			};
			// Contacts between bodies that are all asleep or still stay as they were, untested and silent.
			bool[] awake = bodies.Select(Awake).ToArray();
			var now = new Dictionary<long, Contact>();
			foreach (KeyValuePair<long, Contact> p in contacts)
				if (p.Value.a != null && p.Value.b != null && p.Value.a.Live && p.Value.b.Live && !Awake(p.Value.a.attachedRigidbody) && !Awake(p.Value.b.attachedRigidbody))
					now[p.Key] = new Contact { a = p.Value.a, b = p.Value.b, trigger = p.Value.trigger, normal = p.Value.normal, resting = true };
			var touches = new List<Touch>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					if (!awake[i] && !awake[j]) continue;
					float near = Mathf.Max(reach[i], reach[j]);
					Vector3 li = boxes[i].min, hi = boxes[i].max, lj = boxes[j].min, hj = boxes[j].max;
					if (li.x - near > hj.x || lj.x - near > hi.x || li.y - near > hj.y || lj.y - near > hi.y) continue;
					Collider2D a = all[i], b = all[j];
					Rigidbody2D ra = bodies[i], rb = bodies[j];
					if ((ra == null || !ra.simulated) && (rb == null || !rb.simulated) || ra == rb) continue;
					long key = Key(a, b);
					if (ignored.Contains(key) || ignoredLayers.Contains(Math.Min(a.gameObject.layer, b.gameObject.layer) * 64L + Math.Max(a.gameObject.layer, b.gameObject.layer))) continue;
					Vector3 push;
					// Polygons and edges meet by their outlines, not their bounds.
					bool shaped = (a is PolygonCollider2D || a is EdgeCollider2D || b is PolygonCollider2D || b is EdgeCollider2D) && outlines[i] != null && outlines[j] != null;
					Vector2 n;
					float depth;
					// Circles, and boxes that meet neither a polygon nor an edge, collide by their
					// axis-aligned bounds here, so a circle rests and slides as a square, unlike
					// Unity, which uses the true shapes.
					if (shaped)
					{
						if (!Separation(outlines[i], outlines[j], near, moves[i] - moves[j], out n, out depth)) continue;
						push = n * depth;
					}
					else if (!Overlap.Push(boxes[i], boxes[j], true, out push)) continue;
					else
					{
						depth = push.magnitude;
						n = ((Vector2)push).normalized;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !Dynamic(ra) && !Dynamic(rb) && !(ra != null && ra.useFullKinematicContacts) && !(rb != null && rb.useFullKinematicContacts)) continue;
					if (shaped && depth <= 0 && trigger) continue;
					if (!trigger && shaped)
					{
						// The body that moves into the other gives way; when neither does more, the upper body gives
						// way to the one under it, and side by side both do.
						float up = -Vector2.Dot(n, gravity.normalized);
						float lead = Dynamic(ra) && Dynamic(rb) ? Vector2.Dot(ra.velocity + rb.velocity, n) : 0;
						if (Dynamic(ra) || Dynamic(rb))
							touches.Add(new Touch
							{
								a = i, b = j, normal = n, friction = Friction(a) * Friction(b),
								share = !Dynamic(ra) ? 0 : !Dynamic(rb) ? 1 : lead > 0.01f ? 0 : lead < -0.01f ? 1 : up > 0.01f ? 1 : up < -0.01f ? 0 : 0.5f,
								level = Mathf.Max(Centre(outlines[i]), Centre(outlines[j])) - Mathf.Abs(up) * 1e-3f, near = near
							});
						if (depth <= 0) continue;
					}
					else if (!trigger && (Awake(ra) || Awake(rb)))
					{
						Vector3 ma, mb;
						Separate(ra, rb, push, out ma, out mb);
						moved(ra, ma);
						moved(rb, mb);
					}
					now[key] = new Contact { a = a, b = b, trigger = trigger, normal = n };
				}
			// Polygons and edges in contact are solved over positionIterations passes: from the lowest upper
			// body up and, for one body, what holds it from below first, the body that gives way moving, so that
			// a stack of them holds up. Each pass pushes them apart along the contact's normal and adds to its
			// impulse, which stops them moving into each other, never pulls, and brakes their sliding by friction.
			Action<Rigidbody2D, Vector3> shift = (body, by) =>
			{
				if (body == null || by == Vector3.zero) return;
				body.transform.position += by;
				moved(body, by);
			};
			Touch[] order = touches.OrderBy(t => t.level).ToArray();
			for (int pass = 0; pass < Math.Max(1, positionIterations); pass++)
				foreach (Touch t in order)
				{
					Rigidbody2D ra = bodies[t.a], rb = bodies[t.b];
					if (!Awake(ra) && !Awake(rb)) continue;
					Vector2 n;
					float depth;
					if (!Separation(outlines[t.a], outlines[t.b], t.near, Vector2.zero, out n, out depth)) depth = -t.near;
					else if (depth > 0) depth = Into(outlines[t.a], outlines[t.b], t.normal);
					if (depth > 0.001f)
					{
						Vector3 push = t.normal * (depth - 0.001f);
						if (t.share > 0) shift(ra, push * t.share);
						if (t.share < 1) shift(rb, -push * (1 - t.share));
					}
					// Bodies apart may come together by the gap between them within the step.
					float gap = Mathf.Max(0.001f - depth, 0);
					Vector2 rel = (ra != null ? ra.velocity : Vector2.zero) - (rb != null ? rb.velocity : Vector2.zero);
					float pushed = Mathf.Max(t.pushed - Vector2.Dot(rel, t.normal) - gap / dt, 0);
					Vector2 change = t.normal * (pushed - t.pushed);
					t.pushed = pushed;
					Vector2 along = new Vector2(-t.normal.y, t.normal.x);
					float rubbed = Mathf.Clamp(t.rubbed - Vector2.Dot(rel + change, along), -t.friction * pushed, t.friction * pushed);
					change += along * (rubbed - t.rubbed);
					t.rubbed = rubbed;
					if (t.share > 0) ra.velocity += change * t.share;
					if (t.share < 1) rb.velocity -= change * (1 - t.share);
				}
			Dictionary<long, Contact> before = contacts;
			contacts = now;
			foreach (KeyValuePair<long, Contact> p in now)
				if (!p.Value.resting) Raise(p.Value, before.ContainsKey(p.Key) ? "Stay" : "Enter");
			foreach (KeyValuePair<long, Contact> p in before)
				if (!now.ContainsKey(p.Key) && p.Value.a != null && p.Value.b != null) Raise(p.Value, "Exit");
		}

		/// <summary>The corners of a polygon, edge or box collider in the world; null for other shapes.</summary>
		static Vector2[] Outline(Collider2D c)
		{
			Vector2[] local = c is PolygonCollider2D ? ((PolygonCollider2D)c).points : c is EdgeCollider2D ? ((EdgeCollider2D)c).points : null;
			var box = c as BoxCollider2D;
			if (box != null) local = new[] { new Vector2(-box.size.x, -box.size.y) / 2, new Vector2(box.size.x, -box.size.y) / 2, box.size / 2, new Vector2(-box.size.x, box.size.y) / 2 };
			if (local == null) return null;
			var world = new Vector2[local.Length];
			for (int i = 0; i < local.Length; i++) world[i] = c.transform.TransformPoint(local[i] + c.offset);
			return world;
		}

		/// <summary>How far two convex outlines (a polygon, or the segment of a two-point edge) go into each
		/// other along the axis of least depth, as the separating axes of their sides tell, with the same 0.001
		/// margin on each outline as boxes have; below 0 when apart. The normal moves the first out of the second.
		/// Where the first came into the second within the step, as it moved by moved against it, they meet along
		/// the axis that closed last and the first goes back out the way it came, so that no body passes through
		/// another by moving past its middle in one step. False when they are further apart than near.</summary>
		static bool Separation(Vector2[] a, Vector2[] b, float near, Vector2 moved, out Vector2 normal, out float depth)
		{
			normal = Vector2.zero;
			depth = float.MaxValue;
			Vector2 entry = Vector2.zero;
			float entered = 0;
			foreach (Vector2[] shape in new[] { a, b })
				for (int i = 0; i < shape.Length; i++)
				{
					Vector2 side = shape[(i + 1) % shape.Length] - shape[i];
					if (side.sqrMagnitude < 1e-12f) continue;
					Vector2 n = new Vector2(-side.y, side.x).normalized;
					float minA, maxA, minB, maxB;
					Project(a, n, out minA, out maxA);
					Project(b, n, out minB, out maxB);
					float d = Mathf.Min(maxA - minB, maxB - minA) + 0.002f;
					if (d <= -near || d <= 0 && near <= 0) return false;
					if (d < depth)
					{
						depth = d;
						normal = maxA - minB < maxB - minA ? -n : n;
					}
					// Before the move the first lay above or below the second along n, apart by gap; the move closed
					// it at this share of the step.
					float along = Vector2.Dot(moved, n), above = minA - along - maxB, below = minB - maxA + along;
					float gap = Mathf.Max(above, below) - 0.002f;
					if (gap > 0 && gap / Mathf.Abs(along) > entered)
					{
						entered = gap / Mathf.Abs(along);
						entry = above > below ? n : -n;
					}
				}
			if (depth > 0 && entered > 0)
			{
				normal = entry;
				depth = Into(a, b, entry);
			}
			return true;
		}

		/// <summary>How far the first outline goes into the second along a normal that moves it out, with the
		/// same margins as Separation.</summary>
		static float Into(Vector2[] a, Vector2[] b, Vector2 normal)
		{
			float minA, maxA, minB, maxB;
			Project(a, normal, out minA, out maxA);
			Project(b, normal, out minB, out maxB);
			return maxB - minA + 0.002f;
		}

		/// <summary>The height of an outline's middle, against gravity.</summary>
		static float Centre(Vector2[] shape) { return shape.Average(v => Vector2.Dot(v, -gravity.normalized)); }

		static void Project(Vector2[] shape, Vector2 axis, out float min, out float max)
		{
			min = max = Vector2.Dot(shape[0], axis);
			for (int i = 1; i < shape.Length; i++)
			{
				float d = Vector2.Dot(shape[i], axis);
				if (d < min) min = d;
				if (d > max) max = d;
			}
		}

		/// <summary>The friction of a collider's material, 0.4 without one; two colliders' frictions combine as
		/// the square root of their product.</summary>
		static float Friction(Collider2D c) { return Mathf.Sqrt(c.sharedMaterial != null ? c.sharedMaterial.friction : 0.4f); }

		static bool Dynamic(Rigidbody2D rb) { return rb != null && rb.simulated && rb.bodyType == RigidbodyType2D.Dynamic; }

		/// <summary>Bodies that sleep, stand still or are absent are not pushed apart when they only touch each other.</summary>
		static bool Awake(Rigidbody2D rb) { return rb != null && rb.Moving; }

		static Bounds Padded(Collider2D c)
		{
			Bounds b = Flat(c.bounds);
			b.extents += new Vector3(0.001f, 0.001f, 1);
			return b;
		}

		/// <summary>Pushes the dynamic bodies of a contact apart, half each when both move, leaving 0.001
		/// between them; tells how far each moved.</summary>
		static void Separate(Rigidbody2D ra, Rigidbody2D rb, Vector3 push, out Vector3 movedA, out Vector3 movedB)
		{
			bool da = Dynamic(ra), db = Dynamic(rb);
			Vector2 n = ((Vector2)push).normalized;
			push -= push.normalized * 0.001f;
			movedA = da ? (db ? push * 0.5f : push) : Vector3.zero;
			movedB = db ? (da ? -push * 0.5f : -push) : Vector3.zero;
			if (da) Resolve(ra, movedA, n);
			if (db) Resolve(rb, movedB, -n);
		}

		static void Resolve(Rigidbody2D rb, Vector3 push, Vector2 n)
		{
			rb.transform.position += push;
			float into = Vector2.Dot(rb.velocity, n);
			if (into < 0) rb.velocity -= n * into;
		}

		/// <summary>A contact of polygons or edges, as the passes solve it: the colliders, the normal that
		/// pushes the first away, the share of the push the first takes, and the impulses added up so far.</summary>
		class Touch
		{
			public int a, b;
			public Vector2 normal;
			public float share, friction, level, near, pushed, rubbed;
		}

		static void Raise(Contact c, string phase)
		{
			if (c.trigger)
			{
				Physics.Send(c.a, "OnTrigger" + phase + "2D", c.b);
				Physics.Send(c.b, "OnTrigger" + phase + "2D", c.a);
				return;
			}
			// The single contact point is taken from the bounds, not from the meeting shapes as
			// Unity computes it.
			Vector2 point = c.a.bounds.ClosestPoint(c.b.bounds.center);
			Physics.Send(c.a, "OnCollision" + phase + "2D", Make(c.a, c.b, point, c.normal));
			Physics.Send(c.b, "OnCollision" + phase + "2D", Make(c.b, c.a, point, -c.normal));
		}

		static Collision2D Make(Collider2D self, Collider2D other, Vector2 point, Vector2 normal)
		{
			Rigidbody2D rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			Vector2 v = (ro != null ? ro.velocity : Vector2.zero) - (rs != null ? rs.velocity : Vector2.zero);
			return new Collision2D
			{
				collider = other, otherCollider = self, relativeVelocity = v,
				contacts = new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } }
			};
		}

		internal static void Reset() { contacts.Clear(); ignored.Clear(); ignoredLayers.Clear(); }
	}

	/// <summary>Sends OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton to the collider under the mouse, as the engine does.</summary>
	static class MouseEvents
	{
		static GameObject hover, pressed;

		internal static void Reset() { hover = pressed = null; }

		static GameObject Under()
		{
			foreach (Camera cam in Camera.allCameras)
			{
				if (!cam.pixelRect.Contains(Input.mousePosition)) continue;
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				bool hit3 = Physics.Raycast(ray, out hit, cam.farClipPlane);
				RaycastHit2D hit2 = Physics2D.GetRayIntersection(ray, cam.farClipPlane);
				if (hit3 && (!hit2 || hit.distance <= hit2.distance)) return hit.collider.gameObject;
				if (hit2) return hit2.collider.gameObject;
			}
			return null;
		}

		static void Send(GameObject go, string message)
		{
			if (go == null) return;
			// Messages reach disabled scripts too, as the engine's SendMessage does; not inactive objects.
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				if (go.activeInHierarchy) Messages.Send(mb, message, null);
		}

		internal static void Send()
		{
			GameObject under = Under();
			if (under != hover)
			{
				Send(hover, "OnMouseExit");
				hover = under;
				Send(hover, "OnMouseEnter");
			}
			// As the engine does, the frame that enters an object is also one over it.
			Send(hover, "OnMouseOver");
			if (Input.GetMouseButtonDown(0))
			{
				pressed = under;
				Send(pressed, "OnMouseDown");
			}
			else if (Input.GetMouseButton(0)) Send(pressed, "OnMouseDrag");
			if (Input.GetMouseButtonUp(0) && pressed != null)
			{
				Send(pressed, "OnMouseUp");
				if (pressed == under) Send(pressed, "OnMouseUpAsButton");
				pressed = null;
			}
		}
	}
}
