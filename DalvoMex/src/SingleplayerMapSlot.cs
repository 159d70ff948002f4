/*
 * Represents one selectable map in the singleplayer map list. On Awake it reads the maps unlocked
 * for the current enemy and game mode from PlayerPrefs and shows the lock icon for the others. A
 * click on an unlocked slot ticks it, clears every other slot's tick and records the map name on
 * SingleplayerCreateMenu. A click on a locked slot shows a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DalvoMex.Utilities.Unity.Singleton;

public class SingleplayerMapSlot : MonoBehaviour, IPointerClickHandler {
    [Tooltip("DONT SET THIS TWICE!")]
    public bool setSelectedOnStart;
    public string mapName;
    public GameObject lockIcon, tickIcon;

    SingleplayerMapSlot[] mapSlots;
    public bool isLocked;
    public List<string> unlockedMaps;

    public void Awake()
    {
        // FindObjectsOfType returns only active slots, so a slot that was inactive when this ran
        // is never unticked by this one.
        mapSlots = FindObjectsOfType<SingleplayerMapSlot>();
        // The key matches the one seeded by SingleplayerCreateMenu, for example
        // "ZombiesSpWaveUnlockedMaps"; a missing key gives an empty list entry and every slot
        // locked.
        unlockedMaps = new List<string>(PlayerPrefs.GetString(ConnectMenu.instance.enemyType + ConnectMenu.instance.gameMode + "UnlockedMaps").Split(";".ToCharArray()));

        if(setSelectedOnStart)
        {
            // This runs before isLocked is set below, so the simulated click sees the value
            // isLocked had from the inspector.
            OnPointerClick(new PointerEventData(FindObjectOfType<EventSystem>()));
        }
        if(unlockedMaps.Contains(mapName))
        {
            lockIcon.SetActive(false);
            isLocked = false;
        }
        else
        {
            lockIcon.SetActive(true);
            isLocked = true;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(!isLocked)
        {
            tickIcon.SetActive(true);
            SingleplayerCreateMenu.Instance.selectedMap = mapName;
            foreach(var slot in mapSlots)
            {
                if(this != slot)
                {
                    slot.tickIcon.SetActive(false);
                }
            }
        }
        else
        {
            Feedback.ShowPopup("You need to unlock the maps before this one for this game mode before you can play this one!",4);
        }
    }
}
