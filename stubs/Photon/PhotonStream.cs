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
	public int Count { get { return data.Count; } }

	public void SendNext(object obj)
	{
		if (!write) { Debug.LogError("PhotonStream: SendNext while reading"); return; }
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (write) { Debug.LogError("PhotonStream: ReceiveNext while writing"); return null; }
		// Reading past the end gives null in this stub, while PUN's stream throws.
		return readIndex < data.Count ? data[readIndex++] : null;
	}

	public object[] ToArray() { return data.ToArray(); }
}

public struct PhotonMessageInfo
{
	readonly int timeInt;
	public readonly PhotonPlayer sender;

	public PhotonMessageInfo(PhotonPlayer player, int timestamp)
	{
		sender = player;
		timeInt = timestamp;
	}

	/// <summary>Server time (seconds) when the message was sent.</summary>
	public double timestamp { get { return (uint)timeInt / 1000.0; } }

	public override string ToString()
	{
		return string.Format("[PhotonMessageInfo: Sender='{0}' Senttime={1}]", sender, timestamp);
	}
}
