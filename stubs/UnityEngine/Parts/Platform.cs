// Stand-in for the Unity engine: Screen, Cursor, QualitySettings, immediate-mode GUI and Gizmos (no drawing: a console has no screen).
namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Fixed values here; Unity reports the actual screen or window size.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
	}

	public enum CursorLockMode { None = 0, Locked = 1 }
	public enum CursorMode { Auto = 0 }

	public static class Cursor
	{
		public static CursorLockMode lockState = CursorLockMode.None;
		public static bool visible = true;
		public static void SetCursor(Texture2D tex, Vector2 hotspot, CursorMode mode) { }
	}

	public static class QualitySettings
	{
		/// <summary>
		/// Fixed names and starting level here; Unity takes both from the project's quality
		/// settings.
		/// </summary>
		static readonly string[] levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		static int level = 3;
		public static string[] names => (string[])levels.Clone();
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, levels.Length - 1);
		public static void IncreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(level + 1);
		public static void DecreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(level - 1);
	}

	public enum ScaleMode { StretchToFill = 0 }

	public class GUISkin : Object { }

	// Immediate-mode GUI state; drawing calls draw nothing.
	public static class GUI
	{
		public static Color color = Color.white;
		public static GUISkin skin;
		public static int depth;
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
