// Stand-in for the Unity engine: GameObject (components, activation, tags, finding, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, isPrefab, dontDestroyOnLoad;
		string tagName = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			transform.awoken = true;
			this.components.Add(transform);
			Engine.objects.Add(this);
			if (components != null) foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted as a tag here, while Unity logs an error when the tag is not
		/// defined in the Tag Manager.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
		public bool CompareTag(string t) => tagName == t;
		public bool activeSelf => activeFlag;
		public bool activeInHierarchy => activeFlag && (transform.parentT == null || transform.parentT.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeFlag == value || destroyed) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			Engine.ActiveChanged(this, was);
		}

		// ---- components ----
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent r = (RequireComponent)a;
				// Only the first required type is added here; Unity's RequireComponent can name up
				// to three types and adds each one that is missing.
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		static bool Live(Component c) => c != null && !c.destroyed;
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (Live(c) && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { object c = GetComponent(typeof(T)); return c == null ? default(T) : (T)c; }
		public Component[] GetComponents(Type type) => components.FindAll(c => Live(c) && type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => Cast<T>(GetComponents(typeof(T)));

		static T[] Cast<T>(List<Component> l) { T[] r = new T[l.Count]; for (int i = 0; i < r.Length; i++) r[i] = (T)(object)l[i]; return r; }
		static T[] Cast<T>(Component[] l) => Cast<T>(new List<Component>(l));

		void CollectDown(Type type, bool includeInactive, List<Component> into, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (Live(c) && type.IsInstanceOfType(c)) { into.Add(c); if (firstOnly) return; }
			foreach (Transform ch in transform.children.ToArray())
			{
				ch.go.CollectDown(type, includeInactive, into, firstOnly);
				if (firstOnly && into.Count > 0) return;
			}
		}
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			List<Component> l = new List<Component>();
			CollectDown(type, includeInactive, l, true);
			return l.Count > 0 ? l[0] : null;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { object c = GetComponentInChildren(typeof(T), includeInactive); return c == null ? default(T) : (T)c; }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<Component> l = new List<Component>();
			CollectDown(typeof(T), includeInactive, l, false);
			return Cast<T>(l);
		}
		List<Component> CollectUp(Type type, bool includeInactive, bool firstOnly)
		{
			List<Component> l = new List<Component>();
			for (Transform t = transform; t != null; t = t.parentT)
			{
				if (!includeInactive && !t.go.activeInHierarchy) continue;
				foreach (Component c in t.go.components)
					if (Live(c) && type.IsInstanceOfType(c)) { l.Add(c); if (firstOnly) return l; }
			}
			return l;
		}
		public T GetComponentInParent<T>(bool includeInactive = false) { List<Component> l = CollectUp(typeof(T), includeInactive, true); return l.Count > 0 ? (T)(object)l[0] : default(T); }

		// ---- messages ----
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (destroyed || !activeInHierarchy) return;
			bool got = false;
			foreach (Component c in components.ToArray())
				if (Live(c) && Messages.Send(c, methodName, value, true)) got = true;
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- finding ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject g in Engine.LiveObjects())
				{
					if (rooted && g.transform.parentT != null) continue;
					if (g.name != parts[0] || !g.activeInHierarchy) continue;
					Transform t = g.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
					if (parts.Length == 1) t = g.transform;
					if (t != null && t.go.activeInHierarchy) return t.go;
				}
				return null;
			}
			foreach (GameObject g in Engine.LiveObjects()) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag simply finds nothing in this stub, unlike Unity, which throws a
			// UnityException saying the tag is not defined.
			foreach (GameObject g in Engine.LiveObjects()) if (g.tagName == tag && g.activeInHierarchy) return g;
			return null;
		}
	}
}
