// The host's part of the "Main" scene file (the multiplayer lobby): LobbyInterface with every panel it
// switches, the match and ranking row prefabs, loadout slots, character tiles, room creation, regions,
// settings, the version popup; and ConnectMenu's Inspector values (set where LOGIN places it).
using UnityEngine;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
	/// <summary>
	/// Builds the lobby scene in code: a camera, an event system, a MenuButtonHandler and a
	/// Settings object, then a canvas whose Lobby panel carries LobbyInterface and every panel,
	/// label, field and row prefab it refers to. Build adds LobbyInterface first and passes it to
	/// each panel helper, which assigns what it creates to the matching field, so wiring happens as
	/// the objects are made. Character tiles and loadout slots come from builders shared with the
	/// map scenes, and the login panel from LoginScene. ConnectMenuInspector is separate and
	/// refills ConnectMenu.allMaps from MultiplayerMapScene.MapNames.
	/// </summary>
	public static class MainScene
	{
		public const string Name = "Main";

		/// <summary>ConnectMenu's Inspector: the multiplayer maps (scene = map name) with their previews.</summary>
		public static void ConnectMenuInspector(ConnectMenu c)
		{
			// Clearing first means a second call replaces the list instead of appending, so it
			// ends with one entry per name in MapNames, two here.
			c.allMaps.Clear();
			// sceneName equals mapName, the same string MultiplayerMapScene.RegisterAll registers
			// the map builder under; each preview is a new blank 256x128 texture named after the
			// map, e.g. "Maps/Canyon", and nothing draws into it here.
			foreach (string name in MultiplayerMapScene.MapNames)
				c.allMaps.Add(new map { mapName = name, sceneName = name, mapPreview = new Texture2D(256, 128) { name = "Maps/" + name } });
		}

		/// <summary>
		/// LobbyInterface is added before any panel so that each panel helper below can receive it
		/// and fill its fields.
		/// </summary>
		public static void Build()
		{
			MainCamera(new Vector3(0, 1, -10));
			EventSystem();
			Add<MenuButtonHandler>(Obj("MenuButtonHandler"));
			Add<Settings>(Obj("Settings"));

			GameObject canvas = Canvas("Canvas");
			GameObject lobby = Panel("Lobby", canvas);
			// li is handed to most panel helpers; whatever they assign to it is what
			// LobbyInterface later switches and fills.
			LobbyInterface li = Add<LobbyInterface>(lobby);

			// ---- header: the player, the counts, the lobby line ----
			GameObject header = Panel("Header", lobby);
			li.PlayerName = Field("PlayerName", header);
			Button("ChangeName", header, "Change name", li.ChangePlayerName);
			// Bar takes minimum, maximum and start value, here 0 to 1 starting at 0; the
			// Experience label is parented to the bar's own object, not to the header.
			li.ExperienceBar = Bar("ExperienceBar", header, 0, 1, 0);
			Label("Experience", li.ExperienceBar.gameObject, "");
			li.Level = Label("Level", header, "");
			li.Rank = Label("Rank", header, "");
			li.RankSprite = Picture("RankSprite", header, null);
			li.LobbyInfo = Label("LobbyInfo", header, "");
			li.playersOnline = Label("PlayersOnline", header, "");
			li.PlayersPlaying = Label("PlayersPlaying", header, "");
			li.openRooms = Label("OpenRooms", header, "");

			// ---- the menu (ServerChose hides it while no region is connected) ----
			GameObject menu = Panel("Menu", lobby);
			// Every menu entry passes a ButtonAction and a group string; this menu uses three
			// groups: "lobby" for the lobby's own screens, "more" for the external links and
			// "exit" for leaving.
			MenuButton("Loadout", menu, "Loadout", ButtonAction.ShowLoadout, "lobby");
			MenuButton("Create", menu, "Create match", ButtonAction.ShowCreate, "lobby");
			MenuButton("Find", menu, "Find match", ButtonAction.ShowFind, "lobby");
			MenuButton("Character", menu, "Character", ButtonAction.Character, "lobby");
			MenuButton("Players", menu, "Players", ButtonAction.ShowPlayers, "lobby");
			MenuButton("Settings", menu, "Settings", ButtonAction.OpenMenuSettings, "lobby");
			MenuButton("ChangeRegion", menu, "Change region", ButtonAction.OpenChangeRegion, "lobby");
			MenuButton("HowToPlay", menu, "How to play", ButtonAction.HowToPlay, "lobby");
			MenuButton("Credits", menu, "Credits", ButtonAction.Credits, "lobby");
			MenuButton("MoreGames", menu, "More games", ButtonAction.OpenMoreGames, "more");
			MenuButton("DeveloperGames", menu, "Developer games", ButtonAction.OpenDeveloperGames, "more");
			MenuButton("PlayStoreDiana", menu, "Play Store (1)", ButtonAction.OpenPlayStoreDiana, "more");
			MenuButton("PlayStoreTata", menu, "Play Store (2)", ButtonAction.OpenPlayStoreTata, "more");
			MenuButton("FirstMenu", menu, "First menu", ButtonAction.GoToFirstMenu, "exit");
			MenuButton("LogOut", menu, "Log out", ButtonAction.LogOut, "exit");
			MenuButton("Exit", menu, "Exit", ButtonAction.Exit, "exit");

			// Each helper's return value goes straight into its LobbyInterface field; LoadoutPanel
			// is the only one that takes neither li nor the false argument the other panel calls
			// pass.
			li.Loadout = LoadoutPanel(lobby);
			li.Character = CharacterPanel(lobby, li);
			li.Create = CreatePanel(lobby, li);
			li.Find = FindPanel(lobby, li);
			li.Players = PlayersPanel(lobby, li);
			li.Settings = SettingsPanel(lobby, li);
			// RegionPanel receives the menu panel instead of li, because ServerChose stores the
			// menu in its lob field.
			li.ChangeRegion = RegionPanel(lobby, menu);
			li.HowToPlay = Panel("HowToPlay", lobby, false);
			Label("Text", li.HowToPlay, "Move with W/A/S/D (Z/Q/S/D), aim with the mouse, fire with the left button, R reloads, 1-9 switch weapons, E enters vehicles.");
			li.Credits = Panel("Credits", lobby, false);
			Label("Text", li.Credits, "Made by the game's studio. Thanks for playing!");
			// The login panel comes from LoginScene's builder; the LoginInterface it outputs is
			// discarded and only the panel object is kept, in li.Login.
			li.Login = LoginScene.LoginInterfacePanel(lobby, out LoginInterface _, "LoginPanel", false);
			li.LoginPrompt = Panel("LoginPrompt", lobby, false);
			Label("Text", li.LoginPrompt, "Log in with your remembered account?");
			// Both answers go through the same LobbyInterface method, with true for Yes and false
			// for No.
			Button("Yes", li.LoginPrompt, "Yes", () => li.LoginPromptResponed(true));
			Button("No", li.LoginPrompt, "No", () => li.LoginPromptResponed(false));

			// ---- the update popup (outside the lobby, which it hides) ----
			GameObject popup = Panel("VersionPopup", canvas, false);
			// The popup is a child of the canvas rather than of the lobby, so deactivating the
			// lobby does not hide the popup too.
			Label("Text", popup, "A newer version of the game is out. Please update to join this room.");
			// Ok hides the popup and reactivates the whole lobby panel in one click.
			Button("Ok", popup, "Ok", () => { popup.SetActive(false); lobby.SetActive(true); });
			// VersionChecker receives the popup object and a currentVersion of 1, both set in its
			// setup callback.
			Add<VersionChecker>(Obj("VersionChecker"), v => { v.popup = popup; v.currentVersion = 1; });
		}

		// Loadout: one slot per gun.
		static GameObject LoadoutPanel(GameObject lobby)
		{
			// LoadoutSlots is the same builder the map scene uses for its in-game MyWeapons panel.
			GameObject panel = Panel("LoadoutPanel", lobby);
			Label("Title", panel, "Loadout");
			LoadoutSlots(panel);
			return panel;
		}

		// Character: tabs per team and a tile panel each (panel 7/8 team A, 9 team B, 10 humans and zombies).
		static GameObject CharacterPanel(GameObject lobby, LobbyInterface li)
		{
			// The three tab buttons share the "team" group and carry the ButtonAction named like
			// the LobbyInterface field that stores each tile panel below.
			GameObject panel = Panel("CharacterPanel", lobby, false);
			GameObject tabs = Panel("Tabs", panel);
			MenuButton("SWAT", tabs, "SWAT", ButtonAction.TeamAbuton, "team");
			MenuButton("Mercenary", tabs, "Mercenary", ButtonAction.TeamBbuton, "team");
			MenuButton("Zombies", tabs, "Zombies mode", ButtonAction.TeamZombiesButton, "team");
			li.TeamAbuton = Tiles(panel, "TeamA", 1);
			li.TeamBbuton = Tiles(panel, "TeamB", 2);
			// The zombies panel gets two grids, team 3 (Humans) first and then team 4 (Zombies).
			li.TeamZombiesButton = Tiles(panel, "TeamZombies", 3, 4);
			return panel;
		}

		/// <summary>
		/// Unlike MultiplayerMapScene's Tiles, this one accepts several teams, puts each team's
		/// grid directly under the panel, and gives each tile a character built from a fresh object
		/// saved as the "Lobby/&lt;prefab&gt;" prefab instead of one loaded from Resources.
		/// </summary>
		static GameObject Tiles(GameObject parent, string name, params int[] teams)
		{
			GameObject panel = Panel(name, parent);
			foreach (int team in teams)
			{
				// Team numbers become grid names: 1 SWAT, 2 Mercenary, 3 Humans, any other number
				// Zombies; e.g. teams 3 and 4 give a Humans grid then a Zombies grid.
				GameObject grid = Panel(team == 1 ? "SWAT" : team == 2 ? "Mercenary" : team == 3 ? "Humans" : "Zombies", panel);
				foreach (var c in MultiplayerMapScene.Characters)
				{
					// Characters lists entries per team, so "_Soldier (1)" gets a tile in both the
					// SWAT and the Humans grid.
					if (c.team != team)
						continue;
					MultiplayerMapScene.CharacterTile(grid, c, Prefab("Lobby/" + c.prefab, Obj(c.prefab)));
				}
			}
			return panel;
		}

		// Create: game modes, map, round time, player cap (or the wave one and AI per player), name, password.
		static GameObject CreatePanel(GameObject lobby, LobbyInterface li)
		{
			GameObject panel = Panel("CreatePanel", lobby, false);
			GameObject modes = Panel("Modes", panel);
			// The mode strings are both the button captions and the values handed to
			// SetGameModeButton.
			foreach (string mode in new[] { "TDM", "DM", "Zombies", "WaveZombies" })
			{
				// The buttons carry ButtonAction.None, so choosing a mode is left to
				// SetGameModeButton; the lambda captures the foreach variable, which C# makes
				// fresh per iteration, so each button keeps its own mode and its own hidden check
				// mark.
				MenuButton mb = MenuButton(mode, modes, mode, ButtonAction.None, "mpMode");
				GameObject check = Picture("Check", mb.gameObject, Sprite("UI/check")).gameObject;
				check.SetActive(false);
				Add<SetGameModeButton>(mb.gameObject, b => { b.ModeToSet = mode; b.check = check; });
			}

			GameObject mapChooser = Panel("Map", panel);
			li.MapName = Label("MapName", mapChooser, "");
			li.MapPreview = Picture("MapPreview", mapChooser, null);
			Button("Previous", mapChooser, "<", li.PreviousMap);
			Button("Next", mapChooser, ">", li.NextMap);

			// Stepper returns the controller; RoundTime keeps it, MaxPlayers keeps only its
			// GameObject.
			li.RoundTime = Stepper("RoundTime", panel, "Round time (minutes)", SettingType.RoundTime);
			li.MaxPlayers = Stepper("MaxPlayers", panel, "Max players", SettingType.MaxPlayers).gameObject;

			// The wave mode's player cap uses a list chooser instead of a stepper: over 1, 2, 3,
			// 4, 6, 8, startIndex 3 selects the fourth entry, 4.
			li.waveMaxPlayers = Panel("WaveMaxPlayers", panel, false);
			Label("Title", li.waveMaxPlayers, "Max players");
			Text waveText = Label("Value", li.waveMaxPlayers, "");
			WaveZombieListHandlerMaxPlayer wave = Add<WaveZombieListHandlerMaxPlayer>(li.waveMaxPlayers, w => { w.text = waveText; w.numbers = new[] { 1, 2, 3, 4, 6, 8 }; w.startIndex = 3; });
			Button("Previous", li.waveMaxPlayers, "<", wave.Previous);
			Button("Next", li.waveMaxPlayers, ">", wave.Next);

			li.maxAiPerPlayerOptions = Panel("MaxAiPerPlayer", panel, false);
			Label("Title", li.maxAiPerPlayerOptions, "Zombies per player");
			// Read once while building: ConnectMenu.instance.maxAi when an instance exists,
			// otherwise the text "4"; nothing in this file updates the label afterwards.
			Label("Value", li.maxAiPerPlayerOptions, ConnectMenu.instance ? ConnectMenu.instance.maxAi.ToString() : "4");
			// This panel is created without the false argument the two wave panels above pass.
			li.humanAiPerPlayerOption = Panel("HumanAiPerPlayer", panel);
			Label("Title", li.humanAiPerPlayerOption, "Players fight players");

			Label("NameTitle", panel, "Match name");
			li.MatchName = Field("MatchName", panel);
			Label("PasswordTitle", panel, "Password (optional)");
			li.MatchPassword = Field("MatchPassword", panel);
			MenuButton("CreateRoom", panel, "Create", ButtonAction.CreateRoom, "create");
			return panel;
		}

		/// <summary>
		/// Builds a title, a value label and &lt; and &gt; buttons around an
		/// IntegerSettingController; type selects which setting it steps and the value label is
		/// handed to it as its text.
		/// </summary>
		static IntegerSettingController Stepper(string name, GameObject parent, string title, SettingType type)
		{
			GameObject go = Panel(name, parent);
			Label("Title", go, title);
			Text value = Label("Value", go, "");
			IntegerSettingController c = Add<IntegerSettingController>(go, s => { s.type = type; s.text = value; });
			Button("Previous", go, "<", c.Previous);
			Button("Next", go, ">", c.Next);
			return c;
		}

		// Find: the room rows and Refresh.
		static GameObject FindPanel(GameObject lobby, LobbyInterface li)
		{
			GameObject panel = Panel("FindPanel", lobby, false);
			MenuButton("Refresh", panel, "Refresh", ButtonAction.RefreshServerList, "find");
			// The Rooms panel's transform is the parent for room rows, and MatchSlot is the row
			// prefab.
			li.FindMatchScrollRectContent = Panel("Rooms", panel).transform;
			li.MatchSlot = MatchSpotPrefab();
			return panel;
		}

		/// <summary>
		/// Builds one room row as a live object, points MatchSpot at the row's own children, then
		/// saves it with Prefab under "UI/MatchSpot" and returns Prefab's result.
		/// </summary>
		static GameObject MatchSpotPrefab()
		{
			GameObject row = Obj("MatchSpot");
			Add<Image>(row);
			MatchSpot spot = Add<MatchSpot>(row);
			spot.MatchName = Label("MatchName", row, "");
			spot.MapName = Label("MapName", row, "");
			spot.Players = Label("Players", row, "");
			spot.lockSprite = Picture("Lock", row, Sprite("UI/lock"));
			// The password input and its hint share one Password panel, so both are shown or
			// hidden together.
			spot.PassObject = Panel("Password", row, false);
			spot.PasswordInput = Field("PasswordInput", spot.PassObject);
			spot.PasswordAdvice = Label("PasswordAdvice", spot.PassObject, "Enter the password and press Join");
			spot.HoverColor = Color.yellow;
			// Join is bound to this row's MatchSpot.JoinMatch.
			Button("Join", row, "Join", spot.JoinMatch);
			return Prefab("UI/MatchSpot", row);
		}

		// Players: both leaderboards, best and worst players.
		static GameObject PlayersPanel(GameObject lobby, LobbyInterface li)
		{
			GameObject panel = Panel("PlayersPanel", lobby, false);
			MenuButton("KillDeath", panel, "Kills / deaths", ButtonAction.OpenKillDeathLeaderboard, "board");
			MenuButton("WinLoss", panel, "Wins / losses", ButtonAction.OpenWinLooseLeaderboard, "board");
			MenuButton("Best", panel, "Best players", ButtonAction.GetTop, "board");
			MenuButton("Worst", panel, "Worst players", ButtonAction.GetWorst, "board");
			// The kill/death board is created without the false argument and the win/loss board
			// with it, and RankingScrollRectContent starts at the kill/death rows.
			li.killDeathLeaderboard = Panel("KillDeathLeaderboard", panel);
			Label("Columns", li.killDeathLeaderboard, "# / player / kills / deaths");
			li.killDeathLeaderboardContent = Panel("Rows", li.killDeathLeaderboard).transform;
			li.winLossLeaderboard = Panel("WinLossLeaderboard", panel, false);
			Label("Columns", li.winLossLeaderboard, "# / player / wins / losses");
			li.winLossLeaderboardContent = Panel("Rows", li.winLossLeaderboard).transform;
			li.RankingScrollRectContent = li.killDeathLeaderboardContent;

			// The labels are created inside the setup callback passed to Add, so they are children
			// of the row and assigned to RankingPlayerSpot before Prefab saves the row as
			// "UI/RankingPlayerSpot".
			GameObject row = Obj("RankingPlayerSpot");
			Add<RankingPlayerSpot>(row, r =>
			{
				r.Rank = Label("Rank", row, "");
				r.LevelAndUsername = Label("LevelAndUsername", row, "");
				r.Kills = Label("Kills", row, "");
				r.Deaths = Label("Deaths", row, "");
				r.RankSprite = Picture("RankSprite", row, null);
			});
			li.RankingSlot = Prefab("UI/RankingPlayerSpot", row);
			return panel;
		}

		// Settings: quality, sensitivity (0.1 to 10, the slider reaches 20), keyboard layout.
		static GameObject SettingsPanel(GameObject lobby, LobbyInterface li)
		{
			GameObject panel = Panel("SettingsPanel", lobby, false);
			li.QualityLevel = Label("QualityLevel", panel, "");
			Modifier("PreviousQuality", panel, "<", SettingsModifierType.PrevQual);
			Modifier("NextQuality", panel, ">", SettingsModifierType.NextQual);
			Label("SensitivityTitle", panel, "Mouse sensitivity");
			// Range 0 to 20 starting at 3; the in-game settings slider uses 0.1 to 10 starting at
			// 2.5.
			li.Sensitivity = Bar("Sensitivity", panel, 0, 20, 3);
			// The SetSensitivity modifier sits on the slider's own object, the same pairing the
			// in-game settings use.
			Add<SettingsModifier>(li.Sensitivity.gameObject, m => m.type = SettingsModifierType.SetSensitivity);
			Modifier("WASD", panel, "W A S D", SettingsModifierType.SetStyleWASD);
			Modifier("ZQSD", panel, "Z Q S D", SettingsModifierType.SetStyleZQSD);
			return panel;
		}

		/// <summary>
		/// Makes an Image, a SettingsModifier of the given type and a caption label; no Button
		/// component is added, unlike the Button helper.
		/// </summary>
		static void Modifier(string name, GameObject parent, string caption, SettingsModifierType type)
		{
			GameObject go = Obj(name, parent);
			Add<Image>(go);
			Add<SettingsModifier>(go, m => m.type = type);
			Label("Text", go, caption);
		}

		// Change region: ServerChose's buttons (the lobby menu hides until a region is connected again).
		static GameObject RegionPanel(GameObject lobby, GameObject menu)
		{
			GameObject panel = Panel("ChangeRegionPanel", lobby, false);
			Label("Title", panel, "Choose a region");
			// ServerChose stores the lobby menu as lob and this panel as serverdialog.
			ServerChose sc = Add<ServerChose>(panel, s => { s.lob = menu; s.serverdialog = panel; });
			// sc.us and the others are method groups of the ServerChose just added, converted to
			// UnityAction, so each button calls its own region's method.
			Region(panel, "USA", sc.us);
			Region(panel, "Europe", sc.eu);
			Region(panel, "Australia", sc.au);
			Region(panel, "Asia", sc.asia);
			Region(panel, "Japan", sc.jp);
			return panel;
		}

		/// <summary>
		/// Only forwards to Button, using the region name as both object name and caption.
		/// </summary>
		static void Region(GameObject panel, string name, UnityEngine.Events.UnityAction connect)
		{
			Button(name, panel, name, connect);
		}
	}
}
