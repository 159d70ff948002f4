// Single player: the menu, the four modes, the AI, shops, tab menu, winning and unlocks, ImZombie,
// played through Play's scenes; then the rules they rest on.
using System;
using System.Linq;
using System.Reflection;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalvoMex.Tests
{
	/// <summary>
	/// The constructor boots the game and accepts the agreement before each test. Dispose sets the
	/// time scale back to 1, whatever value the game left it at.
	/// </summary>
	public class SingleplayerTests : IDisposable
	{
		/// <summary>
		/// Mode names as they appear in menu paths and PlayerPrefs keys. AllModes joins them with
		/// trailing semicolons, the format the unlock lists use.
		/// </summary>
		const string Find = "SpFind Object", Kill = "SpKill a number of zombies", Time = "SpTime", Waves = "SpWave";
		const string AllModes = Find + ";" + Kill + ";" + Time + ";" + Waves + ";";

		public SingleplayerTests()
		{
			TestHost.Boot();
			Run("click AgreeButton");
		}

		public void Dispose()
		{
			UnityEngine.Time.timeScale = 1;
		}

		// ---- helpers ----

		static string Run(string command) => TestHost.Run(command);
		static void Wait(float seconds) => Host.Frames(seconds);
		/// <summary>
		/// Dumps the UI as lines of the form path, two spaces, quoted text.
		/// </summary>
		static string Show() => Host.Run("show");
		static string Text(string path) => Host.Find(path).GetComponent<Text>().text;
		static bool Active(string path) => Host.Find(path).activeInHierarchy;
		/// <summary>
		/// Returns "" while the feedback popup is hidden, so a test can assert that no message
		/// shows.
		/// </summary>
		static string Popup() => Feedback.instance.FeedbackObj.activeSelf ? Feedback.instance.FeedbackText.text : "";
		/// <summary>
		/// Takes the root of the object tagged Player, so a tagged child still yields the whole
		/// body.
		/// </summary>
		static GameObject Player => GameObject.FindGameObjectWithTag("Player").transform.root.gameObject;
		static SinglePlayerDamage Health => Player.GetComponent<SinglePlayerDamage>();
		/// <summary>
		/// A played sound appears as a scene object named "SOUND_Sounds/" plus the clip name.
		/// </summary>
		static bool Sounded(string clip) => Engine.SceneObjects.Any(g => g.name == "SOUND_Sounds/" + clip);

		// A profile that has opened what the test needs; then the menu, the map screen and the map.
		static void Unlock(string enemy, string modes, string maps = "MotelSP;")
		{
			// Opens three enemy types, the given modes for one enemy, and the given maps for each
			// of those modes. Unlock("Zombies", Find + ";") sets "ZombiesUnlockedGameModes" and
			// "ZombiesSpFind ObjectUnlockedMaps" to "MotelSP;". The trailing empty entry is
			// skipped.
			PlayerPrefs.SetString("UnlockedEnemys", "Zombies;Humans;ImZombie;");
			PlayerPrefs.SetString(enemy + "UnlockedGameModes", modes);
			foreach (string mode in modes.Split(';').Where(m => m.Length > 0))
				PlayerPrefs.SetString(enemy + mode + "UnlockedMaps", maps);
		}

		static void Play(string enemy, string mode, string map = "MotelSP", string valueName = null, string value = null)
		{
			// The remembered enemy and mode are preselected on the first visit to the menu. Inside
			// the menu they are clicked instead.
			PlayerPrefs.SetString("LastSpEnemy", enemy);
			PlayerPrefs.SetString("LastSpMode", mode);
			if (Run("scene") != "Singleplayer menu")
				Run("click FirstMenu/Singleplayer");
			else
			{
				Run("click Enemies/" + enemy);
				Run("click Modes/" + mode);
			}
			// The optional value, such as the number of objects to find, is typed into that mode's
			// input before choosing the map.
			if (valueName != null)
				Run("type Values/" + valueName + "/Input " + value);
			Run("click ChooseMap");
			Run("click Slots/" + map);
			Run("click Maps/Play");
			Run("wait 0.2");
			Assert.Equal(map, Run("scene"));
		}

		// The spawner reads the wall clock: the match started, or the last wave ended, seconds ago.
		static double Now => Math.Round(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds);

		/// <summary>
		/// Backdates the match start. With a 2-minute match, MatchClock(30) leaves 01:30 on the
		/// HUD.
		/// </summary>
		static void MatchClock(double seconds)
		{
			AiSpawner.Instance.refTime = Now - seconds;
		}

		static void WaveGap(double seconds)
		{
			// The field is private, so it is set through reflection. A gap of 10 seconds ends the
			// 10-second countdown between waves.
			typeof(AiSpawner).GetField("lastTimeWaveEnded", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AiSpawner.Instance, Now - seconds);
		}

		// A hit of the player's weapon on the AI's body (WeaponScript.Hit): the AI reacts and takes the
		// damage; a dead one leaves the spawner's list and pays its reward.
		static void Shoot(AI ai, int damage = 1000)
		{
			Collider body = ai.GetComponent<Collider>();
			// Hits at the centre of the AI's collider bounds, with the player as the shooter.
			WeaponScript.Hit(body, body.bounds.center, damage, Player.transform);
		}

		static void KillAll()
		{
			// Shoots every AI in the scene with 1000 damage.
			foreach (AI ai in UnityEngine.Object.FindObjectsOfType<AI>())
				Shoot(ai);
		}

		// Turns the player's view to an object (Play's look) and walks up to it.
		static void WalkTo(GameObject target, float reach)
		{
			// The look command finds its target by name, so a name shared by several objects is
			// made unique first.
			if (Engine.SceneObjects.Count(g => g.name == target.name) > 1)
				target.name = "Target" + target.GetInstanceID();
			// Up to 30 steps. Each step looks at the target and stops once the horizontal distance
			// is within reach.
			for (int i = 0; i < 30; i++)
			{
				Run("look " + target.name);
				Vector3 d = target.transform.position - Player.transform.position;
				d.y = 0;
				if (d.magnitude <= reach)
					break;
				// Holds W for the remaining distance divided by 6 seconds, at most 0.5. For
				// example, 4.5 units short gives 0.5 seconds and 1.2 units short gives 0.2. The
				// invariant culture writes the decimal point as ".".
				Run("key W " + Mathf.Min(0.5f, (d.magnitude - reach) / 6f).ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		// ---- jobs ----

		[Fact]
		public void Menu_RemembersChoices_ShowsLocks_PicksMap_AndLoadsIt()
		{
			// Only Zombies and the first two modes are open.
			PlayerPrefs.SetString("UnlockedEnemys", "Zombies;");
			PlayerPrefs.SetString("ZombiesUnlockedGameModes", Find + ";" + Kill + ";");
			Run("click FirstMenu/Singleplayer");
			Run("wait 0.1");
			// The first unlocked enemy and mode are checked without being clicked, and Humans
			// shows a padlock.
			Assert.True(Active("Zombies/Check"));
			Assert.True(Active(Find + "/Check"));
			Assert.True(Active("Humans/Padlock"));

			Run("click Humans");
			// A locked enemy or mode shows why it is locked and stays unchosen.
			Assert.Equal("To unlock this enemy type you need to complete all maps for all modes", Popup());
			Run("click SpTime");
			Assert.StartsWith("You must complete every map for the kills game mode", Popup());

			Run("click " + Kill);
			Run("wait 0.1");
			Assert.True(Active(Kill + "/Check"));
			Assert.Equal(Kill, ConnectMenu.instance.gameMode);
			Assert.True(Active("ModeTexts/KillANumber"));

			Run("click ChooseMap");
			// The first map, MotelSP, is ticked. The locked HoleSP refuses the click and gets no
			// tick.
			Assert.True(Active("Slots/MotelSP/Tick"));
			Run("click Slots/HoleSP");
			Assert.StartsWith("You need to unlock the maps before this one", Popup());
			Assert.False(Active("Slots/HoleSP/Tick"));

			Run("click Maps/Play");
			// The LOADING message shows while the map loads and is hidden once it is in.
			Assert.Equal("LOADING", Feedback.instance.FeedbackText.text);
			Assert.Equal("MotelSP", Run("scene"));
			Assert.Equal("", Popup());
			Assert.Contains("HUD/KillMode/KillsToFinish  \"Kill ", Show());
		}

		[Fact]
		public void FindObjects_PickUpEveryObject_Wins()
		{
			// Two objects to find.
			Play("Zombies", Find, valueName: "ObjectsToFind", value: "2");
			Assert.Equal("Find 2 Objects Hidded In Map To Complete Mission.", Text("FindObjectMode/Objective"));
			Assert.Equal("Object#: 0/2", Text("ObjectsRemaining"));

			// The enemies are kept off the way (the hunt itself is another test).
			KillAll();
			GameObject first = SinglePlayerGameManager.Instance.activeCollectibleObjects[0];
			WalkTo(first, 2.5f);
			Assert.Equal("Press E to pick up", Text("HUD/Interaction"));
			Assert.True(Active("HUD/Interaction"));
			Run("key E");
			// Waits for the pickup message to appear in the popup.
			Wait(1.1f);
			Assert.Equal("Only 1 to go!", Popup());
			Assert.Equal("Object#: 1/2", Text("ObjectsRemaining"));

			KillAll();
			// Walks back to the find mode's player spawn before heading for the second object.
			WalkTo(Host.Find("PlayerSpawn SpFindObject"), 0.5f);
			WalkTo(SinglePlayerGameManager.Instance.activeCollectibleObjects[0], 2.5f);
			Run("key E");
			Wait(0.2f);
			Assert.True(SinglePlayerGameManager.Instance.wonGame);
			Assert.True(Active("WinScreen/WinIcon"));
			// bites after the mission is complete take nothing and lose nothing
			int hp = Health.hp;
			Health.DoDamage(hp);
			Assert.Equal(hp, Health.hp);
			Assert.True(SinglePlayerGameManager.Instance.wonGame && Active("WinScreen/WinIcon"));
		}

		[Fact]
		public void KillANumber_CountsKills_AndWinsAtTheNumber()
		{
			Unlock("Zombies", AllModes);
			Play("Zombies", Kill, valueName: "ZombiesToKill", value: "3");
			Assert.Equal("Kill 3 to finish this mission", Text("KillsToFinish"));

			// The first one falls to the player's gun, aimed at its head.
			Wait(6f);
			AI zombie = UnityEngine.Object.FindObjectOfType<AI>();
			// A unique name lets the look command aim at this zombie's head and no other.
			zombie.transform.Find("Head").name = "AimedHead";
			// Up to 24 shots, 0.3 seconds apart, until the first kill. Step 12 (i == 11) reloads
			// instead of firing.
			for (int i = 0; i < 24 && AiSpawner.Instance.kills == 0; i++)
			{
				Run("look AimedHead");
				Run(i == 11 ? "key R" : "key Mouse0");
				Wait(0.3f);
			}
			Assert.Equal(1, AiSpawner.Instance.kills);
			// Points start at 1000 and gain the kill reward or the headshot reward, depending on
			// where the shot landed.
			Assert.Contains(SinglePlayerGameManager.Instance.upgradePoints, new[] { 1000 + zombie.KillReward, 1000 + zombie.HeadshotReward });
			Assert.StartsWith("+$", Text("HUD/ExpForKill"));
			// Zombies keep spawning. Up to 20 rounds of waiting 2.5 seconds and killing all of
			// them, until the game is over.
			for (int i = 0; i < 20 && !SinglePlayerGameManager.Instance.gameOver; i++)
			{
				Wait(2.5f);
				KillAll();
			}
			Wait(0.2f);
			Assert.True(SinglePlayerGameManager.Instance.wonGame);
			// Kills are counted as spawned minus still alive.
			Assert.True(AiSpawner.Instance.aiSpawned - AiSpawner.Instance.aiAlive.Count >= 3);
			Assert.StartsWith("Kills: ", Text("HUD/Kills"));
			Assert.True(Active("WinScreen/WinIcon"));
		}

		[Fact]
		public void Time_SurvivingTheClock_Wins()
		{
			Unlock("Zombies", AllModes);
			Play("Zombies", Time, valueName: "MatchTime", value: "2");
			Assert.Equal("Try to survive 2 minutes", Text("TimeMode/Objective"));
			// 30 seconds into a 2-minute match leaves 01:30. At 120 seconds the clock reads 00:00
			// and the mission is won.
			MatchClock(30);
			Wait(0.1f);
			Assert.Equal("01:30", Text("HUD/Time"));
			MatchClock(120);
			Wait(0.2f);
			Assert.Equal("00:00", Text("HUD/Time"));
			Assert.True(SinglePlayerGameManager.Instance.wonGame);
		}

		[Fact]
		public void Waves_CountDown_Announce_Count_AndWinAfterTheLast()
		{
			Unlock("Zombies", AllModes);
			Play("Zombies", Waves);
			// The countdown reads 9 or 10 depending on where the rounded seconds fall.
			Assert.Matches("^The next wave begins in (9|10) seconds.$", Text("NextWaveCountdown"));
			Assert.Equal("Wave#: 1/3", Text("CurrentWave"));
			// The first wave holds two AI.
			Assert.Equal("Ai remaining: 2", Text("AiRemaining"));

			WaveGap(10);
			Wait(0.1f);
			Assert.False(Active("NextWaveCountdown"));
			Assert.Equal("Wave 1: 2 zombies are coming!", Text("WaveMessage"));
			Assert.Equal(2, AiSpawner.Instance.aiAlive.Count);

			KillAll();
			Wait(0.1f);
			// Clearing a wave moves to the next one and restarts the countdown.
			Assert.Equal(2, AiSpawner.Instance.currentWave);
			Assert.Matches("^The next wave begins in (9|10) seconds.$", Text("NextWaveCountdown"));
			// Waves 2 and 3 run the same way. Clearing the third, the last, wins the game.
			for (int wave = 2; wave <= 3; wave++)
			{
				WaveGap(10);
				Wait(0.1f);
				Assert.Equal("Wave#: " + wave + "/3", Text("CurrentWave"));
				Wait(0.5f);
				KillAll();
				Wait(0.1f);
			}
			Assert.True(SinglePlayerGameManager.Instance.wonGame);
		}

		[Fact]
		public void Ai_ChasesAndBites_HealthFalls_AndAtZeroTheMatchIsLost()
		{
			Play("Zombies", Find);
			AI zombie = null;
			// Waits up to 40 times 0.5 seconds for the first bite.
			for (int i = 0; i < 40 && Health.hp == 100; i++)
			{
				Wait(0.5f);
				zombie = zombie ?? UnityEngine.Object.FindObjectOfType<AI>();
			}
			Assert.Equal(States.Attack, zombie.state);
			Assert.True(Health.hp < 100);
			Assert.Equal(Health.hp.ToString(), Text("HUD/Hp"));

			// Damage beyond the remaining health stops at 0, and later damage leaves it at 0.
			Health.DoDamage(500);
			Assert.Equal(0, Health.hp);
			Assert.True(SinglePlayerGameManager.Instance.gameOver);
			Assert.True(Sounded("loose"));
			Health.DoDamage(10);
			Assert.Equal(0, Health.hp);
			// The room camera is off 3.5 seconds after death and back on by 4.5 seconds, together
			// with the loss screen.
			Wait(3.5f);
			Assert.False(SinglePlayerGameManager.Instance.roomCam.enabled);
			Wait(1f);
			Assert.True(SinglePlayerGameManager.Instance.roomCam.enabled);
			Assert.True(Active("WinScreen/LooseIcon"));
			Assert.False(Active("WinScreen/WinIcon"));
			// A failed mission keeps no best time.
			Assert.False(Active("WinScreen/BestTime") || PlayerPrefs.HasKey(Find + " best time"));
			// The death is added to the profile's single-player death total.
			Assert.Equal(1, Authentication.instance.MyAccount.TotalDeathSp);
		}

		[Fact]
		public void Ai_Gunners_ShootThePlayer()
		{
			Unlock("Humans", AllModes);
			Play("Humans", Find);
			for (int i = 0; i < 40 && Health.hp == 100; i++)
				Wait(0.5f);
			Assert.True(Health.hp < 100);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<AI>(), a => a.usesGuns && a.state == States.Attack);
		}

		[Fact]
		public void Shops_SellHealthAndTheGunsNotCarried_AndHoldTheGunsWhileOpen()
		{
			Play("Zombies", Find);
			GameObject shop = GameObject.FindGameObjectWithTag("BuyHealthAndAmmoObject");
			WalkTo(shop, 3f);
			Assert.Equal("Press E to buy HP and ammo", Text("HUD/Interaction"));
			Run("key E");
			Assert.True(Active("Menus/BuyMenu"));

			// Health cannot be bought while it is full.
			Run("click BuyMenu/BuyHp");
			Assert.Equal("Your health is full", Popup());
			// 60 damage leaves 40 health. One purchase adds 50, up to 90, and costs 200 of the
			// starting 1000 points, leaving 800.
			Health.DoDamage(60);
			Run("click BuyMenu/BuyHp");
			Assert.Equal(90, Health.hp);
			Assert.Equal(800, SinglePlayerGameManager.Instance.upgradePoints);
			SinglePlayerGameManager.Instance.upgradePoints = 100;
			Run("click BuyMenu/BuyHp");
			// 100 points are less than the 200 needed.
			Assert.Equal("You need $200 to buy health", Popup());
			// Tab closes the shop without opening the tab menu.
			Run("key Tab");
			Assert.False(Active("Menus/BuyMenu"));
			Assert.False(Active("Menus/TabMenu"));

			SinglePlayerGameManager.Instance.upgradePoints = 5000;
			GameObject gunShop = GameObject.FindGameObjectWithTag("BuyGunObject");
			WalkTo(gunShop, 3f);
			Assert.Equal("Press E to buy a weapon", Text("HUD/Interaction"));
			Run("key E");
			Assert.True(Active("Menus/BuyGunMenu"));
			WeaponSlot[] slots = Host.Find("BuyGunMenu/Slots").GetComponentsInChildren<WeaponSlot>();
			// Guns the player carries from the start are not for sale.
			Assert.DoesNotContain(slots, s => GameResources.instance.GameWeapons[s.WeaponId].AddOnStart);
			// The first slot not yet selected. Its price comes off the 5000 points.
			WeaponSlot slot = slots.First(s => !s.IsSelected);
			Run("click " + Host.PathOf(slot.gameObject));
			Assert.Equal(5000 - slot.weaponPrice, SinglePlayerGameManager.Instance.upgradePoints);
			Assert.StartsWith("You brought a ", Popup());
			// the bought gun is taken up; while the shop is open no gun switches in or fires
			string bought = WeaponManager.instance.SelectedWeapon.weaponName, ammo = Text("HUD/AmmoText");
			// While the shop is open, neither a weapon key nor firing changes the gun or its ammo.
			Run("key 1");
			Run("key fire");
			Assert.Equal(bought, WeaponManager.instance.SelectedWeapon.weaponName);
			Assert.Equal(ammo, Text("HUD/AmmoText"));
			SinglePlayerGameManager.Instance.upgradePoints = 0;
			WeaponSlot other = Host.Find("BuyGunMenu/Slots").GetComponentsInChildren<WeaponSlot>().First(s => !s.IsSelected);
			Run("click " + Host.PathOf(other.gameObject));
			// With no points left, the next gun is refused and its price is named.
			Assert.StartsWith("You need $" + other.weaponPrice + " to buy a ", Popup());
			Run("key Tab");
			Assert.False(Active("Menus/BuyGunMenu"));
			// With the shop closed, firing uses ammo again.
			Run("key fire");
			Assert.NotEqual(ammo, Text("HUD/AmmoText"));
		}

		[Fact]
		public void TabMenu_Continue_Settings_Restart_AndDisconnect()
		{
			Unlock("Zombies", AllModes);
			Play("Zombies", Waves);
			Run("key Tab");
			Assert.True(Active("Menus/TabMenu"));
			Run("click TabMenu/Continue");
			Assert.False(Active("Menus/TabMenu"));

			Run("key Tab");
			Run("click TabMenu/Settings");
			Assert.True(Active("Menus/Settings"));
			// The quality label shows the name of quality level 3.
			Assert.Equal(QualitySettings.names[3], Text("Settings/Quality"));
			// Tab from the settings goes back to the tab menu.
			Run("key Tab");
			Assert.True(Active("Menus/TabMenu"));
			Assert.False(Active("Menus/Settings"));

			WaveGap(10);
			Wait(0.1f);
			KillAll();
			Wait(0.1f);
			Assert.Equal(2, AiSpawner.Instance.currentWave);
			// Restart reloads the map at the wave reached, here wave 2 with three AI.
			Run("click TabMenu/Restart");
			Run("wait 0.1");
			Assert.Equal("MotelSP", Run("scene"));
			Assert.Equal("Wave#: 2/3", Text("CurrentWave"));
			Assert.Equal("Ai remaining: 3", Text("AiRemaining"));

			Run("key Tab");
			Run("click TabMenu/Disconnect");
			Wait(1.2f);
			Assert.Equal("Singleplayer menu", Run("scene"));
		}

		[Fact]
		public void Winning_ShowsResults_UpdatesProfile_UnlocksAndContinues()
		{
			Unlock("Zombies", AllModes);
			Play("Zombies", Kill, valueName: "ZombiesToKill", value: "1");
			// The match seems to have run 75.5 seconds, so the best time shows 01:15 or 01:16.
			MatchClock(75.5);
			for (int i = 0; i < 10 && !SinglePlayerGameManager.Instance.gameOver; i++)
			{
				Wait(2.5f);
				KillAll();
			}
			Wait(0.2f);
			Assert.True(Active("WinScreen/WinIcon"));
			Assert.StartsWith("Kills: ", Text("WinScreen/Kills"));
			Assert.StartsWith("Your best time: 01:1", Text("WinScreen/BestTime"));
			// Kills are counted as spawned minus alive, and this count goes to the profile and to
			// PlayerPrefs.
			int kills = AiSpawner.Instance.aiSpawned - AiSpawner.Instance.aiAlive.Count;
			Assert.Equal(kills, Authentication.instance.MyAccount.KillZombieSp);
			Assert.Equal(kills, PlayerPrefs.GetInt("KillZombie"));
			// Winning on MotelSP opens the next map, HoleSP.
			Assert.Equal("MotelSP;HoleSP;", PlayerPrefs.GetString("Zombies" + Kill + "UnlockedMaps"));

			Run("click ContinueToNextMap");
			Run("wait 0.1");
			Assert.Equal("HoleSP", Run("scene"));

			// The last map of the find mode: the next mode opens, then the game goes back to the menu.
			PlayerPrefs.SetString("ZombiesUnlockedGameModes", Find + ";");
			Run("key Tab");
			Run("click TabMenu/Disconnect");
			Wait(1.2f);
			// TitanicSP is the last map of the find mode.
			Unlock("Zombies", Find + ";", "MotelSP;TitanicSP;");
			Play("Zombies", Find, "TitanicSP", "ObjectsToFind", "1");
			// Marks the one object to find as collected, so the mission is won and the next mode
			// opens.
			SinglePlayerGameManager.Instance.collectibleObjectSspnawed = 1;
			Wait(0.2f);
			Assert.Equal("Congratulations you have completed every map for find object mode and have unlocked the number survival mode!", Text("HUD/Unlocked"));
			Assert.Equal(Find + ";" + Kill + ";", PlayerPrefs.GetString("ZombiesUnlockedGameModes"));
			Assert.Equal("MotelSP;", PlayerPrefs.GetString("Zombies" + Kill + "UnlockedMaps"));
			// The win screen counts down 10 seconds, then returns to the menu.
			Assert.Equal("00:10", Text("WinScreen/ReturnTimer"));
			Wait(11.5f);
			Assert.Equal("Singleplayer menu", Run("scene"));
			// The menu's profile text shows the zombie kill total.
			Assert.Contains("Kills zombie: " + kills, Text("Main/Profile"));
		}

		[Fact]
		public void ImZombie_ThePlayerIsAZombieAgainstSoldiers()
		{
			Unlock("ImZombie", AllModes);
			Play("ImZombie", Kill);
			// In ImZombie the player's body is the zombie prefab, and the spawned enemies are
			// soldiers.
			Assert.Equal("ZombiePlayer(Clone)", Player.name);
			Wait(2.5f);
			Assert.NotEmpty(AiSpawner.Instance.aiAlive);
			Assert.All(AiSpawner.Instance.aiAlive, a => Assert.StartsWith("Soldier", a.name));
		}

		// ---- rules ----

		[Fact]
		public void UnlockChain_ModesInOrder_ThenWavesUnlockTheNextEnemy()
		{
			// Only Zombies and the find mode are open, with TitanicSP as the last map.
			Unlock("Zombies", Find + ";", "MotelSP;TitanicSP;");
			PlayerPrefs.SetString("UnlockedEnemys", "Zombies;");
			string[] chain = { Find, Kill, Time, Waves };
			for (int i = 0; i < chain.Length; i++)
			{
				Play("Zombies", chain[i], "TitanicSP");
				// A forced win on the last map opens the next mode in the chain.
				SinglePlayerGameManager.Instance.EndGame(true);
				Wait(0.1f);
				if (i + 1 < chain.Length)
				{
					Assert.EndsWith(chain[i + 1] + ";", PlayerPrefs.GetString("ZombiesUnlockedGameModes"));
					// Opens TitanicSP in the newly opened mode so the next pass can load it.
					PlayerPrefs.SetString("Zombies" + chain[i + 1] + "UnlockedMaps", "MotelSP;TitanicSP;");
				}
				else
					Assert.Equal("Congratulations you have completed every map for every mode of the zombies enemy type!", Text("HUD/Unlocked"));
				Run("click WinScreen/Menu");
				Wait(1.2f);
			}
			// Winning the last map of the last mode opens the Humans enemy.
			Assert.Equal("Zombies;Humans;", PlayerPrefs.GetString("UnlockedEnemys"));
		}

		[Fact]
		public void BestTime_KeepsTheLowest()
		{
			Unlock("Zombies", AllModes);
			Play("Zombies", Waves);
			// A stored best time of 50 seconds is kept against a win at 70.
			PlayerPrefs.SetInt("SpWave best time", 50);
			MatchClock(70);
			SinglePlayerGameManager.Instance.EndGame(true);
			Wait(0.1f);
			Assert.Equal(50, PlayerPrefs.GetInt("SpWave best time"));
			Assert.Equal("Your best time: 00:50", Text("WinScreen/BestTime"));

			Run("click WinScreen/Restart");
			Run("wait 0.1");
			MatchClock(35.5);
			SinglePlayerGameManager.Instance.EndGame(true);
			Wait(0.1f);
			// The second win, at 35.5 seconds, replaces the stored time with 35 or 36.
			Assert.InRange(PlayerPrefs.GetInt("SpWave best time"), 35, 36); // the game's clock is the wall clock
		}

		[Fact]
		public void Spawns_UseEverySpawnPoint()
		{
			Unlock("Zombies", AllModes);
			Play("Zombies", Kill, valueName: "ZombiesToKill", value: "100");
			// The spawner uses team_1's spawn points of the multiplayer menu.
			Transform[] points = RoomMultiplayerMenu.instance.team_1.spawnPoints.ToArray();
			var used = new System.Collections.Generic.HashSet<Transform>();
			// Ten rounds of four enemies: each one comes in at the point nearest to it.
			for (int i = 0; i < 10; i++)
			{
				Wait(2.2f);
				foreach (AI ai in UnityEngine.Object.FindObjectsOfType<AI>())
					used.Add(points.OrderBy(p => Vector3.Distance(p.position, ai.transform.position)).First());
				KillAll();
			}
			// Every spawn point was nearest to at least one AI over the ten rounds.
			Assert.Equal(points.Length, used.Count);
		}

		[Fact]
		public void KillCounts_ADeadAiCountsOnce_AndSoldiersGoToTheSoldierTotal()
		{
			Unlock("Humans", AllModes);
			Play("Humans", Kill);
			Wait(2.5f);
			AI soldier = UnityEngine.Object.FindObjectsOfType<AI>().First();
			soldier.ApplyDamage(1000);
			// Damage to an AI that is already dead adds no second kill.
			soldier.ApplyDamage(1000);
			Assert.Equal(1, AiSpawner.Instance.kills);
			// Removing the AI from the alive list makes it count as killed when the lost game is
			// tallied.
			AiSpawner.Instance.aiAlive.Remove(soldier.gameObject);
			SinglePlayerGameManager.Instance.EndGame(false);
			// Waits for the loss to be recorded. Then the profile shows one soldier kill, no
			// zombie kill and one death.
			Wait(4.2f);
			Assert.Equal(1, Authentication.instance.MyAccount.KillSoldierSp);
			Assert.Equal(0, Authentication.instance.MyAccount.KillZombieSp);
			Assert.Equal(1, Authentication.instance.MyAccount.TotalDeathSp);
		}

		[Fact]
		public void WaveBookkeeping_EntriesOfOnePrefabMerge_AndSpawnsCountDown()
		{
			Unlock("Zombies", AllModes);
			Play("Zombies", Waves);
			// The two Zombie entries merge into one entry of 5. The Soldier entry stays separate.
			Wave wave = new Wave("w", new[] { "{\"prefab\":\"Ai/Zombie\",\"numberToSpawn\":2}", "{\"prefab\":\"Ai/Zombie\",\"numberToSpawn\":3}", "{\"prefab\":\"Ai/Soldier\",\"numberToSpawn\":1}" });
			Assert.Equal(2, wave.Ai.Count);
			Assert.Equal(5, wave.Ai[0].numberToSpawn);

			WaveGap(10);
			Wait(0.1f);
			// Once wave 1 has spawned, its list is empty and two AI have spawned.
			Assert.Empty(AiSpawner.Instance.zombieWaves[0].Ai);
			Assert.Equal(2, AiSpawner.Instance.aiSpawned);
			Shoot(AiSpawner.Instance.aiAlive[0].GetComponent<AI>());
			Wait(0.1f);
			Assert.Equal("Ai remaining: 1", Text("AiRemaining"));
			// Killing one AI updates the remaining count, and the list still holds three waves.
			Assert.Equal(3, AiSpawner.Instance.zombieWaves.Count);
		}

		[Fact]
		public void ImZombie_TheCarRemovedInAwakeGetsNoUpdate()
		{
			Unlock("ImZombie", Find + ";");
			Play("ImZombie", Find);
			Assert.False(GameObject.Find("SpCar"));
			// The car is removed in Awake, and no Update of it writes to the output.
			Assert.DoesNotContain("VehicleBehaviour.Update", TestHost.Output);
		}

		[Fact]
		public void Physics_ABodyCoversItsVelocityTimesTheTime()
		{
			Play("Zombies", Find);
			Rigidbody car = Host.Find("SpCar").GetComponent<Rigidbody>();
			// At 10 units per second along z, one second covers about 10 units. The range allows
			// 0.5 either way.
			car.velocity = new Vector3(0, 0, 10);
			float z = car.transform.position.z;
			Run("wait 1");
			Assert.InRange(car.transform.position.z - z, 9.5f, 10.5f);
		}
	}
}
