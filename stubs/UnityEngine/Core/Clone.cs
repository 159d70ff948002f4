// Stand-in for the Unity engine: Instantiate (deep clone of a GameObject hierarchy, references remapped to the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly HashSet<Type> coreBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object o = original.ShallowCopy();
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject root = CloneTree(src, map, pairs);
			foreach (var (s, d) in pairs) CopyComponent(s, d, map);
			root.name = src.name + "(Clone)";

			Transform rt = root.transform, st = src.transform;
			Vector3 wp = st.position; Quaternion wr = st.rotation; Vector3 ws = st.lossyScale;
			if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
			if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
			else if (parent == null || worldStays)
			{
				rt.position = wp; rt.rotation = wr;
				if (parent != null) { Vector3 ps = parent.lossyScale; rt.localScl = new Vector3(ws.x / (ps.x == 0 ? 1 : ps.x), ws.y / (ps.y == 0 ? 1 : ps.y), ws.z / (ps.z == 0 ? 1 : ps.z)); }
			}

			List<Component> all = new List<Component>();
			foreach (var (s, d) in pairs) all.Add(d);
			Engine.Introduce(all);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject g = new GameObject(src.name);
			map[src] = g;
			map[src.transform] = g.transform;
			g.activeFlag = src.activeFlag;
			g.tag = src.tag;
			g.layer = src.layer;
			g.transform.localPos = src.transform.localPos;
			g.transform.localRot = src.transform.localRot;
			g.transform.localScl = src.transform.localScl;
			foreach (Component sc in src.components.ToArray())
			{
				if (sc is Transform || sc.destroyed) continue;
				Component c;
				try { c = (Component)Activator.CreateInstance(sc.GetType(), true); }
				catch (MissingMethodException) { c = (Component)RuntimeHelpers.GetUninitializedObject(sc.GetType()); }
				c.go = g;
				g.components.Add(c);
				map[sc] = c;
				pairs.Add((sc, c));
			}
			foreach (Transform ch in src.transform.children.ToArray())
			{
				GameObject cg = CloneTree(ch.go, map, pairs);
				cg.transform.parentT = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

		static void CopyComponent(Component s, Component d, Dictionary<Object, Object> map)
		{
			if (s is Behaviour sb) ((Behaviour)d).enabledFlag = sb.enabledFlag;
			for (Type t = s.GetType(); t != null && !coreBases.Contains(t); t = t.BaseType)
				CopyDeclared(t, s, d, map, 0);
		}

		// Engine types: every instance field. Script types: public or [SerializeField] fields of serializable types.
		static void CopyDeclared(Type t, object s, object d, Dictionary<Object, Object> map, int depth)
		{
			bool engine = IsEngine(t);
			foreach (FieldInfo f in t.GetFields(Flags))
			{
				if (!engine)
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializable(f.FieldType)) continue;
				}
				f.SetValue(d, CopyValue(f.GetValue(s), map, engine, depth));
			}
		}

		static bool IsSerializable(Type t)
		{
			// Any struct passes here and is copied whole, while Unity serializes only its built-in
			// structs and custom structs marked [Serializable], so for other structs a Unity clone
			// keeps the value its own constructor set.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Nested containers such as int[][] or List<List<int>> pass these checks and are
			// copied, while Unity's serializer skips jagged arrays and nested lists, leaving such
			// a field in a Unity clone as the clone's constructor set it.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == typeof(object).Assembly) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool engine, int depth)
		{
			// A null field stays null here, while Unity's serializer cannot hold null in a field
			// of a [Serializable] class type, so a Unity clone gets a new default instance there
			// instead.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string || v is Type) return v;
			if (v is Delegate dl) return Remap(dl, map);
			if (depth > 10) return v;
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engine, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, engine, depth + 1));
				return nl;
			}
			if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, map, engine, depth + 1)] = CopyValue(e.Value, map, engine, depth + 1);
				return nd;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object n;
				try { n = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType) CopyDeclared(bt, v, n, map, depth + 1);
				return n;
			}
			return v;
		}

		static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
		{
			Delegate[] list = d.GetInvocationList();
			if (list.Length > 1)
			{
				Delegate r = null;
				foreach (Delegate x in list) r = Delegate.Combine(r, Remap(x, map));
				return r;
			}
			if (d.Target is Object o && map.TryGetValue(o, out Object n))
				return Delegate.CreateDelegate(d.GetType(), n, d.Method);
			return d;
		}
	}
}
