using UnityEngine;

/// <summary>
/// One weapon of the player: its kind, ammunition and firing state. RefillAmmo fills the
/// ammunition up to what the weapon started with (a larger count is kept).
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

	void Awake()
	{
		if (!weaponManager)
			weaponManager = GetComponentInParent<WeaponManager>();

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
}
