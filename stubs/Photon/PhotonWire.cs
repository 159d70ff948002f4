// Stand-in for PUN's network peer: one loopback TCP connection to the cloud stand-in, one JSON object a line, plus the value codec.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;

internal class PhotonWire
{
	readonly string address;
	readonly JsonObject hello;
	readonly ConcurrentQueue<JsonObject> inbox = new ConcurrentQueue<JsonObject>();
	readonly object writeLock = new object();
	TcpClient tcp;
	StreamWriter writer;
	volatile bool closing;

	public PhotonWire(string address, JsonObject hello)
	{
		this.address = address;
		this.hello = hello;
	}

	public void Start()
	{
		Thread t = new Thread(Run);
		t.IsBackground = true;
		t.Name = "PhotonWire";
		t.Start();
	}

	void Run()
	{
		bool connected = false;
		string reason = "";
		try
		{
			int colon = address.LastIndexOf(':');
			string host = colon > 0 ? address.Substring(0, colon) : address;
			int port = colon > 0 ? int.Parse(address.Substring(colon + 1), CultureInfo.InvariantCulture) : 5055;
			tcp = new TcpClient();
			tcp.NoDelay = true;
			if (!tcp.ConnectAsync(host, port).Wait(5000)) throw new IOException("connect timed out");
			NetworkStream stream = tcp.GetStream();
			lock (writeLock)
			{
				writer = new StreamWriter(stream, new UTF8Encoding(false));
				writer.NewLine = "\n";
				writer.AutoFlush = true;
			}
			connected = true;
			Send(hello);
			StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
			string line;
			while (!closing && (line = reader.ReadLine()) != null)
			{
				JsonNode node = JsonNode.Parse(line);
				if (node is JsonObject) inbox.Enqueue((JsonObject)node);
			}
			reason = "closed by server";
		}
		catch (Exception e)
		{
			reason = e.GetBaseException().Message;
		}
		if (closing) return;
		JsonObject end = new JsonObject();
		end["op"] = connected ? "_closed" : "_failed";
		end["reason"] = reason;
		inbox.Enqueue(end);
	}

	public bool TryReceive(out JsonObject msg)
	{
		return inbox.TryDequeue(out msg);
	}

	public void Send(JsonObject msg)
	{
		lock (writeLock)
		{
			if (writer == null || closing) return;
			try { writer.WriteLine(msg.ToJsonString()); }
			catch (Exception) { }
		}
	}

	public void Close()
	{
		closing = true;
		lock (writeLock)
		{
			try { if (tcp != null) tcp.Close(); } catch (Exception) { }
			writer = null;
		}
	}
}

/// <summary>Values that cross: null, bool, string, int, float, double, byte, long, int[], float[], string[], object[], Vector2, Vector3, Quaternion, PhotonPlayer (actor number), Hashtable.</summary>
internal static class PhotonCodec
{
	public static JsonNode Enc(object o)
	{
		if (o == null) return null;
		if (o is bool) return JsonValue.Create((bool)o);
		if (o is string) return JsonValue.Create((string)o);
		if (o is int) return Tag("i", JsonValue.Create((int)o));
		if (o is float) return Tag("f", WriteFloat((float)o));
		if (o is double) return Tag("d", WriteDouble((double)o));
		if (o is byte) return Tag("b", JsonValue.Create((int)(byte)o));
		// A short crosses as an int tag and arrives as an int in this stub, while Photon's own
		// serialization keeps it a short.
		if (o is short) return Tag("i", JsonValue.Create((int)(short)o));
		if (o is long) return Tag("l", JsonValue.Create((long)o));
		if (o is Vector3) { Vector3 v = (Vector3)o; return Tag("v3", new JsonArray(WriteFloat(v.x), WriteFloat(v.y), WriteFloat(v.z))); }
		if (o is Quaternion) { Quaternion q = (Quaternion)o; return Tag("q", new JsonArray(WriteFloat(q.x), WriteFloat(q.y), WriteFloat(q.z), WriteFloat(q.w))); }
		if (o is Vector2) { Vector2 v = (Vector2)o; return Tag("v2", new JsonArray(WriteFloat(v.x), WriteFloat(v.y))); }
		if (o is PhotonPlayer) return Tag("p", JsonValue.Create(((PhotonPlayer)o).ID));
		if (o is int[]) return Tag("ia", Ints((int[])o));
		if (o is float[]) { JsonArray a = new JsonArray(); foreach (float x in (float[])o) a.Add(WriteFloat(x)); return Tag("fa", a); }
		if (o is string[]) { JsonArray a = new JsonArray(); foreach (string x in (string[])o) a.Add(x == null ? null : JsonValue.Create(x)); return Tag("sa", a); }
		if (o is object[]) return Tag("oa", EncArray((object[])o));
		if (o is Hashtable)
		{
			JsonArray a = new JsonArray();
			foreach (KeyValuePair<object, object> kv in (Hashtable)o) a.Add(new JsonArray(Enc(kv.Key), Enc(kv.Value)));
			return Tag("h", a);
		}
		// An unsupported type is logged and sent as null in this stub, while Photon's serializer
		// throws for it.
		Debug.LogError("Photon: cannot send a value of type " + o.GetType().FullName);
		return null;
	}

	public static object Dec(JsonNode n)
	{
		if (n == null) return null;
		JsonObject o = n as JsonObject;
		if (o == null)
		{
			JsonValue v = (JsonValue)n;
			bool b;
			if (v.TryGetValue(out b)) return b;
			string s;
			if (v.TryGetValue(out s)) return s;
			return v.GetValue<double>();
		}
		foreach (KeyValuePair<string, JsonNode> kv in o)
		{
			JsonNode x = kv.Value;
			switch (kv.Key)
			{
				case "i": return x.GetValue<int>();
				case "f": return ReadFloat(x);
				case "d": return ReadDouble(x);
				case "b": return (byte)x.GetValue<int>();
				case "l": return x.GetValue<long>();
				case "v3": return new Vector3(ReadFloat(x[0]), ReadFloat(x[1]), ReadFloat(x[2]));
				case "q": return new Quaternion(ReadFloat(x[0]), ReadFloat(x[1]), ReadFloat(x[2]), ReadFloat(x[3]));
				case "v2": return new Vector2(ReadFloat(x[0]), ReadFloat(x[1]));
				case "p":
					{
						int id = x.GetValue<int>();
						PhotonPlayer p = PhotonPlayer.Find(id);
						return p ?? new PhotonPlayer(false, id, "");
					}
				case "ia": return Ints(x);
				case "fa": { JsonArray a = x.AsArray(); float[] r = new float[a.Count]; for (int i = 0; i < r.Length; i++) r[i] = ReadFloat(a[i]); return r; }
				case "sa": { JsonArray a = x.AsArray(); string[] r = new string[a.Count]; for (int i = 0; i < r.Length; i++) r[i] = a[i] == null ? null : a[i].GetValue<string>(); return r; }
				case "oa": return DecArray(x);
				case "h":
					{
						Hashtable h = new Hashtable();
						foreach (JsonNode pair in x.AsArray()) h[Dec(pair[0])] = Dec(pair[1]);
						return h;
					}
			}
		}
		return null;
	}

	public static JsonArray Ints(int[] items)
	{
		JsonArray a = new JsonArray();
		foreach (int x in items) a.Add(JsonValue.Create(x));
		return a;
	}

	public static int[] Ints(JsonNode n)
	{
		JsonArray a = n.AsArray();
		int[] r = new int[a.Count];
		for (int i = 0; i < r.Length; i++) r[i] = a[i].GetValue<int>();
		return r;
	}

	public static JsonArray EncArray(object[] items)
	{
		JsonArray a = new JsonArray();
		if (items != null) foreach (object x in items) a.Add(Enc(x));
		return a;
	}

	public static object[] DecArray(JsonNode n)
	{
		if (n == null) return null;
		JsonArray a = n.AsArray();
		object[] r = new object[a.Count];
		for (int i = 0; i < r.Length; i++) r[i] = Dec(a[i]);
		return r;
	}

	/// <summary>Custom properties: string keys, a null value removes the key.</summary>
	public static JsonObject EncProps(Hashtable h)
	{
		JsonObject o = new JsonObject();
		if (h != null) foreach (KeyValuePair<object, object> kv in h) o[kv.Key.ToString()] = Enc(kv.Value);
		return o;
	}

	public static Hashtable DecProps(JsonNode n)
	{
		Hashtable h = new Hashtable();
		if (n is JsonObject) foreach (KeyValuePair<string, JsonNode> kv in (JsonObject)n) h[kv.Key] = Dec(kv.Value);
		return h;
	}

	static JsonObject Tag(string tag, JsonNode value)
	{
		JsonObject o = new JsonObject();
		o[tag] = value;
		return o;
	}

	static JsonNode WriteFloat(float f)
	{
		return float.IsFinite(f) ? JsonValue.Create(f) : JsonValue.Create(f.ToString("R", CultureInfo.InvariantCulture));
	}

	static JsonNode WriteDouble(double d)
	{
		return double.IsFinite(d) ? JsonValue.Create(d) : JsonValue.Create(d.ToString("R", CultureInfo.InvariantCulture));
	}

	static float ReadFloat(JsonNode n)
	{
		string s;
		if (((JsonValue)n).TryGetValue(out s)) return float.Parse(s, CultureInfo.InvariantCulture);
		return n.GetValue<float>();
	}

	static double ReadDouble(JsonNode n)
	{
		string s;
		if (((JsonValue)n).TryGetValue(out s)) return double.Parse(s, CultureInfo.InvariantCulture);
		return n.GetValue<double>();
	}
}
