// Stand-in for the Unity engine: Camera (main camera lookup, perspective projection math).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects)
					if (go != null && go.activeInHierarchy && go.CompareTag("MainCamera"))
						foreach (Camera c in go.GetComponents<Camera>())
							if (c != null && c.enabled) return c;
				return null;
			}
		}

		float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		/// <summary>
		/// Kept private and perspective-only here, while Unity's Camera exposes
		/// ViewportToWorldPoint and ViewportPointToRay publicly and also supports orthographic
		/// projection.
		/// </summary>
		Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float t = TanHalf;
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * t * aspect * v.z, (v.y - 0.5f) * 2f * t * v.z, v.z);
			return transform.position + transform.rotation * local;
		}
		Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) =>
			ViewportPointToRay(new Vector3(s.x / pixelWidth, s.y / pixelHeight, 0));
	}
}
