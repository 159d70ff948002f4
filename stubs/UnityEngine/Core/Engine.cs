// Stand-in for the Unity engine: the player loop, message dispatch, coroutines, destruction and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// Finds and calls messages (Awake, Update, OnTriggerEnter...) by reflection, private and inherited ones too.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int, Type), MethodInfo> cache = new Dictionary<(Type, string, int, Type), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name, int argc, Type argType)
		{
			var key = (type, name, argc, argType);
			if (cache.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo best = null, noArg = null;
			for (Type t = type; t != null && t != typeof(object) && best == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) { if (argc == 0) { best = m; break; } if (noArg == null) noArg = m; }
					else if (argc == 1 && ps.Length == 1 && (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType))) { best = m; break; }
				}
			best = best ?? noArg;
			cache[key] = best;
			return best;
		}

		// Calls the message on one component; true if it has the method. A parameterless form is accepted when an argument is given.
		internal static bool Send(Component c, string name, object arg, bool withArg)
		{
			MethodInfo m = arg != null ? Find(c.GetType(), name, 1, arg.GetType()) : Find(c.GetType(), name, 0, null);
			if (m == null && withArg && arg == null) m = Find(c.GetType(), name, 1, null);
			if (m == null) return false;
			Call(c, m, m.GetParameters().Length == 0 ? null : new[] { arg });
			return true;
		}
		internal static void Call(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb) Engine.StartCoroutine(mb, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal int kind, stamp;          // kind: 0 next frame, 1 seconds, 2 end of frame, 3 fixed, 4 nested, 5 custom, 6 async
		internal long fixedStamp;
		internal float until;
		internal object wait;
		internal Coroutine waiter;
		internal Coroutine() { }
	}

	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly List<Component> pending = new List<Component>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static int buildDepth, phase = 9;
		static long fixedSteps;
		static float fixedAccum;
		internal static string pendingScene;
		internal static AsyncOperation pendingOp;
		internal static string activeScene = "";
		internal static int activeSceneIndex = -1;
		internal static bool Building => buildDepth > 0;

		// ---- host API ----
		public static IEnumerable<GameObject> SceneObjects => LiveObjects();
		public static void RegisterScene(string name, Action build)
		{
			int i = scenes.FindIndex(s => s.name == name);
			if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
		}
		public static void LoadScene(string name) => DoLoad(name);

		public static void Build(Action build)
		{
			buildDepth++;
			try { build(); }
			finally { buildDepth--; }
			if (buildDepth == 0) FlushPending();
		}

		public static void Reset()
		{
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); pending.Clear(); scenes.Clear();
			buildDepth = 0; phase = 9; fixedSteps = 0; fixedAccum = 0;
			pendingScene = null; pendingOp = null; activeScene = ""; activeSceneIndex = -1;
			Resources.Clear();
			SceneManager.ClearHandlers();
			Time.ResetClock();
			Input.ResetState();
			Application.quitRequested = false;
		}

		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.deltaTime = dt * Time.timeScale;
			Time.unscaledTime += dt;
			Time.unscaledDeltaTime = dt;
			// realtimeSinceStartup here only grows by the dt passed to Step, so it follows the
			// stepped clock, while in Unity it reads the real clock and keeps running even when no
			// frame is stepped.
			Time.realtimeSinceStartup += dt;
			Time.time += Time.deltaTime;
			int frameStamp = Time.frameCount * 10;

			phase = 1;
			RunStarts();
			if (Time.deltaTime > 0)
			{
				fixedAccum += Time.deltaTime;
				int n = Math.Min(10, (int)(fixedAccum / Time.fixedDeltaTime + 1e-4f));
				fixedAccum = Math.Max(0, fixedAccum - n * Time.fixedDeltaTime);
				float frameDt = Time.deltaTime;
				for (int i = 0; i < n; i++)
				{
					Time.deltaTime = Time.fixedDeltaTime;
					Time.fixedTime += Time.fixedDeltaTime;
					CallAll("FixedUpdate");
					try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
					fixedSteps++;
					RunCoroutines(3, frameStamp);
				}
				Time.deltaTime = frameDt;
			}
			phase = 2;
			RunStarts();
			CallAll("Update");
			phase = 3;
			RunCoroutines(0, frameStamp);
			phase = 4;
			CallAll("LateUpdate");
			// OnGUI is sent once per frame here, right after LateUpdate, and only to started
			// components; Unity sends it once per GUI event, which is usually several times a
			// frame (layout, repaint and input events).
			CallAll("OnGUI");
			phase = 5;
			RunCoroutines(2, frameStamp);
			phase = 6;
			RunDestroys();
			if (pendingScene != null)
			{
				string s = pendingScene; AsyncOperation op = pendingOp;
				pendingScene = null; pendingOp = null;
				DoLoad(s);
				if (op != null) op.isDone = true;
			}
			Input.EndFrame();
			phase = 9;
		}

		// ---- object registry ----
		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && !g.isPrefab) yield return g;
		}
		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject g in LiveObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) { yield return g; continue; }
				foreach (Component c in g.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
		static bool Live(Component c) => !c.destroyed && c.go != null && !c.go.destroyed && !c.go.isPrefab;

		// ---- lifecycle ----
		internal static void ComponentAdded(Component c)
		{
			if (c.go.isPrefab) return;
			if (Building) { if (!c.inPending) { c.inPending = true; pending.Add(c); } return; }
			if (!c.go.activeInHierarchy) return;
			Awake(c);
			EnableIfNeeded(c);
		}
		// New components of a clone: Awake to all on active objects, then OnEnable (deferred while building).
		internal static void Introduce(List<Component> comps)
		{
			if (Building) { foreach (Component c in comps) ComponentAdded(c); return; }
			foreach (Component c in comps) if (Live(c) && c.go.activeInHierarchy) Awake(c);
			foreach (Component c in comps) EnableIfNeeded(c);
		}
		static void Awake(Component c)
		{
			if (c.awoken || !Live(c)) return;
			c.awoken = true;
			Messages.Send(c, "Awake", null, false);
		}
		internal static void EnableIfNeeded(Component c)
		{
			if (!Live(c) || !c.awoken || c.enableSent || !c.IsEnabled || !c.go.activeInHierarchy) return;
			c.enableSent = true;
			Messages.Send(c, "OnEnable", null, false);
		}
		internal static void DisableIfNeeded(Component c)
		{
			if (!c.enableSent) return;
			c.enableSent = false;
			Messages.Send(c, "OnDisable", null, false);
		}
		static void FlushPending()
		{
			List<Component> l = new List<Component>(pending);
			pending.Clear();
			foreach (Component c in l) c.inPending = false;
			foreach (Component c in l) if (Live(c) && c.go.activeInHierarchy) Awake(c);
			foreach (Component c in l) EnableIfNeeded(c);
		}
		static void Subtree(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (Transform t in g.transform.children.ToArray()) Subtree(t.go, into);
		}
		// Called after activeSelf or the parent changed: sends Awake/OnEnable or OnDisable down the hierarchy.
		internal static void ActiveChanged(GameObject g, bool was)
		{
			bool now = g.activeInHierarchy;
			if (was == now || g.isPrefab || g.destroyed) return;
			List<GameObject> sub = new List<GameObject>();
			Subtree(g, sub);
			List<Component> comps = new List<Component>();
			foreach (GameObject o in sub) if (o.activeInHierarchy == now) comps.AddRange(o.components);
			if (now)
			{
				if (Building)
				{
					foreach (Component c in comps)
						if (!c.awoken) { if (!c.inPending) { c.inPending = true; pending.Add(c); } }
						else EnableIfNeeded(c);
					return;
				}
				foreach (Component c in comps) Awake(c);
				foreach (Component c in comps) EnableIfNeeded(c);
			}
			else
			{
				foreach (Component c in comps)
				{
					DisableIfNeeded(c);
					if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
				}
			}
		}
		// Start runs as part of the Update phase (a "yield return null" in Start resumes next frame).
		static void RunStarts()
		{
			int saved = phase;
			phase = 2;
			foreach (GameObject g in LiveObjects())
				foreach (Component c in g.components.ToArray())
					if (!c.started && c.awoken && Live(c) && c.IsEnabled && g.activeInHierarchy)
					{
						c.started = true;
						Messages.Send(c, "Start", null, false);
					}
			phase = saved;
		}
		static void CallAll(string msg)
		{
			foreach (GameObject g in LiveObjects())
				foreach (Component c in g.components.ToArray())
					if (c.started && Live(c) && c.IsEnabled && g.activeInHierarchy)
						Messages.Send(c, msg, null, false);
		}
		// Sends a message to every live component on active objects (OnLevelWasLoaded, OnApplicationQuit).
		internal static void Broadcast(IEnumerable<GameObject> gos, string msg, object arg)
		{
			foreach (GameObject g in gos)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (Live(c) && c.awoken) Messages.Send(c, msg, arg, arg != null);
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object o, float t) => destroyQueue.Add((o, Time.time + t));
		static void RunDestroys()
		{
			for (int guard = 0; guard < 10; guard++)
			{
				List<(Object obj, float time)> due = destroyQueue.FindAll(d => d.time <= Time.time + 1e-6f);
				if (due.Count == 0) break;
				destroyQueue.RemoveAll(d => d.time <= Time.time + 1e-6f);
				foreach (var d in due) if (Object.Alive(d.obj)) DestroyNow(d.obj);
			}
		}
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				List<GameObject> sub = new List<GameObject>();
				Subtree(g, sub);
				foreach (GameObject x in sub) foreach (Component c in x.components.ToArray()) DisableIfNeeded(c);
				foreach (GameObject x in sub)
					foreach (Component c in x.components.ToArray()) KillComponent(c);
				if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
				foreach (GameObject x in sub) { x.destroyed = true; objects.Remove(x); }
			}
			else if (o is Component c)
			{
				// Destroying a Transform quietly does nothing in this stub, while Unity logs an
				// error saying a Transform can't be destroyed and the GameObject should be
				// destroyed instead.
				if (c is Transform) return;
				DisableIfNeeded(c);
				KillComponent(c);
				c.go?.components.Remove(c);
			}
			else o.destroyed = true;
		}
		static void KillComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.awoken && !c.go.isPrefab) Messages.Send(c, "OnDestroy", null, false);
			c.destroyed = true;
			if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!Object.Alive(owner) || owner.go == null || !owner.go.activeInHierarchy || owner.go.isPrefab)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == (object)owner && !co.done && which(co)) co.done = true;
			coroutines.RemoveAll(c => c.done);
		}
		static void Advance(Coroutine co)
		{
			if (co.done) return;
			if (!Object.Alive(co.owner) || !co.owner.go.activeInHierarchy) { co.done = true; return; }
			object cur;
			try
			{
				if (!co.routine.MoveNext()) { Finish(co); return; }
				cur = co.routine.Current;
			}
			catch (Exception e) { Debug.LogException(e); Finish(co); return; }
			co.stamp = Time.frameCount * 10 + phase;
			co.fixedStamp = fixedSteps;
			co.wait = cur;
			switch (cur)
			{
				case null: co.kind = 0; break;
				case WaitForSeconds w: co.kind = 1; co.until = Time.time + w.seconds; break;
				case WaitForEndOfFrame _: co.kind = 2; break;
				case WaitForFixedUpdate _: co.kind = 3; break;
				case Coroutine c: if (c.done) co.kind = 0; else { co.kind = 4; c.waiter = co; } break;
				case CustomYieldInstruction _: co.kind = 5; break;
				case AsyncOperation _: co.kind = 6; break;
				case IEnumerator e:
					Coroutine inner = StartCoroutine(co.owner, e);
					if (inner == null || inner.done) co.kind = 0; else { co.kind = 4; inner.waiter = co; co.wait = inner; }
					break;
				default: co.kind = 0; break;
			}
		}
		static void Finish(Coroutine co)
		{
			co.done = true;
			Coroutine w = co.waiter;
			if (w != null && !w.done && w.kind == 4 && w.wait == co) Advance(w);
		}
		// which: 0 = after Update (null, seconds, custom, async), 2 = end of frame, 3 = after a fixed step
		static void RunCoroutines(int which, int frameStamp)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!Object.Alive(co.owner) || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				bool ready = false;
				try
				{
					if (which == 0)
					{
						bool old = co.stamp < frameStamp + 2;
						ready = co.kind == 0 ? old
							: co.kind == 1 ? old && Time.time >= co.until
							: co.kind == 5 ? old && !((CustomYieldInstruction)co.wait).keepWaiting
							: co.kind == 6 ? ((AsyncOperation)co.wait).isDone
							: false;
					}
					else if (which == 2) ready = co.kind == 2 && co.stamp < frameStamp + 5;
					else ready = co.kind == 3 && co.fixedStamp < fixedSteps;
				}
				catch (Exception e) { Debug.LogException(e); co.done = true; continue; }
				if (ready) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- scenes ----
		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
		internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : null;
		internal static void RequestLoad(string name, AsyncOperation op)
		{
			if (SceneIndex(name) < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			pendingScene = name;
			pendingOp = op;
		}
		static void DoLoad(string name)
		{
			int index = SceneIndex(name);
			if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (GameObject g in LiveObjects())
				if (g.transform.parentT == null && !g.dontDestroyOnLoad && !g.destroyed) DestroyNow(g);
			List<GameObject> survivors = new List<GameObject>(LiveObjects());
			activeScene = name;
			activeSceneIndex = index;
			Build(scenes[index].build);
			RunDestroys(); // objects destroyed in Awake go before the scene's first Start
			Broadcast(survivors, "OnLevelWasLoaded", index);
			SceneManager.RaiseLoaded(SceneManager.GetActiveScene());
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		static float scale = 1f;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
		internal static void ResetClock()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0;
			frameCount = 0; fixedDeltaTime = 0.02f; scale = 1f;
		}
	}
}
