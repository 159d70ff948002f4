// Stand-in for the Unity engine: colliders (box, sphere, capsule) with a world AABB, Rigidbody and CharacterController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// Local box (center, size) of the shape before the transform is applied.
		internal abstract void LocalBox(out Vector3 center, out Vector3 size);

		// World axis-aligned box around the shape as placed by the transform (rotation and scale).
		public Bounds bounds
		{
			get
			{
				Vector3 c, s;
				LocalBox(out c, out s);
				Transform t = transform;
				Vector3 h = s * 0.5f;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = t.TransformPoint(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
				Bounds b = new Bounds();
				b.SetMinMax(min, max);
				return b;
			}
		}

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// Under non-uniform scale this box stretches per axis, while Unity's sphere keeps its
		/// shape and scales the radius by the largest scale axis.
		/// </summary>
		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (radius * 2f); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = Vector3.one * (radius * 2f);
			s[direction] = Mathf.Max(height, radius * 2f);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public float drag;
		public bool isKinematic;
		public RigidbodyConstraints constraints;

		// One fixed step: velocity moves the body, minus frozen axes; no gravity solver.
		internal void Step(float dt)
		{
			// Bodies are never pushed apart on contact, unlike Unity's solver, which keeps
			// non-kinematic rigidbodies from passing through colliders.
			if (isKinematic) return;
			if (drag > 0) velocity *= Mathf.Clamp01(1f - drag * dt);
			Vector3 d = velocity * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) d.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) d.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) d.z = 0;
			if (d != Vector3.zero) transform.position += d;
		}
	}

	// A capsule standing on Y that moves by Move: blocked per axis by solid colliders it would enter.
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f);
		}

		public CollisionFlags Move(Vector3 motion)
		{
			CollisionFlags flags = CollisionFlags.None;
			// A disabled or inactive controller returns None without moving, where Unity logs an
			// error for Move on an inactive controller; no stepOffset or slopeLimit climbing is
			// done either.
			if (!enabled || !gameObject.activeInHierarchy) return flags;
			Transform root = transform.root;
			List<Bounds> solids = new List<Bounds>();
			foreach (Collider c in Physics.AllColliders())
				if (!c.isTrigger && c.transform.root != root && !Physics.Ignored(this, c)) solids.Add(c.bounds);
			for (int axis = 0; axis < 3; axis++)
			{
				float d = motion[axis];
				if (d == 0) continue;
				Bounds me = bounds;
				foreach (Bounds o in solids)
				{
					if (Inside(me, o)) continue; // already inside: let it get out
					bool across = true;
					for (int k = 0; k < 3; k++)
						if (k != axis && (me.max[k] <= o.min[k] + 1e-4f || me.min[k] >= o.max[k] - 1e-4f)) across = false;
					if (!across) continue;
					if (d > 0 && me.max[axis] <= o.min[axis] + 1e-4f && me.max[axis] + d > o.min[axis]) { d = o.min[axis] - me.max[axis]; flags |= axis == 1 ? CollisionFlags.Above : CollisionFlags.Sides; }
					if (d < 0 && me.min[axis] >= o.max[axis] - 1e-4f && me.min[axis] + d < o.max[axis]) { d = o.max[axis] - me.min[axis]; flags |= axis == 1 ? CollisionFlags.Below : CollisionFlags.Sides; }
				}
				Vector3 step = Vector3.zero;
				step[axis] = d;
				transform.position += step;
			}
			return flags;
		}

		static bool Inside(Bounds a, Bounds b)
		{
			for (int k = 0; k < 3; k++)
				if (a.max[k] <= b.min[k] + 1e-4f || a.min[k] >= b.max[k] - 1e-4f) return false;
			return true;
		}
	}
}
