// The engine host's part: registers the scenes and prefabs, runs the frame loop and carries out the typed commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
	public static class Host
	{
		public const string ProductName = "DalvoMex";
		public const float FrameTime = 1f / 60f;

		/// <summary>When true, frames are paced to real time (about 60 a second); tests set it false to run fast.</summary>
		public static bool RealTime = true;

		/// <summary>True after `quit` or Application.Quit.</summary>
		public static bool Done => quitCommand || Application.quitRequested;

		static bool quitCommand;
		static int sceneLoads;
		static GameObject hovered;
		static readonly Stopwatch clock = new Stopwatch();
		static double nextFrameAt;

		static readonly string[] MouseMessages = { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton", "OnMouseEnter", "OnMouseExit", "OnMouseOver", "OnMouseDrag" };

		// ---- boot and loop ----

		/// <summary>Wipes the engine, sets the product name, registers every scene (first one first) and the prefabs.</summary>
		public static void Boot()
		{
			Engine.Reset();
			quitCommand = false;
			hovered = null;
			Application.SetProductName(ProductName);
			BrowserLibrary.Install();

			Engine.RegisterScene(PrivacyScene.Name, PrivacyScene.Build);
			Engine.RegisterScene(LoginScene.Name, LoginScene.Build);
			Engine.RegisterScene(MainScene.Name, MainScene.Build);
			Engine.RegisterScene(SingleplayerMenuScene.Name, SingleplayerMenuScene.Build);
			SingleplayerMapScene.RegisterAll();
			MultiplayerMapScene.RegisterAll();

			SceneManager.sceneLoaded += (scene, mode) => sceneLoads++;

			for (int i = 1; i <= 50; i++)
				Resources.Register("icons/" + i, SceneKit.Sprite("icons/" + i));
		}

		/// <summary>Loads the first scene (the privacy screen) and runs its first frame (and the next scene's, if it moves on).</summary>
		public static void Start()
		{
			Engine.LoadScene(PrivacyScene.Name);
			Settle();
		}

		/// <summary>
		/// One frame, and while that frame loaded a scene, one more: the new scene's Start runs before
		/// the next command, as a player sees a scene only after its first frame.
		/// </summary>
		public static void Settle()
		{
			for (int i = 0; i < 10 && !Done; i++)
			{
				int loads = sceneLoads;
				Frame();
				if (loads == sceneLoads)
					break;
			}
		}

		/// <summary>One frame of FrameTime, paced to real time when RealTime is set.</summary>
		public static void Frame()
		{
			if (RealTime)
			{
				if (!clock.IsRunning)
				{
					clock.Start();
					nextFrameAt = 0;
				}
				double now = clock.Elapsed.TotalSeconds;
				if (nextFrameAt > now)
					Thread.Sleep(TimeSpan.FromSeconds(nextFrameAt - now));
				else if (now - nextFrameAt > 0.25)
					nextFrameAt = now;
				nextFrameAt += FrameTime;
			}
			Engine.Step(FrameTime);
		}

		/// <summary>Runs the loop for the given seconds (at least one frame), stopping early when the game quits.</summary>
		public static void Frames(float seconds)
		{
			int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < n && !Done; i++)
				Frame();
		}

		// ---- commands ----

		public const string Help =
			"show | click PATH | type PATH TEXT | hover [PATH] | key KEY[+KEY...] [SECONDS] | mouse DX DY [WHEEL] | look PATH | wait SECONDS | scene | objects [TEXT] | quit";

		/// <summary>
		/// Carries out one command line and returns its output (empty when it has none). A command that acts
		/// (click, type, hover, key, mouse, look) is followed by a frame (see Settle), as a player's input is.
		/// </summary>
		public static string Run(string command)
		{
			string output = Execute(command);
			string verb = (command ?? "").Trim().Split(' ')[0].ToLowerInvariant();
			if (!Done && (verb == "click" || verb == "type" || verb == "hover" || verb == "key" || verb == "mouse" || verb == "look"))
				Settle();
			return output;
		}

		static string Execute(string command)
		{
			string line = (command ?? "").Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				return "";
			int sp = line.IndexOf(' ');
			string verb = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
			string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			try
			{
				switch (verb)
				{
					case "show": return Show();
					case "click": return Click(rest);
					case "type": return Type(rest);
					case "hover": return Hover(rest);
					case "key": return Key(rest);
					case "mouse": return Mouse(rest);
					case "look": return Look(rest);
					case "wait": return Wait(rest);
					case "scene": return SceneManager.GetActiveScene().name;
					case "objects": return Objects(rest);
					case "quit": case "exit": quitCommand = true; return "";
					case "help": return Help;
					default: return "error: unknown command '" + verb + "' (" + Help + ")";
				}
			}
			catch (CommandError e)
			{
				return "error: " + e.Message;
			}
			catch (Exception e)
			{
				return "error: " + e;
			}
		}

		class CommandError : Exception { public CommandError(string m) : base(m) { } }

		// show: every active UI element under the scene's canvases, then the 3D objects the mouse can use.
		static string Show()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("scene ").Append(SceneManager.GetActiveScene().name);
			foreach (GameObject go in Engine.SceneObjects.ToList())
			{
				if (!go.activeInHierarchy || go.GetComponent<Canvas>() == null)
					continue;
				if (go.transform.parent != null && go.transform.parent.GetComponentInParent<Canvas>() != null)
					continue;
				ShowUI(go, sb);
			}
			foreach (GameObject go in Engine.SceneObjects.ToList())
			{
				if (!go.activeInHierarchy || go.GetComponent<Collider>() == null || go.GetComponentInParent<Canvas>() != null)
					continue;
				if (!HasMouseMessage(go) && !HasHandler<IPointerClickHandler>(go))
					continue;
				sb.Append('\n').Append(PathOf(go)).Append("  [3D ");
				sb.Append(HasMouseMessage(go, "OnMouseUpAsButton", "OnMouseDown", "OnMouseUp") || HasHandler<IPointerClickHandler>(go) ? "click" : "hover").Append(']');
				Renderer r = go.GetComponent<Renderer>();
				if (r != null && r.sharedMaterial != null)
					sb.Append(" color ").Append(ColorName(r.sharedMaterial.color));
			}
			return sb.ToString();
		}

		static void ShowUI(GameObject go, StringBuilder sb)
		{
			List<string> parts = new List<string>();
			Text text = go.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text) && !IsCaption(go))
				parts.Add("\"" + Escape(text.text) + "\"");
			InputField input = go.GetComponent<InputField>();
			if (input != null)
				parts.Add("input [" + Escape(input.text) + "]");
			Slider slider = go.GetComponent<Slider>();
			if (slider != null)
				parts.Add("slider " + Num(slider.value) + " (" + Num(slider.minValue) + ".." + Num(slider.maxValue) + ")");
			Image image = go.GetComponent<Image>();
			if (image != null && image.enabled && image.sprite != null)
				parts.Add("image " + image.sprite.name);
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null)
				parts.Add(toggle.isOn ? "[x]" : "[ ]");
			if (IsClickable(go))
			{
				parts.Add("[click]");
				Text caption = Caption(go);
				if (caption != null)
					parts.Add("\"" + Escape(caption.text) + "\"");
			}
			if (parts.Count > 0)
				sb.Append('\n').Append(PathOf(go)).Append("  ").Append(string.Join("  ", parts));
			for (int i = 0; i < go.transform.childCount; i++)
			{
				GameObject child = go.transform.GetChild(i).gameObject;
				if (child.activeInHierarchy)
					ShowUI(child, sb);
			}
		}

		// A button's caption: its only Text child, shown on the button's line.
		static Text Caption(GameObject button)
		{
			Text found = null;
			for (int i = 0; i < button.transform.childCount; i++)
			{
				GameObject child = button.transform.GetChild(i).gameObject;
				Text t = child.GetComponent<Text>();
				if (t == null || !child.activeInHierarchy || child.transform.childCount > 0)
					continue;
				if (found != null)
					return null;
				found = t;
			}
			return found;
		}

		static bool IsCaption(GameObject go)
		{
			Transform parent = go.transform.parent;
			return parent != null && IsClickable(parent.gameObject) && Caption(parent.gameObject) == go.GetComponent<Text>();
		}

		static bool IsClickable(GameObject go)
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				if (!(c is IPointerClickHandler) && !(c is IPointerDownHandler))
					continue;
				if (c is Behaviour b && !b.isActiveAndEnabled)
					continue;
				if (c is Selectable s && !s.interactable)
					continue;
				return true;
			}
			return false;
		}

		// click PATH: the pointer goes there, then down, up and click (Button.onClick) with clickTime set as a
		// real click; a 3D object with a collider gets OnMouseDown, OnMouseUp and OnMouseUpAsButton.
		static string Click(string path)
		{
			GameObject go = Resolve(path, true);
			MoveHover(go);
			PointerEventData data = Pointer(go);
			bool ui = false;
			if (ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler) != null) ui = true;
			data.clickTime = Time.unscaledTime;
			if (ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler) != null) ui = true;
			if (ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler) != null) ui = true;
			bool mouse = false;
			if (go.GetComponent<Collider>() != null && HasMouseMessage(go))
			{
				mouse = true;
				Send(go, "OnMouseDown");
				Send(go, "OnMouseUp");
				Send(go, "OnMouseUpAsButton");
			}
			return ui || mouse ? "" : "error: nothing to click on " + PathOf(go);
		}

		static PointerEventData Pointer(GameObject go)
		{
			PointerEventData data = new PointerEventData(EventSystem.current);
			data.button = PointerEventData.InputButton.Left;
			data.pointerEnter = go;
			data.pointerPress = go;
			data.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			return data;
		}

		// type PATH TEXT: sets an InputField's text (and ends the edit).
		static string Type(string rest)
		{
			int sp = rest.IndexOf(' ');
			string path = sp < 0 ? rest : rest.Substring(0, sp);
			string text = sp < 0 ? "" : rest.Substring(sp + 1);
			GameObject go = Resolve(path, true);
			Slider slider = go.GetComponent<Slider>();
			if (slider != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
			{
				slider.value = v; // a drag to that value (the release's click follows with `click`)
				return "";
			}
			InputField input = go.GetComponent<InputField>() ?? go.GetComponentInChildren<InputField>();
			if (input == null)
				throw new CommandError(PathOf(go) + " has no InputField");
			input.text = text;
			input.onEndEdit.Invoke(text);
			return "";
		}

		// hover [PATH]: the mouse moves onto PATH (or off everything).
		static string Hover(string path)
		{
			MoveHover(path.Length == 0 ? null : Resolve(path, true));
			return "";
		}

		static void MoveHover(GameObject to)
		{
			GameObject from = hovered;
			if (from != null && from == to)
				return;
			hovered = to;
			if (from != null && from.activeInHierarchy)
			{
				if (from.GetComponent<Collider>() != null)
					Send(from, "OnMouseExit");
				ExecuteEvents.ExecuteHierarchy(from, Pointer(from), ExecuteEvents.pointerExitHandler);
			}
			if (to != null)
			{
				if (to.GetComponent<Collider>() != null)
					Send(to, "OnMouseEnter");
				ExecuteEvents.ExecuteHierarchy(to, Pointer(to), ExecuteEvents.pointerEnterHandler);
			}
		}

		// key KEY[+KEY...] [SECONDS]: holds the keys for the time given (one frame without), then releases them.
		static string Key(string rest)
		{
			string[] a = Split(rest);
			if (a.Length == 0)
				throw new CommandError("key KEY[+KEY...] [SECONDS]");
			KeyCode[] keys = a[0].Split('+').Select(ParseKey).ToArray();
			float seconds = a.Length > 1 ? ParseFloat(a[1]) : 0;
			foreach (KeyCode key in keys)
				Input.SetKey(key, true);
			Frames(seconds);
			foreach (KeyCode key in keys)
				Input.SetKey(key, false);
			Frame();
			return "";
		}

		public static KeyCode ParseKey(string name)
		{
			string n = name.Trim();
			if (n.Length == 1 && char.IsLetter(n[0]))
				return KeyCode.A + (char.ToLowerInvariant(n[0]) - 'a');
			if (n.Length == 1 && char.IsDigit(n[0]))
				return KeyCode.Alpha0 + (n[0] - '0');
			switch (n.ToLowerInvariant())
			{
				case "enter": return KeyCode.Return;
				case "esc": return KeyCode.Escape;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "shift": return KeyCode.LeftShift;
				case "ctrl": case "control": return KeyCode.LeftControl;
				case "alt": return KeyCode.LeftAlt;
				case "mouse": case "fire": return KeyCode.Mouse0;
			}
			if (Enum.TryParse(n, true, out KeyCode k))
				return k;
			throw new CommandError("unknown key '" + name + "'");
		}

		// mouse DX DY [WHEEL]: the mouse axes (and the scroll wheel) for one frame.
		static string Mouse(string rest)
		{
			string[] a = Split(rest);
			if (a.Length < 2)
				throw new CommandError("mouse DX DY [WHEEL]");
			MouseFrame(ParseFloat(a[0]), ParseFloat(a[1]), a.Length > 2 ? ParseFloat(a[2]) : 0);
			return "";
		}

		static void MouseFrame(float dx, float dy, float wheel = 0)
		{
			Input.SetAxis("Mouse X", dx);
			Input.SetAxis("Mouse Y", dy);
			Input.SetAxis("Mouse ScrollWheel", wheel);
			Frame();
			Input.SetAxis("Mouse X", 0);
			Input.SetAxis("Mouse Y", 0);
			Input.SetAxis("Mouse ScrollWheel", 0);
		}

		// look PATH: moves the mouse so the local player's view (FPSMouseLook) turns toward the object;
		// without a mouse look, the main camera is turned.
		static string Look(string path)
		{
			GameObject target = Resolve(path, false);
			FPSMouseLook yawLook = null, pitchLook = null;
			foreach (FPSMouseLook l in UnityEngine.Object.FindObjectsOfType<FPSMouseLook>())
			{
				if (!l.isActiveAndEnabled)
					continue;
				if (yawLook == null && l.axes != FPSMouseLook.RotationAxes.MouseY)
					yawLook = l;
				if (pitchLook == null && l.axes != FPSMouseLook.RotationAxes.MouseX)
					pitchLook = l;
			}
			Vector3 to = target.transform.position;
			if (yawLook == null && pitchLook == null)
			{
				Camera cam = Camera.main;
				if (cam == null)
					throw new CommandError("no player view and no main camera");
				cam.transform.LookAt(to);
				return "";
			}
			float sensitivity = FPSMouseLook.Sensitivity;
			float dx = 0, dy = 0;
			if (yawLook != null)
			{
				Vector3 d = to - yawLook.transform.position;
				float wanted = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
				dx = Mathf.DeltaAngle(yawLook.transform.eulerAngles.y, wanted) / sensitivity;
			}
			if (pitchLook != null)
			{
				Vector3 d = to - pitchLook.transform.position;
				float wanted = Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
				float current = -Mathf.DeltaAngle(0, pitchLook.transform.localEulerAngles.x);
				dy = (wanted - current) / sensitivity;
			}
			MouseFrame(dx, dy);
			if (GameResources.instance && !GameResources.instance.CursorLocked)
				return "note: the cursor is not locked, so the view does not follow the mouse";
			return "";
		}

		// wait SECONDS: runs the loop (in real time unless RealTime is off).
		static string Wait(string rest)
		{
			Frames(rest.Length == 0 ? 1 : ParseFloat(rest));
			return "";
		}

		// objects [TEXT]: active objects whose name holds TEXT, with their position.
		static string Objects(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject go in Engine.SceneObjects.ToList())
			{
				if (!go.activeInHierarchy)
					continue;
				if (text.Length > 0 && go.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
					continue;
				if (sb.Length > 0)
					sb.Append('\n');
				Vector3 p = go.transform.position;
				sb.Append(PathOf(go)).Append("  (").Append(Num(p.x)).Append(", ").Append(Num(p.y)).Append(", ").Append(Num(p.z)).Append(')');
			}
			return sb.Length == 0 ? "no objects" + (text.Length > 0 ? " named like '" + text + "'" : "") : sb.ToString();
		}

		// ---- paths ----

		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				path = t.gameObject.name + "/" + path;
			return path;
		}

		/// <summary>The object at a path from the root ("Canvas/LoginInterface/Main/LoginButton") or with a unique name.</summary>
		public static GameObject Find(string path)
		{
			return Resolve(path, false);
		}

		static GameObject Resolve(string path, bool mustBeActive)
		{
			path = (path ?? "").Trim();
			int pick = 0, hash = path.LastIndexOf('#');
			if (hash > 0 && int.TryParse(path.Substring(hash + 1), out pick))
				path = path.Substring(0, hash); // PATH#N: the N-th of same-named objects (list rows)
			if (path.Length == 0)
				throw new CommandError("no path given");
			List<GameObject> all = Engine.SceneObjects.ToList();
			List<GameObject> found = all.Where(g => PathOf(g) == path).ToList();
			if (found.Count == 0)
				found = all.Where(g => PathOf(g).EndsWith("/" + path)).ToList();
			if (found.Count == 0)
				found = all.Where(g => g.name == path).ToList();
			if (found.Count == 0)
				throw new CommandError("no object '" + path + "'");
			if (found.Count > 1)
			{
				List<GameObject> active = found.Where(g => g.activeInHierarchy).ToList();
				if (active.Count == 1)
					return active[0];
				if (active.Count > 1)
					found = active;
				if (pick > 0 && pick <= found.Count)
					return found[pick - 1];
				if (found.Count > 1)
					throw new CommandError("'" + path + "' is ambiguous: " + string.Join(", ", found.Select(PathOf)));
			}
			if (mustBeActive && !found[0].activeInHierarchy)
				throw new CommandError(PathOf(found[0]) + " is not active");
			return found[0];
		}

		// ---- helpers ----

		static void Send(GameObject go, string message)
		{
			go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
		}

		static bool HasMouseMessage(GameObject go, params string[] names)
		{
			if (names.Length == 0)
				names = MouseMessages;
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c == null || c.GetType().Assembly == typeof(GameObject).Assembly)
					continue;
				for (System.Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (string n in names)
						if (t.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
							return true;
			}
			return false;
		}

		static bool HasHandler<T>(GameObject go)
		{
			return go.GetComponents<Component>().Any(c => c is T);
		}

		static string[] Split(string s)
		{
			return s.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		}

		static float ParseFloat(string s)
		{
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
				throw new CommandError("not a number: '" + s + "'");
			return f;
		}

		static string Num(float f)
		{
			return f.ToString("0.##", CultureInfo.InvariantCulture);
		}

		static string Escape(string s)
		{
			return (s ?? "").Replace("\r", "").Replace("\n", "\\n");
		}

		static string ColorName(Color c)
		{
			if (c.r == 1 && c.g == 1 && c.b == 1) return "white";
			if (c.r == 1 && c.g == 0 && c.b == 0) return "red";
			if (c.r == 0 && c.g == 0 && c.b == 0) return "black";
			return "(" + Num(c.r) + ", " + Num(c.g) + ", " + Num(c.b) + ")";
		}
	}
}
