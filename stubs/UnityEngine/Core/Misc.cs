// Stand-in for the Unity engine: PlayerPrefs, Debug, Application, Resources, attributes, yield instructions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// ---- PlayerPrefs: kept in a text file (env DALVOMEX_PREFS, default ./playerprefs.txt), written on each change ----
	public static class PlayerPrefs
	{
		static Dictionary<string, (char type, string value)> data;
		static string path;

		public static void UseFile(string file) { path = file; data = null; }
		static Dictionary<string, (char type, string value)> Entries
		{
			get
			{
				if (data != null) return data;
				if (path == null) path = Environment.GetEnvironmentVariable("DALVOMEX_PREFS") ?? "playerprefs.txt";
				data = new Dictionary<string, (char type, string value)>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] p = line.Split('\t');
						if (p.Length == 3 && p[0].Length == 1) data[Unescape(p[1])] = (p[0][0], Unescape(p[2]));
					}
				return data;
			}
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
				else b.Append(s[i]);
			}
			return b.ToString();
		}
		public static void Save()
		{
			if (data == null) return;
			StringBuilder b = new StringBuilder();
			foreach (var kv in data) b.Append(kv.Value.type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
			try
			{
				string dir = Path.GetDirectoryName(Path.GetFullPath(path));
				if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
				File.WriteAllText(path, b.ToString());
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + path + ": " + e.Message); }
		}
		/// <summary>
		/// Every set writes the whole file at once, whereas Unity keeps changes in memory until
		/// Save is called or the application quits.
		/// </summary>
		static void Set(string key, char type, string value) { Entries[key] = (type, value); Save(); }
		public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, 's', value ?? "");
		public static int GetInt(string key, int defaultValue = 0)
			=> Entries.TryGetValue(key, out var v) && v.type == 'i' && int.TryParse(v.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f)
			=> Entries.TryGetValue(key, out var v) && v.type == 'f' && float.TryParse(v.value, NumberStyles.Float, CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
		public static string GetString(string key, string defaultValue = "")
			=> Entries.TryGetValue(key, out var v) && v.type == 's' ? v.value : defaultValue;
		public static bool HasKey(string key) => Entries.ContainsKey(key);
		public static void DeleteAll() { Entries.Clear(); Save(); }
	}

	// ---- Debug: to stdout ----
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + (message?.ToString() ?? "Null"));
		/// <summary>
		/// The context is ignored here, whereas Unity uses it to link the message to that object in
		/// the editor.
		/// </summary>
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + (message?.ToString() ?? "Null"));
		public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
		/// <summary>
		/// Draws nothing in this stub, whereas Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	// ---- Application ----
	public static class Application
	{
		public static bool quitRequested;
		static string product = "Game";
		public static void SetProductName(string name) { product = name; }
		public static string productName => product;
		public static string absoluteURL => "";

		/// <summary>
		/// Only prints the URL here, whereas Unity hands it to the operating system to open.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("[OS] open URL: " + url);
		public static void ExternalEval(string script) => Console.WriteLine("[browser] eval: " + script);
		/// <summary>
		/// The process keeps running here, and only quitRequested and the OnApplicationQuit
		/// broadcast record the request, whereas a Unity player shuts down.
		/// </summary>
		public static void Quit()
		{
			Console.WriteLine("[app] quit");
			if (!quitRequested) { quitRequested = true; Engine.Broadcast(Engine.LiveObjects(), "OnApplicationQuit", null); }
		}
		public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
		public static string loadedLevelName => Engine.activeScene;
	}

	// ---- Resources: objects registered by the host; a blank placeholder for unregistered art ----
	public static class Resources
	{
		static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

		// A registered GameObject becomes a prefab: out of every scene, sent no messages, not found by Find.
		public static void Register(string path, Object obj)
		{
			registry[path] = obj;
			if (obj is GameObject g) MakePrefab(g);
		}
		static void MakePrefab(GameObject g)
		{
			g.isPrefab = true;
			Engine.objects.Remove(g);
			foreach (Transform c in g.transform.children) MakePrefab(c.go);
		}
		internal static void Clear() => registry.Clear();

		public static Object Load(string path) => registry.TryGetValue(path, out Object o) && Object.Alive(o) ? o : null;
		public static Object Load(string path, Type type)
		{
			if (registry.TryGetValue(path, out Object o) && Object.Alive(o) && type.IsInstanceOfType(o)) return o;
			// For a missing path, Unity returns null; here any other type that can be built, for
			// example a texture asked for at "ui/logo", gets a new blank object named "logo",
			// cached under the full path.
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			Object p;
			try { p = (Object)Activator.CreateInstance(type, true); }
			catch (Exception) { return null; }
			int slash = path.LastIndexOf('/');
			p.name = slash >= 0 ? path.Substring(slash + 1) : path;
			registry[path] = p;
			return p;
		}
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
	}

	// ---- attributes ----
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	/// <summary>
	/// Neither bound is kept here, unlike Unity's attribute, which exposes min and max.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	// ---- yield instructions ----
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
