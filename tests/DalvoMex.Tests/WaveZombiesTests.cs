// WaveZombies: waves over the network, the networked zombie, buying, spectating, game over and
// restart, played through Play's map scene (a second Play process is the other survivor); then the wave
// bookkeeping they rest on.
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
	public class WaveZombiesTests : IDisposable
	{
		/// <summary>Leaves the room, so no later test finds itself still in a WaveZombies room.</summary>
		public void Dispose()
		{
			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
		}

		const string Map = "Canyon";
		const string Hud = "IngameUI/WaveModeUI/WaveHUD/";

		// ---- helpers ----

		static string Run(string command) => TestHost.Run(command);
		static string Text(string path) => Host.Find(path).GetComponent<Text>().text;
		static GameObject Maybe(string path) { try { return Host.Find(path); } catch (Exception) { return null; } }
		static bool Active(string path) { GameObject go = Maybe(path); return go != null && go.activeInHierarchy; }
		static RoomMultiplayerMenu Match => RoomMultiplayerMenu.instance;
		static MultiplayerWaveManager Waves => MultiplayerWaveManager.instance;
		static MultiplayerWaveZombie[] Zombies() => UnityEngine.Object.FindObjectsOfType<MultiplayerWaveZombie>();

		/// <summary>A guest in the Asia lobby of a fresh game, the relay running, the pistol in his loadout.</summary>
		static void Lobby()
		{
			TestHost.Lobby("Asia");
			Run("click LoadoutPanel/Pistol");
		}

		/// <summary>Creates a WaveZombies room in the lobby's Create panel (max players one step down: 3).</summary>
		static void Create(int zombiesPerPlayer = 4)
		{
			Lobby();
			Run("click Menu/Create");
			Run("click Modes/WaveZombies");
			Run("click WaveMaxPlayers/Previous");
			ConnectMenu.instance.maxAi = zombiesPerPlayer; // the lobby shows it; nothing in the game's code changes it
			Run("type MatchName Waves" + Guid.NewGuid().ToString("N").Substring(0, 6));
			Run("click CreatePanel/CreateRoom");
			TestHost.WaitUntil(() => Run("scene") == Map && Waves && Match && PhotonNetwork.isMasterClient, "the map");
		}

		static Process last;

		/// <summary>The other survivor: a Play process that joins from the Find list, then runs the commands.</summary>
		static Process Other(string commands, out StringWriter output)
		{
			// A room another test's player still holds would be a second row in the list.
			if (last != null && !last.HasExited)
				last.Kill(true);
			last = TestHost.OtherPlayer("Asia", commands, out output);
			TestHost.WaitUntil(() => PhotonNetwork.room.playerCount == 2, "the other player", 30);
			return last;
		}

		/// <summary>The master's waves from now on: one a size.</summary>
		static void SetWaves(params int[] sizes) => Waves.zombieWaves = WaveZombies.Waves(Waves.zombieWaves[0].spawnPoints, sizes);

		/// <summary>Shortens the countdown to about a second and waits for the wave to bring the local player in.</summary>
		static void StartWave(bool pastFirstSecond = true)
		{
			Waves.timeBetweenWaves = (int)Math.Round(PhotonNetwork.time - Waves.lastTimeWaveEnded) + 1;
			TestHost.WaitUntil(() => Match.Player && Zombies().Length > 0, "the wave");
			// Through the wave's first second the master calls everyone without a player in again.
			if (pastFirstSecond)
				TestHost.WaitUntil(() => Math.Round(PhotonNetwork.time - Waves.lastTimeWaveEnded) > Waves.timeBetweenWaves, "the wave's first second");
		}

		static PlayerNetworkController OtherBody() =>
			UnityEngine.Object.FindObjectsOfType<PlayerNetworkController>().FirstOrDefault(p => !p.photonView.isMine && !p.GetComponent<PlayerDamage>().dead);

		/// <summary>The only zombie stands still four metres beside the player (clear of the other spawn point and the shops), who aims at its head (or body) and fires until it dies.</summary>
		static void ShootZombie(bool head)
		{
			MultiplayerWaveZombie z = Zombies().Single();
			z.speed = 0;
			z.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
			Transform me = Match.Player.transform;
			z.transform.position = me.position + Vector3.right * 4;
			while (z)
			{
				int health = z.health;
				Run("look WaveZombie(Clone)/" + (head ? "Head" : "Body"));
				Run("key fire");
				TestHost.WaitUntil(() => !z || z.health < health, "the hit at " + z.transform.position + " from " + Match.Player.transform.position, 5);
				Host.Frames(0.35f);
			}
		}

		static void Kill(GameObject body) => body.GetComponent<PlayerDamage>().TotalDamage(1000);

		/// <summary>Another player's body dies as from the world (lava): nobody's kill.</summary>
		static void KillOther(GameObject body) => body.GetComponent<PhotonView>().RPC("Hit", PhotonTargets.All, 1000f, -1, true);

		// ---- the jobs ----

		[Fact]
		public void AWaveRoomCountsDownThenTheFirstWaveBringsEveryoneInAsHumans()
		{
			Create();
			Assert.Equal("WaveZombies", PhotonNetwork.room.customProperties["GameMode"]);
			Assert.Equal(3, PhotonNetwork.room.maxPlayers);
			Assert.Matches(@"^The next wave begins in \d+ seconds\.$", Text(Hud + "Countdown"));
			Assert.True(Active("InitalCharacterChooserZombies/TeamHumans") && Match.Player == null);

			Process other = Other("wait 5\nshow", out StringWriter output);
			StartWave();
			Assert.Equal("Humans", PhotonNetwork.player.customProperties["TeamName"]);
			TestHost.WaitUntil(() => OtherBody(), "the other survivor");
			Assert.False(Active("InitalCharacterChooserZombies/TeamHumans") || Active(Hud + "Countdown"));
			Assert.Contains("Survivors alive: 2", TestHost.Finish(other, output));
		}

		[Fact]
		public void ZombiesSpawnAtTheWavePointsUpToTheCapChaseTheNearestSurvivorAndHurtHim()
		{
			Create(zombiesPerPlayer: 1);
			SetWaves(3, 1);
			StartWave(pastFirstSecond: false);
			MultiplayerWaveZombie z = Zombies().Single();
			Assert.Contains(Waves.zombieWaves[0].spawnPoints, p => Vector3.Distance(p.position, z.transform.position) < 0.5f);
			Assert.Equal("Ai remaining: 3", Text(Hud + "AiRemaining"));
			Assert.Equal("Wave#: 1/2", Text(Hud + "CurrentWave"));
			Host.Frames(1);
			Assert.Single(Zombies());

			PlayerDamage me = Match.Player.GetComponent<PlayerDamage>();
			float far = Vector3.Distance(z.transform.position, me.transform.position);
			z.speed = 15;
			TestHost.WaitUntil(() => me.hp < 100, "the zombie's bite");
			Assert.True(Vector3.Distance(z.transform.position, me.transform.position) < Math.Min(far, 2.5f));
		}

		[Fact]
		public void KillingAZombieRemovesItEverywherePaysTheKillerAndTheNextWaveBringsTheDeadBack()
		{
			Create(zombiesPerPlayer: 1);
			SetWaves(1, 1);
			Process other = Other("wait 9\nshow", out StringWriter output);
			StartWave();
			TestHost.WaitUntil(() => OtherBody(), "the other survivor");
			Host.Frames(0.1f);
			KillOther(OtherBody().gameObject);
			TestHost.WaitUntil(() => !OtherBody() && Waves.aiAlive.Count == 1, "the other's death");

			int zombieKills = Authentication.instance.MyAccount.KillZombieSp;
			ShootZombie(head: true);
			Assert.Equal("+$130<color=red> HEADSHOT !!!</color>", Text("IngameUI/HUD/ExpForKill"));
			Assert.Equal("Upgrade points: 1130", Text("IngameUI/HUD/UpgradePoints"));
			Assert.Equal(1, PhotonNetwork.player.customProperties["Kills"]);
			Assert.Equal(zombieKills + 1, Authentication.instance.MyAccount.KillZombieSp);

			// The wave is spent: the next countdown, and the dead survivor is back.
			TestHost.WaitUntil(() => Active(Hud + "Countdown") && OtherBody(), "the next wave");
			Assert.Equal("Wave#: 2/2", Text(Hud + "CurrentWave"));
			Assert.Equal("Kills: 1", Text(Hud + "Kills"));
			Assert.Contains("Survivors alive: 2", TestHost.Finish(other, output));
		}

		[Fact]
		public void ShopsOpenWithESellGunsAmmoAndHealthForUpgradePointsAndTabClosesThem()
		{
			Create();
			StartWave();
			Host.Frames(1.2f);
			Run("look GunShop");
			Run("key e");
			Assert.True(Active("IngameUI/BuyGunMenu") && Match.isPaused);
			Run("click BuyGunMenu/Slots/Shotgun");
			Assert.Equal("Upgrade points: 450", Text("IngameUI/HUD/UpgradePoints"));
			Assert.Contains(ConnectMenu.instance.Loadout, w => w.Name == "Shotgun");
			Assert.Contains(Match.Player.GetComponentInChildren<WeaponManager>().allWeapons, w => w.weaponName == "Shotgun");
			Run("click BuyGunMenu/Slots/Uzi");
			Assert.Equal("You need $700 to buy a Uzi", Text("FeedbackCanvas/FeedbackObj/FeedbackText"));
			Run("key tab");
			Assert.False(Active("IngameUI/BuyGunMenu") || Match.isPaused);

			PlayerDamage me = Match.Player.GetComponent<PlayerDamage>();
			me.TotalDamage(60);
			TestHost.WaitUntil(() => me.hp == 40, "the wound");
			Run("look HealthAndAmmoShop");
			Run("key e");
			Run("click BuyMenu/BuyHp");
			Assert.Equal(90, me.hp);
			Assert.Equal("Upgrade points: 250", Text("IngameUI/HUD/UpgradePoints"));
			Run("click BuyMenu/BuyAmmo");
			Assert.Equal("You need $300 to buy ammo", Text("FeedbackCanvas/FeedbackObj/FeedbackText"));
			Run("key tab");
			Assert.False(Active("IngameUI/BuyMenu"));
		}

		[Fact]
		public void ADeadSurvivorWatchesTheOthersThenTheZombiesAndTheLastDeathIsGameOverForEveryone()
		{
			Create(zombiesPerPlayer: 1);
			SetWaves(3);
			Process other = Other("wait 8\nshow", out StringWriter output);
			StartWave();
			TestHost.WaitUntil(() => OtherBody(), "the other survivor");
			Host.Frames(0.1f);
			GameObject survivor = OtherBody().gameObject;

			Kill(Match.Player);
			TestHost.WaitUntil(() => Match.Player == null && WaveHumanSpectatorManager.instance.isActiveAndEnabled, "spectating");
			Assert.True(Active("IngameUI/HumanSpectatorHUD/Title"));
			Assert.True(survivor.transform.GetChild(0).gameObject.activeSelf);
			Run("click HumanSpectatorHUD/Switch");
			Assert.True(survivor.transform.GetChild(0).gameObject.activeSelf);
			Assert.Equal("Survivors alive: 1", Text(Hud + "SurvivorsAlive"));
			TestHost.WaitUntil(() => Text(Hud + "Spectators") == "Spectators alive: 1", "the spectator's count");

			// The other dies last: he watches the zombies; it is game over on both.
			KillOther(survivor);
			TestHost.WaitUntil(() => Match.gameOver, "the game over");
			Assert.Equal("All survivors are dead.", Text("IngameUI/GameOverUIWave/Result"));
			Assert.Equal("Survivors alive: 0", Text(Hud + "SurvivorsAlive"));
			string seen = TestHost.Finish(other, output);
			Assert.Contains("IngameUI/ZombieSpectatorHUD/Title  \"Spectating the zombies\"", seen);
			Assert.Contains("All survivors are dead.", seen);
			Assert.Contains("SurvivorsAlive  \"Survivors alive: 0\"", seen);
		}

		[Fact]
		public void TheLastWaveClearedWinsAndTheRoundStartsAgainTenSecondsLater()
		{
			Create();
			SetWaves(1);
			StartWave();
			ShootZombie(head: false);
			TestHost.WaitUntil(() => Match.gameOver, "the win");
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip && a.clip.name == "Sounds/waveWin" && a.isPlaying);
			Assert.Equal("All waves cleared: the survivors win!", Text("IngameUI/GameOverUIWave/Result"));
			Assert.Equal("00:10", Text("IngameUI/GameOverUIWave/RestartTimer"));
			Host.Frames(9.5f);
			Assert.Equal("Restarting...", Text("IngameUI/GameOverUIWave/RestartTimer"));

			Host.Frames(2f);
			TestHost.WaitUntil(() => Match && !Match.gameOver && Waves && Waves.isActiveAndEnabled && Active(Hud + "Countdown"), "the new round");
			Assert.False(Active("IngameUI/GameOverUIWave"));
			Assert.Equal("Wave#: 1/3", Text(Hud + "CurrentWave"));
		}

		[Fact]
		public void WhenTheMasterLeavesTheOtherBecomesMasterAndTheWavesGoOn()
		{
			Lobby();
			Process host = TestHost.SecondGame(TestHost.GuestInLobby("Asia") + "click Menu/Create\nclick Modes/WaveZombies\nclick CreatePanel/CreateRoom\nwait 13\nquit\n", out StringWriter _);
			Run("click Menu/Find");
			TestHost.WaitUntil(() => Active("Rooms/MatchSpot(Clone)/Join"), "the host's room", 20);
			Run("click Rooms/MatchSpot(Clone)/Join");
			TestHost.WaitUntil(() => Run("scene") == Map && Match && Match.Player, "the first wave", 30);
			Assert.False(PhotonNetwork.isMasterClient);

			TestHost.WaitUntil(() => PhotonNetwork.isMasterClient, "the host's leaving", 20);
			Assert.True(Active(Hud + "Popup"));
			Assert.Equal("The host left: this wave starts again.", Text(Hud + "Popup/Text"));
			Assert.True(Active(Hud + "Countdown"));
			Run("click Popup/OK");
			StartWave();
			Assert.True(Waves.aiAlive.Count > 0 && Zombies().All(z => z.photonView.isMine));
			host.WaitForExit();
		}

		// ---- the wave bookkeeping ----

		[Fact]
		public void TheCapIsZombiesPerPlayerTimesPlayersAtMost25AndRemainingCountsTheUnspawnedAndTheAlive()
		{
			Create(zombiesPerPlayer: 30);
			SetWaves(30);
			StartWave();
			TestHost.WaitUntil(() => Waves.aiAlive.Count == 25, "the cap");
			Host.Frames(0.5f);
			Assert.Equal(25, Waves.aiAlive.Count);
			Assert.Equal(5, Waves.zombieWaves[0].Ai.Sum(a => a.numberToSpawn));
			Assert.Equal("Ai remaining: 30", Text(Hud + "AiRemaining"));
		}
	}
}
