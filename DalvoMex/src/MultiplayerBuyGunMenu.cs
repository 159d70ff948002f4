using UnityEngine;
using DalvoMex.Utilities.Unity.Singleton;

/// <summary>
/// The weapon shop of WaveZombies (on the "BuyGunObject"): opens the room's gun panel, whose
/// WeaponSlots sell the guns for upgrade points.
/// </summary>
public class MultiplayerBuyGunMenu : Singleton<MultiplayerBuyGunMenu>
{
	public GameObject buyMenu;
	public AudioClip m_buySound;

	public void Start()
	{
		buyMenu = RoomMultiplayerMenu.instance.buyGunMenu;
	}

	/// <summary>
	/// Firing is off while the panel is open so clicks on the shop do not shoot.
	/// </summary>
	public void ShowMenu()
	{
		WeaponManager weaponManager = AmmoDisplay.instance ? AmmoDisplay.instance.weaponManager : null;
		if (weaponManager && weaponManager.SelectedWeapon)
			weaponManager.SelectedWeapon.canFire = false;
		buyMenu.SetActive(true);
		GameResources.instance.CursorLocked = false;
	}

	public void HideMenu()
	{
		WeaponManager weaponManager = AmmoDisplay.instance ? AmmoDisplay.instance.weaponManager : null;
		if (weaponManager && weaponManager.SelectedWeapon)
			weaponManager.SelectedWeapon.canFire = true;
		if (buyMenu)
			buyMenu.SetActive(false);
		GameResources.instance.CursorLocked = true;
		RoomMultiplayerMenu.instance.isPaused = false;
	}
}
