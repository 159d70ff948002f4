// The multiplayer match: teams, spawning, kills and scores, round end and win screens, in-game menus,
// played through Play's map scene (a second Play process is the other player); then the rules they rest on.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace DalvoMex.Tests
{
	/// <summary>
	/// Each test enters a map through TestHost and then drives the running game with Run commands
	/// ("key", "click"), frame waits and direct calls on the game's singletons. A few tests also
	/// start a second Play process as the other player and read its console output afterwards.
	/// </summary>
	public class MatchTests
	{
		/// <summary>
		/// The map every test plays, and the name the win screen puts into its text, as in "Map
		/// Canyon Won!".
		/// </summary>
		const string Map = "Canyon";
		/// <summary>
		/// Path prefix of the team scoreboard. Join and Rows append a team column such as "TeamA"
		/// to it.
		/// </summary>
		const string Board = "IngameUI/Scores/";

		// ---- helpers ----

		static string Run(string command) => TestHost.Run(command);
		/// <summary>
		/// Reads the string of the Text component on the object at a scene path.
		/// </summary>
		static string Text(string path) => Host.Find(path).GetComponent<Text>().text;
		/// <summary>
		/// A missing object counts as inactive. activeInHierarchy also reports false when any
		/// parent is hidden.
		/// </summary>
		static bool Active(string path) { GameObject go = Host.Find(path); return go != null && go.activeInHierarchy; }
		static RoomMultiplayerMenu Match => RoomMultiplayerMenu.instance;
		static Account Me => Authentication.instance.MyAccount;
		/// <summary>
		/// Reads the local player's Photon custom properties, which the game writes on team
		/// changes, kills and rank ups.
		/// </summary>
		static object Prop(string key) => PhotonNetwork.player.customProperties[key];

		/// <summary>
		/// Minutes is the round length. The round-timer test passes 0.05, a round of 3 seconds.
		/// </summary>
		static string Enter(string mode, float minutes = 5) => TestHost.EnterMap(mode, minutes);

		/// <summary>
		/// Starts the other player's Play process in the "Europe" region, running a
		/// newline-separated script of commands. Its console goes into output, which
		/// TestHost.Finish hands back once the process is done.
		/// </summary>
		static Process Other(string commands, out StringWriter output) => TestHost.OtherPlayer("Europe", commands, out output);

		/// <summary>
		/// Team 0 clicks TeamA's button and any other number clicks TeamB's. The assertions show
		/// TeamA is SWAT and TeamB is Mercenary.
		/// </summary>
		static void Join(int team) => Run("click " + Board + (team == 0 ? "TeamA" : "TeamB") + "/JoinTeam");

		/// <summary>
		/// Lists each ScorePlayerSlot under a column's Content as "name kills/deaths", joined with
		/// ";". Where(s =&gt; s) drops children that carry no slot. One player "Ann" with no kills
		/// gives "Ann 0/0".
		/// </summary>
		static string Rows(string column) =>
			string.Join(";", Host.Find(Board + column + "/Content").transform.Cast<Transform>().Select(t => t.GetComponent<ScorePlayerSlot>()).Where(s => s)
				.Select(s => s.Playername.text + " " + s.Kills.text + "/" + s.Deaths.text));

		/// <summary>Someone else in the room as this client sees him (a player of another process).</summary>
		static PhotonPlayer Stranger(string name, string team, int kills = 0, int deaths = 0)
		{
			// The actor number is 90 plus the name's length, so "Zed" and "Bob" both get 93. No
			// test creates both, so no two strangers share a number.
			PhotonPlayer p = new PhotonPlayer(false, 90 + name.Length, name);
			p.customProperties["TeamName"] = team;
			p.customProperties["Kills"] = kills;
			p.customProperties["Deaths"] = deaths;
			p.customProperties["level"] = 1;
			// Hands the stranger to the match as if his properties had arrived over the network.
			// Team counts, the DM leader and the scoreboards then include him.
			Match.SyncPlayer(p);
			return p;
		}

		static void EndRoundNow()
		{
			// A round start 100000 seconds back makes the elapsed time exceed any round length, so
			// the next frames end the round.
			PhotonNetwork.room.SetCustomProperties(new Hashtable { { "RoundStart", PhotonNetwork.time - 100000 } });
			Host.Frames(0.1f);
		}

		// ---- the jobs ----

		[Fact]
		public void InGameMenusPauseSettingsCharacterWeaponsChangeTeamAndDisconnect()
		{
			Enter("TDM");
			// In team deathmatch the player has no body until a team is joined. Match.Player stays
			// null until then.
			Assert.True(Active(Board + "TeamA/JoinTeam"));
			Join(0);
			Assert.NotNull(Match.Player);

			// Tab toggles both the scoreboard and the pause, so the second press closes both.
			Run("key Tab");
			Assert.True(Active("IngameUI/Scores") && Match.isPaused);
			Run("key Tab");
			Assert.False(Active("IngameUI/Scores") || Match.isPaused);

			Run("key Escape");
			// Escape opens menu screen 0. After Settings/Back, curScreen goes to -1, meaning no
			// menu screen is open.
			Assert.Equal(0, IngameInterface.instance.curScreen);
			Assert.True(Active("IngameUI/Menu/Resume") && Match.isPaused);
			Run("click IngameUI/Menu/Settings");
			string quality = Text("IngameUI/Settings/QualityLevel");
			Run("click IngameUI/Settings/NextQuality");
			Assert.NotEqual(quality, Text("IngameUI/Settings/QualityLevel"));
			Run("click IngameUI/Settings/Back");
			Assert.Equal(-1, IngameInterface.instance.curScreen);

			Run("key Escape");
			Run("click IngameUI/Menu/MyCharacter");
			// The character screen shows only the skins of the player's own team, TeamA.
			Assert.True(Active("IngameUI/Character/TeamA/Grid/_Soldier (1)") && !Active("IngameUI/Character/TeamB"));
			Run("click IngameUI/Character/Resume");

			Run("key Escape");
			Run("click IngameUI/Menu/MyWeapons");
			Run("click MyWeapons/Uzi");
			// A new weapon goes into the loadout at once but only reaches the body at the next
			// respawn.
			Assert.Equal("Your changes will take effect after you respawn.", Feedback.instance.FeedbackText.text);
			Assert.Contains(ConnectMenu.instance.Loadout, w => w.Name == "Uzi");
			Run("click IngameUI/MyWeapons/Resume");

			Run("key Escape");
			// Change Team moves the player to the other side and removes the body. TeamB's count
			// then reads 1, and a second join is needed to respawn there with a Mercenary body.
			Run("click IngameUI/Menu/ChangeTeam");
			Assert.Equal("Mercenary", Prop("TeamName"));
			Assert.Null(Match.Player);
			Assert.Equal("Mercenary: 1", Text(Board + "TeamB/Name"));
			Join(1);
			Assert.Equal("_BatGuys (1)(Clone)", Match.Player.name);

			Run("key Escape");
			Run("click IngameUI/Menu/Disconnect");
			Host.Frames(1.5f);
			// Disconnecting leaves the room and loads the "Main" scene.
			TestHost.WaitUntil(() => Run("scene") == "Main" && PhotonNetwork.room == null, "the lobby again");
		}

		[Fact]
		public void RoundTimerEndsTheRoundWithTheWinScreenCountsTheGameAndANewRoundFollows()
		{
			// 0.05 minutes is a 3-second round, so the HUD clock starts at 00:00 to 00:03.
			Enter("TDM", 0.05f);
			Join(0);
			// With our team A at 2 and team B at 0, the round's end is a victory for us.
			PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Team1Score", 2 } });
			int played = Me.gamesPlayed, won = Me.gamesWon;
			Assert.False(Match.roundEnded);
			Assert.Matches("00:0[0-3]", Text("IngameUI/HUD/TimeAndScoresTDM/Time"));
			TestHost.WaitUntil(() => Match.roundEnded, "the round's end");

			Assert.Equal("Map " + Map + " Won!", Text("IngameUI/WinScreen/WinText"));
			Assert.True(Active("IngameUI/WinScreen/Main/Victory") && Active("IngameUI/WinScreen/TeamB/Defeat"));
			Assert.Equal("Kills: 0", Text("IngameUI/WinScreen/TeamA/MyKills"));
			Assert.Equal("Total team Kills: 2", Text("IngameUI/WinScreen/TeamA/TotalKills"));
			// A won round counts one game played and one won, and the played total is also stored
			// in PlayerPrefs.
			Assert.Equal((played + 1, won + 1), (Me.gamesPlayed, Me.gamesWon));
			Assert.Equal(played + 1, PlayerPrefs.GetInt("OldGamesPlayed"));
			Assert.Contains(Engine.SceneObjects, g => g.name == "SOUND_Sounds/win");

			// Tab does not hide the win screen while it shows.
			Run("key Tab");
			Assert.True(Active("IngameUI/WinScreen/Main/Victory"));

			// The win screen lasts under 10.5 seconds. Then a new round begins with the scores
			// reset and the team choice shown again.
			Host.Frames(10.5f);
			Assert.False(Match.roundEnded || Active("IngameUI/WinScreen"));
			Assert.Equal(0, Match.team1Score);
			Assert.True(Active(Board + "TeamA/JoinTeam"));
			Join(0);
			Assert.NotNull(Match.Player);
		}

		[Fact]
		public void DeathmatchSpawnsAtOnceShowsTheLeaderAndTheFreeForAllWinScreen()
		{
			Enter("DM");
			// Deathmatch spawns the player at once, with no team choice.
			Assert.NotNull(Match.Player);
			Assert.True(Active("IngameUI/HUD/TimeAndScoresDM"));
			// Zed's 3 kills beat our 0, so he becomes the leader shown on the HUD.
			Stranger("Zed", "SWAT", kills: 3);
			Host.Frames(0.1f);
			Assert.Equal("Zed", Text("IngameUI/HUD/TimeAndScoresDM/BestPlayerScore"));
			Assert.Equal("3", Text("IngameUI/HUD/TimeAndScoresDM/BestPlayerKills"));
			// Two rows in the free-for-all scoreboard: ours and Zed's.
			Assert.Equal(2, Host.Find("IngameUI/ScoresDM/Content").transform.childCount);

			// Zed leads when the round ends, so the free-for-all screen names him and shows our
			// loss.
			EndRoundNow();
			Assert.Equal("Player Zed won!", Text("IngameUI/WinScreen/FFA/BestPlayer"));
			Assert.True(Active("IngameUI/WinScreen/FFA/Lose"));
			Assert.Equal("Map " + Map + " Was Won By Zed", Text("IngameUI/WinScreen/WinText"));
		}

		[Fact]
		public void ZombiesChooserPicksASideAndADeadHumanRisesAsAZombie()
		{
			Enter("Zombies");
			Assert.True(Active("IngameUI/InitalCharacterChooserZombies/TeamHumans/JoinHumans"));
			Run("click IngameUI/InitalCharacterChooserZombies/TeamHumans/JoinHumans");
			Assert.Equal("Humans", Prop("TeamName"));
			Assert.False(Active("IngameUI/InitalCharacterChooserZombies"));

			// Bob keeps one human alive, so our death does not end the round.
			PhotonPlayer bob = Stranger("Bob", "Humans");
			// 1000 damage kills the body. Within 0.2 seconds our team becomes Zombies, and about
			// 3.5 seconds later a zombie body spawns.
			Match.Player.GetComponent<PlayerDamage>().TotalDamage(1000);
			Host.Frames(0.2f);
			Assert.Equal("Zombies", Prop("TeamName"));
			Host.Frames(3.5f);
			Assert.Equal("_Zombies (1)(Clone)", Match.Player.name);
			Assert.False(Match.roundEnded);

			// The last human leaves: the round ends at once, the zombies won, with the zombie icon.
			Match.SendMessage("OnPhotonPlayerDisconnected", bob);
			// With Bob gone no human is left, and the next frames end the round for the zombies.
			Host.Frames(0.1f);
			Assert.True(Match.roundEnded);
			Assert.True(Active("IngameUI/WinScreen/TeamB/ZombieIcon") && Active("IngameUI/WinScreen/Main/Victory"));
		}

		[Fact]
		public void TwoPlayersJoinTheTeamsAndBothScoreboardsListThem()
		{
			Enter("TDM");
			Join(0);
			string me = PhotonNetwork.player.name;
			// TeamA's spawn is at x = -15. TeamB's is at x = 15, as the refusal test and the other
			// player's spawn check show.
			Assert.Equal(-15f, Match.Player.transform.position.x);
			// The other player first tries TeamA, which is refused because we already hold it 1 to
			// 0, then joins TeamB. He dumps his UI before and after, with the scoreboard open for
			// the second dump.
			Process other = Other("click IngameUI/Scores/TeamA/JoinTeam\nshow\nclick IngameUI/Scores/TeamB/JoinTeam\nwait 1\nkey Tab\nshow\nwait 2", out StringWriter output);

			// Waits up to 40 seconds for the second process to start, join and spawn.
			TestHost.WaitUntil(() => Match.team2Count == 1 && TestHost.OtherBody(), "the other player on team B", 40);
			string him = PhotonNetwork.otherPlayers[0].name;
			Assert.Equal("SWAT: 1", Text(Board + "TeamA/Name"));
			Assert.Equal("Mercenary: 1", Text(Board + "TeamB/Name"));
			Assert.Equal(me + " 0/0", Rows("TeamA"));
			Assert.Equal(him + " 0/0", Rows("TeamB"));
			// Our scoreboard row for him shows a ping ending in "ms" and the rank icon named after
			// level 1.
			Assert.EndsWith("ms", Match.playerData[him].scorePlayerSlot.Ping.text);
			Assert.Equal("icons/1", Match.playerData[him].scorePlayerSlot.RankSprite.sprite.name);
			Assert.Equal("Mercenary", PhotonNetwork.otherPlayers[0].customProperties["TeamName"]);
			TestHost.WaitUntil(() => TestHost.OtherBody().transform.position.x > 14, "his body at his spawn");

			// Waits for the other process to finish. Each "show" in its script printed lines of
			// the form path, two spaces, quoted text, which the asserts below search.
			string seen = TestHost.Finish(other, output);
			Assert.Contains("Team SWAT has more players, join the other team!", seen);
			Assert.Contains("Scores/TeamA/Content/ScorePlayerSlot(Clone)/Name  \"" + me + "\"", seen);
			Assert.Contains("Scores/TeamB/Content/ScorePlayerSlot(Clone)/Name  \"" + him + "\"", seen);
			Assert.Contains("Scores/TeamB/Name  \"Mercenary: 1\"", seen);
		}

		[Fact]
		public void AKillReachesTheOtherPlayerWhoDiesAndJoinsAgain()
		{
			Enter("TDM");
			Join(0);
			// He joins TeamB, shows his UI after our kill, then joins again to respawn.
			Process other = Other("click IngameUI/Scores/TeamB/JoinTeam\nwait 5\nshow\nclick IngameUI/Scores/TeamB/JoinTeam\nwait 3", out StringWriter output);
			TestHost.WaitUntil(() => TestHost.OtherBody(), "the other player's body", 40);
			string him = PhotonNetwork.otherPlayers[0].name;

			// A shot of ours (the weapons' part) as it lands on his body here, one point short of our next rank.
			int kills = Me.kills, level = Me.level;
			// Experience one point short of baseExp times level, so this kill's experience lifts
			// us a rank. For example, if baseExp were 100 at level 3, experience would be 299.
			Me.experience = GameResources.instance.baseExp * level - 1;
			// Naming our player as the source credits the kill to us.
			TestHost.OtherBody().GetComponent<PlayerDamage>().TotalDamage(1000, PhotonNetwork.player);
			Host.Frames(0.1f);
			Assert.Equal(1, Prop("Kills"));
			Assert.Equal(kills + 1, Me.kills);
			Assert.Equal("1", Text("IngameUI/HUD/TimeAndScoresTDM/TeamAScore"));
			Assert.Equal(level + 1, Prop("level"));
			Assert.True(Active("IngameUI/HUD/RankUp"));
			Assert.Equal("icons/" + (level + 1), Match.playerData[PhotonNetwork.player.name].scorePlayerSlot.RankSprite.sprite.name);
			Assert.Contains(Engine.SceneObjects, g => g.name == "Ragdoll(Clone)");
			// His death count reaches our scoreboard and his body disappears. He then has up to 15
			// seconds to respawn.
			TestHost.WaitUntil(() => Rows("TeamB") == him + " 0/1" && !TestHost.OtherBody(), "his death here");
			TestHost.WaitUntil(() => TestHost.OtherBody(), "him back", 15);

			string seen = TestHost.Finish(other, output);
			Assert.Contains("Scores/TeamB/Content/ScorePlayerSlot(Clone)/Deaths  \"1\"", seen);
			Assert.Contains("Scores/TeamA/Content/ScorePlayerSlot(Clone)/Kills  \"1\"", seen);
			Assert.Contains("TimeAndScoresTDM/TeamAScore  \"1\"", seen);
		}

		[Fact]
		public void ThePlayerWhoStaysSeesTheLeaverGoAndHisTeamShrinks()
		{
			Enter("TDM");
			Join(0);
			// He waits 6 seconds, long enough for us to leave, then dumps his scoreboard.
			Process other = Other("click IngameUI/Scores/TeamB/JoinTeam\nwait 6\nkey Tab\nshow", out StringWriter output);
			TestHost.WaitUntil(() => Match.team2Count == 1, "the other player on team B", 40);
			Run("key Escape");
			Run("click IngameUI/Menu/Disconnect");
			Host.Frames(1.5f);

			string seen = TestHost.Finish(other, output);
			Assert.Contains("Scores/TeamA/Name  \"SWAT: 0\"", seen);
			// Only the last dump, taken after we left, must have no row under TeamA.
			Assert.DoesNotContain("Scores/TeamA/Content", seen.Substring(seen.LastIndexOf("> show")));
		}

		[Fact]
		public void NameplatesShowTheOthersInView()
		{
			Enter("DM");
			Process other = Other("wait 5", out StringWriter output);
			TestHost.WaitUntil(() => TestHost.OtherBody(), "the other player's body", 40);
			string him = PhotonNetwork.otherPlayers[0].name;

			// We step so that he stands in front of our view, then behind it.
			Vector3 view = Camera.main.transform.forward;
			// Flattening the view keeps the offset horizontal. Normalizing it makes the distance
			// exactly 6 units.
			view.y = 0;
			// Standing 6 units back along our view puts him 6 units in front of us. Adding the
			// offset instead puts him behind.
			Match.Player.transform.position = TestHost.OtherBody().transform.position - view.normalized * 6;
			Host.Frames(0.1f);
			// Single asserts exactly one nameplate: the one for the only other player.
			Nameplate plate = NameplatesHandler.instance.NamePlates.Single();
			Assert.True(plate.plateUI.gameObject.activeSelf);
			Assert.Equal(him, plate.plateUI.GetComponent<Text>().text);

			Match.Player.transform.position = TestHost.OtherBody().transform.position + view.normalized * 6;
			Host.Frames(0.1f);
			Assert.False(plate.plateUI.gameObject.activeSelf);
			TestHost.Finish(other, output);
		}

		// ---- the rules ----

		[Fact]
		public void APlayersBodyGetsItsNameplateWhileAPlayerBeforeHimHasNoBody()
		{
			// We have not joined a team yet; the other player has.
			Enter("TDM");
			Process other = Other("click IngameUI/Scores/TeamB/JoinTeam\nwait 5", out StringWriter output);
			TestHost.WaitUntil(() => TestHost.OtherBody(), "the other player's body", 40);
			Host.Frames(0.1f);
			// Only the other player has a body, so the single plate is his. We have joined no team
			// and have no body.
			Assert.Equal(PhotonNetwork.otherPlayers[0].name, NameplatesHandler.instance.NamePlates.Single().player.name);
			TestHost.Finish(other, output);
		}

		[Fact]
		public void JoiningTheBiggerTeamIsRefused()
		{
			Enter("TDM");
			// Bob puts SWAT ahead, 1 to 0.
			Stranger("Bob", "SWAT");
			// IsDisbalanced tells whether joining a team would unbalance the sides. Joining SWAT
			// at 1 to 0 would make it 2 to 0, while joining Mercenary makes it 1 to 1.
			Assert.True(Match.IsDisbalanced("SWAT"));
			Assert.False(Match.IsDisbalanced("Mercenary"));
			Join(0);
			// The refused join leaves the player without a body and shows a message.
			Assert.Null(Match.Player);
			Assert.Contains("join the other team", Feedback.instance.FeedbackText.text);
			Join(1);
			Assert.Equal("Mercenary", Prop("TeamName"));
			// TeamB spawns at x = 15.
			Assert.Equal(15f, Match.Player.transform.position.x);

			// One a side: moving over would make it two against none.
			Assert.True(Match.IsDisbalanced("SWAT"));
			Assert.False(Match.IsDisbalanced("Mercenary"));
		}

		[Fact]
		public void TeamDeathmatchResultFollowsTheTeamScores()
		{
			Enter("TDM");
			// We play on TeamB, the Mercenary side.
			Join(1);
			// At 1 to 1 the round is a draw, and a draw counts no game played.
			PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Team1Score", 1 }, { "Team2Score", 1 } });
			int played = Me.gamesPlayed;
			EndRoundNow();
			Assert.True(Active("IngameUI/WinScreen/Main/Draw") && Active("IngameUI/WinScreen/TeamB/MyKills"));
			Assert.Equal(played, Me.gamesPlayed);
			Assert.Contains(Engine.SceneObjects, g => g.name == "SOUND_Sounds/draw");

			// Waits out the win screen, then rejoins TeamB for the new round, where both scores
			// start again at 0.
			Host.Frames(10.5f);
			Join(1);
			// Team A at 3 against our 0 is a loss. A loss still counts a game played.
			PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Team1Score", 3 } });
			EndRoundNow();
			Assert.True(Active("IngameUI/WinScreen/Main/Defeat") && Active("IngameUI/WinScreen/TeamA/Victory"));
			// The MyKills label shows only on the player's own team column.
			Assert.True(Active("IngameUI/WinScreen/TeamB/MyKills") && !Active("IngameUI/WinScreen/TeamA/MyKills"));
			Assert.Equal("Map " + Map + " Lost!", Text("IngameUI/WinScreen/WinText"));
			Assert.Equal(played + 1, Me.gamesPlayed);
		}
	}
}
