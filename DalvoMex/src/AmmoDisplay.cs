/*
 * Keeps the on-screen weapon HUD in step with whatever is currently armed: an ammo readout, a grid
 * of weapon slots and a grenade counter. Awake registers the component in the static instance
 * field and finds the WeaponManager under the root object. Start then takes the grid and text
 * references from the single-player manager when it exists, or from the multiplayer room menu
 * otherwise, and builds the slots with SetGuns. Each frame, Update rewrites the ammo and grenade
 * text. In single player, FixedUpdate and SetGunColor mark the selected slot, relying on slot
 * order matching the order SetGuns created them in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using DalvoMex.Utilities.CrossplatformUnity;
using DalvoMex.Utilities.Unity;
using DalvoMex.Utilities.Unity.Singleton;

public class AmmoDisplay : MonoBehaviour
{
    private Text grenadeCountText;

    private GameObject weaponsAvailableGrid;

    public GameObject weaponSlotPrefab;

    public Text ammoText;

    /// <summary>
    /// Static handle to the component; each Awake overwrites it, so it points at the most recently
    /// awakened AmmoDisplay.
    /// </summary>
    public static AmmoDisplay instance;

    /// <summary>
    /// Player reads from weaponManager; any other value reads the weapons of CurrentVehicle
    /// instead.
    /// </summary>
    public AmmoDisplayMode mode;

    /// <summary>
    /// In vehicle mode this object must carry a HelicopterBehaviour or a VehicleBehaviour; if it
    /// has neither, SetGuns leaves the grid empty and Update writes no ammo text.
    /// </summary>
    public GameObject CurrentVehicle;

    public GUISkin guiStyle;

    public bool display = true;

    private int bulletsLeft = 0;

    private float clips;

    /// <summary>
    /// Cached weapon whose ammo Update shows; Update re-reads it whenever it is missing or its
    /// object is inactive.
    /// </summary>
    private WeaponScript weaponscript;

	/// <summary>
	/// Public, but Awake replaces any value assigned in the inspector with the WeaponManager found
	/// under the root transform.
	/// </summary>
	public WeaponManager weaponManager;

    private WeaponScript currentWeapon;

    private float color = 0;

    /// <summary>
    /// Assigned to the second child (index 1) of a slot, which SetGuns, SetGunColor and FixedUpdate
    /// all treat as the selection marker.
    /// </summary>
    public Sprite weaponSelectedSprite;

    public Sprite weaponNotSelectedSprite;

    bool grenadesRefilled;

    /// <summary>
    /// Runs after Awake, so weaponManager is already resolved when SetGuns reads it here.
    /// </summary>
    void Start()
    {
        grenadeCountText = Singleton<CrossplatformNadeButtons>.Instance.gameObject.GetComponentInChildren<Text>();

        // A present single-player manager takes priority; otherwise all three UI references come
        // from the multiplayer room menu.
        if (Singleton<SinglePlayerGameManager>.Instance)
        {
            weaponsAvailableGrid = Singleton<SinglePlayerGameManager>.Instance.weaponsAvailableGrid;
            grenadeCountText = Singleton<SinglePlayerGameManager>.Instance.grenadeCountText;
            ammoText = Singleton<SinglePlayerGameManager>.Instance.ammoText;
        }
        else
        {
            weaponsAvailableGrid = RoomMultiplayerMenu.instance.weaponsAvailableGrid;
            grenadeCountText = RoomMultiplayerMenu.instance.grenadeCountText;
            ammoText = RoomMultiplayerMenu.instance.ammoText;
        }

        SetGuns();
    }

    /// <summary>
    /// Rebuilds the slot grid from scratch: first the old slots are removed, then one slot per
    /// weapon is instantiated, with child 0 holding the icon and child 1 the selection frame.
    /// </summary>
    public void SetGuns()
    {
        if (mode == AmmoDisplayMode.Player)
        {
            // Unity's Destroy takes effect at the end of the frame, so childCount stays constant
            // while this loop runs.
            for (int i = 0; i < weaponsAvailableGrid.transform.childCount; i++)
            {
                Destroy(weaponsAvailableGrid.transform.GetChild(i).gameObject);
            }
            foreach (WeaponScript w in weaponManager.allWeapons)
            {
                // The first two weapons get no slot, so slot k stands for allWeapons[k + 2];
                // FixedUpdate depends on this offset.
                if (w == weaponManager.allWeapons[0] || w == weaponManager.allWeapons[1]) {
                    continue;
                }
                GameObject weaponSlot = Instantiate(weaponSlotPrefab, weaponsAvailableGrid.transform);
                foreach (Weapon weapon in GameResources.instance.GameWeapons)
                {
                    if (w.weaponName == weapon.Name)
                    {
                        // Only the selected weapon's frame is set here; the frames of other player
                        // slots keep whatever sprite the prefab has.
                        if (w == weaponManager.allWeapons[weaponManager.index])
                        {
                            weaponSlot.transform.GetChild(1).gameObject.GetComponent<Image>().sprite = weaponSelectedSprite;
                        }
                        // If no GameWeapons entry has a matching Name, the slot still exists but
                        // keeps the prefab's icon.
                        weaponSlot.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = weapon.Icon;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < weaponsAvailableGrid.transform.childCount; i++)
            {
                Destroy(weaponsAvailableGrid.transform.GetChild(i).gameObject);
            }

            // When both components are present, the helicopter's weapons are shown.
            var heli = CurrentVehicle.GetComponent<HelicopterBehaviour>();
            var veh = CurrentVehicle.GetComponent<VehicleBehaviour>();
            if (heli)
            {
                foreach (VehicleWeaponSet weapon in heli.Weapons)
                {
                    GameObject weaponSlot = Instantiate(weaponSlotPrefab, weaponsAvailableGrid.transform);
                    if (weapon == heli.CurWeapon)
                    {
                        weaponSlot.transform.GetChild(1).gameObject.GetComponent<Image>().sprite = weaponSelectedSprite;
                    }
                    else
                    {
                        weaponSlot.transform.GetChild(1).gameObject.GetComponent<Image>().sprite = weaponNotSelectedSprite;
                    }
                    weaponSlot.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = weapon.image;
                }
            }
            else if (veh)
            {
                foreach (VehicleWeaponSet weapon in veh.Weapons)
                {
                    GameObject weaponSlot = Instantiate(weaponSlotPrefab, weaponsAvailableGrid.transform);

                    if (weapon == veh.CurWeapon)
                    {
                        weaponSlot.transform.GetChild(1).gameObject.GetComponent<Image>().sprite = weaponSelectedSprite;
                    }
                    else
                    {
                        weaponSlot.transform.GetChild(1).gameObject.GetComponent<Image>().sprite = weaponNotSelectedSprite;
                    }
                    weaponSlot.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = weapon.image;

                }
            }
        }

    }

	/// <summary>
	/// Runs before Start and sets the two fields that Start and Update depend on.
	/// </summary>
	void Awake(){
		instance = this;
		weaponManager = gameObject.transform.root.GetComponentInChildren<WeaponManager> ();
	}


    /// <summary>
    /// Marks slot i as selected and the other slot as not selected; any value besides 0 or 1
    /// changes nothing. The player and vehicle branches do the same thing.
    /// </summary>
    public void SetGunColor(int i)
    {
        if (mode == AmmoDisplayMode.Player)
        {
            Debug.Log(i);
            if (i == 0)
            {
                // The same background color goes on both slots in every branch; only the frame
                // sprite differs between selected and not selected.
                weaponsAvailableGrid.transform.GetChild(0).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                weaponsAvailableGrid.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = weaponSelectedSprite;
                // With only one slot present, i == 0 touches just that slot, but i == 1 requires
                // both slots to exist.
                if (weaponsAvailableGrid.transform.childCount > 1)
				{
					weaponsAvailableGrid.transform.GetChild(1).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
					weaponsAvailableGrid.transform.GetChild(1).GetChild(1).GetComponent<Image>().sprite = weaponNotSelectedSprite;
				}
            }
            else if(i == 1)
            {
                weaponsAvailableGrid.transform.GetChild(0).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                weaponsAvailableGrid.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = weaponNotSelectedSprite;
                weaponsAvailableGrid.transform.GetChild(1).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                weaponsAvailableGrid.transform.GetChild(1).GetChild(1).GetComponent<Image>().sprite = weaponSelectedSprite; 
            }
        }
        else
        {
            if (i == 0)
            {
                weaponsAvailableGrid.transform.GetChild(0).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                weaponsAvailableGrid.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = weaponSelectedSprite;
                if (weaponsAvailableGrid.transform.childCount > 1)
                {
                    weaponsAvailableGrid.transform.GetChild(1).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                    weaponsAvailableGrid.transform.GetChild(1).GetChild(1).GetComponent<Image>().sprite = weaponNotSelectedSprite;
                }
            }
            else if (i == 1)
            {
                weaponsAvailableGrid.transform.GetChild(0).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                weaponsAvailableGrid.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = weaponNotSelectedSprite;
                weaponsAvailableGrid.transform.GetChild(1).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                weaponsAvailableGrid.transform.GetChild(1).GetChild(1).GetComponent<Image>().sprite = weaponSelectedSprite;
            }
        }
    }

    /// <summary>
    /// Rewrites the ammo text every frame from the live weapon state, and in player mode also
    /// handles the grenade refill and the grenade counter.
    /// </summary>
    void Update()
    {
        // Stops updating once a single-player game is over, which is the case where the room menu
        // is inactive.
        if (!RoomMultiplayerMenu.instance.isActiveAndEnabled && Singleton<SinglePlayerGameManager>.Instance.gameOver) { return; }
        if(mode == AmmoDisplayMode.Player)
        {
            // Weapon switching deactivates the old weapon's object, and this check picks up the
            // newly indexed weapon.
            if (!weaponscript || !weaponscript.gameObject.activeInHierarchy)
            {
                weaponscript = weaponManager.allWeapons[weaponManager.index];
            }
            // Gun types not listed here leave the previous text unchanged.
            switch (weaponscript.GunType)
            {
                case WeaponScript.gunType.KNIFE:
                    ammoText.text = "∞";
                    break;
                case WeaponScript.gunType.GRENADE_LAUNCHER:
                    ammoText.text = weaponscript.grenadeLauncher.ammoCount.ToString();
                    break;
                case WeaponScript.gunType.MACHINE_GUN:
                    // Shows rounds in the magazine then spare clips, for example 12 bullets with 3
                    // clips reads "12 | 3".
                    ammoText.text = weaponscript.machineGun.bulletsLeft + " | " + weaponscript.machineGun.clips;
                    break;
                case WeaponScript.gunType.SHOTGUN:
                    ammoText.text = weaponscript.ShotGun.bulletsLeft + " | " + weaponscript.ShotGun.clips;
                    break;
            }
            // Raises the grenade count from 1 to 3 at most once per component, only in multiplayer
            // and not when playing as a zombie; the grenadesRefilled flag stops it from refilling again after
            // the count drops back to 1.
            if (weaponManager.allWeapons.Count >= 2 && !grenadesRefilled && weaponManager.allWeapons[1].grenadeLauncher.ammoCount == 1 && RoomMultiplayerMenu.instance.isActiveAndEnabled)
            {
                if (ConnectMenu.instance.enemyType != "ImZombie")
                {
                    weaponManager.allWeapons[1].grenadeLauncher.ammoCount = 3;
                    grenadesRefilled = true;
                }

            }
            else if (weaponManager.allWeapons.Count >= 2)
            {
                if (ConnectMenu.instance.enemyType != "ImZombie" && ConnectMenu.instance.gameMode != "Zombies")
                {
                    if (!RoomMultiplayerMenu.instance.isActiveAndEnabled)
                    {
                        // Single player: the counter is hidden for a zombie saved in Save, but
                        // still written when Save has no instance.
                        if (!Save.Instance || Save.Instance.enemyType != "ImZombie")
                        {
                            grenadeCountText.text = weaponManager.allWeapons[1].grenadeLauncher.ammoCount.ToString();
                        }
                    }
                    else
                    {
                        // Multiplayer: reads the Photon player's TeamName custom property and
                        // skips the counter for the Zombies team.
                        if (PhotonNetwork.player.customProperties["TeamName"].ToString() != "Zombies")
                        {
                            grenadeCountText.text = weaponManager.allWeapons[1].grenadeLauncher.ammoCount.ToString();
                        }
                    }
                }
            }
        }
        else
        {
            // Vehicle ammo counts down shots left before the weapon's cooldown, not rounds in a
            // magazine.
            var heli = CurrentVehicle.GetComponent<HelicopterBehaviour>();
            var veh = CurrentVehicle.GetComponent<VehicleBehaviour>();
            if (heli)
            {
                // For example, AmmoToSpendTilCooldown 30 with CurAmmoSpent 12 shows "18".
                ammoText.text = (heli.CurWeapon.AmmoToSpendTilCooldown - heli.CurWeapon.CurAmmoSpent).ToString();
            }
            else if (veh)
            {
                // Ground vehicles show the burst size as well, so the same numbers give "18 | 30".
                ammoText.text = (veh.CurWeapon.AmmoToSpendTilCooldown - veh.CurWeapon.CurAmmoSpent).ToString() + " | " + veh.CurWeapon.AmmoToSpendTilCooldown;
            }
        }
    }

    /// <summary>
    /// Single player only: on each physics step, re-marks the slot of the current weapon using the
    /// same pattern as SetGunColor.
    /// </summary>
    void FixedUpdate()
    {
        if (!RoomMultiplayerMenu.instance.isActiveAndEnabled)
        {
            if (mode == AmmoDisplayMode.Player)
            {
                // Turns the weapon index into a slot index by undoing the two weapons SetGuns
                // skips; index 3 gives slot 1, and indices 0 and 1 give negative values that
                // change nothing.
                int ind = weaponManager.index - 2;

                if (ind == 0)
                {
                    weaponsAvailableGrid.transform.GetChild(0).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                    weaponsAvailableGrid.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = weaponSelectedSprite;
                    if (weaponsAvailableGrid.transform.childCount > 1)
                    {
                        weaponsAvailableGrid.transform.GetChild(1).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                        weaponsAvailableGrid.transform.GetChild(1).GetChild(1).GetComponent<Image>().sprite = weaponNotSelectedSprite;
                    }
                }
                else if (ind == 1)
                {
                    weaponsAvailableGrid.transform.GetChild(0).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                    weaponsAvailableGrid.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = weaponNotSelectedSprite;
                    weaponsAvailableGrid.transform.GetChild(1).GetComponent<Image>().color = new Color32(17, 17, 17, 101);
                    weaponsAvailableGrid.transform.GetChild(1).GetChild(1).GetComponent<Image>().sprite = weaponSelectedSprite;
                }
            }
        }

    }
}
