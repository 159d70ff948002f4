using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Holds the player's match choices from LOGIN on (region, room settings, loadout, single-player
/// setup) and survives every scene load. A second copy, made when LOGIN loads again, removes
/// itself so the first one and its choices stay.
/// </summary>
public class ConnectMenu : MonoBehaviour
{
	public static ConnectMenu instance;

	/// <summary>
	/// True while connected to a region; ServerChose clears it on a disconnect.
	/// </summary>
	public static bool chooseserve;

	/// <summary>
	/// PUN keeps players of another version apart, so this matches ServerChose.GameVersion.
	/// </summary>
	public string GameVersion = "2.0";
	public string regionConnected;

	public RoomInfo[] allRooms = new RoomInfo[0];

	public string newRoomName = "Room";

	/// <summary>
	/// Weapons taken into a match, at most four. WeaponSlot edits it and saves the choice as
	/// "loadoutslot_id" = id (or -1 when cleared), id being the weapon's index in GameWeapons.
	/// </summary>
	public List<Weapon> Loadout = new List<Weapon>();

	// Multiplayer room creation
	public int selectedMap;
	public List<map> allMaps = new List<map>();
	/// <summary>
	/// Round lengths in minutes; roundDuration is an index into it.
	/// </summary>
	public List<int> timeOptions = new List<int>() { 5, 10, 15, 20, 30 };
	public int roundDuration = 1;
	public List<int> maxPlayersOptions = new List<int>() { 2, 4, 6, 8, 10, 12, 16 };
	/// <summary>
	/// An index into maxPlayersOptions for the TDM/DM/Zombies picker, the player count itself
	/// when set by the WaveZombies picker.
	/// </summary>
	public int maxPlayers = 3;

	/// <summary>
	/// Multiplayer: "TDM", "DM", "Zombies", "WaveZombies". Single player: "SpFind Object",
	/// "SpKill a number of zombies", "SpTime", "SpWave".
	/// </summary>
	public string gameMode = "TDM";

	// Single player setup
	public string enemyType = "";
	public int maxAi = 4;
	public int objectsToFind = 5;
	public int zombiesToKill = 20;
	/// <summary>
	/// Minutes.
	/// </summary>
	public int MatchTime = 5;

	public bool isRoomRestarting;
	public Dictionary<string, string> lastSpMatchDetail = new Dictionary<string, string>();

	public bool promptLoginOnce;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);

		if (PlayerPrefs.HasKey("RoomName") && !string.IsNullOrEmpty(PlayerPrefs.GetString("RoomName")))
		{
			newRoomName = PlayerPrefs.GetString("RoomName");
		}
	}

	void Start()
	{
		RebuildLoadout();
	}

	/// <summary>
	/// Puts back every weapon whose slot was saved as chosen; a slot saved as -1 or never saved is
	/// left out.
	/// </summary>
	public void RebuildLoadout()
	{
		if (!GameResources.instance)
		{
			return;
		}

		Loadout.Clear();
		List<Weapon> weapons = GameResources.instance.GameWeapons;
		for (int i = 0; i < weapons.Count; i++)
		{
			if (PlayerPrefs.GetInt("loadoutslot_" + i, -1) == i && Loadout.Count < 4)
			{
				Loadout.Add(weapons[i]);
			}
		}
	}

	/// <summary>
	/// Creates a room from the choices made in the lobby: name, player cap (a count in WaveZombies,
	/// an index into maxPlayersOptions otherwise), round time, mode, map, password and version; the
	/// first four properties are listed in the lobby.
	/// </summary>
	public void CreateRoom()
	{
		if (Loadout.Count == 0)
		{
			Feedback.instance.Loading.SetActive(false);
			Feedback.ShowPopup("Select at least one weapon on your loadout before entering a match!", 6);
			return;
		}

		string roomName = LobbyInterface.instance.MatchName.text.Trim();
		if (roomName.Length == 0)
			roomName = newRoomName;
		newRoomName = roomName;

		int players = gameMode == "WaveZombies" ? maxPlayers : maxPlayersOptions[Mathf.Clamp(maxPlayers, 0, maxPlayersOptions.Count - 1)];

		RoomOptions options = new RoomOptions();
		options.maxPlayers = players;
		options.customRoomProperties = new ExitGames.Client.Photon.Hashtable() {
			{ "GameMode", gameMode },
			{ "MapName", allMaps[selectedMap].mapName },
			{ "Password", LobbyInterface.instance.MatchPassword.text },
			{ "Version", VersionChecker.instance.currentVersion },
			{ "RoundTime", timeOptions[roundDuration] }
		};
		options.customRoomPropertiesForLobby = new string[] { "GameMode", "MapName", "Password", "Version" };

		PhotonNetwork.CreateRoom(roomName, options, TypedLobby.Default);
	}

	// ---- PUN callbacks ----

	void OnConnectedToMaster()
	{
		PhotonNetwork.JoinLobby();
	}

	void OnJoinedLobby()
	{
		bool wasChoosing = !chooseserve;
		chooseserve = true;

		Feedback.ClosePopup();
		Feedback.instance.Loading.SetActive(false);

		Account account = Authentication.instance.MyAccount;
		if (!account.IsGuest && !string.IsNullOrEmpty(PlayerPrefs.GetString("CustomName")))
			PhotonNetwork.player.name = PlayerPrefs.GetString("CustomName");
		else if (account.IsGuest && !string.IsNullOrEmpty(PlayerPrefs.GetString("GuestName")))
			PhotonNetwork.player.name = PlayerPrefs.GetString("GuestName");
		else
			PhotonNetwork.player.name = account.username.Split('@')[0];

		// From LOGIN, and after a region change, the lobby scene is (re)loaded; OnLevelWasLoaded fills it.
		string scene = SceneManager.GetActiveScene().name;
		if (scene == "LOGIN" || (scene == "Main" && wasChoosing))
			Application.LoadLevel("Main");
		else if (LobbyInterface.instance)
			FeedLobby();
	}

	void OnReceivedRoomListUpdate()
	{
		allRooms = PhotonNetwork.GetRoomList();

		// The Find list follows, unless a password is being typed into one of its rows.
		if (!LobbyInterface.instance || !LobbyInterface.instance.Find.activeInHierarchy)
			return;
		foreach (MatchSpot spot in FindObjectsOfType<MatchSpot>())
			if (spot.PassObject.activeInHierarchy)
				return;
		LobbyInterface.instance.FeedMatchList();
	}

	void OnJoinedRoom()
	{
		Room room = PhotonNetwork.room;
		if (room.customProperties["GameMode"] != null)
			gameMode = (string)room.customProperties["GameMode"];

		string mapName = (string)room.customProperties["MapName"];
		map chosen = allMaps.Find(m => m.mapName == mapName);
		PhotonNetwork.LoadLevel(chosen != null && !string.IsNullOrEmpty(chosen.sceneName) ? chosen.sceneName : mapName);
	}

	void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		Feedback.instance.Loading.SetActive(false);
		Feedback.ShowPopup("Could not create the room: " + codeAndMsg[1], 3);
	}

	void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		Feedback.instance.Loading.SetActive(false);
		Feedback.ShowPopup("Could not join the room: " + codeAndMsg[1], 3);
	}

	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		Feedback.instance.Loading.SetActive(false);
		Feedback.ShowPopup("Could not connect to the region: " + cause, 4);
	}

	void OnConnectionFail(DisconnectCause cause)
	{
		Feedback.instance.Loading.SetActive(false);
		Feedback.ShowPopup("Connection lost: " + cause, 4);
	}

	void OnDisconnectedFromPhoton()
	{
		chooseserve = false;
		if (!PhotonNetwork.connecting)
			Feedback.instance.Loading.SetActive(false);
	}

	void OnLevelWasLoaded(int level)
	{
		if (instance != this)
			return;
		if (SceneManager.GetActiveScene().name == "Main" && LobbyInterface.instance)
			FeedLobby();
		// The loading screen the previous scene opened ends with the load.
		Feedback.ClosePopup();
		Feedback.instance.Loading.SetActive(false);
	}

	void FeedLobby()
	{
		LobbyInterface.instance.Feed();
		LobbyInterface.instance.FeedMatchList();
	}
}
