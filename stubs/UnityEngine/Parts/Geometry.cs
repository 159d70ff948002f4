// Stand-in for the Unity engine: Bounds, Ray, Plane, Rect and GeometryUtility (camera frustum tests).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Offers only center, extents, min, max, SetMinMax, Intersects and ClosestPoint, while Unity's
	/// Bounds also has a (center, size) constructor, size, Contains and Encapsulate.
	/// </summary>
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;
		public Vector3 min { get => center - extents; }
		public Vector3 max { get => center + extents; }
		public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
		public bool Intersects(Bounds b) =>
			min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
		public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
		public override string ToString() => $"Center: {center}, Extents: {extents}";
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get => m_Origin; }
		public Vector3 direction { get => m_Direction; }
		public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;
		public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
		public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(normal, p) + distance;
	}

	/// <summary>
	/// Holds only the four fields, while Unity's Rect also offers xMin, center, Contains and
	/// Overlaps.
	/// </summary>
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
	}

	public static class GeometryUtility
	{
		// Six inward-facing planes (left, right, bottom, top, near, far) of the camera's view volume.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
			float halfV = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
			float halfH = Mathf.Atan(Mathf.Tan(halfV) * camera.aspect);
			Vector3 leftN = Quaternion.AngleAxis(-halfH * Mathf.Rad2Deg, u) * r;
			Vector3 rightN = Quaternion.AngleAxis(halfH * Mathf.Rad2Deg, u) * -r;
			Vector3 bottomN = Quaternion.AngleAxis(halfV * Mathf.Rad2Deg, r) * u;
			Vector3 topN = Quaternion.AngleAxis(-halfV * Mathf.Rad2Deg, r) * -u;
			return new[]
			{
				new Plane(leftN, p), new Plane(rightN, p), new Plane(bottomN, p), new Plane(topN, p),
				new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane)
			};
		}

		// False when the box lies wholly behind any plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane pl in planes)
			{
				Vector3 n = pl.normal, c = bounds.center, e = bounds.extents;
				float reach = Math.Abs(n.x) * e.x + Math.Abs(n.y) * e.y + Math.Abs(n.z) * e.z;
				if (pl.GetDistanceToPoint(c) + reach < 0f) return false;
			}
			return true;
		}
	}
}
