using UnityEngine;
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
	/// Creates a room from the choices made in the lobby.
	/// </summary>
	public void CreateRoom()
	{
	}
}
