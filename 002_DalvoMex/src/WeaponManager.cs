using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's weapons: 0 the knife, 1 the grenade, 2 and up the loadout guns. Only the selected
/// weapon's object is active.
/// </summary>
public class WeaponManager : MonoBehaviour
{
	public static WeaponManager i;

	public List<WeaponScript> allWeapons = new List<WeaponScript>();
	public int index;
	public WeaponScript SelectedWeapon;

	public float fireKnifeSpeed = 1f;
	public float throwNadeSpeed = 1f;

	void Awake()
	{
		i = this;
	}

	/// <summary>
	/// Rebuilds the guns from ConnectMenu.Loadout.
	/// </summary>
	public void ReInit()
	{
	}

	/// <summary>
	/// Selects weapon number n (the swap buttons pass 2 and up); an index out of range is
	/// ignored.
	/// </summary>
	public void TouchSwitchWeapon(int n)
	{
		if (n < 0 || n >= allWeapons.Count || !allWeapons[n])
			return;

		HideAllWeapons();
		index = n;
		SelectedWeapon = allWeapons[n];
		SelectedWeapon.gameObject.SetActive(true);
	}

	public void HideAllWeapons()
	{
		foreach (WeaponScript w in allWeapons)
		{
			if (w)
				w.gameObject.SetActive(false);
		}
	}
}
