using UnityEngine;
using DalvoMex.Utilities.Unity.Singleton;

/// <summary>
/// The health and ammo shop of WaveZombies (on the "BuyHealthAndAmmoObject"): opens the room's
/// panel and sells health and ammo for upgrade points.
/// </summary>
public class MultiplayerBuyAmmoAndHp : Singleton<MultiplayerBuyAmmoAndHp>
{
	public GameObject buyMenu;
	public AudioClip m_buySound;

	public int hpPrice = 200;
	public float hpAmount = 50f;
	public int ammoPrice = 300;

	public void Start()
	{
		buyMenu = RoomMultiplayerMenu.instance.buyMenu;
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

	public void BuyHp()
	{
		GameObject player = RoomMultiplayerMenu.instance.Player;
		PlayerDamage damage = player ? player.GetComponent<PlayerDamage>() : null;
		if (!damage)
			return;

		if (damage.hp >= damage.maxHp)
		{
			Feedback.ShowPopup("Your health is full", 1);
			return;
		}
		if (!Pay(hpPrice, "health"))
			return;

		// Every client keeps the player's health, so the new value goes to all of them.
		damage.photonView.RPC("SetHp", PhotonTargets.All, Mathf.Min(damage.hp + hpAmount, damage.maxHp));
	}

	public void BuyAmmo()
	{
		GameObject player = RoomMultiplayerMenu.instance.Player;
		if (!player || !Pay(ammoPrice, "ammo"))
			return;

		SingleplayerBuyAmmo buyAmmo = GetComponent<SingleplayerBuyAmmo>();
		if (!buyAmmo)
			buyAmmo = gameObject.AddComponent<SingleplayerBuyAmmo>();
		buyAmmo.BuyAmmo(player);
	}

	bool Pay(int price, string what)
	{
		if (IngameInterface.instance.upgradePoints - price < 0)
		{
			Feedback.ShowPopup("You need $" + price + " to buy " + what, 1);
			return false;
		}

		IngameInterface.instance.upgradePoints -= price;
		Audio.instance.PlaySound(m_buySound, 1, transform.position);
		Feedback.ShowPopup("You bought " + what + " for $" + price, 1);
		return true;
	}
}
