using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The match manager of a multiplayer map: teams, player data, scores, the round and the
/// local player's spawn. Single-player maps hold it too, but disabled, so scripts tell the
/// two apart by isActiveAndEnabled; instance is set in Awake either way.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class RoomMultiplayerMenu : MonoBehaviour
{
	public static RoomMultiplayerMenu instance;

	/// <summary>
	/// The local player's spawned object, null while not spawned.
	/// </summary>
	public GameObject Player;

	public Team team_1 = new Team() { teamName = "SWAT" };
	public Team team_2 = new Team() { teamName = "Mercenary" };

	public int team1Count, team2Count;
	public int team1Score, team2Score;

	public string gameMode = "TDM";

	public bool isPaused;
	public bool roundEnded;
	public bool gameOver;
	public string leadingPlayer;

	public GameObject weaponsAvailableGrid;
	public GameObject buyMenu;
	public GameObject buyGunMenu;
	public GameObject roomCamera;
	public GameObject rankUpText;
	public GameObject gameOverUiWave;

	public Text grenadeCountText;
	public Text ammoText;

	public AudioClip waveMultiplayerWinSound;

	/// <summary>
	/// Score rows by player name.
	/// </summary>
	public Dictionary<string, PlayerData> playerData = new Dictionary<string, PlayerData>();

	public bool AllowVehicleStealing;
	/// <summary>
	/// One live vehicle per kind for the local player: VehicleDetector refuses a second one.
	/// </summary>
	public List<VehicleKind> ActiveVehicles = new List<VehicleKind>();

	void Awake()
	{
		instance = this;

		if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties["GameMode"] != null)
		{
			gameMode = PhotonNetwork.room.customProperties["GameMode"].ToString();

			if (gameMode == "Zombies" || gameMode == "WaveZombies")
			{
				team_1.teamName = "Humans";
				team_2.teamName = "Zombies";
			}
		}
	}

	/// <summary>
	/// Spawns the local player on the given team.
	/// </summary>
	public void SpawnPlayer(string team)
	{
	}

	/// <summary>
	/// Moves the local player to the given team.
	/// </summary>
	public void SwapTeams(string team)
	{
	}

	/// <summary>
	/// True when joining the given team would leave the teams unbalanced.
	/// </summary>
	public bool IsDisbalanced(string team)
	{
		return false;
	}

	/// <summary>
	/// Sent by SendMessage once the local player joined a team.
	/// </summary>
	public void PlayerJoinedTeam(string team)
	{
	}

	public void RemoveActiveVehicle(string kind)
	{
		ActiveVehicles.RemoveAll(v => v.name == kind);
	}

	public void ShowGameOverUIWave(bool show)
	{
		if (gameOverUiWave)
			gameOverUiWave.SetActive(show);
	}

	/// <summary>
	/// Ends the match for this client.
	/// </summary>
	public void GameOver()
	{
		gameOver = true;
	}

	/// <summary>
	/// Starts the match again after the given seconds.
	/// </summary>
	public IEnumerator Restart(int seconds)
	{
		yield return new WaitForSeconds(seconds);
	}
}
