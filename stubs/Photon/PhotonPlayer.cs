// Stand-in for PUN's PhotonPlayer: one player of the room (or the local player out of a room), with a name and custom properties.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	public readonly bool isLocal;
	int actorId;
	string nameField = "";
	public Hashtable customProperties = new Hashtable();

	public PhotonPlayer(bool isLocal, int actorId, string name)
	{
		this.isLocal = isLocal;
		this.actorId = actorId;
		this.nameField = name ?? "";
	}

	public int ID { get { return actorId; } }

	internal void SetId(int id) { actorId = id; }

	public string name
	{
		get { return nameField; }
		set
		{
			if (nameField == value) return;
			nameField = value ?? "";
			if (isLocal) PhotonNetwork.SendLocalName();
		}
	}

	internal void SetNameFromServer(string n) { nameField = n ?? ""; }

	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

	/// <summary>Merges the properties (a null value removes the key); in a room they go to every client.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null) return;
		MergeProperties(customProperties, propertiesToSet);
		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.SendPlayerProperties(this, propertiesToSet);
			PhotonNetwork.SendCallback("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
		}
	}

	internal static void MergeProperties(Hashtable target, Hashtable changes)
	{
		foreach (KeyValuePair<object, object> kv in changes)
		{
			if (kv.Value == null) target.Remove(kv.Key);
			else target[kv.Key] = kv.Value;
		}
	}

	public static PhotonPlayer Find(int ID)
	{
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
			if (p.ID == ID) return p;
		return null;
	}

	public override string ToString()
	{
		return "#" + actorId.ToString("00") + " '" + nameField + "'" + (isMasterClient ? "(master)" : "");
	}
}
