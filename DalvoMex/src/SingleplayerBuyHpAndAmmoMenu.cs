/*
 * Sells health and ammo in single player for the game manager's upgradePoints. Start takes the
 * panel from SinglePlayerGameManager, so that manager must exist by then. Showing or hiding the
 * panel also switches the cursor lock and the selected weapon's canFire, and Tab closes it unless
 * the game is over. Each purchase finds the player as the root of a WeaponManager, charges through
 * Pay, and hands over the goods only when Pay returns true.
 */
using UnityEngine;
using DalvoMex.Utilities.Unity.Singleton;

/// <summary>
/// The health and ammo shop of single player (on the "BuyHealthAndAmmoObject"): opens the panel
/// held by the game manager and sells health and ammo for upgrade points.
/// </summary>
public class SingleplayerBuyHpAndAmmoMenu : Singleton<SingleplayerBuyHpAndAmmoMenu>
{
	public GameObject buyMenu;
	public AudioClip m_buySound;

	public int hpPrice = 200;
	public int hpAmount = 50;
	public int maxHp = 100;
	public int ammoPrice = 300;

	public void Start()
	{
		buyMenu = SinglePlayerGameManager.Instance.buyMenu;
	}

	/// <summary>
	/// Firing is off while the panel is open so clicks on the shop do not shoot.
	/// </summary>
	public void ShowMenu()
	{
		WeaponManager weaponManager = FindObjectOfType<WeaponManager>();
		if (weaponManager && weaponManager.SelectedWeapon)
			weaponManager.SelectedWeapon.canFire = false;
		buyMenu.SetActive(true);
		GameResources.instance.CursorLocked = false;
	}

	public void HideMenu()
	{
		WeaponManager weaponManager = FindObjectOfType<WeaponManager>();
		if (weaponManager && weaponManager.SelectedWeapon)
			weaponManager.SelectedWeapon.canFire = true;
		buyMenu.SetActive(false);
		GameResources.instance.CursorLocked = true;
	}

	public void BuyHp()
	{
		SinglePlayerDamage player = Player() ? Player().GetComponent<SinglePlayerDamage>() : null;
		if (!player)
			return;

		// Checked before Pay so a player at full health is not charged.
		if (player.hp >= maxHp)
		{
			Feedback.ShowPopup("Your health is full", 1);
			return;
		}
		if (!Pay(hpPrice, "health"))
			return;

		// Capped at maxHp: with hp 70, 70 + 50 = 120 becomes 100, still at the full price.
		player.hp = Mathf.Min(player.hp + hpAmount, maxHp);
		player.ShowHp();
	}

	public void BuyAmmo()
	{
		GameObject player = Player();
		if (!player || !Pay(ammoPrice, "ammo"))
			return;

		// The ammo helper is added on the first purchase and reused afterwards.
		SingleplayerBuyAmmo buyAmmo = GetComponent<SingleplayerBuyAmmo>();
		if (!buyAmmo)
			buyAmmo = gameObject.AddComponent<SingleplayerBuyAmmo>();
		buyAmmo.BuyAmmo(player);
	}

	bool Pay(int price, string what)
	{
		// Points equal to the price are enough: 300 points buy ammo at 300 and leave 0.
		if (SinglePlayerGameManager.Instance.upgradePoints - price < 0)
		{
			Feedback.ShowPopup("You need $" + price + " to buy " + what, 1);
			return false;
		}

		SinglePlayerGameManager.Instance.upgradePoints -= price;
		Audio.instance.PlaySound(m_buySound, 1, transform.position);
		Feedback.ShowPopup("You bought " + what + " for $" + price, 1);
		return true;
	}

	GameObject Player()
	{
		WeaponManager weaponManager = FindObjectOfType<WeaponManager>();
		return weaponManager ? weaponManager.transform.root.gameObject : null;
	}

	public void Update()
	{
		if (buyMenu && buyMenu.activeInHierarchy && CFInput.GetKeyDown(KeyCode.Tab) && !SinglePlayerGameManager.Instance.gameOver)
		{
			HideMenu();
		}
	}
}
