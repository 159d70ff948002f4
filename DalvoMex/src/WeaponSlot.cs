/*
 * Drives one weapon tile in a loadout or shop grid. Start looks up the weapon by list position and
 * sets its unlock state from the account level and whether a room is joined. Each frame, Update
 * picks a sprite from that state. A click buys or selects the weapon, or deselects it, by editing
 * the shared ConnectMenu loadout list and the "loadoutslot_" PlayerPrefs keys. In single-player or
 * in a "WaveZombies" room, selecting costs upgrade points and refreshes the guns in hand;
 * elsewhere changes wait for a respawn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using DalvoMex.Utilities.Unity.Singleton;

public class WeaponSlot: MonoBehaviour, IPointerClickHandler
{
	public Text weaponPriceText;
    public int weaponPrice;

    public Sprite selected;
    public Sprite unselected;
    public Sprite locked;

    public Image Ico;
    public GameObject Lock;

    public bool IsSelected = false;
    public int WeaponId = 0;

    Weapon weapon = null;
    // Use this for initialization
    void Start()
    {
        // Matches the weapon whose list index equals WeaponId; Find yields null when WeaponId is
        // out of range, which hides the slot below.
        weapon = GameResources.instance.GameWeapons.Find(w => GameResources.instance.GameWeapons.IndexOf(w) == WeaponId);

      
        if (weapon != null) 
        {
            if (PhotonNetwork.room != null) 
            {
                // In a room, the unlock state always follows the LevelRequirement on this object.
                if (AccountUtility.IsEnoughLevel(Authentication.instance.MyAccount, GetComponent<LevelRequirement>().Level))
                {
                    weapon.IsUnlocked = true;
                }
                else
                {
                    weapon.IsUnlocked = false;
                }
            }
            else if (PhotonNetwork.room == null && !AccountUtility.IsEnoughLevel(Authentication.instance.MyAccount, GetComponent<LevelRequirement>().Level))
            {
                weapon.IsUnlocked = false;
                Lock.SetActive(true);
            }
            else
            {
                weapon.IsUnlocked = true;
            }

            // Lock visibility is refreshed only in a multiplayer room; the single-player and
            // no-room cases keep what the branches above set.
            if (!Singleton<SinglePlayerGameManager>.Instance)
            {
                if (PhotonNetwork.room != null)
                {
                    if (weapon.IsUnlocked)
                    {
                        Lock.SetActive(false);
                    }
                    else
                    {
                        Lock.SetActive(true);
                    }
                }
            }

            Ico.sprite = weapon.Icon;

            // Loadout entries are compared by name, so a slot starts selected when a weapon of the
            // same name is already in the loadout.
            if (ConnectMenu.instance.Loadout.Find(w => w.Name == weapon.Name) != null)
                IsSelected = true;
        }
        else
        {
            // Deactivating the slot also stops Update, which reads weapon without a null check.
            gameObject.SetActive(false);
        }
        // && binds tighter than ||, so the price shows in single-player, or in a room whose
        // GameMode is "WaveZombies".
        if (Singleton<SinglePlayerGameManager>.Instance || PhotonNetwork.room != null && PhotonNetwork.room.customProperties["GameMode"].ToString() == "WaveZombies") {

         

            weaponPriceText.text = "$" + weaponPrice.ToString();
        }

    }

    void Update()
    {
        // Locked takes priority over selection when choosing the sprite.
        if (weapon.IsUnlocked)
        {
            if (IsSelected)
            {
                GetComponent<Image>().sprite = selected;
            }
            else
            {
                GetComponent<Image>().sprite = unselected;
            }
        }
        else
        {
            GetComponent<Image>().sprite = locked;
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        // Any DemoRequirement on the slot blocks every action and only shows its requirement text.
        if (GetComponent<DemoRequirement>() == null)
        {
            if ((weapon != null) && weapon.IsUnlocked)
            {
                if (!IsSelected)
                {
                   

                    // Buying is checked before any loadout change; with 500 points and a price of
                    // 300 the balance drops to 200, while with 200 points the popup shows and the
                    // click ends without selecting.
                    if (Singleton<SinglePlayerGameManager>.Instance)
                    {
                        if (Singleton<SinglePlayerGameManager>.Instance.upgradePoints - weaponPrice >= 0)
                        {
                            Singleton<SinglePlayerGameManager>.Instance.upgradePoints -= weaponPrice;
                        }
                        else
                        { 
                            Feedback.ShowPopup("You need $" + weaponPrice + " to buy a " + weapon.Name, 1);

                            return;
                        }
                       
                    } else if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties["GameMode"].ToString() == "WaveZombies") {

                        if (IngameInterface.instance.upgradePoints - weaponPrice >= 0)
                        {
                            IngameInterface.instance.upgradePoints -= weaponPrice;
                        }
                        else
                        {
                            Feedback.ShowPopup("You need $" + weaponPrice + " to buy a " + weapon.Name, 1);
                            return;
                        }
                    }

                    // When the loadout already holds exactly four weapons and this one is not the
                    // fourth, the fourth is dropped, its slot deselected and its key set to -1, so
                    // the new weapon takes the last place.
                    if (ConnectMenu.instance.Loadout.Count == 4)
                    {
                        if (ConnectMenu.instance.Loadout[3].Name != weapon.Name)
                        {
                            var allSlots = WeaponSlot.FindObjectsOfType<WeaponSlot>();
                            foreach (var w in allSlots)
                            {
                                if (w.weapon.Name == ConnectMenu.instance.Loadout[3].Name)
                                {
                                    w.IsSelected = false;
                                    PlayerPrefs.SetInt("loadoutslot_" + w.WeaponId, -1);
                                }
                            }
                            ConnectMenu.instance.Loadout.RemoveAt(3);

                        }
                    }
                    IsSelected = true;

                    // The "Main" scene keeps a single selection: every slot is cleared and the
                    // loadout is rebuilt with only this weapon.
                    if (Application.loadedLevelName == "Main")
                    {
                        //only one weapon selected in main menu
                        var allSlots = WeaponSlot.FindObjectsOfType<WeaponSlot>();
                        foreach (var w in allSlots)
                        {

                            w.IsSelected = false;
                        }
                        ConnectMenu.instance.Loadout.Clear();
                        ConnectMenu.instance.Loadout.Add(weapon);
                        IsSelected = true;
                    }
                    else
                    {
                        ConnectMenu.instance.Loadout.Add(weapon);

                        // In a multiplayer match outside "WaveZombies", the choice is stored under
                        // a key built from WeaponId and applies on respawn.
                        if ((SceneManager.GetActiveScene().name != "Main") && !Singleton<SinglePlayerGameManager>.Instance && PhotonNetwork.room.customProperties["GameMode"].ToString() != "WaveZombies")
                        {
                            Feedback.ShowPopup("Your changes will take effect after you respawn.", 1);
                            PlayerPrefs.SetInt("loadoutslot_" + WeaponId.ToString(), WeaponId);


                        } else if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties["GameMode"].ToString() == "WaveZombies") {

                            Audio.instance.PlaySound(Singleton<MultiplayerBuyGunMenu>.Instance.m_buySound, 1, transform.position);

                            Feedback.ShowPopup("You brought a " + weapon.Name + " for $" + weaponPrice, 1);


                            // ReInit and then SetGuns reload the weapon manager so the bought gun
                            // is usable at once.
                            AmmoDisplay.instance.weaponManager.ReInit();

                            AmmoDisplay.instance.SetGuns();


                        } else if (Singleton<SinglePlayerGameManager>.Instance) {

                            Audio.instance.PlaySound(Singleton<SingleplayerBuyGunMenu>.Instance.m_buySound, 1, transform.position);

                           
                            
                            Feedback.ShowPopup("You brought a " + weapon.Name + " for $" + weaponPrice, 1);


                            AmmoDisplay.instance.weaponManager.ReInit();

                            AmmoDisplay.instance.SetGuns();


                        }

                        Debug.Log("Saving weapon id " + WeaponId + " on loadoutslot_" + WeaponId);

                    }
                }
                else
                {
                    // In single-player and "WaveZombies", owned weapons cannot be deselected.
                    if (Singleton<SinglePlayerGameManager>.Instance)
                    {
                        Feedback.ShowPopup("You already have this weapon", 1);
                        return;
                    } else if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties["GameMode"].ToString() == "WaveZombies") {

                        Feedback.ShowPopup("You already have this weapon", 1);
                        return;


                    }
                    
                    // Counting selected slots across the scene keeps at least one selected; when
                    // this is the only one, the click does nothing.
                    int selectedCount = 0;
                    var allSlots = WeaponSlot.FindObjectsOfType<WeaponSlot>();
                    foreach (var w in allSlots)
                    {
                        
                        if (w.IsSelected == true)
                        {
                            selectedCount += 1;
                        }
                    }
                    if (selectedCount == 1)
                        return;
                    IsSelected = false;
                    // Setting the key to -1 clears the saved slot for this weapon.
                    PlayerPrefs.SetInt("loadoutslot_" + WeaponId, -1);

                    Debug.Log("Clearing weapon id " + WeaponId + " from loadoutslot_" + WeaponId);


                    ConnectMenu.instance.Loadout.Remove(weapon);

                    if ((SceneManager.GetActiveScene().name != "Main") && !Singleton<SinglePlayerGameManager>.Instance)
                    {
                        Feedback.ShowPopup("Your changes will take effect after you respawn.", 1);
                    }
                    else if (Singleton<SinglePlayerGameManager>.Instance)
                    {
                        // Single-player refreshes the guns right away after removal.
                        AmmoDisplay.instance.weaponManager.ReInit();
                        AmmoDisplay.instance.SetGuns();
                    }

                }
			}
			else if (!weapon.IsUnlocked) 
            {
				Feedback.ShowPopup ("Requirement:\nRank " + GetComponent<LevelRequirement> ().Level, 1);
			}
		} else
        {
			Feedback.ShowPopup ("Requirement:\n" + GetComponent<DemoRequirement> ().Requirement, 1);
		}
	}

}
