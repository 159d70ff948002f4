// Stand-in for the Photon cloud: a loopback TCP relay (one JSON object a line) holding rooms, players, properties, the lobby list and buffered events.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace PhotonServer
{
	class Peer
	{
		public TcpClient tcp;
		public StreamWriter writer;
		public readonly object writeLock = new object();
		public string app;
		public string name = "";
		public GameRoom room;
		public int actor;
		public JsonObject props = new JsonObject();

		public void Send(JsonObject m)
		{
			string line = m.ToJsonString();
			lock (writeLock)
			{
				try { writer.WriteLine(line); }
				catch (Exception) { try { tcp.Close(); } catch (Exception) { } }
			}
		}
	}

	class GameRoom
	{
		public string app, name;
		public int max;
		public bool open = true, visible = true;
		public JsonObject props = new JsonObject();
		public List<string> lobbyKeys = new List<string>();
		public readonly List<Peer> players = new List<Peer>();
		public readonly List<Buffered> buffer = new List<Buffered>();
		public int nextActor = 1;
		public int master;
	}

	/// <summary>An event kept for players who join later: an instantiation, a buffered RPC or an ownership change.</summary>
	class Buffered
	{
		public string kind;
		public int from;
		public int[] views;
		public bool scene;
		public int newOwner;
		public JsonObject msg;
	}

	static class Program
	{
		static readonly object gate = new object();
		static readonly List<Peer> peers = new List<Peer>();
		static readonly Dictionary<string, GameRoom> rooms = new Dictionary<string, GameRoom>();
		static readonly Stopwatch clock = Stopwatch.StartNew();

		static int Now { get { return (int)(clock.ElapsedMilliseconds + 1000); } }

		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 5055;
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("[photon] listening on 127.0.0.1:" + port);
			while (true)
			{
				TcpClient tcp = listener.AcceptTcpClient();
				tcp.NoDelay = true;
				Thread t = new Thread(delegate () { Serve(tcp); });
				t.IsBackground = true;
				t.Start();
			}
		}

		static void Serve(TcpClient tcp)
		{
			Peer peer = new Peer();
			peer.tcp = tcp;
			NetworkStream stream = tcp.GetStream();
			peer.writer = new StreamWriter(stream, new UTF8Encoding(false));
			peer.writer.NewLine = "\n";
			peer.writer.AutoFlush = true;
			lock (gate) peers.Add(peer);
			try
			{
				StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					JsonObject m = JsonNode.Parse(line) as JsonObject;
					if (m == null) continue;
					lock (gate)
					{
						try { Handle(peer, m); }
						catch (Exception e) { Console.WriteLine("[photon] bad message " + line + ": " + e.Message); }
					}
				}
			}
			catch (Exception) { }
			lock (gate)
			{
				Leave(peer);
				peers.Remove(peer);
				if (peer.app != null) { Console.WriteLine("[photon] " + peer.name + " disconnected"); UpdateLobby(peer.app); }
			}
			try { tcp.Close(); } catch (Exception) { }
		}

		static JsonObject Msg(string op)
		{
			JsonObject m = new JsonObject();
			m["op"] = op;
			return m;
		}

		static string Str(JsonNode n, string fallback)
		{
			return n == null ? fallback : (string)n;
		}

		static void Handle(Peer peer, JsonObject m)
		{
			string op = (string)m["op"];
			if (op == "hello")
			{
				peer.app = Str(m["app"], "");
				peer.name = Str(m["n"], "");
				JsonObject w = Msg("welcome");
				w["s"] = Now;
				peer.Send(w);
				Console.WriteLine("[photon] " + peer.name + " connected (" + peer.app + ")");
				UpdateLobby(peer.app);
				return;
			}
			if (peer.app == null) return;
			GameRoom room = peer.room;
			switch (op)
			{
				case "time":
					{
						JsonObject r = Msg("time");
						r["c"] = m["c"].DeepClone();
						r["s"] = Now;
						peer.Send(r);
						return;
					}
				case "lobby":
					if (room != null) return;
					peer.Send(Msg("lobby"));
					peer.Send(RoomList(peer.app));
					return;
				// This stub ignores leaveLobby: UpdateLobby pushes the list to every peer of the
				// app that is out of a room, whether it joined the lobby or not, while Photon
				// sends room-list updates only to clients in a lobby.
				case "leaveLobby":
					return;
				case "create":
				case "join":
					Join(peer, op, m);
					return;
				case "leave":
					Leave(peer);
					peer.Send(Msg("left"));
					UpdateLobby(peer.app);
					return;
				case "name":
					peer.name = Str(m["n"], "");
					if (room != null) Relay(peer, m, "O");
					return;
			}
			if (room == null) return;
			switch (op)
			{
				case "props":
					{
						int a = (int)m["a"];
						JsonObject changes = m["p"].AsObject();
						if (a == 0)
						{
							Merge(room.props, changes);
							JsonObject r = Msg("roomProps");
							r["p"] = changes.DeepClone();
							ToOthers(peer, r);
							UpdateLobby(room.app);
						}
						else
						{
							Peer target = room.players.Find(p => p.actor == a);
							if (target == null) return;
							Merge(target.props, changes);
							JsonObject r = Msg("playerProps");
							r["a"] = a;
							r["p"] = changes.DeepClone();
							ToOthers(peer, r);
						}
						return;
					}
				case "rpc":
					{
						string to = Str(m["to"], "O");
						bool buffered = m["buf"] != null && (bool)m["buf"];
						m.Remove("buf");
						Relay(peer, m, to);
						if (buffered) Keep(room, "rpc", peer.actor, new int[] { (int)m["v"] }, false, 0, m);
						return;
					}
				case "inst":
					{
						JsonArray ids = m["views"].AsArray();
						int[] views = new int[ids.Count];
						for (int i = 0; i < views.Length; i++) views[i] = (int)ids[i];
						Relay(peer, m, "O");
						Keep(room, "inst", peer.actor, views, (bool)m["scene"], 0, m);
						return;
					}
				case "destroy":
					{
						HashSet<int> views = new HashSet<int>();
						foreach (JsonNode id in m["views"].AsArray()) views.Add((int)id);
						room.buffer.RemoveAll(b => Touches(b, views));
						Relay(peer, m, "O");
						return;
					}
				case "owner":
					{
						int v = (int)m["v"];
						room.buffer.RemoveAll(b => b.kind == "owner" && b.views[0] == v);
						Relay(peer, m, "O");
						Keep(room, "owner", peer.actor, new int[] { v }, false, (int)m["a"], m);
						return;
					}
				case "ser":
					Relay(peer, m, "O");
					return;
				case "clearRpcs":
					{
						int v = (int)m["v"];
						room.buffer.RemoveAll(b => b.kind == "rpc" && b.views[0] == v);
						return;
					}
			}
		}

		static List<string> Strings(JsonNode n)
		{
			List<string> list = new List<string>();
			if (n is JsonArray) foreach (JsonNode k in (JsonArray)n) list.Add((string)k);
			return list;
		}

		static void Merge(JsonObject target, JsonObject changes)
		{
			foreach (KeyValuePair<string, JsonNode> kv in changes)
			{
				if (kv.Value == null) target.Remove(kv.Key);
				else target[kv.Key] = kv.Value.DeepClone();
			}
		}

		static bool Touches(Buffered b, HashSet<int> views)
		{
			foreach (int v in b.views) if (views.Contains(v)) return true;
			return false;
		}

		static void Keep(GameRoom room, string kind, int from, int[] views, bool scene, int newOwner, JsonObject msg)
		{
			Buffered b = new Buffered();
			b.kind = kind;
			b.from = from;
			b.views = views;
			b.scene = scene;
			b.newOwner = newOwner;
			b.msg = msg;
			room.buffer.Add(b);
		}

		/// <summary>Stamps sender and server time, then sends to "O" (others), "A" (all), "M" (master client) or an actor number.</summary>
		static void Relay(Peer sender, JsonObject m, string to)
		{
			GameRoom room = sender.room;
			m["from"] = sender.actor;
			m["t"] = Now;
			foreach (Peer p in room.players.ToArray())
			{
				bool send = to == "A" || (to == "O" && p != sender) || (to == "M" && p.actor == room.master) || to == p.actor.ToString();
				if (send) p.Send(m);
			}
		}

		static void ToOthers(Peer sender, JsonObject m)
		{
			Relay(sender, m, "O");
		}

		static void Join(Peer peer, string op, JsonObject m)
		{
			if (peer.room != null) Leave(peer);
			string name = Str(m["room"], "");
			GameRoom room = null;
			if (op == "create" && name.Length == 0) name = Guid.NewGuid().ToString();
			rooms.TryGetValue(Key(peer.app, name), out room);
			if (op == "create" && room != null) { Fail(peer, "createFailed", 32766, "A game with the specified id already exist."); return; }
			if (room == null && op == "join") { Fail(peer, "joinFailed", 32758, "Game does not exist"); return; }
			if (room == null)
			{
				room = new GameRoom();
				room.app = peer.app;
				room.name = name;
				room.max = m["max"] == null ? 0 : (int)m["max"];
				room.open = m["open"] == null || (bool)m["open"];
				room.visible = m["visible"] == null || (bool)m["visible"];
				if (m["p"] is JsonObject) Merge(room.props, (JsonObject)m["p"]);
				room.lobbyKeys = Strings(m["lk"]);
				rooms[Key(peer.app, name)] = room;
				Console.WriteLine("[photon] room '" + name + "' created by " + Str(m["n"], ""));
				Enter(peer, room, true, m);
				return;
			}
			if (!room.open) { Fail(peer, "joinFailed", 32764, "Game closed"); return; }
			if (Full(room)) { Fail(peer, "joinFailed", 32765, "Game full"); return; }
			Enter(peer, room, false, m);
		}

		static string Key(string app, string name) { return app + "\n" + name; }

		static bool Full(GameRoom r) { return r.max > 0 && r.players.Count >= r.max; }

		static void Fail(Peer peer, string op, int code, string msg)
		{
			JsonObject f = Msg(op);
			f["code"] = code;
			f["msg"] = msg;
			peer.Send(f);
		}

		static JsonObject PlayerEntry(Peer p)
		{
			JsonObject e = new JsonObject();
			e["a"] = p.actor;
			e["n"] = p.name;
			e["p"] = p.props.DeepClone();
			return e;
		}

		/// <summary>The newcomer gets the room, its players and every buffered event in order; the others hear of the newcomer.</summary>
		static void Enter(Peer peer, GameRoom room, bool created, JsonObject m)
		{
			peer.actor = room.nextActor++;
			peer.name = Str(m["n"], peer.name);
			peer.props = new JsonObject();
			if (m["pp"] is JsonObject) Merge(peer.props, (JsonObject)m["pp"]);
			peer.room = room;
			room.players.Add(peer);
			if (room.players.Count == 1) room.master = peer.actor;

			JsonObject j = Msg("joined");
			j["created"] = created;
			JsonObject r = new JsonObject();
			r["n"] = room.name;
			r["max"] = room.max;
			r["open"] = room.open;
			r["visible"] = room.visible;
			r["p"] = room.props.DeepClone();
			j["room"] = r;
			j["actor"] = peer.actor;
			j["master"] = room.master;
			JsonArray players = new JsonArray();
			foreach (Peer p in room.players) players.Add(PlayerEntry(p));
			j["players"] = players;
			peer.Send(j);
			foreach (Buffered b in room.buffer) peer.Send(b.msg);

			JsonObject pj = PlayerEntry(peer);
			pj["op"] = "playerJoined";
			foreach (Peer p in room.players) if (p != peer) p.Send(pj);
			Console.WriteLine("[photon] " + peer.name + " joined '" + room.name + "' as actor " + peer.actor);
			UpdateLobby(room.app);
		}

		/// <summary>The leaver's own buffered events and instantiated objects go (room-owned objects stay); the oldest player becomes master.</summary>
		static void Leave(Peer peer)
		{
			GameRoom room = peer.room;
			if (room == null) return;
			int actor = peer.actor;
			room.players.Remove(peer);
			peer.room = null;
			peer.actor = 0;
			HashSet<int> gone = new HashSet<int>();
			foreach (Buffered b in room.buffer)
				if (b.kind == "inst" && b.from == actor && !b.scene) foreach (int v in b.views) gone.Add(v);
			room.buffer.RemoveAll(b => (b.from == actor && !(b.kind == "inst" && b.scene)) || Touches(b, gone) || (b.kind == "owner" && b.newOwner == actor));
			Console.WriteLine("[photon] " + peer.name + " left '" + room.name + "'");
			if (room.players.Count == 0)
			{
				rooms.Remove(Key(room.app, room.name));
				return;
			}
			if (room.master == actor) room.master = room.players[0].actor;
			JsonObject l = Msg("playerLeft");
			l["a"] = actor;
			l["master"] = room.master;
			foreach (Peer p in room.players) p.Send(l);
		}

		static JsonObject RoomList(string app)
		{
			JsonObject m = Msg("list");
			JsonArray list = new JsonArray();
			int roomCount = 0, inRooms = 0, players = 0;
			foreach (GameRoom r in rooms.Values)
			{
				if (r.app != app) continue;
				roomCount++;
				inRooms += r.players.Count;
				if (!r.visible) continue;
				JsonObject e = new JsonObject();
				e["n"] = r.name;
				e["c"] = r.players.Count;
				e["m"] = r.max;
				e["o"] = r.open;
				JsonObject p = new JsonObject();
				foreach (string k in r.lobbyKeys) if (r.props[k] != null) p[k] = r.props[k].DeepClone();
				e["p"] = p;
				list.Add(e);
			}
			foreach (Peer p in peers) if (p.app == app) players++;
			m["rooms"] = list;
			m["players"] = players;
			m["roomCount"] = roomCount;
			m["inRooms"] = inRooms;
			return m;
		}

		/// <summary>Everyone of that game version and region who is out of a room gets the fresh list and counts.</summary>
		static void UpdateLobby(string app)
		{
			JsonObject list = RoomList(app);
			foreach (Peer p in peers.ToArray())
				if (p.app == app && p.room == null) p.Send(list);
		}
	}
}
