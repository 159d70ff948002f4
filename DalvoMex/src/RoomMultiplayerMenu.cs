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

	/// <summary>
	/// Seconds left in the round (the HUD's Time).
	/// </summary>
	public float roundTimeLeft;
	/// <summary>
	/// Seconds from the round's end to the next round.
	/// </summary>
	public int restartDelay = 10;
	/// <summary>
	/// Seconds before a dead player comes back by himself (DM and Zombies; TDM players join again
	/// from the scoreboard).
	/// </summary>
	public float respawnDelay = 3f;

	float rankUpTimer;
	float pingTimer;
	bool hadHumans;
	bool hadSurvivors;
	string waveResult = "All waves cleared: the survivors win!";
	double endedRoundStart = -1;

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

	void Start()
	{
		if (PhotonNetwork.room == null)
			return;

		// A fresh row for this map: no team yet, no kills or deaths, the account's level.
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
			{ "TeamName", null }, { "Kills", 0 }, { "Deaths", 0 },
			{ "level", Authentication.instance ? Authentication.instance.MyAccount.level : 1 },
			{ "Ping", PhotonNetwork.GetPing() } }, null, false);

		// The first player on the map starts the round clock.
		if (PhotonNetwork.isMasterClient && PhotonNetwork.room.customProperties["RoundStart"] == null)
			StartRoundClock();

		foreach (PhotonPlayer p in PhotonNetwork.playerList)
		{
			SyncPlayer(p);
		}
		if (IngameInterface.instance)
			IngameInterface.instance.UpdatePlayerCount();

		if (roomCamera)
			roomCamera.SetActive(true);

		if (gameMode == "DM")
			StartCoroutine(RespawnAfter(0f));
		else if (gameMode == "Zombies")
			ShowZombiesChooser();
		else if (gameMode == "WaveZombies")
			ShowWaveChooser();
	}

	/// <summary>
	/// The round's length in seconds, from the room's "RoundTime" (minutes), else the creator's
	/// choice in ConnectMenu.
	/// </summary>
	public float RoundLength()
	{
		object minutes = PhotonNetwork.room != null ? PhotonNetwork.room.customProperties["RoundTime"] : null;
		if (minutes != null)
			return System.Convert.ToSingle(minutes) * 60f;
		if (ConnectMenu.instance && ConnectMenu.instance.roundDuration >= 0 && ConnectMenu.instance.roundDuration < ConnectMenu.instance.timeOptions.Count)
			return ConnectMenu.instance.timeOptions[ConnectMenu.instance.roundDuration] * 60f;
		return 600f;
	}

	void StartRoundClock()
	{
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
			{ "RoundStart", PhotonNetwork.time }, { "Team1Score", 0 }, { "Team2Score", 0 } });
	}

	void Update()
	{
		if (PhotonNetwork.room == null || IngameInterface.instance == null)
			return;

		ExitGames.Client.Photon.Hashtable room = PhotonNetwork.room.customProperties;
		if (room["Team1Score"] != null)
		{
			team1Score = (int)room["Team1Score"];
		}
		if (room["Team2Score"] != null)
		{
			team2Score = (int)room["Team2Score"];
		}

		// The clock runs from the master's "RoundStart"; a round ended here waits for the next one.
		if (room["RoundStart"] != null && !roundEnded && !gameOver && gameMode != "WaveZombies" && (double)room["RoundStart"] != endedRoundStart)
		{
			roundTimeLeft = Mathf.Max(0f, RoundLength() - (float)(PhotonNetwork.time - (double)room["RoundStart"]));
			hadHumans |= gameMode == "Zombies" && team1Count > 0;
			if (roundTimeLeft <= 0f || (hadHumans && team1Count == 0 && team2Count > 0))
			{
				endedRoundStart = (double)room["RoundStart"];
				EndRound();
			}
		}

		UpdateHud();
		if (gameMode == "WaveZombies")
			WaveUpdate();

		if (CFInput.GetKeyDown(KeyCode.Escape) && !roundEnded)
		{
			if (IngameInterface.instance.curScreen != 0)
				IngameInterface.instance.SetScreen(0);
			else if (Player)
			{
				weaponsAvailableGrid.SetActive(true);
				IngameInterface.instance.SetScreen(-1);
			}
			else
				IngameInterface.instance.SetScreen(1);
		}

		if (rankUpText && rankUpText.activeSelf && (rankUpTimer += Time.deltaTime) > 3f)
		{
			rankUpText.SetActive(false);
			rankUpTimer = 0;
		}

		if ((pingTimer += Time.deltaTime) > 5f)
		{
			pingTimer = 0;
			if (!Equals(PhotonNetwork.player.customProperties["Ping"], PhotonNetwork.GetPing()))
				PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "Ping", PhotonNetwork.GetPing() } }, null, false);
		}
	}

	void UpdateHud()
	{
		IngameInterface ui = IngameInterface.instance;
		string clock = Mathf.FloorToInt(roundTimeLeft / 60f).ToString("00") + ":" + Mathf.FloorToInt(roundTimeLeft % 60f).ToString("00");
		leadingPlayer = LeadingPlayer();

		if (ui.Time)
		{
			ui.Time.text = clock;
		}
		if (ui.TimeDM)
		{
			ui.TimeDM.text = clock;
		}
		if (ui.TeamAScore)
		{
			ui.TeamAScore.text = team1Score.ToString();
		}
		if (ui.TeamBScore)
		{
			ui.TeamBScore.text = team2Score.ToString();
		}
		if (ui.BestPlayerScore)
		{
			ui.BestPlayerScore.text = leadingPlayer;
		}
		if (ui.BestPlayerKills)
		{
			ui.BestPlayerKills.text = (playerData.ContainsKey(leadingPlayer) ? playerData[leadingPlayer].kills : 0).ToString();
		}

		// The plates over the others carry their name and rank.
		if (NameplatesHandler.instance)
			foreach (Nameplate n in NameplatesHandler.instance.NamePlates)
			{
				if (n.plateUI && n.plateUI.GetComponent<Text>())
				{
					n.plateUI.GetComponent<Text>().text = n.player.name;
					Image rank = n.plateUI.GetComponentInChildren<Image>(true);
					if (rank && n.player.customProperties["level"] != null)
						rank.sprite = GameResources.instance.GetRankSpriteByLevel((int)n.player.customProperties["level"]);
				}
			}
	}

	/// <summary>
	/// The player with the most kills (fewer deaths break a tie); empty when nobody plays.
	/// </summary>
	public string LeadingPlayer()
	{
		PlayerData best = null;
		foreach (PlayerData pd in playerData.Values)
		{
			if (best == null || pd.kills > best.kills || (pd.kills == best.kills && pd.deaths < best.deaths))
				best = pd;
		}
		return best == null ? "" : best.name;
	}

	/// <summary>
	/// Keeps the player's row (PlayerData, its scoreboard slot, the team counts) in step with his
	/// properties: TeamName, Kills, Deaths, level and Ping.
	/// </summary>
	public void SyncPlayer(PhotonPlayer p)
	{
		if (IngameInterface.instance == null)
			return;

		ExitGames.Client.Photon.Hashtable h = p.customProperties;
		string team = h["TeamName"] as string;
		int kills = h["Kills"] != null ? (int)h["Kills"] : 0;
		int deaths = h["Deaths"] != null ? (int)h["Deaths"] : 0;
		int level = h["level"] != null ? (int)h["level"] : 1;
		int ping = h["Ping"] != null ? (int)h["Ping"] : 0;

		PlayerData pd;
		playerData.TryGetValue(p.name, out pd);

		if (team == null)
		{
			if (pd != null)
				RemovePlayer(pd);
			return;
		}

		if (pd == null)
		{
			playerData[p.name] = new PlayerData(p.name, team, kills, deaths, level, ping);
			if (gameMode == "Zombies" && team == team_2.teamName && team2Count == 1 && IngameInterface.instance.firstZombieSound && Audio.instance)
				Audio.instance.PlaySound(IngameInterface.instance.firstZombieSound, 1, transform.position);
			return;
		}

		pd.level = level;
		pd.ping = ping;
		if (pd.teamName != team)
			pd.teamName = team;
		if (pd.kills != kills)
			pd.kills = kills;
		if (pd.deaths != deaths)
			pd.deaths = deaths;
		if (pd.scorePlayerSlot)
		{
			pd.scorePlayerSlot.Ping.text = ping + "ms";
			pd.scorePlayerSlot.RankSprite.sprite = GameResources.instance.GetRankSpriteByLevel(level);
		}
	}

	/// <summary>
	/// Takes a player off the board: his team count falls, his slot and row go.
	/// </summary>
	void RemovePlayer(PlayerData pd)
	{
		if (pd.teamName == team_1.teamName)
			team1Count--;
		else if (pd.teamName == team_2.teamName)
			team2Count--;
		IngameInterface.instance.PlayerLeft(pd);
		playerData.Remove(pd.name);
		IngameInterface.instance.UpdatePlayerCount();
	}

	void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		SyncPlayer((PhotonPlayer)playerAndUpdatedProps[0]);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer other)
	{
		PlayerData pd;
		if (playerData.TryGetValue(other.name, out pd))
			RemovePlayer(pd);
	}

	/// <summary>
	/// The prefab name picked with CharacterSelect for the team (DM uses the Humans pick).
	/// </summary>
	public string SelectedCharacter(string team)
	{
		string key;
		if (gameMode == "DM" || team == "Humans")
			key = "Humans_SelectedCharacter";
		else if (team == "Zombies")
			key = "Zombies_SelectedCharacter";
		else if (team == team_2.teamName)
			key = "Team2_SelectedCharacter";
		else
			key = "Team1_SelectedCharacter";

		string fallback = "_Soldier (1)";
		if (team == "Zombies")
			fallback = "_Zombies (1)";
		else if (team == team_2.teamName && gameMode == "TDM")
			fallback = "_BatGuys (1)";
		string name = PlayerPrefs.GetString(key, fallback);
		return Resources.Load(name) != null ? name : fallback;
	}

	Transform SpawnPoint(string team)
	{
		List<Transform> points = team == team_2.teamName ? team_2.spawnPoints : team_1.spawnPoints;
		if (points.Count == 0)
			return transform;
		return points[Random.Range(0, points.Count)];
	}

	/// <summary>
	/// Spawns the local player on the given team with the character picked for it, in place of a
	/// body he may still have. Between rounds nobody spawns, so Player stays null.
	/// </summary>
	public void SpawnPlayer(string team)
	{
		if (roundEnded || gameOver)
			return;

		if (Player)
			PhotonNetwork.Destroy(Player);

		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "TeamName", team } }, null, false);

		Transform point = SpawnPoint(team);
		Player = PhotonNetwork.Instantiate(SelectedCharacter(team), point.position, point.rotation, 0);
		if (!Player)
			return;

		if (roomCamera)
			roomCamera.SetActive(false);
		isPaused = false;
		weaponsAvailableGrid.SetActive(true);
		IngameInterface.instance.SetScreen(-1);
	}

	/// <summary>
	/// Moves the local player to the given team without spawning him: his body goes and the
	/// scoreboard opens to join again.
	/// </summary>
	public void SwapTeams(string team)
	{
		if ((string)PhotonNetwork.player.customProperties["TeamName"] != team && IsDisbalanced(team))
			return;

		if (Player)
			PhotonNetwork.Destroy(Player);
		Player = null;
		if (roomCamera)
			roomCamera.SetActive(true);

		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "TeamName", team } }, null, false);

		if (!roundEnded)
			IngameInterface.instance.SetScreen(1);
	}

	/// <summary>
	/// True when the team already has more players than the other (the local player not counted),
	/// so joining it would leave the teams unbalanced. DM has no sides.
	/// </summary>
	public bool IsDisbalanced(string team)
	{
		if (gameMode == "DM")
			return false;

		string mine = (string)PhotonNetwork.player.customProperties["TeamName"];
		int team1Others = team1Count - (mine == team_1.teamName ? 1 : 0);
		int team2Others = team2Count - (mine == team_2.teamName ? 1 : 0);
		bool bigger = team == team_1.teamName ? team1Others > team2Others : team2Others > team1Others;

		if (bigger && Feedback.instance)
			Feedback.ShowPopup("Team " + team + " has more players, join the other team!", 1.5f);
		return bigger;
	}

	/// <summary>
	/// Sent by SendMessage once the local player joined a team: the first choosers close.
	/// </summary>
	public void PlayerJoinedTeam(string team)
	{
		IngameInterface ui = IngameInterface.instance;
		if (Player && gameMode != "WaveZombies")
		{
			ui.InitalCharacterChooserZombies.SetActive(false);
			ui.InitalCharacterChooserZombiesTeamHumans.SetActive(false);
			ui.InitalCharacterChooserZombiesTeamZombies.SetActive(false);
		}
		else if (Player)
		{
			// WaveZombies: the wave brought him in; the chooser and spectating end.
			ui.InitalCharacterChooserZombies.SetActive(false);
			ui.InitalCharacterChooserWeapons.SetActive(false);
			if (WaveHumanSpectatorManager.instance)
				WaveHumanSpectatorManager.instance.enabled = false;
			if (WaveZombieSpectatorManager.instance)
				WaveZombieSpectatorManager.instance.enabled = false;
		}
	}

	/// <summary>
	/// WaveZombies' first chooser: a survivor's character and the loadout, until the first wave.
	/// </summary>
	void ShowWaveChooser()
	{
		IngameInterface ui = IngameInterface.instance;
		ui.waveModeUiParent.SetActive(true);
		ui.InitalCharacterChooserZombies.SetActive(true);
		ui.InitalCharacterChooserZombiesTeamHumans.SetActive(true);
		ui.InitalCharacterChooserZombiesTeamZombies.SetActive(false);
		ui.InitalCharacterChooserWeapons.SetActive(true);
		GameResources.instance.CursorLocked = false;
	}

	/// <summary>
	/// Whether a survivor still lives (WaveHumanSpectatorManager lists every client's players).
	/// </summary>
	public bool SurvivorsLeft()
	{
		return WaveHumanSpectatorManager.instance && WaveHumanSpectatorManager.instance.players.Exists(p => p != null);
	}

	/// <summary>
	/// Once survivors have played, none left alive is the game over on every client.
	/// </summary>
	void WaveUpdate()
	{
		if (gameOver || !WaveHumanSpectatorManager.instance)
			return;
		// A player who left the room took his body along.
		WaveHumanSpectatorManager.instance.players.RemoveAll(p => p == null);
		if (SurvivorsLeft())
			hadSurvivors = true;
		else if (hadSurvivors)
			GameOver();
	}

	void ShowZombiesChooser()
	{
		IngameInterface ui = IngameInterface.instance;
		ui.InitalCharacterChooserZombies.SetActive(true);
		ui.InitalCharacterChooserZombiesTeamHumans.SetActive(true);
		ui.InitalCharacterChooserZombiesTeamZombies.SetActive(true);
		GameResources.instance.CursorLocked = false;
	}

	/// <summary>
	/// Called by PlayerDamage on the dead player's own client once his body is gone.
	/// </summary>
	public void LocalPlayerDied()
	{
		Player = null;
		if (roomCamera)
			roomCamera.SetActive(true);
		weaponsAvailableGrid.SetActive(false);

		if (roundEnded || gameOver)
			return;

		if (gameMode == "TDM")
		{
			isPaused = true;
			IngameInterface.instance.SetScreen(1);
		}
		else if (gameMode == "DM")
			StartCoroutine(RespawnAfter(respawnDelay));
		else if (gameMode == "Zombies")
		{
			// A dead human rises as a zombie.
			PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "TeamName", team_2.teamName } }, null, false);
			StartCoroutine(RespawnAfter(respawnDelay));
		}
		else if (gameMode == "WaveZombies")
		{
			// He watches the others until the next wave brings him back (its spawn sets his team
			// again); the last one ends the game.
			PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "TeamName", null } }, null, false);
			if (!SurvivorsLeft())
				GameOver();
			else if (roomCamera)
				roomCamera.SetActive(false);
		}
	}

	IEnumerator RespawnAfter(float seconds)
	{
		if (seconds > 0)
			yield return new WaitForSeconds(seconds);
		else
			yield return null;

		if (Player || roundEnded || gameOver)
			yield break;

		string team = (string)PhotonNetwork.player.customProperties["TeamName"] ?? team_1.teamName;
		SpawnPlayer(team);
		SendMessage("PlayerJoinedTeam", team, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The round's end on this client: the result screen, its sound, the account's games pushed,
	/// then the next round.
	/// </summary>
	public void EndRound()
	{
		if (roundEnded)
			return;

		roundEnded = true;
		roundTimeLeft = 0;
		leadingPlayer = LeadingPlayer();
		isPaused = true;
		weaponsAvailableGrid.SetActive(false);

		int played = Authentication.instance.MyAccount.gamesPlayed;
		int won = Authentication.instance.MyAccount.gamesWon;
		IngameInterface.instance.SetScreen(4);

		AudioClip clip = Authentication.instance.MyAccount.gamesWon > won ? IngameInterface.instance.WinSound
			: Authentication.instance.MyAccount.gamesPlayed > played ? IngameInterface.instance.LoseSound : IngameInterface.instance.DrawSound;
		if (Audio.instance)
			Audio.instance.PlaySound(clip, 1, transform.position, true);

		Authentication.instance.PushProgress();
		StartCoroutine(Restart(restartDelay));
	}

	/// <summary>
	/// Starts the next round on this client: scores, kills and deaths back to 0, bodies gone, and
	/// the player joins again (scoreboard in TDM, at once in DM, the chooser in Zombies).
	/// </summary>
	public void NewRound()
	{
		if (PhotonNetwork.room == null)
			return;

		if (PhotonNetwork.isMasterClient)
			StartRoundClock();

		if (Player)
			PhotonNetwork.Destroy(Player);
		Player = null;
		if (roomCamera)
			roomCamera.SetActive(true);

		string team = (string)PhotonNetwork.player.customProperties["TeamName"];
		if (gameMode == "Zombies")
			team = null;
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
			{ "Kills", 0 }, { "Deaths", 0 }, { "TeamName", team } }, null, false);

		roundEnded = false;
		gameOver = false;
		hadHumans = false;
		ShowGameOverUIWave(false);

		if (gameMode == "DM")
		{
			IngameInterface.instance.SetScreen(-1);
			StartCoroutine(RespawnAfter(0f));
		}
		else if (gameMode == "Zombies")
		{
			IngameInterface.instance.SetScreen(-1);
			ShowZombiesChooser();
		}
		else if (gameMode == "TDM")
		{
			isPaused = true;
			IngameInterface.instance.SetScreen(1);
		}
	}

	public void RemoveActiveVehicle(string kind)
	{
		ActiveVehicles.RemoveAll(v => v.name == kind);
	}

	/// <summary>
	/// WaveZombies' game-over panel (its RestartTimer counts down to "Restarting..."): the result,
	/// the game paused, the account's progress pushed.
	/// </summary>
	public void ShowGameOverUIWave(bool show)
	{
		if (!gameOverUiWave)
			return;
		gameOverUiWave.SetActive(show);
		if (!show)
			return;

		Transform result = gameOverUiWave.transform.Find("Result");
		if (result)
			result.GetComponent<Text>().text = waveResult;
		isPaused = true;
		weaponsAvailableGrid.SetActive(false);
		IngameInterface.instance.SetScreen(-1);
		GameResources.instance.CursorLocked = false;
		if (Authentication.instance)
			Authentication.instance.PushProgress();
	}

	/// <summary>
	/// WaveZombies: no survivor left. The waves stop, the dead go on watching the zombies, the
	/// game-over panel shows and the game starts again after restartDelay seconds.
	/// </summary>
	public void GameOver()
	{
		if (gameOver)
			return;
		gameOver = true;
		if (gameMode != "WaveZombies")
			return;

		MultiplayerWaveManager waves = MultiplayerWaveManager.instance;
		if (waves)
		{
			// The manager writes this label every frame; it stops here, so the last count is written now.
			waves.survivorsAliveText.text = "Survivors alive: " + WaveHumanSpectatorManager.instance.players.Count;
			waves.enabled = false;
			waves.GetComponent<AudioSource>().Stop();
		}
		// With no zombie to watch either, spectating ends (the two would hand over to each other forever).
		WaveZombieSpectatorManager zombies = WaveZombieSpectatorManager.instance;
		if (zombies && !zombies.players.Exists(z => z != null))
		{
			if (WaveHumanSpectatorManager.instance)
				WaveHumanSpectatorManager.instance.enabled = false;
			zombies.enabled = false;
			WaveHumanSpectatorManager.instance = null;
			WaveZombieSpectatorManager.instance = null;
		}
		if (roomCamera)
			roomCamera.SetActive(true);

		waveResult = "All survivors are dead.";
		if (Audio.instance)
			Audio.instance.PlaySound(IngameInterface.instance.LoseSound, 1, transform.position, true);
		ShowGameOverUIWave(true);
		StartCoroutine(Restart(restartDelay));
	}

	/// <summary>
	/// Starts the match again after the given seconds. WaveZombies loads the map anew on every
	/// client; the master comes a second later, so its new wave clock (a buffered RPC, the old
	/// ones cleared) finds the others' new map.
	/// </summary>
	public IEnumerator Restart(int seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (gameMode != "WaveZombies")
		{
			NewRound();
			yield break;
		}

		if (PhotonNetwork.isMasterClient)
		{
			yield return new WaitForSeconds(1);
			MultiplayerWaveManager waves = MultiplayerWaveManager.instance;
			if (waves)
			{
				foreach (GameObject zombie in waves.aiAlive)
				{
					if (zombie)
						PhotonNetwork.Destroy(zombie);
				}
				PhotonNetwork.RemoveRPCs(waves.GetComponent<PhotonView>());
			}
		}
		if (Player)
			PhotonNetwork.Destroy(Player);
		Player = null;
		PhotonNetwork.LoadLevel(Application.loadedLevelName);
	}
}
