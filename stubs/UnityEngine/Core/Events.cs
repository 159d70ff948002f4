// Stand-in for the Unity engine: UnityEvent and UnityAction (listeners kept in a list, copied by Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		public int GetPersistentEventCount() => 0;
		public abstract int ListenerCount { get; }
		public abstract void RemoveAllListeners();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		internal List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public override void RemoveAllListeners() => listeners.Clear();
		public override int ListenerCount => listeners.Count;
		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray())
				try { a(); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		internal List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
		public override void RemoveAllListeners() => listeners.Clear();
		public override int ListenerCount => listeners.Count;
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in listeners.ToArray())
				try { a(arg0); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}
