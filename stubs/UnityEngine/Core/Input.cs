// Stand-in for the Unity engine: Input and KeyCode, fed by the host (Input.SetKey/SetAxis).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector3 mouse;

		// ---- host feed (set before Engine.Step; "down/up this frame" ends with the step) ----
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed) { if (held.Add(key)) down.Add(key); }
			else if (held.Remove(key)) up.Add(key);
		}
		public static void SetAxis(string name, float value) { axes[name] = value; }
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void ResetState() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mouse = Vector3.zero; }

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetKeyDown(string name) => down.Contains(KeyFromName(name));
		public static bool GetMouseButton(int b) => held.Contains(KeyCode.Mouse0 + b);
		public static bool GetMouseButtonDown(int b) => down.Contains(KeyCode.Mouse0 + b);
		/// <summary>
		/// Nothing here ever sets the mouse position, so it stays at zero (ResetState also sets it
		/// to zero); Unity reports the real pointer position.
		/// </summary>
		public static Vector3 mousePosition => mouse;

		public static float GetAxis(string name)
		{
			// Key-driven axes jump straight to -1, 0 or 1 here, while Unity smooths them with each
			// axis's gravity and sensitivity.
			if (axes.TryGetValue(name, out float v)) return v;
			if (name == "Horizontal") return Pair(KeyCode.D, KeyCode.RightArrow) - Pair(KeyCode.A, KeyCode.LeftArrow);
			if (name == "Vertical") return Pair(KeyCode.W, KeyCode.UpArrow) - Pair(KeyCode.S, KeyCode.DownArrow);
			// An axis name that is not set and not one of the two defaults gives 0 here; Unity
			// throws an ArgumentException saying the axis is not set up.
			return 0f;
		}
		static float Pair(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;

		// Unity's key names: "a", "1", "[1]", "space", "left shift", "up", "escape", "return", "mouse 0" ...
		static KeyCode KeyFromName(string n)
		{
			n = (n ?? "").ToLowerInvariant();
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && n[1] >= '0' && n[1] <= '9') return KeyCode.Keypad0 + (n[1] - '0');
			if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb)) return KeyCode.Mouse0 + mb;
			if (n.Length >= 2 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 12) return KeyCode.F1 + (f - 1);
			switch (n)
			{
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "return": return KeyCode.Return;
				case "enter": return KeyCode.KeypadEnter;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
				case "delete": return KeyCode.Delete;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
			}
			// Unity throws an ArgumentException for an unknown key name, while this stub logs the
			// message and returns KeyCode.None.
			Debug.LogError("Input Key named: " + n + " is unknown");
			return KeyCode.None;
		}
	}
}
