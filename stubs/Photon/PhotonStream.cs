// Stand-in for PUN's PhotonStream (the values an observed component writes and reads in OnPhotonSerializeView) and PhotonMessageInfo.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int readIndex;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return write; } }
	public bool isReading { get { return !write; } }
	public int Count { get { return data.Count; } }

	public void SendNext(object obj)
	{
		if (!write) { Debug.LogError("PhotonStream: SendNext while reading"); return; }
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (write) { Debug.LogError("PhotonStream: ReceiveNext while writing"); return null; }
		return readIndex < data.Count ? data[readIndex++] : null;
	}

	public object PeekNext()
	{
		return !write && readIndex < data.Count ? data[readIndex] : null;
	}

	public void Serialize(ref int v) { if (write) SendNext(v); else v = (int)ReceiveNext(); }
	public void Serialize(ref float v) { if (write) SendNext(v); else v = (float)ReceiveNext(); }
	public void Serialize(ref bool v) { if (write) SendNext(v); else v = (bool)ReceiveNext(); }
	public void Serialize(ref string v) { if (write) SendNext(v); else v = (string)ReceiveNext(); }
	public void Serialize(ref Vector3 v) { if (write) SendNext(v); else v = (Vector3)ReceiveNext(); }
	public void Serialize(ref Quaternion v) { if (write) SendNext(v); else v = (Quaternion)ReceiveNext(); }

	public object[] ToArray() { return data.ToArray(); }
}

public struct PhotonMessageInfo
{
	readonly int timeInt;
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
	{
		sender = player;
		timeInt = timestamp;
		photonView = view;
	}

	/// <summary>Server time (seconds) when the message was sent.</summary>
	public double timestamp { get { return (double)(uint)timeInt / 1000.0; } }

	public override string ToString()
	{
		return string.Format("[PhotonMessageInfo: Sender='{0}' Senttime={1}]", sender, timestamp);
	}
}
