// Stand-in for the Unity engine: UnityEvent and UnityAction (listeners kept in a list, copied by Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		/// <summary>
		/// This event only has listeners added at run time; Unity's UnityEvent also calls
		/// persistent listeners set in the Inspector.
		/// </summary>
		internal List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray())
				try { a(); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		internal List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in listeners.ToArray())
				try { a(arg0); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}
