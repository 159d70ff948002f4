using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DalvoMex.Utilities.Unity.Singleton;

/// <summary>
/// The player's weapons, its child objects: 0 the knife, 1 the grenade, 2 and up the guns the
/// player carries (those with AddOnStart and those of ConnectMenu.Loadout). Only the selected
/// weapon's object is active. Keys 1–9 select guns 1–9, the wheel steps through the guns, V stabs
/// with the knife and G throws a grenade (the gun comes back after).
/// </summary>
public class WeaponManager : MonoBehaviour
{
	public static WeaponManager instance;

	public List<WeaponScript> allWeapons = new List<WeaponScript>();
	public int index;
	public WeaponScript SelectedWeapon;

	public float fireKnifeSpeed = 1f;
	public float throwNadeSpeed = 1f;

	PhotonView view;

	void Awake()
	{
		view = GetComponentInParent<PhotonView>();
		if (IsLocal())
			instance = this;

		// Out of a room the local player's team decides the HUD and the hands' animations.
		if (PhotonNetwork.room == null)
		{
			bool zombie = ConnectMenu.instance && ConnectMenu.instance.enemyType == "ImZombie";
			PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "TeamName", zombie ? "Zombies" : "Humans" } });
		}
		ReInit();
		index = allWeapons.Count > 2 ? 2 : 0;
		Select(index);
	}

	public bool IsLocal()
	{
		return !view || view.isMine;
	}

	/// <summary>
	/// True while firing must wait: a paused match, a single-player game that is over.
	/// </summary>
	public bool Paused()
	{
		if (RoomMultiplayerMenu.instance && RoomMultiplayerMenu.instance.isActiveAndEnabled)
			return RoomMultiplayerMenu.instance.isPaused;
		SinglePlayerGameManager sp = Singleton<SinglePlayerGameManager>.Instance;
		return sp && sp.gameOver;
	}

	/// <summary>
	/// Rebuilds the list from the weapon objects under this one: knife, grenade, then the guns
	/// of the game's weapon list that come on start or are in ConnectMenu.Loadout. The selected
	/// gun stays selected when it is still carried.
	/// </summary>
	public void ReInit()
	{
		WeaponScript was = SelectedWeapon;
		List<WeaponScript> before = allWeapons;
		List<WeaponScript> all = new List<WeaponScript>(GetComponentsInChildren<WeaponScript>(true));
		List<WeaponScript> list = new List<WeaponScript>();
		list.Add(all.Find(w => w.GunType == WeaponScript.gunType.KNIFE));
		list.Add(all.Find(w => w.GunType == WeaponScript.gunType.GRENADE_LAUNCHER));
		List<Weapon> gameWeapons = GameResources.instance ? GameResources.instance.GameWeapons : new List<Weapon>();
		List<Weapon> loadout = ConnectMenu.instance ? ConnectMenu.instance.Loadout : new List<Weapon>();
		foreach (WeaponScript w in all)
		{
			if (list.Contains(w))
				continue;
			Weapon entry = gameWeapons.Find(g => g.Name == w.weaponName);
			if (entry == null || entry.AddOnStart || loadout.Exists(l => l.Name == w.weaponName))
				list.Add(w);
		}
		allWeapons = list;
		foreach (WeaponScript w in all)
		{
			if (!allWeapons.Contains(w))
				w.gameObject.SetActive(false);
		}

		// A gun just added (bought) is taken up at once; otherwise the selected one stays.
		int at = was ? allWeapons.IndexOf(was) : -1;
		WeaponScript added = allWeapons.Find(w => w && !before.Contains(w));
		if (added && was && before.Count > 0)
		{
			// The new gun takes over the firing lock of the one put away (an open shop).
			added.canFire = was.canFire;
			was.canFire = true;
		}
		if (!SelectedWeapon)
			return;
		if (added && before.Count > 0)
			Select(allWeapons.IndexOf(added));
		else if (at >= 0)
			Select(at);
		else if (allWeapons.Count > 2)
			Select(2);
		else
			Select(0);
	}

	/// <summary>
	/// Selects weapon number n (the swap buttons pass 2 and up); an index out of range is
	/// ignored.
	/// </summary>
	public void TouchSwitchWeapon(int n)
	{
		if (n < 0 || n >= allWeapons.Count || !allWeapons[n] || Busy() || (SelectedWeapon && !SelectedWeapon.canFire))
			return;
		Select(n);
		// In a match the grid is marked only when it is built (single player marks it each step).
		AmmoDisplay hud = AmmoDisplay.instance;
		if (IsLocal() && hud && hud.mode == AmmoDisplayMode.Player && hud.weaponManager == this && RoomMultiplayerMenu.instance && RoomMultiplayerMenu.instance.isActiveAndEnabled)
			hud.SetGuns();
	}

	void Select(int n)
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

	bool Busy()
	{
		return allWeapons.Count > 1 && ((allWeapons[0] && allWeapons[0].isStabbingOrThrowingNade) || (allWeapons[1] && allWeapons[1].isStabbingOrThrowingNade));
	}

	void Update()
	{
		if (!IsLocal() || !SelectedWeapon || !SelectedWeapon.gameObject.activeSelf || Paused())
			return;

		for (int k = 1; k <= 9; k++)
		{
			if (CFInput.GetKeyDown(KeyCode.Alpha0 + k))
				TouchSwitchWeapon(k + 1);
		}

		float wheel = CFInput.GetAxis("Mouse ScrollWheel");
		if (wheel != 0 && allWeapons.Count > 2 && index >= 2)
		{
			int guns = allWeapons.Count - 2;
			TouchSwitchWeapon(2 + ((index - 2 + (wheel > 0 ? 1 : -1)) % guns + guns) % guns);
		}

		if (CFInput.GetKeyDown(KeyCode.V) && index != 0)
			QuickUse(0);
		if (CFInput.GetKeyDown(KeyCode.G) && index != 1)
			QuickUse(1);
	}

	/// <summary>
	/// Stabs with the knife (0) or throws a grenade (1) at once, then takes the gun up again (the
	/// grenade button does this too).
	/// </summary>
	public void QuickUse(int n)
	{
		if (n >= allWeapons.Count || !allWeapons[n] || Busy() || !SelectedWeapon || !SelectedWeapon.canFire || SelectedWeapon.isReload)
			return;
		int back = index;
		Select(n);
		if (SelectedWeapon.Fire() && back != n)
			StartCoroutine(TakeBack(back));
		else
			Select(back);
	}

	IEnumerator TakeBack(int back)
	{
		yield return null;
		while (Busy())
			yield return null;
		if (index == 0 || index == 1)
			Select(back);
	}
}
