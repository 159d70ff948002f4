// The host's part of the vehicles in the map scene files: the car, tank and helicopter prefabs (network
// views, damage, team look, idle scanner, weapon sets with their projectiles, wrecks), the VehicleHandler's
// spawn points per team, the battle PERIMETER and PlayerSync in the multiplayer map, and a car in the
// single-player maps.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
	public static class Vehicles
	{
		/// <summary>
		/// The multiplayer map's vehicle spawn points: prefab, team (0 team_1, 1 team_2), position.
		/// They stand beside and behind each team's player spawn (x -15 and 15).
		/// </summary>
		public static readonly (string prefab, int team, Vector3 position)[] SpawnPoints =
		{
			("Car", 0, new Vector3(-22, 0, -16)), ("Tank", 0, new Vector3(-40, 0, -16)), ("Helicopter", 0, new Vector3(-40, 0, 6)),
			("Car", 1, new Vector3(22, 0, -16)), ("Tank", 1, new Vector3(40, 0, -16)), ("Helicopter", 1, new Vector3(40, 0, 6)),
		};

		/// <summary>The PERIMETER's half size on the ground: leaving it kills a driver.</summary>
		public const float PerimeterHalfSize = 80;

		/// <summary>
		/// The multiplayer map's part (call inside its builder): VehicleHandler with its spawn points
		/// (under it, so they rest with it in the zombie modes), the PERIMETER, PlayerSync, the
		/// spinning reloading sprite of the HUD.
		/// </summary>
		public static void AddToMap(GameObject map, GameObject hud)
		{
			RegisterPrefabs();

			GameObject handler = Obj("VehicleHandler");
			List<VehicleSpawnPoint> points = new List<VehicleSpawnPoint>();
			foreach (var p in SpawnPoints)
			{
				GameObject point = Obj(p.prefab + "Spawn" + (p.team == 0 ? "A" : "B"), handler);
				point.transform.position = p.position;
				Add<VehicleSpawn>(point, s => s.VehicleToSpawn = Resources.Load(p.prefab) as GameObject);
				points.Add(new VehicleSpawnPoint { point = point.transform, team = p.team });
			}
			Add<VehicleHandler>(handler, h => h.SpawnPoints = points);

			GameObject perimeter = Obj("PERIMETER", map);
			perimeter.transform.position = new Vector3(0, 20, 0);
			Add<BoxCollider>(perimeter, c => { c.isTrigger = true; c.size = new Vector3(PerimeterHalfSize * 2, 60, PerimeterHalfSize * 2); });

			GameObject sync = Obj("PlayerSync");
			Add<PhotonView>(sync);
			Add<PlayerSync>(sync);

			Transform reloading = hud.transform.Find("Reloading");
			if (reloading)
				Add<ReloadingSpriteBehaviour>(reloading.gameObject);

			// The players' renderer switch that entering a vehicle turns off.
			foreach (var c in MultiplayerMapScene.Characters)
			{
				GameObject player = Resources.Load(c.prefab) as GameObject;
				if (player && !player.GetComponent<DynamicRendererBehaviour>())
					player.AddComponent<DynamicRendererBehaviour>();
			}
		}

		/// <summary>
		/// A single-player map's part (call inside its builder): a car beside the player's start, the
		/// "[E] To Enter" banner and the spinning reloading sprite on the HUD.
		/// </summary>
		public static void AddToSingleplayerMap(GameObject hud)
		{
			GameObject feedback = Picture("IngameFeedback", hud, Sprite("HUD/feedback")).gameObject;
			Text text = Label("Text", feedback, "");
			Text count = Label("Count", feedback, "");
			Add<IngameFeedback>(feedback, f => { f.image = feedback.GetComponent<Image>(); f.text = text; f.count = count; });
			Transform reloading = hud.transform.Find("Reloading");
			if (reloading)
				Add<ReloadingSpriteBehaviour>(reloading.gameObject);

			GameObject car = Car("SpCar", true);
			car.transform.position = new Vector3(10, 0, 0);
		}

		// ---- prefabs ----

		static void RegisterPrefabs()
		{
			if (Resources.Load("Car") is GameObject)
				return;
			GameObject bullet = Prefab("VehicleBullet", Projectile("VehicleBullet", 20, 120, false));
			GameObject rocket = Prefab("VehicleRocket", Projectile("VehicleRocket", 60, 60, false));
			GameObject shell = Prefab("TankShell", Projectile("TankShell", 100, 90, true));

			GameObject car = Car("Car", false);
			Weapons(car, Set("MachineGun", bullet, 0.1f, 30, 3, false, "Turret/Muzzle"), Set("Rockets", rocket, 0.5f, 4, 5, false, "Turret/Muzzle"));
			Prefab("Car", car);

			GameObject tank = Tank();
			Weapons(tank, Set("Cannon", shell, 0.3f, 1, 3, true, "Turret/Barrel"), Set("MachineGun", bullet, 0.1f, 40, 3, false, "Turret/Coax"));
			Prefab("Tank", tank);

			Prefab("Helicopter", Helicopter(Set("Rockets", rocket, 0.4f, 8, 4, false, "PodLeft", "PodRight"), Set("MachineGun", bullet, 0.1f, 40, 3, false, "Nose")));
		}

		/// <summary>
		/// A projectile flying straight at speed (network-created ones carry a PhotonView).
		/// </summary>
		static GameObject Projectile(string name, float damage, float speed, bool network)
		{
			GameObject p = Obj(name);
			Add<MeshRenderer>(p);
			Add<Bullet>(p, b => { b.damage = damage; b.speed = speed; });
			if (network)
				Add<PhotonView>(p);
			return p;
		}

		/// <summary>
		/// A weapon set firing projectile from the shoot points (paths under the vehicle): a shot each
		/// fireRate seconds, burst shots before a reload of cooldown seconds.
		/// </summary>
		static (VehicleWeaponSet, string[]) Set(string name, GameObject projectile, float fireRate, int burst, float cooldown, bool network, params string[] points)
		{
			return (new VehicleWeaponSet
			{
				Name = name,
				Projectile = projectile,
				FireRate = fireRate,
				AmmoToSpendTilCooldown = burst,
				Cooldown = cooldown,
				InstantiateOverNetwork = network,
				clip = Clip("Sounds/" + name),
				image = Sprite("Vehicles/" + name),
			}, points);
		}

		/// <summary>
		/// Gives the vehicle its weapon sets; each shoot point gets a muzzle flash on it.
		/// </summary>
		static void Weapons(GameObject vehicle, params (VehicleWeaponSet set, string[] points)[] sets)
		{
			List<VehicleWeaponSet> list = new List<VehicleWeaponSet>();
			foreach (var (set, paths) in sets)
			{
				List<Transform> points = new List<Transform>();
				List<GameObject> flashes = new List<GameObject>();
				foreach (string path in paths)
				{
					Transform p = vehicle.transform.Find(path);
					points.Add(p);
					flashes.Add(Obj(set.Name + "Flash", p, false));
				}
				set.ShootPos = points.ToArray();
				set.MuzzleFlashes = flashes.ToArray();
				list.Add(set);
			}
			VehicleBehaviour vb = vehicle.GetComponent<VehicleBehaviour>();
			if (vb)
				vb.Weapons = list;
			HelicopterBehaviour hb = vehicle.GetComponent<HelicopterBehaviour>();
			if (hb)
				hb.Weapons = list;
		}

		static GameObject Point(string name, GameObject parent, Vector3 local)
		{
			GameObject p = Obj(name, parent);
			p.transform.localPosition = local;
			return p;
		}

		/// <summary>A body: rigidbody, box collider and the model's renderer.</summary>
		static MeshRenderer Body(GameObject vehicle, Vector3 center, Vector3 size)
		{
			Add<Rigidbody>(vehicle, r => r.mass = 1500);
			Add<BoxCollider>(vehicle, c => { c.center = center; c.size = size; });
			return Add<MeshRenderer>(vehicle, r => r.sharedMaterial = new Material { name = vehicle.name });
		}

		/// <summary>The vehicle's own HUD piece (shown while driven): its name and the keys.</summary>
		static GameObject Ui(GameObject vehicle, string title)
		{
			GameObject ui = Canvas("HUD");
			ui.transform.SetParent(vehicle.transform, false);
			Label("Name", ui, title);
			Label("Keys", ui, "[E] Exit  [Mouse0] Fire  [1-9/M/N] Weapon");
			ui.SetActive(false);
			return ui;
		}

		/// <summary>The parts every multiplayer vehicle has: view, damage, team look, scanner.</summary>
		static void Network(GameObject vehicle, Component behaviour, float health)
		{
			Add<PhotonView>(vehicle, v => v.ObservedComponents = new List<Component> { behaviour });
			GameObject wreck = Obj(vehicle.name + "Wreck");
			Add<MeshRenderer>(wreck, r => r.sharedMaterial = new Material { name = "Wreck", color = Color.black });
			Add<PhotonView>(wreck);
			Prefab(wreck.name, wreck);
			Add<VehicleDamage>(vehicle, d => { d.Health = health; d.VehicleDeadRagdoll = wreck; });
			// The team look is put on when a player first comes near (the spawn sets the team after
			// the vehicle is made).
			TeamTextureSwitcher look = Add<TeamTextureSwitcher>(vehicle, t =>
			{
				t.enabled = false;
				t.TeamA_Texture = Art<Texture2D>("Vehicles/TeamA");
				t.TeamB_Texture = Art<Texture2D>("Vehicles/TeamB");
				t.TeamA_Color = Color.blue;
				t.TeamB_Color = Color.red;
			});
			Add<IdleProximityScanner>(vehicle, s =>
			{
				s.distance = 30;
				s.MonoBehaviourList = new List<MonoBehaviour> { look };
				s.RigidbodyList = new List<Rigidbody> { vehicle.GetComponent<Rigidbody>() };
			});
			Add<VehicleCollisionLayerControl>(vehicle);
		}

		/// <summary>A car (RCC): a multiplayer one, or single player's with its own damage and obstacle.</summary>
		public static GameObject Car(string name, bool singleplayer)
		{
			GameObject car = Obj(name);
			MeshRenderer model = Body(car, new Vector3(0, 1, 0), new Vector3(2.4f, 1.5f, 4.5f));
			GameObject turret = Point("Turret", car, new Vector3(0, 2, 0));
			Point("Muzzle", turret, new Vector3(0, 0, 2.6f));
			GameObject audio = Obj("All Audio Sources", car);
			Add<AudioSource>(Obj("Engine", audio), a => a.clip = Clip("Sounds/CarEngine"));
			Add<RCCCarControllerV2>(car, c =>
			{
				c.allAudioSources = audio;
				c.FrontLeftWheelTransform = Point("WheelFL", car, new Vector3(-1.1f, 0.4f, 1.5f)).transform;
				c.FrontRightWheelTransform = Point("WheelFR", car, new Vector3(1.1f, 0.4f, 1.5f)).transform;
				c.RearLeftWheelTransform = Point("WheelRL", car, new Vector3(-1.1f, 0.4f, -1.5f)).transform;
				c.RearRightWheelTransform = Point("WheelRR", car, new Vector3(1.1f, 0.4f, -1.5f)).transform;
			});
			VehicleBehaviour vb = Driven(car, model, turret, "Car", singleplayer);
			if (!singleplayer)
				Network(car, vb, 100);
			else
			{
				Add<SinglePlayerDamage>(car, d => d.enabled = false);
				vb.nmo = Add<UnityEngine.AI.NavMeshObstacle>(car);
				Add<IdleProximityScanner>(car, s => s.distance = 20);
				GameObject bullet = Resources.Load("VehicleBullet") as GameObject ?? Prefab("VehicleBullet", Projectile("VehicleBullet", 20, 120, false));
				Weapons(car, Set("MachineGun", bullet, 0.1f, 30, 3, false, "Turret/Muzzle"));
			}
			return car;
		}

		static VehicleBehaviour Driven(GameObject vehicle, MeshRenderer model, GameObject turret, string kind, bool singleplayer)
		{
			GameObject ui = Ui(vehicle, kind);
			return Add<VehicleBehaviour>(vehicle, v =>
			{
				v.singleplayer = singleplayer;
				v.kind = new VehicleKind { name = kind };
				v.Ui = ui;
				v.ModelRenderer = model;
				v.turret = turret.transform;
				v.CameraForwardOffset = 9;
				v.CameraVerticalOffset = 3;
				v.AltCameraForwardOffset = 4;
				v.AltCameraVerticalOffset = 1.5f;
				v.CrossHair = Sprite("Vehicles/Crosshair" + kind);
				v.ReloadClip = Clip("Sounds/VehicleReload");
			});
		}

		static GameObject Tank()
		{
			GameObject tank = Obj("Tank");
			MeshRenderer model = Body(tank, new Vector3(0, 1.1f, 0), new Vector3(3.2f, 1.8f, 6f));
			GameObject turret = Point("Turret", tank, new Vector3(0, 2.4f, 0));
			Point("Barrel", turret, new Vector3(0, 0, 3.6f));
			Point("Coax", turret, new Vector3(0.5f, 0, 3.3f));
			Add<RTCTankController>(tank);
			VehicleBehaviour vb = Driven(tank, model, turret, "Tank", false);
			Network(tank, vb, 300);
			return tank;
		}

		static GameObject Helicopter(params (VehicleWeaponSet, string[])[] sets)
		{
			GameObject heli = Obj("Helicopter");
			MeshRenderer model = Body(heli, new Vector3(0, 1.5f, 0), new Vector3(3f, 2.5f, 6f));
			Add<AudioSource>(heli, a => a.clip = Clip("Sounds/Rotor"));
			RotorController main = Add<RotorController>(Point("MainRotor", heli, new Vector3(0, 3, 0)));
			RotorController tail = Add<RotorController>(Point("TailRotor", heli, new Vector3(0, 2, -4)), r => r.axis = Vector3.right);
			Add<HelicopterController>(heli, c => { c.MainRotorController = main; c.SubRotorController = tail; });
			Point("PodLeft", heli, new Vector3(-1.8f, 1, 3.3f));
			Point("PodRight", heli, new Vector3(1.8f, 1, 3.3f));
			Point("Nose", heli, new Vector3(0, 0.8f, 3.4f));
			GameObject reference = Point("CameraReference", heli, Vector3.zero);
			GameObject ui = Ui(heli, "Helicopter");
			HelicopterBehaviour hb = Add<HelicopterBehaviour>(heli, h =>
			{
				h.kind = new VehicleKind { name = "Helicopter" };
				h.Ui = ui;
				h.ModelRenderer = model;
				h.CameraReference = reference.transform;
				h.CameraForwardOffset = 12;
				h.CameraVerticalOffset = 4;
				h.AltCameraForwardOffset = 6;
				h.AltCameraVerticalOffset = 2;
				h.CrossHair = Sprite("Vehicles/CrosshairHelicopter");
				h.ReloadClip = Clip("Sounds/VehicleReload");
				h.HitClips = new[] { Clip("Sounds/HelicopterHit") };
			});
			Weapons(heli, sets);
			Network(heli, hb, 150);
			return heli;
		}
	}
}
