using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DalvoMex.Utilities.Unity.Singleton;

/// <summary>
/// One weapon of the player: its kind, ammunition and firing state. The local player's selected
/// weapon fires while Mouse0 is held (one shot per fireRate seconds) and reloads with R; each shot
/// is a ray from the camera (the shotgun casts its fractions, guns spread by errorAngle, the knife
/// reaches knifeRange) and each throw a grenade that bursts after fuse seconds. RefillAmmo fills
/// the ammunition up to what the weapon started with (a larger count is kept).
/// </summary>
public class WeaponScript : MonoBehaviour
{
	public enum gunType
	{
		KNIFE,
		GRENADE_LAUNCHER,
		MACHINE_GUN,
		SHOTGUN,
		HANDGUN
	}

	public string weaponName;
	public WeaponManager weaponManager;
	public gunType GunType;

	public bool canFire = true;
	public bool isReload;
	public bool noBullets;
	public bool fire;
	public bool isStabbingOrThrowingNade;

	/// <summary>
	/// Spread of a machine gun or handgun shot, in degrees.
	/// </summary>
	public float errorAngle;

	public float damage = 20f;
	/// <summary>
	/// Seconds between two shots (stabs, throws).
	/// </summary>
	public float fireRate = 0.1f;
	public float reloadTime = 1.5f;
	public float range = 300f;
	public float knifeRange = 2.5f;
	public float fuse = 1.5f;
	public float blastRadius = 5f;

	[System.Serializable]
	public class ShotGunData
	{
		public int fractions = 8;
		public int bulletsPerClip = 8;
		public int bulletsLeft = 8;
		public int clips = 4;
	}

	[System.Serializable]
	public class MachineGunData
	{
		public int bulletsPerClip = 30;
		public int bulletsLeft = 30;
		public int clips = 4;
	}

	[System.Serializable]
	public class GrenadeLauncherData
	{
		public int ammoCount = 1;
		public float initialSpeed = 20f;
	}

	public ShotGunData ShotGun = new ShotGunData();
	public MachineGunData machineGun = new MachineGunData();
	public GrenadeLauncherData grenadeLauncher = new GrenadeLauncherData();

	int startShotGunBullets, startShotGunClips, startMachineGunBullets, startMachineGunClips, startGrenades;
	float sinceShot = 999f;
	WeaponSync_Catcher catcher;

	void Awake()
	{
		if (!weaponManager)
			weaponManager = GetComponentInParent<WeaponManager>();
		catcher = GetComponent<WeaponSync_Catcher>();

		startShotGunBullets = ShotGun.bulletsLeft;
		startShotGunClips = ShotGun.clips;
		startMachineGunBullets = machineGun.bulletsLeft;
		startMachineGunClips = machineGun.clips;
		startGrenades = grenadeLauncher.ammoCount;
	}

	public void RefillAmmo()
	{
		ShotGun.bulletsLeft = Mathf.Max(ShotGun.bulletsLeft, startShotGunBullets);
		ShotGun.clips = Mathf.Max(ShotGun.clips, startShotGunClips);
		machineGun.bulletsLeft = Mathf.Max(machineGun.bulletsLeft, startMachineGunBullets);
		machineGun.clips = Mathf.Max(machineGun.clips, startMachineGunClips);
		grenadeLauncher.ammoCount = Mathf.Max(grenadeLauncher.ammoCount, startGrenades);
		noBullets = false;
	}

	void OnDisable()
	{
		// A weapon put away stops firing; an unfinished reload is lost.
		fire = false;
		isReload = false;
	}

	void Update()
	{
		sinceShot += Time.deltaTime;
		if (!weaponManager || !weaponManager.IsLocal() || weaponManager.SelectedWeapon != this)
			return;

		noBullets = Empty();
		fire = false;
		// AmmoDisplay lists no handgun case; its count is shown here in the same form.
		if (GunType == gunType.HANDGUN && AmmoDisplay.instance && AmmoDisplay.instance.ammoText && AmmoDisplay.instance.mode == AmmoDisplayMode.Player)
			AmmoDisplay.instance.ammoText.text = machineGun.bulletsLeft + " | " + machineGun.clips;
		if (weaponManager.Paused())
			return;

		if (CFInput.GetKeyDown(KeyCode.R))
			Reload();
		if (CFInput.GetKey(KeyCode.Mouse0))
			Fire();
	}

	bool Empty()
	{
		switch (GunType)
		{
			case gunType.SHOTGUN: return ShotGun.bulletsLeft <= 0;
			case gunType.MACHINE_GUN:
			case gunType.HANDGUN: return machineGun.bulletsLeft <= 0;
			case gunType.GRENADE_LAUNCHER: return grenadeLauncher.ammoCount <= 0;
		}
		return false;
	}

	/// <summary>
	/// One shot (stab, throw) when the weapon may fire now: true if it went off. An empty clip
	/// does not fire.
	/// </summary>
	public bool Fire()
	{
		if (!canFire || isReload || sinceShot < fireRate || Empty())
			return false;
		sinceShot = 0;
		fire = true;

		switch (GunType)
		{
			case gunType.KNIFE:
				StartCoroutine(Busy(weaponManager.fireKnifeSpeed > 0 ? fireRate / weaponManager.fireKnifeSpeed : fireRate));
				Shoot(0, knifeRange);
				break;
			case gunType.GRENADE_LAUNCHER:
				grenadeLauncher.ammoCount--;
				StartCoroutine(Busy(weaponManager.throwNadeSpeed > 0 ? fireRate / weaponManager.throwNadeSpeed : fireRate));
				Transform eye = Eye();
				weaponManager.StartCoroutine(Grenade(eye.position + eye.forward * 0.5f, eye.forward * grenadeLauncher.initialSpeed, true));
				break;
			case gunType.SHOTGUN:
				ShotGun.bulletsLeft--;
				for (int i = 0; i < ShotGun.fractions; i++)
					Shoot(errorAngle, range);
				break;
			default:
				machineGun.bulletsLeft--;
				Shoot(errorAngle, range);
				break;
		}
		noBullets = Empty();

		AudioSource sound = GetComponent<AudioSource>();
		if (sound)
			sound.Play();
		if (catcher && catcher.pnc && ConnectMenu.instance)
			catcher.Fire();
		return true;
	}

	/// <summary>
	/// Starts a reload when the clip is not full and a spare clip is left: after reloadTime the
	/// clip is full and one clip fewer remains.
	/// </summary>
	public bool Reload()
	{
		if (isReload || !isActiveAndEnabled)
			return false;
		if (GunType == gunType.SHOTGUN ? ShotGun.clips <= 0 || ShotGun.bulletsLeft >= ShotGun.bulletsPerClip
			: GunType == gunType.KNIFE || GunType == gunType.GRENADE_LAUNCHER || machineGun.clips <= 0 || machineGun.bulletsLeft >= machineGun.bulletsPerClip)
			return false;
		StartCoroutine(Reloading());
		return true;
	}

	IEnumerator Reloading()
	{
		isReload = true;
		ShowReloading(true);
		yield return new WaitForSeconds(reloadTime);
		isReload = false;
		ShowReloading(false);
		if (GunType == gunType.SHOTGUN)
		{
			ShotGun.bulletsLeft = ShotGun.bulletsPerClip;
			ShotGun.clips--;
		}
		else
		{
			machineGun.bulletsLeft = machineGun.bulletsPerClip;
			machineGun.clips--;
		}
		noBullets = false;
	}

	static void ShowReloading(bool on)
	{
		SinglePlayerGameManager sp = Singleton<SinglePlayerGameManager>.Instance;
		if (sp && sp.ReloadingSprite)
			sp.ReloadingSprite.enabled = on;
	}

	IEnumerator Busy(float seconds)
	{
		isStabbingOrThrowingNade = true;
		yield return new WaitForSeconds(seconds);
		isStabbingOrThrowingNade = false;
	}

	Transform Eye()
	{
		return weaponManager && weaponManager.transform.parent ? weaponManager.transform.parent : transform;
	}

	/// <summary>
	/// One ray from the camera, turned by up to spread degrees: the first thing hit that is not
	/// the shooter himself (nor his team's spawn shield) takes the damage.
	/// </summary>
	void Shoot(float spread, float distance)
	{
		Transform eye = Eye();
		Vector3 dir = Quaternion.Euler(Random.Range(-spread, spread), Random.Range(-spread, spread), 0) * Vector3.forward;
		foreach (RaycastHit hit in Physics.RaycastAll(eye.position, eye.rotation * dir, distance))
		{
			if (hit.transform.root == transform.root)
				continue;
			SpawnProtection shield = hit.collider.GetComponent<SpawnProtection>();
			if (shield && shield.Team == MyTeam())
				continue;
			Hit(hit.collider, hit.point, damage, transform.root);
			return;
		}
	}

	public static string MyTeam()
	{
		return PhotonNetwork.player.customProperties["TeamName"] as string;
	}

	/// <summary>
	/// A hit on target at point (on a "Head" collider: a headshot, double damage). In a room: an enemy player (every one in DM) takes PlayerDamage with the
	/// local player as attacker, a teammate nothing; a spawn shield flashes; vehicles and wave
	/// zombies take damage. In single player the AI reacts and takes damage; a kill pays its
	/// reward and leaves AiSpawner.aiAlive.
	/// </summary>
	public static void Hit(Collider target, Vector3 point, float damage, Transform shooter)
	{
		bool headshot = target.name.ToLower().Contains("head");
		if (headshot)
			damage *= 2;

		if (PhotonNetwork.room != null)
		{
			SpawnProtection shield = target.GetComponent<SpawnProtection>();
			PlayerDamage pd = target.GetComponentInParent<PlayerDamage>();
			VehicleDamage vd = target.GetComponentInParent<VehicleDamage>();
			MultiplayerWaveZombie zombie = target.GetComponentInParent<MultiplayerWaveZombie>();
			if (shield)
				shield.GetHit();
			else if (pd && pd.transform.root != shooter)
			{
				if (IsEnemy(pd.photonView.owner))
					pd.TotalDamage(damage, PhotonNetwork.player);
			}
			else if (vd)
				vd.ApplyDamage(damage, PhotonNetwork.player);
			else if (zombie)
				zombie.ApplyDamage((int)damage, PhotonNetwork.player, headshot);
			return;
		}

		AI ai = target.GetComponentInParent<AI>();
		if (!ai || ai.health <= 0)
			return;
		ai.React();
		ai.ApplyDamage((int)damage);
		if (ai.health <= 0)
		{
			if (Singleton<AiSpawner>.Instance)
				Singleton<AiSpawner>.Instance.aiAlive.Remove(ai.gameObject);
			SinglePlayerGameManager sp = Singleton<SinglePlayerGameManager>.Instance;
			if (sp)
			{
				sp.headshot = headshot;
				sp.upgradePoints += headshot ? ai.HeadshotReward : ai.KillReward;
			}
		}
	}

	/// <summary>
	/// Whether a shot of the local player may hurt owner: anyone else in DM, otherwise only a
	/// player of another team.
	/// </summary>
	public static bool IsEnemy(PhotonPlayer owner)
	{
		if (owner == null || owner.isLocal)
			return false;
		string mode = PhotonNetwork.room != null ? PhotonNetwork.room.customProperties["GameMode"] as string : null;
		return mode == "DM" || (owner.customProperties["TeamName"] as string) != MyTeam();
	}

	/// <summary>
	/// A grenade flying from position with velocity (falling, stopped by what it meets) that
	/// bursts after fuse seconds: within blastRadius everything takes the damage, less with
	/// distance. A replayed throw (doDamage false) only flies.
	/// </summary>
	public IEnumerator Grenade(Vector3 position, Vector3 velocity, bool doDamage)
	{
		GameObject nade = new GameObject("Nade");
		nade.transform.position = position;
		float t = 0;
		while (t < fuse && nade)
		{
			yield return null;
			float dt = Time.deltaTime;
			t += dt;
			velocity += Vector3.down * 9.81f * dt;
			Vector3 next = nade.transform.position + velocity * dt;
			RaycastHit hit;
			if (velocity != Vector3.zero && Physics.Linecast(nade.transform.position, next, out hit) && hit.transform.root != transform.root)
			{
				next = hit.point - velocity.normalized * 0.1f;
				velocity = Vector3.zero;
			}
			nade.transform.position = next;
		}
		if (!nade)
			yield break;
		Vector3 at = nade.transform.position;
		Destroy(nade);
		if (!doDamage)
			yield break;
		List<Transform> done = new List<Transform>();
		foreach (Collider c in Physics.OverlapSphere(at, blastRadius))
		{
			Transform root = c.transform.root;
			if (done.Contains(root) || root == transform.root)
				continue;
			done.Add(root);
			Hit(c, at, damage * Mathf.Clamp01(1f - Vector3.Distance(at, c.bounds.center) / blastRadius / 2f), transform.root);
		}
	}
}
