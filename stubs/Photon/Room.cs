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

	public bool removedFromList;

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
	public string Name { get { return nameField; } }
	public virtual int playerCount { get { return playerCountField; } }
	public int PlayerCount { get { return playerCount; } }
	public virtual int maxPlayers { get { return maxPlayersField; } set { maxPlayersField = value; } }
	public int MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }
	public virtual bool open { get { return openField; } set { openField = value; } }
	public bool IsOpen { get { return open; } set { open = value; } }
	public virtual bool visible { get { return visibleField; } set { visibleField = value; } }
	public bool IsVisible { get { return visible; } set { visible = value; } }
	public Hashtable customProperties { get { return customPropertiesField; } }
	public Hashtable CustomProperties { get { return customPropertiesField; } }

	public override string ToString()
	{
		return "Room: '" + nameField + "' " + (visibleField ? "visible" : "hidden") + "," + (openField ? "open" : "closed") + " " + playerCount + "/" + maxPlayersField;
	}
}

public class Room : RoomInfo
{
	internal string[] lobbyKeys = new string[0];

	internal Room(string name, int maxPlayers, bool open, bool visible, Hashtable props, string[] lobbyKeys)
		: base(name, 0, maxPlayers, open, visible, props)
	{
		this.lobbyKeys = lobbyKeys ?? new string[0];
	}

	public override int playerCount { get { return PhotonNetwork.playerList.Length; } }

	public override int maxPlayers
	{
		get { return maxPlayersField; }
		set { maxPlayersField = value; PhotonNetwork.SendRoomInfo("max", value); }
	}

	public override bool open
	{
		get { return openField; }
		set { openField = value; PhotonNetwork.SendRoomInfo("open", value); }
	}

	public override bool visible
	{
		get { return visibleField; }
		set { visibleField = value; PhotonNetwork.SendRoomInfo("visible", value); }
	}

	public string[] propertiesListedInLobby { get { return lobbyKeys; } }

	internal void SetOpenVisibleMax(bool open, bool visible, int max)
	{
		openField = open;
		visibleField = visible;
		maxPlayersField = max;
	}

	/// <summary>Merges the properties locally at once and sends them to the other clients.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null) return;
		PhotonPlayer.MergeProperties(customPropertiesField, propertiesToSet);
		PhotonNetwork.SendRoomProperties(propertiesToSet);
		PhotonNetwork.SendCallback("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}

	public void SetPropertiesListedInLobby(string[] propsListedInLobby)
	{
		lobbyKeys = propsListedInLobby ?? new string[0];
		PhotonNetwork.SendLobbyKeys(lobbyKeys);
	}
}

public class RoomOptions
{
	public int maxPlayers;
	public bool isOpen = true;
	public bool isVisible = true;
	public bool cleanupCacheOnLeave = true;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby = new string[0];
	public bool publishUserId;

	public int MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }
	public bool IsOpen { get { return isOpen; } set { isOpen = value; } }
	public bool IsVisible { get { return isVisible; } set { isVisible = value; } }
	public bool CleanupCacheOnLeave { get { return cleanupCacheOnLeave; } set { cleanupCacheOnLeave = value; } }
	public Hashtable CustomRoomProperties { get { return customRoomProperties; } set { customRoomProperties = value; } }
	public string[] CustomRoomPropertiesForLobby { get { return customRoomPropertiesForLobby; } set { customRoomPropertiesForLobby = value; } }
	public bool PublishUserId { get { return publishUserId; } set { publishUserId = value; } }
}

public class TypedLobby
{
	public string Name = "";
	public LobbyType Type = LobbyType.Default;

	public static readonly TypedLobby Default = new TypedLobby();

	public TypedLobby() { }

	public TypedLobby(string name, LobbyType type)
	{
		Name = name ?? "";
		Type = type;
	}

	public bool IsDefault { get { return string.IsNullOrEmpty(Name) && Type == LobbyType.Default; } }

	public override string ToString() { return "lobby '" + Name + "'[" + Type + "]"; }
}
