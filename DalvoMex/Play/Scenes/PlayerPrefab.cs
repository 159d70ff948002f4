// Play's part of the editor: the player prefab (root, camera, weapons, body) as the game's scenes place it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalvoMex.Utilities.CrossplatformUnity;

namespace Play
{
	/// <summary>
	/// Builds the player prefab the maps spawn. Call inside Engine.Build; the caller adds its own
	/// components (PlayerNetworkController, PlayerDamage, SinglePlayerDamage...) and registers it.
	/// Layout: root (tag Player, CharacterController, FPScontroller, FPSMouseLook X, AmmoDisplay,
	/// IdleProxymityScannerTarget) / child 0 "Camera" (MainCamera, FPSMouseLook Y, AudioListener,
	/// VehicleDetector, CameraBob) / "Weapons" (WeaponManager, one child per game weapon) and
	/// child 1 "Body" (Animation, CharacterAnimation).
	/// </summary>
	public static class PlayerPrefab
	{
		/// <summary>
		/// The game's weapons, in the order GameResources.GameWeapons lists them (WeaponSlot ids are
		/// indexes into it): name, kind, level required, damage, seconds between shots, spread.
		/// </summary>
		public static readonly (string name, WeaponScript.gunType type, int level, float damage, float fireRate, float spread)[] Catalogue =
		{
			("Knife", WeaponScript.gunType.KNIFE, 1, 50f, 0.6f, 0f),
			("Grenade", WeaponScript.gunType.GRENADE_LAUNCHER, 1, 90f, 1f, 0f),
			("Pistol", WeaponScript.gunType.HANDGUN, 1, 20f, 0.3f, 1.5f),
			("Shotgun", WeaponScript.gunType.SHOTGUN, 1, 12f, 0.9f, 6f),
			("Uzi", WeaponScript.gunType.MACHINE_GUN, 1, 12f, 0.08f, 3f),
			("M4", WeaponScript.gunType.MACHINE_GUN, 2, 18f, 0.1f, 1.5f),
		};

		/// <summary>
		/// The list for GameResources.GameWeapons: knife, grenade, then the guns (the pistol comes
		/// with every player: AddOnStart).
		/// </summary>
		public static List<Weapon> Weapons()
		{
			List<Weapon> list = new List<Weapon>();
			foreach (var c in Catalogue)
				list.Add(new Weapon { Name = c.name, LevelRequired = c.level, IsUnlocked = c.level <= 1, Icon = Resources.Load<Sprite>("Weapons/" + c.name), OffsetFromCamera = new Vector3(0.3f, -0.3f, 0.5f), AddOnStart = c.type != WeaponScript.gunType.SHOTGUN && c.type != WeaponScript.gunType.MACHINE_GUN });
			return list;
		}

		static List<Weapon> GameWeapons() =>
			GameResources.instance && GameResources.instance.GameWeapons.Count > 0 ? GameResources.instance.GameWeapons : Weapons();

		/// <summary>
		/// A player named name; a zombie player gets only the knife and grenade slots filled.
		/// </summary>
		public static GameObject Build(string name, bool zombie)
		{
			GameObject root = new GameObject(name);
			root.tag = "Player";
			CharacterController cc = root.AddComponent<CharacterController>();
			cc.center = new Vector3(0, 1f, 0);
			cc.height = 2f;
			cc.radius = 0.4f;
			root.AddComponent<FPScontroller>();
			root.AddComponent<FPSMouseLook>().axes = FPSMouseLook.RotationAxes.MouseX;

			GameObject cam = new GameObject("Camera");
			cam.transform.SetParent(root.transform, false);
			cam.transform.localPosition = new Vector3(0, 1.6f, 0);
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.AddComponent<AudioListener>();
			cam.AddComponent<FPSMouseLook>().axes = FPSMouseLook.RotationAxes.MouseY;
			cam.AddComponent<CameraBob>();

			GameObject holder = new GameObject("Weapons");
			holder.transform.SetParent(cam.transform, false);
			WeaponManager manager = holder.AddComponent<WeaponManager>();
			foreach (Weapon w in GameWeapons())
			{
				var c = System.Array.Find(Catalogue, k => k.name == w.Name);
				if (c.name == null || zombie && c.type != WeaponScript.gunType.KNIFE && c.type != WeaponScript.gunType.GRENADE_LAUNCHER)
					continue;
				GameObject g = new GameObject(w.Name);
				g.transform.SetParent(holder.transform, false);
				g.transform.localPosition = w.OffsetFromCamera;
				g.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/" + w.Name);
				WeaponScript ws = g.AddComponent<WeaponScript>();
				ws.weaponName = w.Name;
				ws.GunType = c.type;
				ws.weaponManager = manager;
				ws.damage = c.damage;
				ws.fireRate = c.fireRate;
				ws.errorAngle = c.spread;
				if (c.type == WeaponScript.gunType.MACHINE_GUN && c.name == "Uzi")
				{
					ws.machineGun.bulletsPerClip = ws.machineGun.bulletsLeft = 25;
				}
				if (c.type == WeaponScript.gunType.HANDGUN)
				{
					ws.machineGun.bulletsPerClip = ws.machineGun.bulletsLeft = 12;
				}
				if (zombie)
					ws.grenadeLauncher.ammoCount = 0;
				g.AddComponent<WeaponSync_Catcher>();
			}

			VehicleDetector vd = cam.AddComponent<VehicleDetector>();
			vd.ObjectsToDisableWhenUsingVehicle = new List<GameObject> { holder };

			GameObject body = new GameObject("Body");
			body.transform.SetParent(root.transform, false);
			body.transform.localPosition = new Vector3(0, 1, 0);
			body.AddComponent<MeshRenderer>();
			Animation anim = body.AddComponent<Animation>();
			CharacterAnimation ca = body.AddComponent<CharacterAnimation>();
			ca.weaponManager = manager;
			ca.Animations = new CharacterAnimation.animations();
			ca.Animations.reload = Clip(anim, "Reload");
			ca.Animations.fireStill = Clip(anim, "Fire");
			ca.Animations.knifeHit = Clip(anim, "KnifeHit");
			ca.Animations.throwNade = Clip(anim, "ThrowNade");
			ca.Animations.jumpPose = Clip(anim, "Jump");
			ca.Animations.stayIdle = Clip(anim, "Idle");
			ca.Animations.crouchIdle = Clip(anim, "CrouchIdle");
			ca.Animations.walkFront = Clip(anim, "WalkFront");
			ca.Animations.walkBack = Clip(anim, "WalkBack");
			ca.Animations.walkLeft = Clip(anim, "WalkLeft");
			ca.Animations.walkRight = Clip(anim, "WalkRight");
			ca.Animations.runFront = Clip(anim, "RunFront");
			ca.Animations.crouchFront = Clip(anim, "CrouchFront");
			ca.Animations.crouchLeft = Clip(anim, "CrouchLeft");
			ca.Animations.crouchRight = Clip(anim, "CrouchRight");
			ca.Animations.crouchBack = Clip(anim, "CrouchBack");
			ca.Animations.gunIdle = Clip(anim, "GunIdle");
			// The hands' clips play over the body's (their own layer).
			foreach (string hands in new[] { "Reload", "Fire", "KnifeHit", "ThrowNade" })
				anim[hands].layer = 1;
			foreach (WeaponScript ws in holder.GetComponentsInChildren<WeaponScript>(true))
				(ws.GunType == WeaponScript.gunType.HANDGUN ? ca.pistols : ws.GunType == WeaponScript.gunType.KNIFE || ws.GunType == WeaponScript.gunType.GRENADE_LAUNCHER ? ca.knivesNades : ca.twoHandedWeapons).Add(ws);

			AmmoDisplay ad = root.AddComponent<AmmoDisplay>();
			ad.mode = AmmoDisplayMode.Player;
			ad.weaponSlotPrefab = WeaponSlotPrefab();
			ad.weaponSelectedSprite = Resources.Load<Sprite>("HUD/WeaponSelected");
			ad.weaponNotSelectedSprite = Resources.Load<Sprite>("HUD/WeaponNotSelected");
			root.AddComponent<IdleProxymityScannerTarget>();
			return root;
		}

		static AnimationClip Clip(Animation anim, string name)
		{
			AnimationClip clip = new AnimationClip { name = name };
			anim.AddClip(clip, name);
			return clip;
		}

		/// <summary>
		/// One slot of the HUD's weapon grid (a prefab, registered as "HUD/WeaponSlot"): its image,
		/// child 0 the weapon's icon, child 1 the selection mark; a click swaps to that weapon.
		/// </summary>
		public static GameObject WeaponSlotPrefab()
		{
			GameObject prefab = Resources.Load("HUD/WeaponSlot") as GameObject;
			if (prefab)
				return prefab;
			prefab = new GameObject("WeaponSlot");
			prefab.AddComponent<Image>();
			new GameObject("Icon", typeof(Image)).transform.SetParent(prefab.transform, false);
			new GameObject("Selected", typeof(Image)).transform.SetParent(prefab.transform, false);
			prefab.AddComponent<MenuButton>().action = ButtonAction.SwapWeaponUiButton;
			Resources.Register("HUD/WeaponSlot", prefab);
			return prefab;
		}

		/// <summary>
		/// The HUD parts the player's AmmoDisplay reads, under parent (a canvas): the weapon grid, the
		/// ammo text and the grenade button (CrossplatformNadeButtons) with its count. The caller hands
		/// them to SinglePlayerGameManager or RoomMultiplayerMenu (weaponsAvailableGrid, ammoText,
		/// grenadeCountText).
		/// </summary>
		public static void BuildHud(Transform parent, out GameObject weaponsGrid, out Text ammoText, out Text grenadeCountText)
		{
			weaponsGrid = new GameObject("WeaponsGrid");
			weaponsGrid.transform.SetParent(parent, false);
			ammoText = new GameObject("AmmoText").AddComponent<Text>();
			ammoText.transform.SetParent(parent, false);
			GameObject nade = new GameObject("NadeButton");
			nade.transform.SetParent(parent, false);
			nade.AddComponent<Image>();
			grenadeCountText = new GameObject("Count").AddComponent<Text>();
			grenadeCountText.transform.SetParent(nade.transform, false);
			nade.AddComponent<CrossplatformNadeButtons>().countText = grenadeCountText;
		}
	}
}
