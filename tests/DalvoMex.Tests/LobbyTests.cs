// The lobby: regions, creating and finding rooms (other players are Play processes), loadout,
// characters, settings, the leaderboards and the lobby's other buttons, through Play's "Main" scene; then
// the rules they rest on (full, password and version checks, max players as index or count, listed properties).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalvoMex.Tests
{
	public class LobbyTests
	{
		static string Run(string command) => TestHost.Run(command);
		static string Text(string path) => Host.Find(path).GetComponent<Text>().text;
		static bool Active(string path) => Host.Find(path).activeInHierarchy;
		static ConnectMenu Menu => ConnectMenu.instance;
		/// <summary>
		/// Empty while the popup is hidden, so text left from an earlier popup never counts.
		/// </summary>
		static string Popup => Feedback.instance.FeedbackObj.activeInHierarchy ? Feedback.instance.FeedbackText.text : "";
		/// <summary>
		/// Six hex digits from a new GUID keep room and account names apart across runs and across
		/// the processes sharing one relay.
		/// </summary>
		static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 6);

		/// <summary>
		/// A game in the USA lobby; a prefs store carries settings between boots.
		/// </summary>
		static void Lobby(string prefs = null) => TestHost.Lobby("USA", prefs);

		/// <summary>Another player: a guest who makes a room in the USA lobby with the create commands given, then stays a while.</summary>
		static Process Creator(string create)
		{
			// The second game runs as its own process from a command script; its "wait 25" keeps
			// the room open long enough for the test to find and join it, and its output writer is
			// dropped.
			return TestHost.SecondGame(TestHost.GuestInLobby("USA") + "click Menu/Create\n" + create + "\nclick CreateRoom\nwait 25\nquit\n", out StringWriter _);
		}

		/// <summary>The Join button of the listed room of that name, as a Play path.</summary>
		static string JoinPath(string room)
		{
			// First throws if no listed row has that name, so call this only once the room is
			// listed.
			MatchSpot spot = UnityEngine.Object.FindObjectsOfType<MatchSpot>().First(s => s.MatchName.text == room);
			GameObject join = spot.transform.Find("Join").gameObject;
			string path = Host.PathOf(join);
			// Every row's Join button has the same path, so "#n" is appended, n being this
			// button's 1-based place among active objects with that path in scene order: the
			// second row's button gives path + "#2".
			int n = Engine.SceneObjects.Where(g => g.activeInHierarchy && Host.PathOf(g) == path).ToList().IndexOf(join) + 1;
			return path + "#" + n;
		}

		/// <summary>
		/// Null until the lobby's room list includes the name.
		/// </summary>
		static RoomInfo Listed(string room) => Menu.allRooms.FirstOrDefault(r => r.name == room);

		// ---- the jobs ----

		[Fact]
		public void RegionMakesAGuestAndShowsTheLobbyThenChangeRegionReconnects()
		{
			TestHost.AtLogin();
			// Opens the region panel directly, with no login or guest choice first.
			UIHandler.instance.UserInfoAndRegionSelect.SetActive(true);
			Run("click Regions/USA");
			Assert.Equal("Connecting to region", Feedback.instance.FeedbackText.text); // the local relay may join the lobby, which closes it, within the click's frame
			// Choosing a region without an account makes the player a guest.
			Assert.True(Authentication.instance.MyAccount.IsGuest);
			TestHost.WaitForLobby();

			string guest = Authentication.instance.MyAccount.username;
			Assert.StartsWith("Guest", guest);
			// The guest name is also the network player's name.
			Assert.Equal(guest, PhotonNetwork.player.name);
			string screen = TestHost.Show();
			Assert.Contains("PlayerName  input [" + guest + "]", screen);
			Assert.Contains("\"Rank: #1\"", screen);
			Assert.Contains("RankSprite  image icons/1", screen);
			Assert.Contains("\"> Lobby -> USA\"", screen);
			// A count of at least 1 with no leading zero, since this game is itself online.
			Assert.Matches("\"<color=yellow>[1-9][0-9]*</color> Online Players\"", screen);
			Assert.Contains("Players Playing", screen);
			Assert.Contains("Open Rooms", screen);
			Assert.False(Feedback.instance.Loading.activeInHierarchy);

			Run("click Menu/ChangeRegion");
			// Changing region disconnects and hides the lobby menu before the region panel is
			// used.
			TestHost.WaitUntil(() => !PhotonNetwork.connected && !Active("Canvas/Lobby/Menu"), "the disconnect");
			Assert.True(Active("ChangeRegionPanel"));
			Run("click ChangeRegionPanel/Japan");
			TestHost.WaitForLobby();
			Assert.True(Active("Canvas/Lobby/Menu"));
		}

		[Fact]
		public void CreateChoosesModeMapRoundTimeAndPlayersThenLoadsTheMap()
		{
			string prefs = TestHost.NewPrefs();
			Lobby(prefs);
			// A weapon is picked first, since creating a room needs a loadout.
			Run("click LoadoutPanel/Uzi");
			Run("click Menu/Create");
			Run("click Modes/Zombies");
			// Zombies shows none of the three pickers, WaveZombies shows its own player and AI
			// pickers, DM shows max players and round time.
			Assert.False(Active("CreatePanel/MaxPlayers") || Active("CreatePanel/RoundTime") || Active("WaveMaxPlayers"));
			Run("click Modes/WaveZombies");
			Assert.True(Active("WaveMaxPlayers") && Active("MaxAiPerPlayer"));
			// The mode is saved on the click, before any room exists.
			Assert.Equal("WaveZombies", PlayerPrefs.GetString("LastSelectedGameMode"));
			Run("click Modes/DM");
			Assert.True(Active("CreatePanel/MaxPlayers") && Active("CreatePanel/RoundTime") && !Active("WaveMaxPlayers"));
			// Only the chosen mode's check mark is on.
			Assert.True(Active("Modes/DM/Check") && !Active("Modes/WaveZombies/Check"));

			Run("click Map/Next");
			Assert.Equal("Map: Harbor", Text("MapName"));
			// The preview image follows the map name.
			Assert.Contains("MapPreview  image Maps/Harbor", TestHost.Show());
			Run("click RoundTime/Next");
			Run("click MaxPlayers/Previous");
			// The values the pickers show after the clicks, to compare with the room.
			int minutes = int.Parse(Text("RoundTime/Value")), players = int.Parse(Text("MaxPlayers/Value"));
			string name = Unique("Made");
			Run("type MatchName " + name);
			Run("type MatchPassword pw");
			Run("click CreateRoom");
			// The scene takes the map's name once the room is made.
			TestHost.WaitUntil(() => Run("scene") == "Harbor", "the map");

			Room room = PhotonNetwork.room;
			Assert.Equal(name, room.name);
			// In DM the shown value is the room's player count itself.
			Assert.Equal(players, room.maxPlayers);
			Assert.Equal("DM", room.customProperties["GameMode"]);
			Assert.Equal("Harbor", room.customProperties["MapName"]);
			Assert.Equal("pw", room.customProperties["Password"]);
			// The room records version 1; the version test shows a client at 0 refusing it.
			Assert.Equal(1, room.customProperties["Version"]);
			// Round time is stored as the minutes the picker showed.
			Assert.Equal(minutes, room.customProperties["RoundTime"]);

			// the mode is remembered: the first create screen after a start selects it again, with its fields
			Lobby(prefs);
			Run("click Menu/Create");
			Assert.Equal("DM", Menu.gameMode);
			Assert.True(Active("Modes/DM/Check") && Active("CreatePanel/RoundTime") && !Active("WaveMaxPlayers"));
		}

		[Fact]
		public void FindListsOtherPlayersRoomsAndJoinChecksLoadoutPasswordAndFullRooms()
		{
			string locked = Unique("Locked"), solo = Unique("Solo");
			// Both creator processes and this game meet on the relay, so it is started first.
			TestHost.PhotonRelay();
			Process lockedCreator = Creator("click Modes/DM\ntype MatchName " + locked + "\ntype MatchPassword pw");
			// Three Previous clicks take the wave picker down to 1 player, hence "1/1" below.
			Process soloCreator = Creator("click Modes/WaveZombies\nclick WaveMaxPlayers/Previous\nclick WaveMaxPlayers/Previous\nclick WaveMaxPlayers/Previous\ntype MatchName " + solo);
			Lobby();
			Run("click Menu/Find");
			// Other processes must boot, enter as guests and create rooms, so the wait is 30.
			TestHost.WaitUntil(() => Listed(locked) != null && Listed(solo) != null, "the other players' rooms", 30);
			Run("click Refresh");

			string screen = TestHost.Show();
			Assert.Contains("MatchName  \"" + locked + "\"", screen);
			MatchSpot lockedRow = UnityEngine.Object.FindObjectsOfType<MatchSpot>().First(s => s.MatchName.text == locked);
			MatchSpot soloRow = UnityEngine.Object.FindObjectsOfType<MatchSpot>().First(s => s.MatchName.text == solo);
			Assert.Equal("Canyon", lockedRow.MapName.text);
			// the create screen opened on WaveZombies, whose picker left 4 players, read as DM's option 4: 10
			Assert.Equal("1/10", lockedRow.Players.text);
			// The lock icon shows only on the room with a password.
			Assert.True(lockedRow.lockSprite.enabled);
			Assert.Equal("1/1", soloRow.Players.text);
			Assert.False(soloRow.lockSprite.enabled);

			// This game has no loadout yet, so the join stops at the popup before any other check.
			Run("click " + JoinPath(locked));
			Assert.Equal("Select at least one weapon on your loadout before entering a match!", Popup);
			Run("click Menu/Loadout");
			Run("click LoadoutPanel/Pistol");
			Run("click Menu/Find");

			Run("click " + JoinPath(solo));
			// A full room is refused here, without a join.
			Assert.Equal("This room is full please choose another!", Popup);

			// The same Join button is clicked three times: once to open the password field, then
			// with a wrong and a right password.
			string join = JoinPath(locked);
			Run("click " + join);
			// The row is found again by name after the click.
			lockedRow = UnityEngine.Object.FindObjectsOfType<MatchSpot>().First(s => s.MatchName.text == locked);
			Assert.True(lockedRow.PassObject.activeInHierarchy);
			Run("type PasswordInput wrong");
			Run("click " + join);
			// A wrong password only shows the advice text; no join starts.
			Assert.Equal("Incorrect Password!", lockedRow.PasswordAdvice.text);
			Run("type PasswordInput pw");
			Run("click " + join);
			TestHost.WaitUntil(() => Run("scene") == "Canyon" && PhotonNetwork.inRoom, "the joined room's map");
			Assert.Equal(locked, PhotonNetwork.room.name);
			// The creator and this game.
			Assert.Equal(2, PhotonNetwork.room.playerCount);
			// Joining takes the room's mode as the menu's mode.
			Assert.Equal("DM", Menu.gameMode);

			PhotonNetwork.Disconnect();
			// Kill(true) ends each creator's whole process tree.
			lockedCreator.Kill(true);
			soloCreator.Kill(true);
		}

		[Fact]
		public void LoadoutKeepsOneSelectedWeaponAndLocksByRank()
		{
			Lobby();
			Run("click LoadoutPanel/Uzi");
			Run("click LoadoutPanel/Shotgun");
			// Picking a weapon replaces the one before: Uzi is gone.
			Assert.Equal(new[] { "Shotgun" }, Menu.Loadout.Select(w => w.Name));
			Assert.Contains("LoadoutPanel/Shotgun  image Loadout/selected", TestHost.Show());
			Assert.Contains("LoadoutPanel/Uzi  image Loadout/unselected", TestHost.Show());
			Run("click LoadoutPanel/Shotgun");
			// Clicking the selected weapon again leaves it selected, so the loadout does not empty
			// this way.
			Assert.Single(Menu.Loadout);
			Run("click LoadoutPanel/M4");
			// A new guest is rank 1, so the rank-2 M4 is refused and the loadout stays as it was.
			Assert.Equal("Requirement:\nRank 2", Popup);
			Assert.Equal(new[] { "Shotgun" }, Menu.Loadout.Select(w => w.Name));
		}

		[Fact]
		public void CharacterPanelsPerTeamSelectATileAndLockByRank()
		{
			Lobby();
			Run("click Menu/Create");
			Run("click Modes/TDM");
			Run("click Menu/Character");
			// TDM opens on the first team's tab.
			Assert.True(Active("CharacterPanel/TeamA") && !Active("CharacterPanel/TeamB"));
			// out of a room the tiles follow the lobby's mode: the TDM default pick shows selected
			Assert.Contains("TeamA/SWAT/_Soldier (1)  image Characters/selected", TestHost.Show());
			// Opening the panel writes no output line mentioning CharacterSelect.
			Assert.DoesNotContain("CharacterSelect", TestHost.Output);
			Run("click TeamA/SWAT/_Soldier (2)");
			Assert.Equal("Requirement:\nRank 3", Popup);
			Assert.True(Active("TeamA/SWAT/_Soldier (2)/Lock"));
			// A locked tile is not saved as the team's character.
			Assert.NotEqual("_Soldier (2)", PlayerPrefs.GetString("Team1_SelectedCharacter"));

			Run("click Tabs/Mercenary");
			Assert.True(Active("CharacterPanel/TeamB") && !Active("CharacterPanel/TeamA"));
			Run("click TeamB/Mercenary/_BatGuys (1)");
			// Each team keeps its own key: Team1, Team2, Humans and Zombies.
			Assert.Equal("_BatGuys (1)", PlayerPrefs.GetString("Team2_SelectedCharacter"));

			Run("click Tabs/Zombies");
			Assert.True(Active("CharacterPanel/TeamZombies") && !Active("CharacterPanel/TeamB"));
			Run("click TeamZombies/Humans/_BatGuys (1)");
			Assert.Equal("_BatGuys (1)", PlayerPrefs.GetString("Humans_SelectedCharacter"));
			Run("click TeamZombies/Zombies/_Zombies (1)");
			Assert.Equal("_Zombies (1)", PlayerPrefs.GetString("Zombies_SelectedCharacter"));
			Run("click Menu/Character");
			// Reopening the character panel starts again on the first team's tab.
			Assert.True(Active("CharacterPanel/TeamA") && !Active("CharacterPanel/TeamZombies"));
		}

		[Fact]
		public void SettingsQualityAndSensitivityAreClampedAndKept()
		{
			string prefs = TestHost.NewPrefs();
			Lobby(prefs);
			Run("click Menu/Settings");
			// With new prefs the level is the engine's starting one, index 3 of Very Low, Low,
			// Medium, High, Very High, Ultra.
			Assert.Equal("High", Text("QualityLevel"));
			Run("click NextQuality");
			Assert.Equal("Very High", Text("QualityLevel"));
			Run("type Sensitivity 15");
			Run("click Sensitivity");
			// Typed values take effect on the click and are clamped to 0.1 to 10: 15 gives 10, 0
			// gives 0.1.
			Assert.Equal(10f, Settings.instance.Sensitivity);
			Run("type Sensitivity 0");
			Run("click Sensitivity");
			Assert.Equal(0.1f, Settings.instance.Sensitivity);
			// 6 lies in range and is what the second boot must show.
			Run("type Sensitivity 6");
			Run("click Sensitivity");
			Run("click ZQSD");
			Assert.Equal(KeyboardStyle.zqsd, Settings.instance.style);
			Run("click WASD");
			Assert.Equal(KeyboardStyle.wasd, Settings.instance.style);

			Lobby(prefs);
			Run("click Menu/Settings");
			Assert.Equal("Very High", Text("QualityLevel"));
			// Quality and sensitivity both come back from the prefs store.
			Assert.Equal(6f, LobbyInterface.instance.Sensitivity.value);

			// The lowest level is kept too, and applied from the login scene on.
			for (int i = 0; i < 4; i++)
				Run("click PreviousQuality");
			// Four steps down from Very High, index 4, reach index 0.
			Assert.Equal("Very Low", Text("QualityLevel"));
			QualitySettings.SetQualityLevel(3); // a new game process starts at the engine's default level
			// The engine's level is a static shared by every boot in this process, so it is put
			// back to 3 first; otherwise the check below would pass without the prefs.
			TestHost.AtLogin(prefs);
			// Index 0, Very Low, already applied at the login scene.
			Assert.Equal(0, QualitySettings.GetQualityLevel());
			Lobby(prefs);
			Run("click Menu/Settings");
			Assert.Equal("Very Low", Text("QualityLevel"));
		}

		[Fact]
		public void PlayersSendsAGuestToLoginAndShowsALoggedInPlayerTheLeaderboards()
		{
			Lobby();
			Run("click Menu/Players");
			// A guest is sent to log in instead of the players panel.
			Assert.True(Active("LoginPanel/Main/LoginButton"));
			Assert.False(Active("PlayersPanel"));

			TestHost.AccountServer();
			TestHost.AtLogin();
			string email = Unique("lobby") + "@example.com";
			Run("click FirstMenu/CreateAccount");
			Run("type RegisterUsername " + email);
			Run("type RegisterPassword pw");
			Run("type RegisterPasswordConfirm pw");
			Run("click RegisterButton");
			// The region buttons show once registration has logged the player in.
			TestHost.WaitUntil(() => Active("Regions/USA"), "the login");
			Run("click Regions/USA");
			TestHost.WaitForLobby();

			Run("click Menu/Players");
			Transform rows = LobbyInterface.instance.killDeathLeaderboardContent;
			// Waits for a row ending in ". " plus this name, since the board is filled from a
			// reply.
			TestHost.WaitUntil(() => rows.Cast<Transform>().Any(r => r.GetComponent<RankingPlayerSpot>().LevelAndUsername.text.EndsWith(". " + email.Split('@')[0])), "the kill/death rows");
			RankingPlayerSpot row = rows.GetChild(0).GetComponent<RankingPlayerSpot>();
			// The first row is the best ranked.
			Assert.StartsWith("# 1", row.Rank.text);
			Assert.NotEmpty(row.Kills.text);

			Run("click PlayersPanel/WinLoss");
			Transform wl = LobbyInterface.instance.winLossLeaderboardContent;
			Assert.True(Active("WinLossLeaderboard") && !Active("KillDeathLeaderboard"));
			TestHost.WaitUntil(() => wl.Cast<Transform>().Any(), "the win/loss rows");

			foreach (Transform r in wl)
				UnityEngine.Object.Destroy(r.gameObject);
			// The rows were just removed, so the wait below passes only if Best fills the list
			// again.
			Run("click PlayersPanel/Best");
			TestHost.WaitUntil(() => wl.Cast<Transform>().Any(r => r.GetComponent<RankingPlayerSpot>().Rank.text.StartsWith("# ")), "the best players");
		}

		[Fact]
		public void NameHowToPlayCreditsLinksLogOutFirstMenuAndExit()
		{
			Lobby();
			Run("type PlayerName Rookie");
			Run("click ChangeName");
			// The new name goes to the network player and is saved for later boots.
			Assert.Equal("Rookie", PhotonNetwork.player.name);
			Assert.Equal("Rookie", PlayerPrefs.GetString("CustomName"));
			Run("click Menu/HowToPlay");
			Assert.True(Active("Lobby/HowToPlay") && !Active("LoadoutPanel"));
			Run("click Menu/Credits");
			Assert.True(Active("Lobby/Credits") && !Active("Lobby/HowToPlay"));

			Run("click Menu/MoreGames");
			Run("click Menu/DeveloperGames");
			Run("click Menu/PlayStoreDiana");
			Run("click Menu/PlayStoreTata");
			// Link buttons are seen only through the lines the host writes for opened URLs and
			// browser calls.
			Assert.Contains("[OS] open URL: http://www.games-portal.example/links/pixelar-vehicle-wars.php?more", TestHost.Output);
			Assert.Contains("[OS] open URL: http://www.studio-games.example/", TestHost.Output);
			Assert.Contains("[browser] eval: window.open(\"https://play.google.com/store/apps/developer?id=ExampleDeveloperOne\")", TestHost.Output);
			Assert.Contains("ExampleDeveloperTwo','_blank')", TestHost.Output);

			Run("click Menu/LogOut");
			// Log out returns to LOGIN and disconnects.
			Assert.Equal("LOGIN", Run("scene"));
			Assert.False(PhotonNetwork.connected);

			Lobby();
			Run("click Menu/FirstMenu");
			Assert.Equal("LOGIN", Run("scene"));
			Assert.True(Active("FirstMenu/PlayAsGuest"));

			Lobby();
			Run("click Menu/Exit");
			// Exit ends the host's run; the network is disconnected afterwards.
			Assert.True(Host.Done);
			PhotonNetwork.Disconnect();
		}

		// ---- the rules ----

		[Fact]
		public void RoomOfANewerVersionShowsTheUpdatePopupAndListsOnlyTheLobbyKeys()
		{
			string room = Unique("Newer");
			TestHost.PhotonRelay();
			Process creator = Creator("type MatchName " + room);
			Lobby();
			Run("click LoadoutPanel/Pistol");
			Run("click Menu/Find");
			TestHost.WaitUntil(() => Listed(room) != null, "the other player's room", 30);
			ExitGames.Client.Photon.Hashtable listed = Listed(room).customProperties;
			// The listing carries only these four keys; RoundTime, set on created rooms, is not
			// among them.
			Assert.Equal(new[] { "GameMode", "MapName", "Password", "Version" }, listed.Keys.Cast<object>().Select(k => k.ToString()).OrderBy(k => k));
			// No password was typed, so it is listed as an empty string.
			Assert.Equal("", listed["Password"]);

			// The room says version 1, now newer than this game's 0.
			VersionChecker.instance.currentVersion = 0;
			Run("click Refresh");
			Run("click " + JoinPath(room));
			// The popup replaces the lobby and no join is attempted.
			Assert.True(Active("VersionPopup"));
			Assert.False(Active("Canvas/Lobby"));
			Assert.False(PhotonNetwork.inRoom);
			Run("click VersionPopup/Ok");
			Assert.True(Active("Canvas/Lobby"));
			creator.Kill(true);
		}

		[Fact]
		public void MaxPlayersIsACountInWaveZombiesAndAnIndexOtherwise()
		{
			Lobby();
			Run("click LoadoutPanel/Pistol");
			Run("click Menu/Create");
			Run("click Modes/WaveZombies");
			Run("click WaveMaxPlayers/Previous");
			// In WaveZombies maxPlayers holds the shown count itself.
			Assert.Equal(int.Parse(Text("WaveMaxPlayers/Value")), Menu.maxPlayers);
			int count = Menu.maxPlayers;
			Run("type MatchName " + Unique("Wave"));
			Run("click CreateRoom");
			TestHost.WaitUntil(() => PhotonNetwork.inRoom, "the wave room");
			// The room gets that count unchanged.
			Assert.Equal(count, PhotonNetwork.room.maxPlayers);

			Lobby();
			Run("click LoadoutPanel/Pistol");
			Run("click Menu/Create");
			Run("click Modes/TDM");
			// In TDM maxPlayers is an index: 2 picks maxPlayersOptions[2], as DM's option 4 gave
			// 10 players in the find test.
			Menu.maxPlayers = 2;
			Run("type MatchName " + Unique("Team"));
			Run("click CreateRoom");
			TestHost.WaitUntil(() => PhotonNetwork.inRoom, "the team room");
			Assert.Equal(Menu.maxPlayersOptions[2], PhotonNetwork.room.maxPlayers);
			PhotonNetwork.Disconnect();
		}

		[Fact]
		public void CreatingWithoutALoadoutShowsThePopupAndMakesNoRoom()
		{
			Lobby();
			Run("click Menu/Create");
			Run("click CreateRoom");
			Assert.Equal("Select at least one weapon on your loadout before entering a match!", Popup);
			// The loading overlay is not left up.
			Assert.False(Feedback.instance.Loading.activeInHierarchy);
			// No room is joined or being joined.
			Assert.False(PhotonNetwork.inRoom || PhotonNetwork.connectionStateDetailed == ClientState.Joining);
		}
	}
}
