// Stand-in for PUN's PhotonNetwork: connection, lobby, rooms, players, instantiation, RPCs and callbacks, over the loopback cloud stand-in (env PHOTON_SERVER) or offline out of a room.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

/// <summary>
/// Unlike PUN, which talks to the Photon Cloud or a Photon server over its own protocol, this stub
/// exchanges JSON messages through a PhotonWire with the host:port given in the PHOTON_SERVER
/// environment variable. PhotonHandler's Update drains those messages on the main thread through
/// Pump, which also runs callbacks queued with Later. Out of a room it acts as a single-player
/// session: the local player counts as master client, Instantiate uses local-only view ids, and
/// RPCs mostly run locally.
/// </summary>
public static class PhotonNetwork
{
	public const string versionPUN = "1.80";
	public static string gameVersion = "";
	public static bool autoJoinLobby = true;
	public static bool autoCleanUpPlayerObjects = true;
	public static bool isMessageQueueRunning = true;
	public static int sendRateOnSerialize = 10;

	static readonly PhotonPlayer localPlayer = new PhotonPlayer(true, -1, "");
	static readonly SortedDictionary<int, PhotonPlayer> actors = new SortedDictionary<int, PhotonPlayer>();
	static readonly Queue<Action> later = new Queue<Action>();
	static readonly List<NetObject> netObjects = new List<NetObject>();
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static PhotonWire wire;
	static ClientState state = ClientState.PeerCreated;
	static Room currentRoom;
	static int masterId;
	static bool inLobby, leavingRoom;
	static RoomInfo[] roomList = new RoomInfo[0];
	static int playersOnline, roomsOpen, playersInRooms;
	static double timeOffsetMs;
	static int ping;
	static double lastTimeSync;
	static double pausedUntil;
	static double lastSerialize;
	static int lastViewCounter, lastSceneCounter = 499, offlineCounter = 1000;

	class NetObject
	{
		public GameObject go;
		public int creator;
	}

	// ---- state ----

	public static bool connected
	{
		get { return wire != null && state != ClientState.ConnectingToMasterserver && state != ClientState.Disconnected && state != ClientState.PeerCreated; }
	}

	public static bool connecting { get { return wire != null && state == ClientState.ConnectingToMasterserver; } }
	public static ClientState connectionStateDetailed { get { return state; } }

	public static bool insideLobby { get { return inLobby; } }
	public static bool inRoom { get { return currentRoom != null; } }
	public static Room room { get { return currentRoom; } }
	public static PhotonPlayer player { get { return localPlayer; } }

	public static PhotonPlayer masterClient
	{
		get
		{
			if (currentRoom == null) return localPlayer;
			PhotonPlayer p;
			return actors.TryGetValue(masterId, out p) ? p : null;
		}
	}

	/// <summary>
	/// Out of a room this gives true, and masterClient gives the local player; PUN does that only
	/// in offline mode, and otherwise reports false and a null master client there.
	/// </summary>
	public static bool isMasterClient { get { return currentRoom == null || masterId == localPlayer.ID; } }

	public static PhotonPlayer[] playerList
	{
		get
		{
			if (currentRoom == null) return new PhotonPlayer[] { localPlayer };
			PhotonPlayer[] list = new PhotonPlayer[actors.Count];
			actors.Values.CopyTo(list, 0);
			return list;
		}
	}

	public static PhotonPlayer[] otherPlayers
	{
		get
		{
			List<PhotonPlayer> list = new List<PhotonPlayer>();
			if (currentRoom != null) foreach (PhotonPlayer p in actors.Values) if (!p.isLocal) list.Add(p);
			return list.ToArray();
		}
	}

	public static int countOfPlayers { get { return playersOnline; } }
	public static int countOfRooms { get { return roomsOpen; } }
	public static int countOfPlayersInRooms { get { return playersInRooms; } }

	/// <summary>Server time in seconds (client clock out of any connection).</summary>
	public static double time
	{
		get
		{
			double ms = clock.Elapsed.TotalMilliseconds;
			if (wire == null || !connected) return Math.Floor(ms) / 1000.0;
			return (uint)(long)(ms + timeOffsetMs) / 1000.0;
		}
	}

	static int ServerMs { get { return (int)(long)(clock.Elapsed.TotalMilliseconds + timeOffsetMs); } }

	public static int GetPing() { return ping; }

	public static RoomInfo[] GetRoomList() { return roomList; }

	// ---- connection ----

	/// <summary>Connects to the cloud stand-in at env PHOTON_SERVER (host:port); players of another version or region never meet.</summary>
	public static bool ConnectToRegion(CloudRegionCode region, string version)
	{
		if (wire != null && state != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectToRegion() failed: already connected or connecting (" + state + ")");
			return false;
		}
		PhotonHandler.Ensure();
		gameVersion = version ?? "";
		string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
		state = ClientState.ConnectingToMasterserver;
		if (string.IsNullOrEmpty(address))
		{
			Debug.LogError("PHOTON_SERVER is not set (host:port of the Photon stand-in)");
			wire = null;
			state = ClientState.Disconnected;
			Later(delegate { ConnectFailed(); });
			return true;
		}
		JsonObject hello = Msg("hello");
		hello["app"] = gameVersion + "_" + versionPUN + "|" + region;
		hello["n"] = localPlayer.name;
		wire = new PhotonWire(address, hello);
		wire.Start();
		return true;
	}

	public static void Disconnect()
	{
		if (wire == null) return;
		wire.Close();
		wire = null;
		bool hadRoom = currentRoom != null;
		LeaveRoomLocally();
		inLobby = false;
		state = ClientState.Disconnected;
		if (hadRoom) Later(delegate { SendCallback("OnLeftRoom"); });
		Later(delegate { SendCallback("OnDisconnectedFromPhoton"); });
	}

	static void ConnectFailed()
	{
		SendCallback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
		SendCallback("OnDisconnectedFromPhoton");
	}

	public static bool JoinLobby() { return JoinLobby(TypedLobby.Default); }

	/// <summary>
	/// The typedLobby argument is ignored in this stub, so every client shares one lobby, while PUN
	/// joins the lobby named and typed by that argument.
	/// </summary>
	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (!connected || currentRoom != null) return false;
		Send(Msg("lobby"));
		return true;
	}

	public static bool LeaveLobby()
	{
		if (!connected || !inLobby) return false;
		inLobby = false;
		state = ClientState.ConnectedToMaster;
		Send(Msg("leaveLobby"));
		Later(delegate { SendCallback("OnLeftLobby"); });
		return true;
	}

	// ---- rooms ----

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		// The typedLobby argument is ignored here, so the room is listed in the one lobby this
		// stub knows, while PUN registers it in the given lobby.
		return SendJoin("create", roomName, roomOptions);
	}

	public static bool JoinRoom(string roomName)
	{
		return SendJoin("join", roomName, null);
	}

	static bool SendJoin(string op, string roomName, RoomOptions o)
	{
		JsonObject m = Msg(op);
		m["room"] = roomName ?? "";
		if (o != null)
		{
			m["max"] = o.maxPlayers;
			m["open"] = o.isOpen;
			m["visible"] = o.isVisible;
			m["p"] = PhotonCodec.EncProps(o.customRoomProperties);
			JsonArray keys = new JsonArray();
			if (o.customRoomPropertiesForLobby != null) foreach (string k in o.customRoomPropertiesForLobby) keys.Add(k);
			m["lk"] = keys;
		}
		return SendJoin(m);
	}

	static bool SendJoin(JsonObject m)
	{
		if (!connected || currentRoom != null || state == ClientState.Joining)
		{
			Debug.LogError("Photon: " + m["op"] + " refused in state " + state + (currentRoom != null ? " (already in a room)" : ""));
			return false;
		}
		m["n"] = localPlayer.name;
		m["pp"] = PhotonCodec.EncProps(localPlayer.customProperties);
		state = ClientState.Joining;
		Send(m);
		return true;
	}

	public static bool LeaveRoom()
	{
		if (currentRoom == null) return false;
		Send(Msg("leave"));
		LeaveRoomLocally();
		leavingRoom = true;
		state = ClientState.Leaving;
		Later(delegate { SendCallback("OnLeftRoom"); });
		return true;
	}

	/// <summary>Leaving: network-instantiated objects go, the room and its players are forgotten.</summary>
	static void LeaveRoomLocally()
	{
		foreach (NetObject n in netObjects) if (n.go != null) Object.Destroy(n.go);
		netObjects.Clear();
		currentRoom = null;
		actors.Clear();
		masterId = 0;
		localPlayer.SetId(-1);
		pausedUntil = 0;
	}

	public static void LoadLevel(string levelName)
	{
		// PUN pauses the message queue until the new level has loaded; this stub instead holds
		// incoming messages until LevelLoaded runs or 5 seconds pass, whichever comes first.
		pausedUntil = clock.Elapsed.TotalSeconds + 5;
		UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
	}

	internal static void LevelLoaded()
	{
		pausedUntil = 0;
	}

	// ---- objects ----

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		// The group and data arguments are ignored in this stub, so no interest group is set and
		// the receiving PhotonViews get no instantiation data, unlike PUN, which passes both on to
		// every client.
		return InstantiateFor(prefabName, position, rotation, false);
	}

	/// <summary>Room-owned object (controlled by the master client), only the master client may create one.</summary>
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (currentRoom != null && !isMasterClient)
		{
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient");
			return null;
		}
		return InstantiateFor(prefabName, position, rotation, true);
	}

	static GameObject InstantiateFor(string prefabName, Vector3 position, Quaternion rotation, bool scene)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		if (views.Length == 0)
		{
			Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: " + prefabName);
			return null;
		}
		// Out of a room this stub still instantiates, giving local-only view ids and the local
		// player as owner, whereas PUN logs an error and returns null unless it is in offline
		// mode.
		int owner = currentRoom == null ? localPlayer.ID : (scene ? 0 : localPlayer.ID);
		int[] ids = new int[views.Length];
		for (int i = 0; i < ids.Length; i++)
			ids[i] = currentRoom == null ? AllocateLocalOnlyId() : (scene ? AllocateSceneId() : AllocateViewId());
		GameObject go = DoInstantiate(prefab, position, rotation, ids, owner, scene ? 0 : owner, localPlayer, ServerMs);
		if (currentRoom != null)
		{
			JsonObject m = Msg("inst");
			m["prefab"] = prefabName;
			m["views"] = PhotonCodec.Ints(ids);
			m["pos"] = PhotonCodec.Enc(position);
			m["rot"] = PhotonCodec.Enc(rotation);
			m["scene"] = scene;
			Send(m);
		}
		return go;
	}

	static GameObject DoInstantiate(GameObject prefab, Vector3 position, Quaternion rotation, int[] ids, int owner, int creator, PhotonPlayer sender, int timestamp)
	{
		PhotonView[] pviews = prefab.GetComponentsInChildren<PhotonView>(true);
		int[][] saved = new int[pviews.Length][];
		for (int i = 0; i < pviews.Length; i++)
		{
			saved[i] = new int[] { pviews[i].viewID, pviews[i].ownerId, pviews[i].CreatorActorNr };
			if (i < ids.Length) pviews[i].SetPrefabIds(ids[i], owner, creator);
		}
		GameObject go;
		try
		{
			PhotonView.networkInstantiating = true;
			go = Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			PhotonView.networkInstantiating = false;
			for (int i = 0; i < pviews.Length; i++)
			{
				pviews[i].SetPrefabIds(saved[i][0], saved[i][1], saved[i][2]);
			}
		}
		PhotonView[] nviews = go.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < nviews.Length && i < ids.Length; i++)
			if (nviews[i].viewID != ids[i] || nviews[i].ownerId != owner) nviews[i].SetNetworkIds(ids[i], owner, creator);
		NetObject n = new NetObject();
		n.go = go;
		n.creator = creator;
		netObjects.Add(n);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(sender, timestamp), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	/// <summary>Removes the object on every client (and its buffered instantiation and RPCs); owner or master client only.</summary>
	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		PhotonView[] views = targetGo.GetComponentsInChildren<PhotonView>(true);
		if (currentRoom != null && views.Length > 0)
		{
			if (!views[0].isMine && !isMasterClient)
			{
				Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + views[0]);
				return;
			}
			int[] ids = new int[views.Length];
			for (int i = 0; i < ids.Length; i++) ids[i] = views[i].viewID;
			JsonObject m = Msg("destroy");
			m["views"] = PhotonCodec.Ints(ids);
			Send(m);
		}
		netObjects.RemoveAll(n => n.go == null || n.go == targetGo);
		Object.Destroy(targetGo);
	}

	public static void RemoveRPCs(PhotonView targetPhotonView)
	{
		if (currentRoom == null || targetPhotonView == null) return;
		JsonObject m = Msg("clearRpcs");
		m["v"] = targetPhotonView.viewID;
		Send(m);
	}

	static int AllocateViewId()
	{
		for (int i = 0; i < 999; i++)
		{
			lastViewCounter = lastViewCounter % 999 + 1;
			int id = localPlayer.ID * 1000 + lastViewCounter;
			if (!PhotonView.IsUsed(id)) return id;
		}
		Debug.LogError("Photon: no free view id left for this player");
		return AllocateLocalOnlyId();
	}

	static int AllocateSceneId()
	{
		for (int i = 0; i < 500; i++)
		{
			// Scene view ids come only from 500 to 999 in this stub, wrapping from 999 back to
			// 500, whereas PUN allocates them for actor 0 across the whole 1 to 999 range.
			lastSceneCounter = lastSceneCounter >= 999 ? 500 : lastSceneCounter + 1;
			if (!PhotonView.IsUsed(lastSceneCounter)) return lastSceneCounter;
		}
		return AllocateLocalOnlyId();
	}

	internal static int AllocateLocalOnlyId()
	{
		while (PhotonView.IsUsed(offlineCounter) || offlineCounter % 1000 == 0) offlineCounter++;
		return offlineCounter++;
	}

	// ---- RPCs ----

	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] args)
	{
		if (currentRoom == null)
		{
			if (target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered)
				view.ExecuteRpc(methodName, args, localPlayer, ServerMs);
			return;
		}
		switch (target)
		{
			case PhotonTargets.All: view.ExecuteRpc(methodName, args, localPlayer, ServerMs); SendRpc(view, methodName, args, "O", false); break;
			case PhotonTargets.AllBuffered: view.ExecuteRpc(methodName, args, localPlayer, ServerMs); SendRpc(view, methodName, args, "O", true); break;
			case PhotonTargets.Others: SendRpc(view, methodName, args, "O", false); break;
			case PhotonTargets.OthersBuffered: SendRpc(view, methodName, args, "O", true); break;
			case PhotonTargets.AllViaServer: SendRpc(view, methodName, args, "A", false); break;
			case PhotonTargets.AllBufferedViaServer: SendRpc(view, methodName, args, "A", true); break;
			case PhotonTargets.MasterClient:
				if (isMasterClient) view.ExecuteRpc(methodName, args, localPlayer, ServerMs);
				else SendRpc(view, methodName, args, "M", false);
				break;
		}
	}

	internal static void RPC(PhotonView view, string methodName, PhotonPlayer target, object[] args)
	{
		if (target == null) { Debug.LogError("RPC " + methodName + " to a null player"); return; }
		if (currentRoom == null || target.isLocal || target.ID == localPlayer.ID) view.ExecuteRpc(methodName, args, localPlayer, ServerMs);
		else SendRpc(view, methodName, args, target.ID.ToString(), false);
	}

	static void SendRpc(PhotonView view, string methodName, object[] args, string to, bool buffered)
	{
		JsonObject m = Msg("rpc");
		m["v"] = view.viewID;
		m["m"] = methodName;
		m["args"] = PhotonCodec.EncArray(args);
		m["to"] = to;
		m["buf"] = buffered;
		Send(m);
	}

	// ---- outgoing property and ownership changes ----

	internal static void SendPlayerProperties(PhotonPlayer p, Hashtable props)
	{
		if (currentRoom == null) return;
		JsonObject m = Msg("props");
		m["a"] = p.ID;
		m["p"] = PhotonCodec.EncProps(props);
		Send(m);
	}

	internal static void SendRoomProperties(Hashtable props)
	{
		JsonObject m = Msg("props");
		m["a"] = 0;
		m["p"] = PhotonCodec.EncProps(props);
		Send(m);
	}

	internal static void SendLocalName()
	{
		if (wire == null) return;
		JsonObject m = Msg("name");
		m["n"] = localPlayer.name;
		Send(m);
	}

	internal static void SendOwnership(PhotonView view, int newOwner)
	{
		if (currentRoom == null) return;
		JsonObject m = Msg("owner");
		m["v"] = view.viewID;
		m["a"] = newOwner;
		Send(m);
	}

	static JsonObject Msg(string op)
	{
		JsonObject m = new JsonObject();
		m["op"] = op;
		return m;
	}

	static void Send(JsonObject m)
	{
		if (wire != null) wire.Send(m);
	}

	// ---- callbacks ----

	static readonly Dictionary<string, MethodInfo> callbackCache = new Dictionary<string, MethodInfo>();

	internal static void SendCallback(string name)
	{
		Dispatch(name, false, null);
	}

	internal static void SendCallback(string name, object arg)
	{
		Dispatch(name, true, arg);
	}

	/// <summary>Like SendMessage to every MonoBehaviour in the scene: the method of that name, private too, with one or no parameter.</summary>
	static void Dispatch(string name, bool hasArg, object arg)
	{
		foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (mb == null) continue;
			MethodInfo m = CallbackMethod(mb.GetType(), name);
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] args;
			if (ps.Length == 0) args = new object[0];
			else if (hasArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) args = new object[] { arg };
			else continue;
			try { m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogError(name + " on " + mb.GetType().Name + " threw: " + e.InnerException); }
		}
	}

	static MethodInfo CallbackMethod(Type type, string name)
	{
		string key = type.FullName + ":" + name;
		MethodInfo found;
		if (callbackCache.TryGetValue(key, out found)) return found;
		for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
		callbackCache[key] = found;
		return found;
	}

	static void Later(Action a)
	{
		PhotonHandler.Ensure();
		later.Enqueue(a);
	}

	// ---- the pump (called by PhotonHandler.Update on the main thread) ----

	internal static void Pump()
	{
		int n = later.Count;
		for (int i = 0; i < n && later.Count > 0; i++) later.Dequeue()();
		double now = clock.Elapsed.TotalSeconds;
		if (wire != null && connected && now - lastTimeSync > 5) SyncTime();
		JsonObject msg;
		while (wire != null && isMessageQueueRunning && now >= pausedUntil && wire.TryReceive(out msg))
		{
			try { Handle(msg); }
			catch (Exception e) { Debug.LogError("Photon: handling " + msg["op"] + " failed: " + e); }
		}
		if (currentRoom != null && actors.Count > 1 && now - lastSerialize >= 1.0 / Math.Max(1, sendRateOnSerialize))
		{
			lastSerialize = now;
			SerializeViews();
		}
	}

	static void SyncTime()
	{
		lastTimeSync = clock.Elapsed.TotalSeconds;
		JsonObject m = Msg("time");
		m["c"] = clock.Elapsed.TotalMilliseconds;
		Send(m);
	}

	static void SerializeViews()
	{
		foreach (PhotonView v in PhotonView.AllViews())
		{
			if (!v.isMine || !v.gameObject.activeInHierarchy || v.synchronization == ViewSynchronization.Off) continue;
			if (v.Observed().Count == 0) continue;
			PhotonStream s = new PhotonStream(true, null);
			v.Serialize(s, new PhotonMessageInfo(localPlayer, ServerMs));
			if (s.Count == 0) continue;
			JsonObject m = Msg("ser");
			m["v"] = v.viewID;
			m["d"] = PhotonCodec.EncArray(s.ToArray());
			Send(m);
		}
	}

	static void Handle(JsonObject m)
	{
		string op = (string)m["op"];
		int from = m["from"] == null ? 0 : (int)m["from"];
		int t = m["t"] == null ? ServerMs : (int)m["t"];
		switch (op)
		{
			case "_failed":
				Debug.LogWarning("Photon: connect failed: " + m["reason"]);
				wire = null;
				state = ClientState.Disconnected;
				ConnectFailed();
				return;
			case "_closed":
				{
					Debug.LogWarning("Photon: connection lost: " + m["reason"]);
					wire = null;
					bool hadRoom = currentRoom != null;
					LeaveRoomLocally();
					inLobby = false;
					state = ClientState.Disconnected;
					if (hadRoom) SendCallback("OnLeftRoom");
					// The cause is always DisconnectByServerLogic in this stub, whatever closed
					// the connection, whereas PUN reports the actual cause, such as a timeout or a
					// server-side disconnect.
					SendCallback("OnConnectionFail", DisconnectCause.DisconnectByServerLogic);
					SendCallback("OnDisconnectedFromPhoton");
					return;
				}
			case "welcome":
				state = ClientState.ConnectedToMaster;
				SetTime((double)m["s"], 0, 0);
				SyncTime();
				SendCallback("OnConnectedToPhoton");
				AfterMaster();
				return;
			case "time":
				{
					double now = clock.Elapsed.TotalMilliseconds;
					SetTime((double)m["s"], (double)m["c"], now);
					return;
				}
			case "lobby":
				inLobby = true;
				if (currentRoom == null && state != ClientState.Joining) state = ClientState.JoinedLobby;
				SendCallback("OnJoinedLobby");
				return;
			case "list":
				{
					List<RoomInfo> list = new List<RoomInfo>();
					foreach (JsonNode r in m["rooms"].AsArray())
						list.Add(new RoomInfo((string)r["n"], (int)r["c"], (int)r["m"], (bool)r["o"], true, PhotonCodec.DecProps(r["p"])));
					roomList = list.ToArray();
					playersOnline = (int)m["players"];
					roomsOpen = (int)m["roomCount"];
					playersInRooms = (int)m["inRooms"];
					if (inLobby) SendCallback("OnReceivedRoomListUpdate");
					return;
				}
			case "joined":
				Joined(m);
				return;
			case "createFailed":
			case "joinFailed":
				state = inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
				Debug.LogWarning("Photon: " + op + ": " + m["msg"]);
				SendCallback(op == "createFailed" ? "OnPhotonCreateRoomFailed" : "OnPhotonJoinRoomFailed",
					new object[] { (short)(int)m["code"], (string)m["msg"] });
				return;
			case "left":
				leavingRoom = false;
				if (state != ClientState.Leaving) return;
				state = ClientState.ConnectedToMaster;
				AfterMaster();
				return;
		}
		if (currentRoom == null || leavingRoom) return;
		switch (op)
		{
			case "playerJoined":
				{
					PhotonPlayer p = new PhotonPlayer(false, (int)m["a"], (string)m["n"]);
					p.customProperties = PhotonCodec.DecProps(m["p"]);
					actors[p.ID] = p;
					SendCallback("OnPhotonPlayerConnected", p);
					return;
				}
			case "playerLeft":
				PlayerLeft((int)m["a"], (int)m["master"]);
				return;
			case "roomProps":
				{
					Hashtable h = PhotonCodec.DecProps(m["p"]);
					PhotonPlayer.MergeProperties(currentRoom.customProperties, h);
					SendCallback("OnPhotonCustomRoomPropertiesChanged", h);
					return;
				}
			case "playerProps":
				{
					PhotonPlayer p = PhotonPlayer.Find((int)m["a"]);
					if (p == null) return;
					Hashtable h = PhotonCodec.DecProps(m["p"]);
					PhotonPlayer.MergeProperties(p.customProperties, h);
					SendCallback("OnPhotonPlayerPropertiesChanged", new object[] { p, h });
					return;
				}
			case "name":
				{
					PhotonPlayer p = PhotonPlayer.Find(from);
					if (p != null && !p.isLocal) p.SetNameFromServer((string)m["n"]);
					return;
				}
			case "rpc":
				{
					PhotonView v = PhotonView.Find((int)m["v"]);
					if (v == null) { Debug.LogWarning("Received RPC \"" + m["m"] + "\" for view ID " + m["v"] + " but this view does not exist here"); return; }
					v.ExecuteRpc((string)m["m"], PhotonCodec.DecArray(m["args"]), Sender(from), t);
					return;
				}
			case "inst":
				{
					string prefabName = (string)m["prefab"];
					GameObject prefab = Resources.Load(prefabName) as GameObject;
					if (prefab == null) { Debug.LogError("Failed to network-instantiate prefab: " + prefabName); return; }
					int[] ids = PhotonCodec.Ints(m["views"]);
					bool scene = (bool)m["scene"];
					DoInstantiate(prefab, (Vector3)PhotonCodec.Dec(m["pos"]), (Quaternion)PhotonCodec.Dec(m["rot"]), ids, scene ? 0 : from, scene ? 0 : from,
						Sender(from), t);
					return;
				}
			case "destroy":
				foreach (JsonNode id in m["views"].AsArray())
				{
					PhotonView v = PhotonView.Find((int)id);
					if (v == null) continue;
					GameObject go = v.gameObject;
					netObjects.RemoveAll(n => n.go == null || n.go == go);
					Object.Destroy(go);
					break;
				}
				return;
			case "owner":
				{
					PhotonView v = PhotonView.Find((int)m["v"]);
					if (v != null) v.ownerId = (int)m["a"];
					return;
				}
			case "ser":
				{
					PhotonView v = PhotonView.Find((int)m["v"]);
					if (v == null || v.isMine) return;
					v.Serialize(new PhotonStream(false, PhotonCodec.DecArray(m["d"])), new PhotonMessageInfo(Sender(from), t));
					return;
				}
		}
	}

	static PhotonPlayer Sender(int actor)
	{
		return PhotonPlayer.Find(actor) ?? new PhotonPlayer(false, actor, "");
	}

	static void SetTime(double serverMs, double sentMs, double receivedMs)
	{
		if (receivedMs == 0)
		{
			timeOffsetMs = serverMs - clock.Elapsed.TotalMilliseconds;
			return;
		}
		ping = (int)(receivedMs - sentMs);
		timeOffsetMs = serverMs + (receivedMs - sentMs) / 2 - receivedMs;
	}

	static void AfterMaster()
	{
		if (autoJoinLobby) Send(Msg("lobby"));
		else SendCallback("OnConnectedToMaster");
	}

	static void Joined(JsonObject m)
	{
		JsonObject r = m["room"].AsObject();
		actors.Clear();
		localPlayer.SetId((int)m["actor"]);
		foreach (JsonNode pn in m["players"].AsArray())
		{
			int id = (int)pn["a"];
			if (id == localPlayer.ID) { actors[id] = localPlayer; continue; }
			PhotonPlayer p = new PhotonPlayer(false, id, (string)pn["n"]);
			p.customProperties = PhotonCodec.DecProps(pn["p"]);
			actors[id] = p;
		}
		masterId = (int)m["master"];
		currentRoom = new Room((string)r["n"], (int)r["max"], (bool)r["open"], (bool)r["visible"], PhotonCodec.DecProps(r["p"]));
		inLobby = false;
		leavingRoom = false;
		state = ClientState.Joined;
		lastViewCounter = 0;
		if ((bool)m["created"]) SendCallback("OnCreatedRoom");
		SendCallback("OnJoinedRoom");
		// The game loads the room's scene now; the buffered events wait until it is there (or 3 s).
		pausedUntil = clock.Elapsed.TotalSeconds + 3;
	}

	static void PlayerLeft(int actor, int newMaster)
	{
		PhotonPlayer p;
		if (!actors.TryGetValue(actor, out p)) return;
		actors.Remove(actor);
		if (autoCleanUpPlayerObjects)
		{
			foreach (NetObject n in netObjects.ToArray())
				if (n.creator == actor) { if (n.go != null) Object.Destroy(n.go); netObjects.Remove(n); }
			foreach (PhotonView v in PhotonView.AllViews())
				if (v.ownerId == actor) v.ownerId = v.CreatorActorNr == actor ? 0 : v.CreatorActorNr;
		}
		SendCallback("OnPhotonPlayerDisconnected", p);
		if (newMaster != masterId)
		{
			masterId = newMaster;
			SendCallback("OnMasterClientSwitched", masterClient);
		}
	}
}
