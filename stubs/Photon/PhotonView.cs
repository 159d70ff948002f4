// Stand-in for PUN's PhotonView: a networked object's id, owner, RPC calls and observed components; plus the GetPhotonView() extension.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	[SerializeField] int viewIdField;
	[SerializeField] int ownerIdField;
	[SerializeField] int creatorIdField;
	public ViewSynchronization synchronization = ViewSynchronization.UnreliableOnChange;
	/// <summary>Components whose OnPhotonSerializeView is called; when empty, every component on this object that has one.</summary>
	public List<Component> ObservedComponents = new List<Component>();

	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	/// <summary>Set while PhotonNetwork clones a prefab: the network's view ids win over any older view still waiting for its destroy.</summary>
	internal static bool networkInstantiating;
	static readonly Dictionary<string, MethodInfo[]> rpcCache = new Dictionary<string, MethodInfo[]>();
	static readonly Dictionary<Type, MethodInfo> serializeCache = new Dictionary<Type, MethodInfo>();
	bool registered;

	public int viewID
	{
		get { return viewIdField; }
		set
		{
			Unregister();
			viewIdField = value;
			Register();
		}
	}

	public int ownerId { get { return ownerIdField; } set { ownerIdField = value; } }
	public int CreatorActorNr { get { return creatorIdField; } }
	public bool isSceneView { get { return creatorIdField == 0; } }

	/// <summary>For a prefab about to be cloned: the clone copies these fields; the prefab itself is never registered.</summary>
	internal void SetPrefabIds(int id, int owner, int creator)
	{
		Unregister();
		viewIdField = id;
		ownerIdField = owner;
		creatorIdField = creator;
	}

	internal void SetNetworkIds(int id, int owner, int creator)
	{
		ownerIdField = owner;
		creatorIdField = creator;
		networkInstantiating = true;
		try { viewID = id; }
		finally { networkInstantiating = false; }
	}

	/// <summary>Out of a room every view is ours; in a room the owner's, and the master client's for room-owned views.</summary>
	public bool isMine
	{
		get
		{
			if (PhotonNetwork.room == null) return true;
			if (ownerIdField == 0) return PhotonNetwork.isMasterClient;
			return ownerIdField == PhotonNetwork.player.ID;
		}
	}

	public PhotonPlayer owner
	{
		get { return PhotonNetwork.room == null ? PhotonNetwork.player : PhotonPlayer.Find(ownerIdField); }
	}

	void Awake()
	{
		if (viewIdField == 0) viewIdField = SceneViewId();
		Register();
	}

	void OnDestroy()
	{
		Unregister();
	}

	void Register()
	{
		if (viewIdField == 0) return;
		PhotonView other;
		if (!networkInstantiating && views.TryGetValue(viewIdField, out other) && other != this && other != null)
			viewIdField = PhotonNetwork.AllocateLocalOnlyId();
		views[viewIdField] = this;
		registered = true;
	}

	void Unregister()
	{
		PhotonView v;
		if (registered && views.TryGetValue(viewIdField, out v) && ReferenceEquals(v, this)) views.Remove(viewIdField);
		registered = false;
	}

	/// <summary>A scene view without an id set by the scene gets one from its hierarchy path, the same on every client.</summary>
	int SceneViewId()
	{
		string path = gameObject.name;
		for (Transform t = transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
		// PUN gives scene views their ids in the editor, but here a view with id 0 hashes its
		// hierarchy path into 1 to 499 at Awake. It then steps past taken ids, wrapping from 499
		// to 1. If all 499 ids are taken, it keeps the last id it tried.
		uint h = 2166136261;
		foreach (char c in path) { h ^= c; h *= 16777619; }
		int id = 1 + (int)(h % 499u);
		for (int i = 0; i < 499 && IsUsed(id); i++) id = id % 499 + 1;
		return id;
	}

	internal static bool IsUsed(int id)
	{
		PhotonView v;
		return views.TryGetValue(id, out v) && v != null;
	}

	/// <summary>Live views in the scenes (a prefab awoken before it was registered as one is left out).</summary>
	internal static List<PhotonView> AllViews()
	{
		HashSet<GameObject> live = new HashSet<GameObject>(Engine.SceneObjects);
		List<PhotonView> list = new List<PhotonView>();
		List<int> dead = new List<int>();
		foreach (KeyValuePair<int, PhotonView> kv in views)
		{
			if (kv.Value == null) dead.Add(kv.Key);
			else if (live.Contains(kv.Value.gameObject)) list.Add(kv.Value);
		}
		foreach (int id in dead) views.Remove(id);
		return list;
	}

	public static PhotonView Find(int viewID)
	{
		PhotonView v;
		if (views.TryGetValue(viewID, out v) && v != null) return v;
		return null;
	}

	public static PhotonView Get(Component component)
	{
		return component == null ? null : component.GetComponent<PhotonView>();
	}

	public static PhotonView Get(GameObject gameObj)
	{
		return gameObj == null ? null : gameObj.GetComponent<PhotonView>();
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
	}

	public void TransferOwnership(int newOwnerId)
	{
		ownerIdField = newOwnerId;
		PhotonNetwork.SendOwnership(this, newOwnerId);
	}

	/// <summary>Runs the [PunRPC] method of that name on every MonoBehaviour of this object, the overload that fits the arguments.</summary>
	internal void ExecuteRpc(string methodName, object[] args, PhotonPlayer sender, int timestamp)
	{
		if (args == null) args = new object[0];
		bool found = false;
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			if (mb == null) continue;
			foreach (MethodInfo m in RpcMethods(mb.GetType(), methodName))
			{
				object[] callArgs = FitArguments(m, args, sender, timestamp);
				if (callArgs == null) continue;
				found = true;
				try { m.Invoke(mb, callArgs); }
				catch (TargetInvocationException e) { Debug.LogError("RPC " + methodName + " on " + gameObject.name + " threw: " + e.InnerException); }
				break;
			}
		}
		if (!found)
		{
			List<string> types = new List<string>();
			foreach (object a in args) types.Add(a == null ? "null" : a.GetType().Name);
			Debug.LogError("PhotonView with ID " + viewIdField + " has no method \"" + methodName + "\" marked with [PunRPC] that takes (" + string.Join(", ", types) + ") on " + gameObject.name);
		}
	}

	object[] FitArguments(MethodInfo m, object[] args, PhotonPlayer sender, int timestamp)
	{
		ParameterInfo[] ps = m.GetParameters();
		bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
		if (ps.Length != args.Length && !withInfo) return null;
		for (int i = 0; i < args.Length; i++)
		{
			Type pt = ps[i].ParameterType;
			if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i])) return null;
		}
		if (!withInfo) return args;
		object[] all = new object[ps.Length];
		Array.Copy(args, all, args.Length);
		all[args.Length] = new PhotonMessageInfo(sender, timestamp);
		return all;
	}

	static MethodInfo[] RpcMethods(Type type, string name)
	{
		string key = type.FullName + ":" + name;
		MethodInfo[] found;
		if (rpcCache.TryGetValue(key, out found)) return found;
		List<MethodInfo> list = new List<MethodInfo>();
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
					list.Add(m);
		found = list.ToArray();
		rpcCache[key] = found;
		return found;
	}

	/// <summary>The observed components with their OnPhotonSerializeView methods, in order.</summary>
	internal List<KeyValuePair<Component, MethodInfo>> Observed()
	{
		List<KeyValuePair<Component, MethodInfo>> list = new List<KeyValuePair<Component, MethodInfo>>();
		List<Component> source = new List<Component>();
		if (ObservedComponents != null) foreach (Component c in ObservedComponents) if (c != null) source.Add(c);
		if (source.Count == 0) source.AddRange(GetComponents<MonoBehaviour>());
		foreach (Component c in source)
		{
			if (c == null || c == this) continue;
			MethodInfo m = SerializeMethod(c.GetType());
			if (m != null) list.Add(new KeyValuePair<Component, MethodInfo>(c, m));
		}
		return list;
	}

	static MethodInfo SerializeMethod(Type type)
	{
		MethodInfo found;
		if (serializeCache.TryGetValue(type, out found)) return found;
		for (Type t = type; t != null && found == null; t = t.BaseType)
			found = t.GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new Type[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
		serializeCache[type] = found;
		return found;
	}

	internal void Serialize(PhotonStream stream, PhotonMessageInfo info)
	{
		foreach (KeyValuePair<Component, MethodInfo> kv in Observed())
		{
			try { kv.Value.Invoke(kv.Key, new object[] { stream, info }); }
			catch (TargetInvocationException e) { Debug.LogError("OnPhotonSerializeView on " + gameObject.name + " threw: " + e.InnerException); }
		}
	}

	public override string ToString()
	{
		return string.Format("View ({0}) {1} (owner {2}{3})", viewIdField, gameObject != null ? gameObject.name : "GO==null", ownerIdField, isSceneView ? ", scene" : "");
	}
}

public static class PhotonViewExtensions
{
	public static PhotonView GetPhotonView(this GameObject go)
	{
		return go == null ? null : go.GetComponent<PhotonView>();
	}
}
