// The host's part of the single-player map scene files (one builder for every map of
// SingleplayerCreateMenu.defaultUnlockedMap, each with its nextMap): the game manager, the AI spawner
// with its HUD, spawn points and waves, the players, the AI prefabs, collectibles, shops and menus.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
	/// <summary>
	/// Builds every single-player map scene from one template; the only thing that differs between
	/// maps is the nextMap passed to Build.
	/// </summary>
	public static class SingleplayerMapScene
	{
		/// <summary>The single-player maps in play order, as SingleplayerCreateMenu's code lists them.</summary>
		public static string[] Maps()
		{
			// Splits on ';' and drops empty entries, so a list such as "A;B;" yields just A and B.
			return new SingleplayerCreateMenu().defaultUnlockedMap.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		}

		public static void RegisterAll()
		{
			string[] maps = Maps();
			for (int i = 0; i < maps.Length; i++)
			{
				// The last map gets "" as its next map; for maps A, B and C the pairs are A→B, B→C
				// and C→"". Because next is declared inside the loop body, each lambda captures
				// its own copy.
				string map = maps[i], next = i + 1 < maps.Length ? maps[i + 1] : "";
				Engine.RegisterScene(map, () => Build(next));
			}
		}

		public static void Build(string nextMap)
		{
			SingleplayerMenuScene.Helpers();
			// The prefabs are made and registered first, since the AI spawner, the game manager
			// and the player spawns below keep references to them.
			Prefabs(out GameObject zombie, out GameObject soldier, out GameObject collectible, out GameObject human, out GameObject zombiePlayer);

			GameObject roomCamera = Obj("RoomCamera");
			roomCamera.tag = "MainCamera";
			roomCamera.transform.position = new Vector3(0, 25, -25);
			roomCamera.transform.LookAt(Vector3.zero);
			// The overview camera and its listener start disabled and are handed to the game
			// manager as roomCam and roomAL.
			Camera roomCam = Add<Camera>(roomCamera, c => c.enabled = false);
			AudioListener roomAL = Add<AudioListener>(roomCamera, l => l.enabled = false);

			GameObject level = Obj("Level");
			Box("Ground", level, new Vector3(0, -0.5f, 0), new Vector3(80, 1, 80));
			// Four AI spawns on a ring of radius 30, three wave spawns at radius 25, and eight
			// collectible spawns at radius 12 raised to y 1.
			List<Transform> aiSpawns = Points(level, "AiSpawn", 4, 30, 0);
			List<Transform> waveSpawns = Points(level, "WaveSpawn", 3, 25, 0);
			List<Transform> objectSpawns = Points(level, "ObjectSpawn", 8, 12, 1);

			GameObject room = Obj("RoomMultiplayerMenu");
			Add<AudioSource>(room);
			// This menu is disabled; only its team_1 spawn list, set to the AI spawns, is filled
			// in.
			Add<RoomMultiplayerMenu>(room, r => { r.enabled = false; r.team_1.spawnPoints = aiSpawns; });

			// HUD
			GameObject hud = Canvas("HUD");
			Text hp = Label("Hp", hud, "100");
			GameObject time = Label("Time", hud, "00:00").gameObject;
			Text kills = Label("Kills", hud, "Kills: 0");
			Text points = Label("UpgradePoints", hud, "");
			// Hidden returns the label with its object already inactive, so these popups start
			// off.
			Text exp = Hidden(Label("ExpForKill", hud, ""));
			Text spree = Hidden(Label("KillingSpree", hud, ""));
			Text interaction = Hidden(Label("Interaction", hud, ""));
			Text unlocked = Hidden(Label("Unlocked", hud, ""));
			// The crosshair and reloading images stay active as objects, but their Image
			// components are switched off.
			Image crosshair = Picture("VehicleCrosshair", hud, null);
			crosshair.enabled = false;
			Image reloading = Picture("Reloading", hud, Sprite("HUD/reloading"));
			reloading.enabled = false;
			// The regen countdown object starts inactive and carries both a Text and a Timer.
			GameObject regen = Obj("HealthRegen", hud, false);
			Add<Text>(regen);
			Add<Timer>(regen);
			PlayerPrefab.BuildHud(hud.transform, out GameObject grid, out Text ammo, out Text grenades);

			// Each mode panel starts inactive and is passed to the AI spawner along with the texts
			// that panel shows.
			GameObject findUI = Panel("FindObjectMode", hud, false);
			Label("Title", findUI, "Find objects");
			Label("Objective", findUI, "");
			Text remaining = Label("ObjectsRemaining", findUI, "");
			GameObject timeUI = Panel("TimeMode", hud, false);
			Label("Objective", timeUI, "");
			GameObject killUI = Panel("KillMode", hud, false);
			Label("Counter", killUI, "");
			Text toKill = Label("KillsToFinish", killUI, "");
			GameObject waveUI = Panel("WaveMode", hud, false);
			Text wave = Label("CurrentWave", waveUI, "");
			Text aiLeft = Label("AiRemaining", waveUI, "");
			Text waveMsg = Hidden(Label("WaveMessage", waveUI, ""));
			Text countdown = Hidden(Label("NextWaveCountdown", waveUI, ""));

			// Menus: the tab menu first, so the Tab that opens it is not seen by it in the same frame.
			GameObject menus = Canvas("Menus", 1);
			// The tab menu starts active and the settings panel inactive; the Settings and Back
			// buttons swap which of the two is shown.
			GameObject tab = Panel("TabMenu", menus);
			GameObject settings = Panel("Settings", menus, false);
			tabmenusp tabMenu = Add<tabmenusp>(tab);
			Label("Title", tab, "Paused");
			Button("Continue", tab, "Continue", tabMenu.Continue);
			Button("Settings", tab, "Settings", () => { settings.SetActive(true); tab.SetActive(false); });
			MenuButton("Restart", tab, "Restart", ButtonAction.RestartSp, "spIngame");
			Button("Disconnect", tab, "Disconnect", tabMenu.DisConn);

			Label("Title", settings, "Settings");
			// The sensitivity slider runs from 0.1 to 10 and starts at 2.5; its listener is added
			// only after the Setting component exists, because the listener is that component's
			// method.
			Slider sense = Bar("Sensitivity", settings, 0.1f, 10, 2.5f);
			Text quality = Label("Quality", settings, "");
			Setting setting = Add<Setting>(settings, s => { s.senseSlider = sense; s.qualityText = quality; s.IsInGame = true; });
			sense.onValueChanged.AddListener(setting.UpdateSensitivity);
			Button("QualityDown", settings, "<", setting.SetPreviousQualityLevel);
			Button("QualityUp", settings, ">", setting.SetNextQualityLevel);
			Button("Back", settings, "Back", () => { settings.SetActive(false); tab.SetActive(true); });

			GameObject buyMenu = Panel("BuyMenu", menus, false);
			Label("Title", buyMenu, "Health and ammo");
			// These lambdas look up SingleplayerBuyHpAndAmmoMenu.Instance only when clicked, since
			// the shop components are added further down in Build.
			Button("BuyHp", buyMenu, "Buy 50 HP ($200)", () => SingleplayerBuyHpAndAmmoMenu.Instance.BuyHp());
			Button("BuyAmmo", buyMenu, "Refill ammo ($300)", () => SingleplayerBuyHpAndAmmoMenu.Instance.BuyAmmo());
			Button("Close", buyMenu, "Close", () => SingleplayerBuyHpAndAmmoMenu.Instance.HideMenu());

			GameObject gunMenu = Panel("BuyGunMenu", menus, false);
			Label("Title", gunMenu, "Weapons");
			GameObject slots = Panel("Slots", gunMenu);
			// Prices are 250 × (index + 1). GunSlot skips weapons that have AddOnStart set, so
			// with the fallback list only Shotgun, Uzi and M4 get slots, at 1000, 1250 and 1500.
			List<Weapon> weapons = GameResources.instance ? GameResources.instance.GameWeapons : PlayerPrefab.Weapons();
			for (int i = 0; i < weapons.Count; i++)
				GunSlot(slots, weapons[i], i, 250 * (i + 1));
			Button("Close", gunMenu, "Close", () => SingleplayerBuyGunMenu.Instance.HideMenu());

			GameObject win = Panel("WinScreen", menus, false);
			GameObject winIcon = Label("WinIcon", win, "MISSION COMPLETE").gameObject;
			GameObject looseIcon = Label("LooseIcon", win, "MISSION FAILED").gameObject;
			GameObject winKills = Label("Kills", win, "").gameObject;
			GameObject best = Label("BestTime", win, "").gameObject;
			GameObject submitLogin = Obj("SubmitScoreLogin", win, false);
			GameObject submitted = Obj("Submitted", win, false);
			// Only a map that has a successor gets the next-map button; on the last map a
			// RestartTimer takes its place, counting from 10 on a Text added to the same object.
			if (!string.IsNullOrEmpty(nextMap))
				MenuButton("ContinueToNextMap", win, "Next map", ButtonAction.ContinueToNextMap, "spIngame");
			else
			{
				// After the last map of a mode the match leaves by itself after ten seconds.
				GameObject back = Obj("ReturnTimer", win);
				Add<RestartTimer>(back, r => { r.timer = Add<Text>(back); r.timeToStartAt = 10; });
			}
			MenuButton("Restart", win, "Play again", ButtonAction.RestartSp, "spIngame");
			// The in-game disconnect coroutine is started on the game manager's instance, not on
			// the button.
			Button("Menu", win, "Menu", () => SinglePlayerGameManager.Instance.StartCoroutine(tabmenusp.Instance._IngameDisconnect()));
			Add<SingleplayerWinScreen>(win, w => { w.winIon = winIcon; w.looseIcon = looseIcon; w.killsText = winKills; w.bestTimeText = best; w.submitScoreLoginObj = submitLogin; w.submittedPopup = submitted; });

			// The game manager before the shops: it sees an open shop before Tab closes it.
			GameObject manager = Obj("GameManager");
			// Every HUD, menu and sound reference created above is handed to the manager here. The
			// collectible list holds the single prefab, spawned at the object spawn points, and
			// the list of active collectibles starts empty.
			Add<SinglePlayerGameManager>(manager, m =>
			{
				m.firstMapName = SingleplayerMenuScene.FirstMap;
				m.nextMap = nextMap;
				m.unlockedMessage = unlocked;
				m.healthRegenCountdown = regen;
				m.canvas = hud;
				m.roomCam = roomCam;
				m.roomAL = roomAL;
				m.settingsMenu = settings;
				m.buyMenu = buyMenu;
				m.buyGunMenu = gunMenu;
				m.weaponsAvailableGrid = grid;
				m.interactionText = interaction;
				m.hpText = hp;
				m.grenadeCountText = grenades;
				m.ammoText = ammo;
				m.winSound = Clip("Sounds/win");
				m.looseSound = Clip("Sounds/loose");
				m.killingSpreeText = spree;
				m.expForKillText = exp;
				m.upgradePointsText = points;
				m.winScreen = win;
				m.timeText = time;
				m.activeCollectibleObjects = new List<GameObject>();
				m.collectibleObjects = new[] { collectible };
				m.collectibleObjectsSpawnPoints = objectSpawns.ToArray();
				m.VehicleCrosshair = crosshair;
				m.ReloadingSprite = reloading;
			});
			// The interactor sits on the same object as the manager and reaches 4 units.
			Add<SingleplayerInteractor>(manager, i => i.interactionDistance = 4);

			GameObject spawner = Obj("AiSpawner");
			// Each AI pool holds one prefab. Waves start at 1, with 10 seconds between waves and 2
			// seconds between spawns.
			Add<AiSpawner>(spawner, a =>
			{
				a.killsText = kills;
				a.findObjectModeUI = findUI;
				a.objectsRemainingText = remaining;
				a.timeModeUI = timeUI;
				a.killNumberOfAiUI = killUI;
				a.killsToFinishText = toKill;
				a.waveUI = waveUI;
				a.currentWaveText = wave;
				a.aiRemainingText = aiLeft;
				a.waveMessagePopupText = waveMsg;
				a.timeBetweenWavesCountdownText = countdown;
				a.startWaveSound = Clip("Sounds/waveStart");
				a.endWaveSound = Clip("Sounds/waveEnd");
				a.timeBetweenWaves = 10;
				a.secondsInBetweenAiSpawn = 2;
				a.aiAlive = new List<GameObject>();
				a.zombieAiPool = new List<GameObject> { zombie };
				a.humanAiPool = new List<GameObject> { soldier };
				a.currentWave = 1;
				a.zombieWaves = Waves("Ai/Zombie", "zombies");
				a.humanWaves = Waves("Ai/Soldier", "soldiers");
				a.waveSpawnPoints = waveSpawns;
			});

			// Each shop is a 1.5 × 2 × 1.5 box found by its tag, one on each side of the start
			// point at x = 5 and x = -5, with z = 8; both use the same buy sound.
			Shop<SingleplayerBuyHpAndAmmoMenu>("HealthAndAmmoShop", "BuyHealthAndAmmoObject", null, new Vector3(5, 1, 8)).m_buySound = Clip("Sounds/buy");
			Shop<SingleplayerBuyGunMenu>("GunShop", "BuyGunObject", null, new Vector3(-5, 1, 8)).m_buySound = Clip("Sounds/buy");
			Vehicles.AddToSingleplayerMap(hud);

			// One player spawn a mode; waves have none in the game's code, so the scene holds that player.
			Vector3 start = new Vector3(0, 0.1f, 0);
			// All three spawns share the same start position, and each one holds both player
			// prefabs.
			foreach (var mode in new[] { AiSpawner.AiSpawnerStates.SpFindObject, AiSpawner.AiSpawnerStates.SpKillANumberOfZombies, AiSpawner.AiSpawnerStates.SpTime })
			{
				GameObject ps = Obj("PlayerSpawn " + mode);
				ps.transform.position = start;
				Add<SingleplayerPlayerSpawn>(ps, s => { s.gameMode = mode; s.humanPlayerPrefab = human; s.zombiePlayerPrefab = zombiePlayer; });
			}
			// In wave mode the player is instantiated here directly: the zombie player when
			// enemyType is "ImZombie", otherwise the human player.
			if (ConnectMenu.instance && ConnectMenu.instance.gameMode == "SpWave")
				Object.Instantiate(ConnectMenu.instance.enemyType == "ImZombie" ? zombiePlayer : human, start, Quaternion.identity);
		}

		/// <summary>
		/// Lets a label be created and hidden inside a single expression.
		/// </summary>
		static Text Hidden(Text t)
		{
			t.gameObject.SetActive(false);
			return t;
		}

		/// <summary>
		/// Spaces count points evenly on a ring, offset by half a step. With count 4 and radius 30,
		/// i = 0 gives angle π/4 and position (21.2, y, 21.2), so no point lies on an axis.
		/// </summary>
		static List<Transform> Points(GameObject parent, string name, int count, float radius, float y)
		{
			List<Transform> list = new List<Transform>();
			for (int i = 0; i < count; i++)
			{
				float a = (i + 0.5f) * Mathf.PI * 2 / count;
				GameObject p = Obj(name + (i + 1), parent);
				p.transform.position = new Vector3(Mathf.Sin(a) * radius, y, Mathf.Cos(a) * radius);
				list.Add(p.transform);
			}
			return list;
		}

		/// <summary>
		/// Builds three waves of 2, 3 and 4 units. Each wave holds one JSON-serialised XmlWaveAi
		/// entry naming the prefab path, a message such as "Wave 2: 3 zombies are coming!", an
		/// empty spawn point list and its own sound.
		/// </summary>
		static List<Wave> Waves(string prefab, string what)
		{
			List<Wave> waves = new List<Wave>();
			int[] counts = { 2, 3, 4 };
			for (int i = 0; i < counts.Length; i++)
			{
				XmlWaveAi entry = new XmlWaveAi { prefab = prefab, numberToSpawn = counts[i] };
				Wave w = new Wave("Wave " + (i + 1) + ": " + counts[i] + " " + what + " are coming!", new[] { JsonUtility.ToJson(entry) });
				w.spawnPoints = new List<Transform>();
				w.sound = Clip("Sounds/wave" + (i + 1));
				waves.Add(w);
			}
			return waves;
		}

		// ---- prefabs ----

		static void Prefabs(out GameObject zombie, out GameObject soldier, out GameObject collectible, out GameObject human, out GameObject zombiePlayer)
		{
			// The paths "Ai/Zombie" and "Ai/Soldier" are the same strings passed to Waves, so the
			// wave entries name these registered prefabs.
			zombie = Prefab("Ai/Zombie", Enemy("Zombie", false));
			soldier = Prefab("Ai/Soldier", Enemy("Soldier", true));

			collectible = Obj("Collectible");
			collectible.tag = "PickUpObject";
			collectible.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
			Add<MeshRenderer>(collectible);
			Add<BoxCollider>(collectible);
			// The collectible is tagged PickUpObject, scaled to 0.6 and registered under
			// "Sp/Collectible".
			Prefab("Sp/Collectible", collectible);

			human = Prefab("Sp/HumanPlayer", Player("HumanPlayer", false));
			zombiePlayer = Prefab("Sp/ZombiePlayer", Player("ZombiePlayer", true));
		}

		static GameObject Player(string name, bool zombie)
		{
			// PlayerPrefab.Build sets the controller center at y 1; this player lowers it to 0.9.
			GameObject player = PlayerPrefab.Build(name, zombie);
			// The AI's line of sight runs between the two roots, so the root lies inside the body.
			player.GetComponent<CharacterController>().center = new Vector3(0, 0.9f, 0);
			player.AddComponent<SinglePlayerDamage>();
			return player;
		}

		// An AI enemy: AI with its clips, NavMeshAgent, Animation, body and head colliders, a ragdoll;
		// gunners carry a WeaponSync.
		static GameObject Enemy(string name, bool gunner)
		{
			// Each enemy gets its own ragdoll prefab, registered as "Ai/<name>Ragdoll" and
			// assigned to AI.ragdoll below.
			GameObject ragdoll = Obj(name + "Ragdoll");
			Add<MeshRenderer>(ragdoll);
			Prefab("Ai/" + name + "Ragdoll", ragdoll);

			GameObject ai = Obj(name);
			ai.tag = "Enemy";
			Add<MeshRenderer>(ai);
			// The body collider is 0.8 × 1.7 × 0.8 centered at y 1; the head has a separate 0.4
			// collider on a child at y 1.8.
			Add<BoxCollider>(ai, c => { c.center = new Vector3(0, 1, 0); c.size = new Vector3(0.8f, 1.7f, 0.8f); });
			GameObject head = Obj("Head", ai);
			head.transform.localPosition = new Vector3(0, 1.8f, 0);
			Add<BoxCollider>(head, c => c.size = new Vector3(0.4f, 0.4f, 0.4f));
			// Gunners stop 10 units from their target and melee enemies stop at 1.5.
			Add<UnityEngine.AI.NavMeshAgent>(ai, n => { n.speed = 2f; n.stoppingDistance = gunner ? 10f : 1.5f; });
			Animation animation = Add<Animation>(ai);
			if (gunner)
			{
				// A gunner's WeaponSync lives on a Gun child, with its fire point 0.3 ahead of the
				// gun, and deals 3 damage per shot.
				GameObject gun = Obj("Gun", ai);
				gun.transform.localPosition = new Vector3(0.3f, 1.4f, 0.3f);
				GameObject firePoint = Obj("FirePoint", gun);
				firePoint.transform.localPosition = new Vector3(0, 0, 0.3f);
				Add<WeaponSync>(gun, w => { w.firePoint = firePoint.transform; w.damage = 3; w.fireSound = Clip("Sounds/aiShot"); });
			}
			Add<AI>(ai, a =>
			{
				a.soundVolume = 1f;
				a.usesGuns = gunner;
				a.run = true;
				a.runSpeed = 4f;
				a.distanceToWalk = 10f;
				a.ragdoll = ragdoll;
				a.health = 100;
				a.damage = 10;
				a.AggroRadius = 40;
				a.distanceToNextPatrolPoint = 5;
				a.aggroSounds = new[] { Clip("Sounds/" + name + "Aggro") };
				a.attackSounds = new[] { Clip("Sounds/" + name + "Attack") };
				a.hitReactSound = Clip("Sounds/" + name + "Hit");
				a.bulletsPerSpree = 3;
				// Walk and attack clips are made by passing a WalkClip or AttackClip into Anim,
				// which fills in the shared fields, so the result can be cast back to the subtype.
				a.clips = new Clip[] { Anim(animation, name, "Run", 1.5f), Anim(animation, name, "React", 2f), Anim(animation, name, "Reload", 1f) };
				a.walkClips = new[] { (WalkClip)Anim(animation, name, "Walk", 1f, new WalkClip { walkSpeed = 1.5f }) };
				a.attackClips = new[] { (AttackClip)Anim(animation, name, "Attack", 1f, new AttackClip { secondsToDoAttack = 0.5f }) };
			});
			return ai;
		}

		/// <summary>
		/// Fills the given Clip, or a new one, with an AnimationClip named owner plus name (for
		/// example "ZombieWalk"). Walk and Run loop while the rest play once, and the clip is added
		/// to the Animation under that same name.
		/// </summary>
		static Clip Anim(Animation animation, string owner, string name, float speed, Clip clip = null)
		{
			clip = clip ?? new Clip();
			clip.name = name;
			clip.animationClip = new AnimationClip { name = owner + name };
			clip.wrapMode = name == "Walk" || name == "Run" ? WrapMode.Loop : WrapMode.Once;
			clip.speed = speed;
			animation.AddClip(clip.animationClip, clip.animationClip.name);
			return clip;
		}
	}
}
