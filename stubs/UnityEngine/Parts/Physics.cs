// Stand-in for the Unity engine: physics queries against collider bounds and trigger/collision/mouse-over events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		internal Collider m_Collider;
		public Collider collider => m_Collider;
		public Transform transform => m_Collider != null ? m_Collider.transform : null;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;
		public Transform transform => collider.transform;
		public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
	}

	public static partial class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;
		public static bool queriesHitTriggers = true;

		static readonly HashSet<long> ignoredPairs = new HashSet<long>();
		static Dictionary<long, Collider[]> contacts = new Dictionary<long, Collider[]>();
		static GameObject mouseOver;

		static long Key(int a, int b) => a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;

		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
		{
			if (a == null || b == null) return;
			if (ignore) ignoredPairs.Add(Key(a.GetInstanceID(), b.GetInstanceID()));
			else ignoredPairs.Remove(Key(a.GetInstanceID(), b.GetInstanceID()));
		}
		internal static bool Ignored(Collider a, Collider b) => ignoredPairs.Contains(Key(a.GetInstanceID(), b.GetInstanceID()));

		// Enabled colliders on active scene objects.
		internal static List<Collider> AllColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects)
			{
				if (go == null || !go.activeInHierarchy) continue;
				foreach (Collider c in go.GetComponents<Collider>())
					if (c != null && c.enabled) list.Add(c);
			}
			return list;
		}

		static bool Accepts(Collider c, int mask, QueryTriggerInteraction q)
		{
			if ((mask & (1 << c.gameObject.layer)) == 0) return false;
			if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))) return false;
			return true;
		}

		// Ray against the collider's world box; a ray that starts inside the box does not hit it (as in Unity).
		internal static bool RayAgainst(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			// Every shape is tested as its world axis-aligned box, so spheres, capsules and
			// rotated boxes are hit at box corners, unlike Unity, which tests the real shape; no
			// hit normal is filled either.
			Bounds b = c.bounds;
			Vector3 o = ray.origin, d = ray.direction;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int k = 0; k < 3; k++)
			{
				if (Math.Abs(d[k]) < 1e-8f)
				{
					if (o[k] < b.min[k] || o[k] > b.max[k]) return false;
					continue;
				}
				float t1 = (b.min[k] - o[k]) / d[k], t2 = (b.max[k] - o[k]) / d[k];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; axis = k; }
				if (t2 < tmax) tmax = t2;
			}
			if (tmin > tmax || tmin < 0 || tmin > maxDistance || axis < 0) return false;
			hit.point = o + d * tmin;
			hit.distance = tmin;
			hit.m_Collider = c;
			return true;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			ray = new Ray(ray.origin, ray.direction);
			foreach (Collider c in AllColliders())
			{
				RaycastHit h;
				if (Accepts(c, layerMask, q) && RayAgainst(c, ray, maxDistance, out h)) hits.Add(h);
			}
			// Hits are sorted nearest first here, while Unity gives RaycastAll results in no set
			// order.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
			=> RaycastAll(new Ray(origin, direction), maxDistance, layerMask, q);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, q);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
			=> Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
			=> Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end), layerMask, q);

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in AllColliders())
				if (Accepts(c, layerMask, q) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
			// Sorted by distance to each box here, while Unity's OverlapSphere gives no set order
			// and tests the real shape.
			found.Sort((a, b) => (a.bounds.ClosestPoint(position) - position).sqrMagnitude.CompareTo((b.bounds.ClosestPoint(position) - position).sqrMagnitude));
			return found.ToArray();
		}

		static bool Moves(Collider c) => c is CharacterController || c.attachedRigidbody != null;

		static void Send(Collider self, string message, object arg)
		{
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static Collision CollisionWith(Collider self, Collider other)
		{
			Rigidbody b = other.attachedRigidbody;
			Vector3 p = other.bounds.ClosestPoint(self.bounds.center);
			return new Collision
			{
				collider = other, rigidbody = b,
				contacts = new[] { new ContactPoint { point = p } }
			};
		}

		static void Deliver(Collider a, Collider b, bool enter)
		{
			if (a == null || b == null) return;
			if (a.isTrigger || b.isTrigger)
			{
				string m = enter ? "OnTriggerEnter" : "OnTriggerExit";
				Send(a, m, b);
				if (a != null && b != null) Send(b, m, a);
			}
			else
			{
				string m = enter ? "OnCollisionEnter" : "OnCollisionExit";
				Send(a, m, CollisionWith(a, b));
				if (a != null && b != null) Send(b, m, CollisionWith(b, a));
			}
		}

		// Called by the loop after each fixed step.
		internal static void Simulate(float dt)
		{
			foreach (GameObject go in Engine.SceneObjects)
			{
				if (go == null || !go.activeInHierarchy) continue;
				foreach (Rigidbody rb in go.GetComponents<Rigidbody>()) if (rb != null) rb.Step(dt);
			}

			List<Collider> cols = AllColliders();
			int n = cols.Count;
			Bounds[] boxes = new Bounds[n];
			bool[] moves = new bool[n];
			Transform[] roots = new Transform[n];
			for (int i = 0; i < n; i++) { boxes[i] = cols[i].bounds; moves[i] = Moves(cols[i]); roots[i] = cols[i].transform.root; }
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Collider a = cols[i], b = cols[j];
					// Any pair with a rigidbody or CharacterController gets events, kinematic or
					// not, while Unity sends collision messages only when a non-kinematic
					// rigidbody is involved and gives a CharacterController
					// OnControllerColliderHit instead.
					if (!(moves[i] || moves[j]) || roots[i] == roots[j] || Ignored(a, b)) continue;
					if (boxes[i].Intersects(boxes[j])) now[Key(a.GetInstanceID(), b.GetInstanceID())] = new[] { a, b };
				}
			Dictionary<long, Collider[]> before = contacts;
			contacts = now;
			HashSet<Collider> live = new HashSet<Collider>(cols);
			foreach (var kv in before) // no exit for a collider that was destroyed or switched off (as in Unity)
				if (!now.ContainsKey(kv.Key) && live.Contains(kv.Value[0]) && live.Contains(kv.Value[1])) Deliver(kv.Value[0], kv.Value[1], false);
			// Only Enter and Exit messages are sent, with no OnTriggerStay or OnCollisionStay,
			// which Unity sends each step a contact lasts.
			foreach (var kv in now)
				if (!before.ContainsKey(kv.Key)) Deliver(kv.Value[0], kv.Value[1], true);

			// Runs once per fixed step here rather than every frame as in Unity, and sends no
			// OnMouseOver, OnMouseDown or OnMouseUp.
			MouseOver();
		}

		// OnMouseEnter/OnMouseExit on the object under the mouse, seen from the main camera.
		static void MouseOver()
		{
			Camera cam = Camera.main;
			GameObject over = null;
			RaycastHit hit;
			if (cam != null && Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, DefaultRaycastLayers))
				over = hit.collider.gameObject;
			if (over == mouseOver) return;
			GameObject old = mouseOver;
			mouseOver = over;
			if (old != null) old.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
			if (over != null) over.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
