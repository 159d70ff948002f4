// The host's part of the multiplayer map scene files for WaveZombies rooms: the networked zombie prefab, the
// waves and their spawn points, the wave HUD's popup, the two shops and their panels, the spectator HUDs, the
// first chooser and the game-over panel's restart countdown.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
	public static class WaveZombies
	{
		/// <summary>The zombie prefab's name and Resources path (MultiplayerWaveManager instantiates it by name).</summary>
		public const string ZombiePrefab = "WaveZombie";

		/// <summary>Zombies in each wave, first wave first.</summary>
		public static readonly int[] WaveSizes = { 2, 3, 4 };

		/// <summary>
		/// Fills the WaveZombies parts of a map MultiplayerMapScene.Build has placed (call at its end,
		/// still inside the scene build); nothing in other modes.
		/// </summary>
		public static void Build(GameObject canvas, GameObject map)
		{
			if (PhotonNetwork.room == null || (string)PhotonNetwork.room.customProperties["GameMode"] != "WaveZombies")
				return;

			if (!(Resources.Load(ZombiePrefab) is GameObject))
				Prefab(ZombiePrefab, Zombie());
			List<Transform> spawns = new List<Transform>();
			for (int i = 0; i < 3; i++)
			{
				GameObject p = Obj("WaveSpawn" + (i + 1), map);
				p.transform.position = new Vector3(-20 + i * 20, 0, 30);
				spawns.Add(p.transform);
			}

			Transform ui = canvas.transform;
			GameObject waveUi = ui.Find("WaveModeUI").gameObject;
			waveUi.SetActive(true);
			MultiplayerWaveManager waves = GameObject.Find("MultiplayerWaveManager").GetComponent<MultiplayerWaveManager>();
			waves.zombieWaves = Waves(spawns, WaveSizes);
			waves.maxAILimit = 25;
			Label("Text", waves.popup, "The host left: this wave starts again.");
			Button("OK", waves.popup, "OK", () => waves.popup.SetActive(false));

			// The shops between the survivors' two spawn points; E while looking at one opens its panel.
			Shop<MultiplayerBuyGunMenu>("GunShop", "BuyGunObject", map, new Vector3(-17.5f, 1, 0)).m_buySound = Clip("Sounds/buy");
			Shop<MultiplayerBuyAmmoAndHp>("HealthAndAmmoShop", "BuyHealthAndAmmoObject", map, new Vector3(-12.5f, 1, 0)).m_buySound = Clip("Sounds/buy");
			GameObject buyMenu = ui.Find("BuyMenu").gameObject;
			Label("Title", buyMenu, "Health and ammo");
			Button("BuyHp", buyMenu, "Buy 50 HP ($200)", () => MultiplayerBuyAmmoAndHp.Instance.BuyHp());
			Button("BuyAmmo", buyMenu, "Refill ammo ($300)", () => MultiplayerBuyAmmoAndHp.Instance.BuyAmmo());
			GameObject gunMenu = ui.Find("BuyGunMenu").gameObject;
			Label("Title", gunMenu, "Weapons (Tab closes)");
			GameObject slots = Panel("Slots", gunMenu);
			List<Weapon> weapons = GameResources.instance.GameWeapons.Count > 0 ? GameResources.instance.GameWeapons : PlayerPrefab.Weapons();
			for (int i = 0; i < weapons.Count; i++)
				GunSlot(slots, weapons[i], i, 100 + 150 * i);

			SpectatorHud(ui.Find("HumanSpectatorHUD").gameObject, "Spectating the survivors", () => WaveHumanSpectatorManager.instance.Switch());
			SpectatorHud(ui.Find("ZombieSpectatorHUD").gameObject, "Spectating the zombies", () => WaveZombieSpectatorManager.instance.Switch());

			// The first chooser: a survivor's character (the first wave spawns everyone) and the loadout.
			GameObject chooser = ui.Find("InitalCharacterChooserZombies").gameObject;
			chooser.transform.Find("TeamHumans/JoinHumans").gameObject.SetActive(false);
			Label("Hint", chooser.transform.Find("TeamHumans").gameObject, "Pick your survivor: the first wave brings you in.");
			chooser.transform.Find("TeamZombies").gameObject.SetActive(false);
			GameObject chooseWeapons = ui.Find("InitalCharacterChooserWeapons").gameObject;
			List<string> names = ConnectMenu.instance.Loadout.ConvertAll(w => w.Name);
			Label("Loadout", chooseWeapons, "Your weapons: " + string.Join(", ", names) + ". Buy more at the gun shop.");

			GameObject gameOver = ui.Find("GameOverUIWave").gameObject;
			Label("Result", gameOver, "");
			GameObject timer = Label("RestartTimer", gameOver, "").gameObject;
			Add<RestartTimer>(timer, r => { r.timer = timer.GetComponent<Text>(); r.timeToStartAt = 10; });
		}

		/// <summary>One wave a size (its number of zombies), all spawning at the given points.</summary>
		public static List<Wave> Waves(List<Transform> spawns, int[] sizes)
		{
			List<Wave> list = new List<Wave>();
			for (int i = 0; i < sizes.Length; i++)
			{
				XmlWaveAi entry = new XmlWaveAi { prefab = ZombiePrefab, numberToSpawn = sizes[i] };
				Wave w = new Wave("Wave " + (i + 1) + ": " + sizes[i] + " zombies are coming!", new[] { JsonUtility.ToJson(entry) });
				w.spawnPoints = spawns;
				w.sound = Clip("Sounds/wave" + (i + 1));
				list.Add(w);
			}
			return list;
		}

		// The networked zombie: child 0 its spectator camera, body and head colliders, a NavMeshAgent.
		static GameObject Zombie()
		{
			GameObject z = Obj(ZombiePrefab);
			GameObject cam = Obj("SpectatorCamera", z, false);
			cam.transform.localPosition = new Vector3(0, 3, -4);
			cam.tag = "MainCamera";
			Add<Camera>(cam);
			GameObject body = Obj("Body", z);
			body.transform.localPosition = new Vector3(0, 0.75f, 0);
			Add<MeshRenderer>(body);
			Add<BoxCollider>(body, c => c.size = new Vector3(0.8f, 1.5f, 0.8f));
			GameObject head = Obj("Head", z);
			head.transform.localPosition = new Vector3(0, 1.75f, 0);
			Add<BoxCollider>(head, c => c.size = new Vector3(0.4f, 0.4f, 0.4f));
			Add<UnityEngine.AI.NavMeshAgent>(z);
			Add<PhotonView>(z);
			Add<MultiplayerWaveZombie>(z, m =>
			{
				m.health = 60;
				m.damage = 10;
				m.speed = 1.5f;
				m.attackSound = Clip("Sounds/zombieAttack");
			});
			return z;
		}

		static void SpectatorHud(GameObject hud, string title, UnityEngine.Events.UnityAction next)
		{
			Label("Title", hud, title);
			Button("Switch", hud, "Next", next);
		}
	}
}
