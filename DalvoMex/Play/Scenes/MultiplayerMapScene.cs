// The host's part of the multiplayer map scene files (one builder for every map of ConnectMenu.allMaps): the
// match manager with its teams and spawn points, the in-game interface with every panel it switches, the
// scoreboards, win screen, character choosers, and the player prefabs the match spawns.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
	/// <summary>
	/// Builds every multiplayer map scene with one Build method that is registered under each name
	/// in MapNames, so all maps share the same ground, spawn points, shields, camera, interface and
	/// match objects. Build first makes sure the character prefabs and GameResources exist, then
	/// lays out the map, then creates the HUD and panels into local variables and finally hands
	/// them in bulk to IngameInterface, RoomMultiplayerMenu and MultiplayerWaveManager. The room's
	/// GameMode is read once during the build, and whether it contains "Zombies" only changes the
	/// team names on the shields and the win screen. The Characters table drives both the network
	/// prefabs and the character tiles, here and in the lobby.
	/// </summary>
	public static class MultiplayerMapScene
	{
		/// <summary>
		/// The player characters: prefab name (as CharacterSelect stores it), CharacterSelect team
		/// (1 SWAT, 2 Mercenary, 3 Humans, 4 Zombies), level required, default pick.
		/// </summary>
		public static readonly (string prefab, int team, int level, bool isDefault)[] Characters =
		{
			("_Soldier (1)", 1, 1, true), ("_Soldier (2)", 1, 3, false),
			("_BatGuys (1)", 2, 1, true), ("_BatGuys (2)", 2, 3, false),
			("_Soldier (1)", 3, 1, true), ("_BatGuys (1)", 3, 1, false),
			("_Zombies (1)", 4, 1, true), ("_Zombies (2)", 4, 2, false),
		};

		/// <summary>
		/// The multiplayer maps' scene names (ConnectMenu.allMaps lists them).
		/// </summary>
		public static readonly string[] MapNames = { "Canyon", "Harbor" };

		/// <summary>
		/// Registers the builder under each map's scene name.
		/// </summary>
		public static void RegisterAll()
		{
			// Every name maps to the same Build; MapNames also feeds the lobby's map list through
			// MainScene.ConnectMenuInspector, so one array keeps both in step.
			foreach (string name in MapNames)
				Engine.RegisterScene(name, Build);
		}

		/// <summary>
		/// Order matters: RegisterPlayers runs before any Tiles call that loads the characters from
		/// Resources, and every interface object exists before IngameInterface and the managers
		/// receive references to it.
		/// </summary>
		public static void Build()
		{
			EventSystem();
			Add<Audio>(Obj("Audio"));
			Add<MenuButtonHandler>(Obj("MenuButtonHandler"));
			// GameResources is created through LoginScene only when no instance exists yet; an
			// existing one is reused.
			if (!GameResources.instance)
				LoginScene.GameResourcesObject();

			RegisterPlayers();

			// ---- the map ----
			GameObject map = Obj("Map");
			Box("Ground", map, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
			// The lava box sits on the ground near the SWAT side (x -15, z 24) and carries
			// KillPlayerIfTouch.
			Add<KillPlayerIfTouch>(Box("Lava", map, new Vector3(-15, 0.5f, 24), new Vector3(6, 1, 4)));
			// SWAT spawns on x = -15, Mercenary on x = 15, two points each.
			List<Transform> spawnA = SpawnPoints("SpawnSWAT", map, -15);
			List<Transform> spawnB = SpawnPoints("SpawnMercenary", map, 15);
			// Offline (no room) gives false; a null GameMode becomes "" and gives false; e.g.
			// "WaveZombies" contains "Zombies" and gives true, as does "Zombies".
			bool zombieMode = PhotonNetwork.room != null && ((string)PhotonNetwork.room.customProperties["GameMode"] ?? "").Contains("Zombies");
			// The shield's team string follows the mode: Humans and Zombies in zombie modes, SWAT
			// and Mercenary otherwise.
			Shield("SpawnProtectionA", map, -15, zombieMode ? "Humans" : "SWAT", Color.blue);
			Shield("SpawnProtectionB", map, 15, zombieMode ? "Zombies" : "Mercenary", Color.red);

			// The room camera looks at the origin from (0, 30, -60), above and behind the middle
			// of the map.
			Camera roomCamera = MainCamera(new Vector3(0, 30, -60));
			roomCamera.gameObject.name = "RoomCamera";
			roomCamera.transform.LookAt(Vector3.zero);

			// ---- the interface ----
			GameObject canvas = Canvas("IngameUI");
			IngameInterface ui = Add<IngameInterface>(canvas);

			GameObject hud = Panel("HUD", canvas);
			// BuildHud outputs the weapons grid and the ammo and grenade labels; they are passed
			// to RoomMultiplayerMenu further down.
			PlayerPrefab.BuildHud(hud.transform, out GameObject grid, out Text ammo, out Text grenades);
			// Both the TDM and the DM time panels are created with the false argument; the one
			// matching the mode is left to IngameInterface.
			GameObject tdm = Panel("TimeAndScoresTDM", hud, false);
			Text time = Label("Time", tdm, "");
			Text scoreA = Label("TeamAScore", tdm, "0");
			Text scoreB = Label("TeamBScore", tdm, "0");
			GameObject dm = Panel("TimeAndScoresDM", hud, false);
			Text timeDm = Label("TimeDM", dm, "");
			Text bestPlayer = Label("BestPlayerScore", dm, "");
			Text bestKills = Label("BestPlayerKills", dm, "");
			GameObject bestTeam = Panel("BestTeam", hud, false);
			Text expForKill = Label("ExpForKill", hud, "");
			expForKill.gameObject.SetActive(false);
			Text upgradePoints = Label("UpgradePoints", hud, "");
			GameObject rankUp = Label("RankUp", hud, "Rank up!").gameObject;
			rankUp.SetActive(false);
			Image crosshair = Picture("VehicleCrosshair", hud, null);
			// These three images are hidden by disabling the Image component, while the expForKill
			// and rankUp objects above are deactivated as a whole.
			crosshair.enabled = false;
			Image reloading = Picture("Reloading", hud, Sprite("HUD/reloading"));
			reloading.enabled = false;
			Image scope = Picture("VehicleScope", hud, Sprite("HUD/scope"));
			scope.enabled = false;
			GameObject popup = Obj("PopupInfoMessage", hud);
			Add<Text>(popup);
			Add<PopupInfoMessage>(popup);
			GameObject feedback = Picture("IngameFeedback", hud, Sprite("HUD/feedback")).gameObject;
			Text feedbackText = Label("Text", feedback, "");
			Text feedbackCount = Label("Count", feedback, "");
			Add<IngameFeedback>(feedback, f => { f.image = feedback.GetComponent<Image>(); f.text = feedbackText; f.count = feedbackCount; });
			// The nameplate is built with a null parent and saved as the "UI/Nameplate" prefab
			// that NameplatesHandler receives.
			GameObject plate = Label("Nameplate", null, "").gameObject;
			Picture("Rank", plate, null);
			Add<NameplateBehaviour>(plate);
			Add<NameplatesHandler>(Panel("Nameplates", hud), n => n.NameplatePrefab = Prefab("UI/Nameplate", plate));

			// Pause menu, IngameInterface.SetScreen(0).
			GameObject menu = Panel("Menu", canvas, false);
			MenuButton("Resume", menu, "Resume", ButtonAction.IngameResume, "ingame");
			MenuButton("Settings", menu, "Settings", ButtonAction.IngameSettings, "ingame");
			MenuButton("ChangeTeam", menu, "Change team", ButtonAction.IngameChangeTeam, "ingame");
			MenuButton("MyCharacter", menu, "My character", ButtonAction.MyCharacter, "ingame");
			MenuButton("MyWeapons", menu, "My weapons", ButtonAction.MyWeapons, "ingame");
			// The Scores entry carries ButtonAction.Join.
			MenuButton("Join", menu, "Scores", ButtonAction.Join, "ingame");
			MenuButton("Disconnect", menu, "Disconnect", ButtonAction.IngameDisconnect, "ingame");

			GameObject scores = Panel("Scores", canvas, false);
			// One slot prefab serves both the TDM and the deathmatch scoreboards.
			GameObject slot = ScoreSlotPrefab();
			ScoreBoard board = Add<ScoreBoard>(scores, b => b.ScorePlayerSlot = slot);
			// TeamColumn writes straight into the ScoreBoard's fields through out parameters;
			// teams get ids 0 and 1.
			TeamColumn(scores, "TeamA", 0, out board.TeamAName, out board.TeamAContent);
			TeamColumn(scores, "TeamB", 1, out board.TeamBName, out board.TeamBContent);

			GameObject scoresDm = Panel("ScoresDM", canvas, false);
			Text dmTitle = Label("Title", scoresDm, "Deathmatch");
			ScoreboardDM dmBoard = Add<ScoreboardDM>(scoresDm, b => { b.ScorePlayerSlot = slot; b.ScrollContent = Panel("Content", scoresDm).transform; });

			GameObject settings = Panel("Settings", canvas, false);
			Add<Settings>(settings, s => s.IsInGame = true);
			Text quality = Label("QualityLevel", settings, "");
			// The quality arrows are labels with a SettingsModifier, not Modifier-style objects
			// with an Image.
			Add<SettingsModifier>(Label("PrevQuality", settings, "<").gameObject, m => m.type = SettingsModifierType.PrevQual);
			Add<SettingsModifier>(Label("NextQuality", settings, ">").gameObject, m => m.type = SettingsModifierType.NextQual);
			// Range 0.1 to 10 starting at 2.5, unlike the lobby's 0 to 20 starting at 3.
			Slider sensitivity = Bar("Sensitivity", settings, 0.1f, 10, 2.5f);
			Add<SettingsModifier>(sensitivity.gameObject, m => m.type = SettingsModifierType.SetSensitivity);
			MenuButton("Back", settings, "Back", ButtonAction.IngameResume, "ingame");

			GameObject teamAButton = MenuButton("TeamAbuton", canvas, "SWAT characters", ButtonAction.TeamAbuton, "team").gameObject;
			teamAButton.SetActive(false);
			GameObject teamBButton = MenuButton("TeamBbuton", canvas, "Mercenary characters", ButtonAction.TeamBbuton, "team").gameObject;
			teamBButton.SetActive(false);

			// The character panels TeamButton switches; their tiles store the picks.
			GameObject character = Panel("Character", canvas, false);
			MenuButton("Resume", character, "Resume", ButtonAction.IngameResume, "ingame");
			// Four tile panels, teams 1, 2, 4 and 3, all handed to TeamButton, which switches
			// among them.
			GameObject teamA = Tiles(character, "TeamA", 1);
			GameObject teamB = Tiles(character, "TeamB", 2);
			GameObject zombies = Tiles(character, "Zombies", 4);
			GameObject humans = Tiles(character, "Humans", 3);
			Add<TeamButton>(Obj("TeamButton", canvas), t => { t.TeamA = teamA; t.TeamB = teamB; t.Zombies = zombies; t.Humans = humans; });

			// The first chooser of Zombies: pick a character and a side.
			GameObject chooser = Panel("InitalCharacterChooserZombies", canvas, false);
			GameObject chooseHumans = Panel("TeamHumans", chooser);
			Tiles(chooseHumans, "Content", 3);
			// Join Humans uses team id 0 and Join Zombies id 1, the same ids as the TDM columns'
			// TeamA and TeamB.
			Join(chooseHumans, "JoinHumans", "Join Humans", 0);
			GameObject chooseZombies = Panel("TeamZombies", chooser);
			Tiles(chooseZombies, "Content", 4);
			Join(chooseZombies, "JoinZombies", "Join Zombies", 1);
			GameObject chooseWeapons = Panel("InitalCharacterChooserWeapons", canvas, false);
			GameObject myWeapons = Panel("MyWeapons", canvas, false);
			LoadoutSlots(myWeapons);
			MenuButton("Resume", myWeapons, "Resume", ButtonAction.IngameResume, "ingame");

			// winText comes out of WinScreen so IngameInterface can also hold it directly.
			InGameWinScreen win = WinScreen(canvas, zombieMode, out Text winText);

			GameObject buyMenu = Panel("BuyMenu", canvas, false);
			GameObject buyGunMenu = Panel("BuyGunMenu", canvas, false);
			GameObject gameOverWave = Panel("GameOverUIWave", canvas, false);
			Label("Text", gameOverWave, "Game over");
			GameObject waveUi = Panel("WaveModeUI", canvas, false);

			// From here on, every object created above goes to its IngameInterface field.
			ui.TDMCharacterSelect = character;
			ui.bestTeamTDMText = Label("BestTeam", bestTeam, "");
			ui.TDMBestTeamKills = Label("Kills", bestTeam, "");
			ui.bestTeamTDMContainer = bestTeam;
			ui.dmScoreboardTitle = dmTitle;
			ui.expForKillText = expForKill;
			ui.upgradePointsText = upgradePoints;
			ui.WinScreen = win;
			ui.Menu = menu;
			ui.Scores = scores;
			ui.ScoresDM = scoresDm;
			ui.Settings = settings;
			ui.TeamAbuton = teamAButton;
			ui.TeamBbuton = teamBButton;
			ui.Character = character;
			ui.InitalCharacterChooserZombies = chooser;
			ui.InitalCharacterChooserZombiesTeamHumans = chooseHumans;
			ui.InitalCharacterChooserZombiesTeamZombies = chooseZombies;
			ui.InitalCharacterChooserWeapons = chooseWeapons;
			ui.MyWeapons = myWeapons;
			ui.TimeAndScoresTDM = tdm;
			ui.TimeAndScoresDM = dm;
			ui.ScoreBoard = board;
			ui.DMBoard = dmBoard;
			ui.Time = time;
			ui.TeamAScore = scoreA;
			ui.TeamBScore = scoreB;
			ui.TimeDM = timeDm;
			ui.BestPlayerScore = bestPlayer;
			ui.BestPlayerKills = bestKills;
			ui.QualityLevel = quality;
			ui.Sensitivity = sensitivity;
			ui.WinText = winText;
			ui.WinSound = Clip("Sounds/win");
			ui.LoseSound = Clip("Sounds/lose");
			ui.DrawSound = Clip("Sounds/draw");
			ui.firstZombieSound = Clip("Sounds/firstZombie");
			ui.VehicleCrosshair = crosshair;
			ui.ReloadingSprite = reloading;
			ui.VehicleScope = scope;
			ui.waveModeUiParent = waveUi;

			// ---- the match ----
			GameObject manager = Obj("RoomMultiplayerMenu");
			Add<AudioSource>(manager);
			Add<RoomMultiplayerMenu>(manager, r =>
			{
				// team_1 receives the SWAT-side points and team_2 the Mercenary-side points.
				r.team_1.spawnPoints = spawnA;
				r.team_2.spawnPoints = spawnB;
				r.roomCamera = roomCamera.gameObject;
				r.rankUpText = rankUp;
				// grid, ammo and grenades are BuildHud's outputs from the start of the interface.
				r.weaponsAvailableGrid = grid;
				r.buyMenu = buyMenu;
				r.buyGunMenu = buyGunMenu;
				r.gameOverUiWave = gameOverWave;
				r.grenadeCountText = grenades;
				r.ammoText = ammo;
				r.waveMultiplayerWinSound = Clip("Sounds/waveWin");
			});

			GameObject waveHud = Panel("WaveHUD", waveUi);
			GameObject waves = Obj("MultiplayerWaveManager");
			Add<PhotonView>(waves);
			Add<AudioSource>(waves);
			Add<MultiplayerWaveManager>(waves, w =>
			{
				// Waves are 10 apart; aiAlive and zombieWaves start as empty lists here.
				w.timeBetweenWaves = 10;
				w.timeBetweenWavesCountdownText = Label("Countdown", waveHud, "");
				w.waveMessagePopupText = Label("WaveMessage", waveHud, "");
				w.currentWaveText = Label("CurrentWave", waveHud, "");
				w.aiRemainingText = Label("AiRemaining", waveHud, "");
				w.survivorsAliveText = Label("SurvivorsAlive", waveHud, "");
				w.spectatorsText = Label("Spectators", waveHud, "");
				w.killsText = Label("Kills", waveHud, "");
				w.popup = Panel("Popup", waveHud, false);
				w.aiAlive = new List<GameObject>();
				w.zombieWaves = new List<Wave>();
				w.startWaveSound = Clip("Sounds/waveStart");
				w.endWaveSound = Clip("Sounds/waveEnd");
			});
			// Both spectator managers start disabled, each with its own HUD panel created with the
			// false argument.
			Add<WaveHumanSpectatorManager>(Obj("WaveHumanSpectatorManager"), s => { s.HUD = Panel("HumanSpectatorHUD", canvas, false); s.enabled = false; });
			Add<WaveZombieSpectatorManager>(Obj("WaveZombieSpectatorManager"), s => { s.HUD = Panel("ZombieSpectatorHUD", canvas, false); s.enabled = false; });
			// Vehicles and wave zombies are added last, once the map and the HUD exist.
			Vehicles.AddToMap(map, hud);
			WaveZombies.Build(canvas, map);
		}

		/// <summary>
		/// Two points named name1 and name2 at the given x, z = i * 4 - 2: i = 0 gives z -2, i = 1
		/// gives z 2.
		/// </summary>
		static List<Transform> SpawnPoints(string name, GameObject map, float x)
		{
			List<Transform> points = new List<Transform>();
			for (int i = 0; i < 2; i++)
			{
				GameObject p = Obj(name + (i + 1), map);
				p.transform.position = new Vector3(x, 0, i * 4 - 2);
				points.Add(p.transform);
			}
			return points;
		}

		// A team's spawn shield: enemy shots stop on it (it flashes), its own team's pass.
		static void Shield(string name, GameObject map, float x, string team, Color color)
		{
			// An 8x4x8 box centred at y 2 spans the ground up to y 4 around the spawn points;
			// isTrigger lets bodies pass through its collider.
			GameObject shield = Box(name, map, new Vector3(x, 2, 0), new Vector3(8, 4, 8));
			shield.GetComponent<BoxCollider>().isTrigger = true;
			Add<SpawnProtection>(shield, s => { s.Team = team; s.ProtectionColor = color; s.HitClip = Clip("Sounds/shieldHit"); });
		}

		// A team's column of the TDM scoreboard: its header ("SWAT: n"), the join button and the rows.
		static void TeamColumn(GameObject scores, string name, int teamId, out Text header, out Transform content)
		{
			GameObject column = Panel(name, scores);
			header = Label("Name", column, "");
			Join(column, "JoinTeam", "Join", teamId);
			content = Panel("Content", column).transform;
		}

		static void Join(GameObject parent, string name, string caption, int teamId)
		{
			// JoinTeam alone does not say which team; the TeamPicker beside it carries the id.
			MenuButton join = MenuButton(name, parent, caption, ButtonAction.JoinTeam, "join");
			Add<TeamPicker>(join.gameObject, t => t.TeamID = teamId);
		}

		// One character tile (also the lobby's): CharacterSelect with its icons, a lock, and a click that selects it.
		public static void CharacterTile(GameObject grid, (string prefab, int team, int level, bool isDefault) c, GameObject prefab)
		{
			// The tile object is named after the prefab; its Image becomes CharacterSelect's Ico,
			// shown with the selected, unselected or locked sprite.
			GameObject tile = Obj(c.prefab, grid);
			Image ico = Add<Image>(tile);
			GameObject lockIcon = Picture("Lock", tile, Sprite("UI/lock")).gameObject;
			CharacterSelect s = Add<CharacterSelect>(tile, cs =>
			{
				cs.characterPrefab = prefab;
				cs.characterTeam = c.team;
				cs.isDefault = c.isDefault;
				cs.levelReq = c.level;
				cs.selected = Sprite("Characters/selected");
				cs.unselected = Sprite("Characters/unselected");
				cs.locked = Sprite("Characters/locked");
				cs.Ico = ico;
				cs.Lock = lockIcon;
			});
			// s is the component Add returned, so a click selects this tile's own CharacterSelect.
			Add<Button>(tile).onClick.AddListener(s.Select);
		}

		// A panel of character tiles (panel / Grid / tile: CharacterSelect looks four levels up).
		static GameObject Tiles(GameObject parent, string name, int team)
		{
			GameObject panel = Panel(name, parent);
			GameObject grid = Panel("Grid", panel);
			foreach (var c in Characters)
			{
				if (c.team != team)
					continue;
				// Loads the character from Resources; RegisterPlayers has already saved any that
				// Resources did not have.
				CharacterTile(grid, c, Resources.Load(c.prefab) as GameObject);
			}
			return panel;
		}

		static GameObject ScoreSlotPrefab()
		{
			// Kills and Deaths start at "0", the name and ping empty; the slot is saved as the
			// "UI/ScorePlayerSlot" prefab.
			GameObject slot = Obj("ScorePlayerSlot");
			Add<ScorePlayerSlot>(slot, s =>
			{
				s.Playername = Label("Name", slot, "");
				s.Kills = Label("Kills", slot, "0");
				s.Deaths = Label("Deaths", slot, "0");
				s.Ping = Label("Ping", slot, "");
				s.RankSprite = Picture("Rank", slot, null);
			});
			return Prefab("UI/ScorePlayerSlot", slot);
		}

		static InGameWinScreen WinScreen(GameObject canvas, bool zombieMode, out Text winText)
		{
			// Only the FFA panel is created with the false argument; the win, lose and draw texts
			// inside are deactivated one by one through Hidden.
			GameObject screen = Panel("WinScreen", canvas, false);
			winText = Label("WinText", screen, "");
			GameObject main = Panel("Main", screen);
			GameObject teamA = Panel("TeamA", screen);
			GameObject teamB = Panel("TeamB", screen);
			GameObject ffa = Panel("FFA", screen, false);
			// The zombie icon is hidden at first; it is stored in both teamZombieIcon and
			// iconTeamZombies.
			GameObject zombieIcon = Picture("ZombieIcon", teamB, Sprite("UI/zombieIcon")).gameObject;
			zombieIcon.SetActive(false);
			GameObject timer = Label("RestartTimer", screen, "").gameObject;
			// The restart countdown starts at 10 and writes to the label on its own object.
			Add<RestartTimer>(timer, r => { r.timer = timer.GetComponent<Text>(); r.timeToStartAt = 10; });

			return Add<InGameWinScreen>(screen, w =>
			{
				w.MyTransform = screen.transform;
				w.main = main;
				w.teamA = teamA;
				w.teamB = teamB;
				w.mainVictoryTextObj = Hidden("Victory", main, "VICTORY");
				w.mainDeafeatTextObj = Hidden("Defeat", main, "DEFEAT");
				w.mainDrawTextObj = Hidden("Draw", main, "DRAW");
				// The team names are set while building, from the zombieMode read at the start of
				// Build.
				Label("Name", teamA, zombieMode ? "Humans" : "SWAT");
				Label("Name", teamB, zombieMode ? "Zombies" : "Mercenary");
				w.teamAVictoryTextObj = Hidden("Victory", teamA, "Victory");
				w.teamADeafeatTextObj = Hidden("Defeat", teamA, "Defeat");
				w.teamADrawTextObj = Hidden("Draw", teamA, "Draw");
				w.killsIfOnTeamAText = Hidden("MyKills", teamA, "");
				w.deathsIfOnTeamAText = Hidden("MyDeaths", teamA, "");
				w.totalTeamAKills = Hidden("TotalKills", teamA, "");
				w.teamBIcon = Picture("Icon", teamB, Sprite("UI/mercenaryIcon")).gameObject;
				w.teamZombieIcon = zombieIcon;
				w.iconTeamZombies = zombieIcon;
				w.teamBVictoryTextObj = Hidden("Victory", teamB, "Victory");
				w.teamBDeafeatTextObj = Hidden("Defeat", teamB, "Defeat");
				w.teamBDrawTextObj = Hidden("Draw", teamB, "Draw");
				w.killsIfOnTeamBText = Hidden("MyKills", teamB, "");
				w.deathsIfOnTeamBText = Hidden("MyDeaths", teamB, "");
				w.totalTeamBKills = Hidden("TotalKills", teamB, "");
				w.ffaWinScreen = ffa;
				w.ffaBestPlayerText = Label("BestPlayer", ffa, "").gameObject;
				w.ffaKillsText = Label("Kills", ffa, "").gameObject;
				w.ffaDeathsText = Label("Deaths", ffa, "").gameObject;
				w.ffaWin = Hidden("Win", ffa, "You won!");
				w.ffaLoose = Hidden("Lose", ffa, "You lost!");
				w.popupSaved = Hidden("Saved", screen, "Progress saved");
			});
		}

		/// <summary>
		/// Creates a label and deactivates its object, returning the object.
		/// </summary>
		static GameObject Hidden(string name, GameObject parent, string text)
		{
			GameObject go = Label(name, parent, text).gameObject;
			go.SetActive(false);
			return go;
		}

		// ---- player prefabs ----

		/// <summary>
		/// The characters as network prefabs under the names CharacterSelect stores.
		/// </summary>
		static void RegisterPlayers()
		{
			// done removes repeats: "_Soldier (1)" and "_BatGuys (1)" appear twice in Characters
			// but are built once, with the zombie flag of their first entry.
			HashSet<string> done = new HashSet<string>();
			foreach (var c in Characters)
			{
				// done.Add runs before the Resources check, so a name is recorded even when an
				// existing prefab makes it skip the build.
				if (!done.Add(c.prefab) || Resources.Load(c.prefab) is GameObject)
					continue;
				// Only team 4 builds a zombie body.
				GameObject player = PlayerPrefab.Build(c.prefab, c.team == 4);
				player.AddComponent<PhotonView>();
				player.AddComponent<PlayerNetworkController>();
				// Each player gets the ragdoll Ragdoll returns, built at most once.
				player.AddComponent<PlayerDamage>().ragdoll = Ragdoll();
				Prefab(c.prefab, player);
			}
		}

		static GameObject Ragdoll()
		{
			// Built and saved as "Players/Ragdoll" only when Resources cannot load it; later calls
			// load that saved prefab.
			GameObject ragdoll = Resources.Load("Players/Ragdoll") as GameObject;
			if (ragdoll)
				return ragdoll;
			ragdoll = Obj("Ragdoll");
			Add<MeshRenderer>(ragdoll);
			return Prefab("Players/Ragdoll", ragdoll);
		}
	}
}
