// Stand-in for PUN's room types: RoomInfo (a lobby list entry), Room (the joined room), RoomOptions and TypedLobby.
using ExitGames.Client.Photon;

public class RoomInfo
{
	protected string nameField;
	protected int playerCountField;
	protected int maxPlayersField;
	protected bool openField = true;
	protected bool visibleField = true;
	protected Hashtable customPropertiesField = new Hashtable();

	internal RoomInfo(string name, int playerCount, int maxPlayers, bool open, bool visible, Hashtable props)
	{
		nameField = name;
		playerCountField = playerCount;
		maxPlayersField = maxPlayers;
		openField = open;
		visibleField = visible;
		customPropertiesField = props ?? new Hashtable();
	}

	public string name { get { return nameField; } }
	public virtual int playerCount { get { return playerCountField; } }
	public virtual int maxPlayers { get { return maxPlayersField; } }
	public Hashtable customProperties { get { return customPropertiesField; } }

	public override string ToString()
	{
		return "Room: '" + nameField + "' " + (visibleField ? "visible" : "hidden") + "," + (openField ? "open" : "closed") + " " + playerCount + "/" + maxPlayersField;
	}
}

public class Room : RoomInfo
{
	internal Room(string name, int maxPlayers, bool open, bool visible, Hashtable props)
		: base(name, 0, maxPlayers, open, visible, props)
	{
	}

	public override int playerCount { get { return PhotonNetwork.playerList.Length; } }

	/// <summary>Merges the properties locally at once and sends them to the other clients.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null) return;
		// This stub ignores expectedValues and webForward, so even a compare-and-set call merges
		// at once; PUN, given expectedValues, leaves the local copy alone until the server
		// confirms.
		PhotonPlayer.MergeProperties(customPropertiesField, propertiesToSet);
		PhotonNetwork.SendRoomProperties(propertiesToSet);
		PhotonNetwork.SendCallback("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}
}

public class RoomOptions
{
	public int maxPlayers;
	public bool isOpen = true;
	public bool isVisible = true;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby = new string[0];
}

public class TypedLobby
{
	public string Name = "";
	public LobbyType Type = LobbyType.Default;

	public static readonly TypedLobby Default = new TypedLobby();

	public TypedLobby() { }

	public override string ToString() { return "lobby '" + Name + "'[" + Type + "]"; }
}
