/*
 * Refills the ammo of every weapon in the WeaponManager found under the given player object.
 */
using UnityEngine;

public class SingleplayerBuyAmmo : MonoBehaviour
{
	public void BuyAmmo(GameObject player)
	{
		Debug.Log(player.GetComponentInChildren<WeaponManager>().allWeapons);
		foreach (WeaponScript weaponObj in player.GetComponentInChildren<WeaponManager>().allWeapons) {
			weaponObj.RefillAmmo ();
		}
	}
}
